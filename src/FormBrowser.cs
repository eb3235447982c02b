/*
 * Hosts a WebBrowser in a resizable window that is controlled by another window, whose handle
 * arrives in param, through WM_COPYDATA messages that navigate, close, resize or scroll the page.
 * When the form is shown, it reads its start settings from param, sends its own handle to that
 * window through FormRunSWMM5.SendData, and sizes itself at the top-left corner of the screen.
 * Links whose query carries one of the CODE_ values are stopped in browser_Navigating and turned
 * into messages for that window. Closing asks the page script to save its place, disposes the
 * browser and, if requested, tells the other window to resize.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Web;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;

namespace RunSWMM5
{
    public class FormBrowser : System.Windows.Forms.Form
    {
        #region Declaring
        /// <summary>
        /// Message codes carried in FormRunSWMM5.Data.Msg: resizeMainform and restore are sent out,
        /// while restore, scrollUp, scrollDown and closeAll are acted on in WndProc.
        /// </summary>
        private const int resizeMainform = 1;
        private const int scrollUp = 2;
        private const int scrollDown = 3;
        private const int restore = 4;
        private const int closeAll = 5;

        /// <summary>
        /// The MIN_ sizes limit resizing; the CODE_ values are matched against the query value that
        /// GetCode returns.
        /// </summary>
        private const int MIN_WIDTH = 240;
        private const int MIN_HEIGHT = 600;
        private const int CODE_MAINFORM_SHOW = 5;
        private const int CODE_MAINFORM_RESTORE = 7;
        private const int CODE_RESIZE_MAINFORM = 9;


        /// <summary>
        /// The window that receives every message this form sends; it is set from param[1] in
        /// formBrowser_Shown.
        /// </summary>
        private IntPtr handlePCSWMM;
        private WebBrowser browser;
        /// <summary>
        /// Start arguments read by position in formBrowser_Shown: [1] target window handle, [2]
        /// width, [3] height, [4] resize flag, [5] start URL; they must be set before the form is
        /// shown.
        /// </summary>
        internal string[] param;
        /// <summary>
        /// When true, closing the form sends resizeMainform to handlePCSWMM; it is set from
        /// param[4] or by a CODE_RESIZE_MAINFORM link.
        /// </summary>
        private bool resizePCSWMM;
        private System.ComponentModel.IContainer components;
        #endregion


        #region Override WndProc
        protected override void WndProc(ref Message m)
        {
            // WM_COPYDATA is handled here and not passed to the base class. A message that carries
            // a URL is always treated as a navigation; only a message without one uses data.Msg to
            // choose the action.
            if (m.Msg == FormRunSWMM5.WM_COPYDATA)
            {
                string url;
                FormRunSWMM5.Data data = FormRunSWMM5.GetDataFromMsg(m, out url);
                if (!String.IsNullOrEmpty(url))
                {
                    browser.Navigate(url);
                }
                else
                {
                    if (data.Msg == closeAll)
                    {
                        this.Close();
                        this.Dispose();
                    }
                    else if (data.Msg == restore)
                    {
                        // For restore, data.Error carries the new width and data.Error2 the new
                        // height.
                        setBounds((int)data.Error, (int)data.Error2);
                    }
                    else if (data.Msg == scrollUp)
                    {
                        doScroll(true);
                    }
                    else if (data.Msg == scrollDown)
                    {
                        doScroll(false);
                    }
                }
            }
            else
            {
                // All other messages keep the default form handling.
                base.WndProc(ref m);
            }
        }
        #endregion

        #region Constructor
        public FormBrowser()
        {
            InitializeComponent();

            browser = CreateWebBrowser();
            this.Controls.Add(browser);
            browser.Dock = DockStyle.Fill;
            // Scroll bars are hidden; scrolling goes through the page's Nav script in doScroll.
            browser.ScrollBarsEnabled = false;
            browser.Navigating += new WebBrowserNavigatingEventHandler(browser_Navigating);


            MinimizeBox = false;
            ShowIcon = true;
            ShowInTaskbar = true;
            FormBorderStyle = FormBorderStyle.Sizable;
            WindowState = FormWindowState.Normal;
            MinimumSize = new Size(MIN_WIDTH, MIN_HEIGHT);

            // Manual placement lets setBounds set the location itself instead of Windows choosing
            // one.
            StartPosition = FormStartPosition.Manual;

            FormClosing += new FormClosingEventHandler(formBrowser_FormClosing);
            Shown += new EventHandler(formBrowser_Shown);


            // Adds Ctrl+C copy and F5 refresh through the document's commands; any exception is
            // swallowed so a key press never fails out of the browser.
            browser.PreviewKeyDown += (sndr, kev) =>
            {
                if (browser == null || browser.Document == null)
                    return;
                try
                {
                    if (kev.Control && kev.KeyCode == Keys.C)
                        browser.Document.ExecCommand("Copy", false, null);
                    else if (kev.KeyCode == Keys.F5)
                        browser.Document.ExecCommand("Refresh", false, null);
                }
                catch { }
            };
        }

        /// <summary>
        /// True when the OS reports major version 10 or higher; an exception while reading the
        /// version counts as false.
        /// </summary>
        internal static bool IsWin10()
        {
            try
            {
                if (Environment.OSVersion.Version.Major >= 10)
                    return true;
            }
            catch { }
            return false;
        }

        private void formBrowser_Shown(Object sender, EventArgs e)
        {
            this.Text = "Workbook";
            handlePCSWMM = new IntPtr(Convert.ToInt64(param[1]));
            int width = Convert.ToInt32(param[2]);
            int height = Convert.ToInt32(param[3]);
            resizePCSWMM = Convert.ToBoolean(param[4]);
            browser.Navigate(param[5]);
            // This runs after handlePCSWMM is set, because that is the window sendCancel reports
            // this form's handle to.
            sendCancel(this.Handle);
            setBounds(width, height);
        }
        /// <summary>
        /// On Windows 10 and later, the form moves 7 pixels left and grows by 7 on each side and at
        /// the bottom to offset the frame border; for example, 800 x 600 becomes Location (-7, 0)
        /// and Size 814 x 607. Elsewhere it sits at (0, 0) with the given size, and MinimumSize
        /// still raises small values.
        /// </summary>
        private void setBounds(int width, int height)
        {
            bool isWin10 = IsWin10();
            const int borderWidth = 7;
            // A maximized or minimized window goes back to normal so the location and size below
            // apply.
            WindowState = FormWindowState.Normal;
            if (isWin10)
            {
                Location = new Point(-borderWidth, 0);
            }
            else
            {
                Location = new Point(0, 0);
            }
            if (isWin10)
            {
                height += borderWidth;
                width += borderWidth * 2;
            }
            
            Size = new Size(width, height);
        }
        /// <summary>
        /// Tells handlePCSWMM this form's window handle; only formBrowser_Shown calls it, once.
        /// </summary>
        private void sendCancel(IntPtr handle)
        {
            FormRunSWMM5.SendData(new FormRunSWMM5.Data
            {
                Msg = FormRunSWMM5.Msg_CancelHandle,
                CancelHandle = (long)handle,
            }, handlePCSWMM);
        }
        /// <summary>
        /// Sent only from formBrowser_FormClosing, when resizePCSWMM is set.
        /// </summary>
        private void sendResizeMainform()
        {
            FormRunSWMM5.SendData(new FormRunSWMM5.Data
            {
                Msg = resizeMainform,
            }, handlePCSWMM);
        }
        #endregion


        #region Control's event
        /// <summary>
        /// Moves keyboard focus into the loaded page so F5 and Ctrl+C reach it without a click.
        /// </summary>
        private void browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            browser.Focus();
            if (browser.Document != null) browser.Document.Focus();
        }
        private void formBrowser_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                try
                {
                    // Lets the page store its position through its own rememberLastSection script;
                    // if the call throws, for example when no document is loaded, the browser goes
                    // to about:blank instead.
                    browser.Document.InvokeScript("rememberLastSection");
                }
                catch
                {
                    browser.Navigate("about:blank");
                }
                browser.Dispose();
                this.Dispose();
                // The resize request is sent after disposal, because it only needs handlePCSWMM.
                if(resizePCSWMM)
                {
                    sendResizeMainform();
                }
            }
            catch(Exception eC)
            {
                Console.Write(eC);
            }
        }
        private void browser_DocumentTitleChanged(object sender, EventArgs e)
        {
            this.Text = browser.DocumentTitle;
        }
        private void browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            try
            {

                // GetCode returns -1 when the URL has no code, and such links load as usual.
                int status = GetCode(e.Url);

                if (status == CODE_MAINFORM_SHOW)
                {
                    String url = e.Url.AbsoluteUri;
                    // Navigation is cancelled before the form closes, so the link never loads
                    // here; the URL is then handed to handlePCSWMM.
                    e.Cancel = true;
                    this.Close();
                    mainFormShowURL(url);
                }
                else if (status == CODE_MAINFORM_RESTORE)
                {
                    e.Cancel = true;
                    mainFormRestore();
                }
                else if (status == CODE_RESIZE_MAINFORM)
                {
                    e.Cancel = true;
                    // This flag makes formBrowser_FormClosing send resizeMainform as the form
                    // closes.
                    resizePCSWMM = true;
                    this.Close();
                }
            }
            catch (Exception eN)
            {
                Console.Write(eN.Message);
            }
        }
        /// <summary>
        /// Sends the URL as ASCII bytes in unmanaged memory, with no terminating zero, and passes
        /// the byte count to GetDataPointer; non-ASCII characters become '?'. The buffer is freed
        /// once SendMessage returns.
        /// </summary>
        private void mainFormShowURL(string url)
        {
            byte[] arr = System.Text.Encoding.ASCII.GetBytes(url);
            IntPtr ptr = Marshal.AllocHGlobal(arr.Length);
            Marshal.Copy(arr, 0, ptr, arr.Length);

            IntPtr pDataIntPtr = FormRunSWMM5.GetDataPointer(ptr, arr.Length);

            FormRunSWMM5.SendMessage(handlePCSWMM, pDataIntPtr);
            Marshal.FreeHGlobal(ptr);
        }
        private void mainFormRestore()
        {
            FormRunSWMM5.SendData(new FormRunSWMM5.Data { Msg = restore}, handlePCSWMM);
        }
        #endregion


        #region Static function
        /// <summary>
        /// This is an instance method because it wires this form's title and navigation handlers.
        /// The context menu and drag-and-drop are turned off, and script errors are suppressed so
        /// they show no dialogs.
        /// </summary>
        internal WebBrowser CreateWebBrowser()
        {
            WebBrowser w = new WebBrowser()
            {
                IsWebBrowserContextMenuEnabled = false,
                AllowWebBrowserDrop = false
            };
            w.DocumentTitleChanged += new EventHandler(browser_DocumentTitleChanged);
            w.Navigated += new WebBrowserNavigatedEventHandler(browser_Navigated);
            w.ScriptErrorsSuppressed = true;
            return w;
        }
        /// <summary>
        /// Reads the query parameter named in para and converts it to an int, so a value of 7 gives
        /// CODE_MAINFORM_RESTORE. A missing parameter, a non-number, a relative or null URL all end
        /// in the catch and give -1.
        /// </summary>
        internal static int GetCode(Uri Url)
        {
            int code = -1;
            try
            {
                string query = Url.GetComponents(UriComponents.Query, UriFormat.SafeUnescaped);
                string para = "pcswmmcode";
                NameValueCollection queryNVC = HttpUtility.ParseQueryString(query);
                if (queryNVC[para] != null)
                {
                    code = Convert.ToInt32(queryNVC[para]);
                }
            }
            catch (Exception eO)
            {
                Console.Write(eO.ToString());
            }
            return code;
        }
        
        #endregion

        #region Instance function for webbrowser
        /// <summary>
        /// Calls the page's Nav script with 0 for up and 1 for down; errors, such as having no
        /// document, are only written to the console.
        /// </summary>
        private void doScroll(bool up)
        {
            try
            {
                if (up)
                    browser.Document.InvokeScript("Nav", new object[] { 0 });
                else
                    browser.Document.InvokeScript("Nav", new object[] { 1 });
            }
            catch (Exception eO)
            {
                Console.Write(eO.ToString());
            }
        }
        #endregion

        #region Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBrowser));
            this.SuspendLayout();
            // 
            // FormBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 489);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormBrowser";
            this.Text = "FormBrowser";
            this.ResumeLayout(false);
        }
        #endregion

    }
}
