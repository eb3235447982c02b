/*
 * Runs a SWMM or EPANET simulation, or a data maintenance task, chosen by the first command-line
 * argument, and reports to another window through WM_COPYDATA messages. For a SWMM run, a
 * thread-pool task steps the engine and writes the simulated time into elapsedTime, while a 100 ms
 * UI timer reads that value and sends throttled progress. An EPANET run uses a dedicated thread
 * instead, with a polling loop on the UI thread. Each run first sends this form's own handle,
 * then, at the end, an error code, and it clears running so the form closes. The controlling
 * window stops or pauses a run by sending Msg_Stop or Msg_Pause back to that handle; WndProc turns
 * these into the isStopped and isPaused flags, which the worker polls.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Data.OleDb;
using System.IO;
using System.Text;

namespace RunSWMM5
{
    class FormRunSWMM5 : Form
    {
        public delegate IntPtr GetHandleCallback();
        /// <summary>
        /// WM_COPYDATA is the Windows message that copies a block of data to another window; every
        /// message below travels in the Msg field of a Data carried by it.
        /// </summary>
        internal const int WM_COPYDATA = 0x004A;
        /// <summary>
        /// Values for Data.Msg: 1 to 7 are sent by this process to the controlling window, with 6
        /// carrying this form's handle, while 8 and 9 arrive from that window and are handled in
        /// WndProc.
        /// </summary>
        private const int Msg_Progress = 1;
        private const int Msg_Err = 2;
        private const int Msg_ErrRunoff = 3;
        private const int Msg_ErrFlow = 4;
        private const int Msg_ErrQual = 5;
        internal const int Msg_CancelHandle = 6;
        private const int Msg_Closing = 7;
        internal const int Msg_Stop = 8;
        internal const int Msg_Pause = 9;
        /// <summary>
        /// Converts durations in seconds into the days in which both engines report elapsed
        /// simulated time.
        /// </summary>
        private const long SecondsInOneDay = 86400;

        /// <summary>
        /// Index 0 picks the mode in runSWMM5_Shown, and each mode reads the later indexes in its
        /// own way.
        /// </summary>
        private string[] args;
        private string inpPath;
        /// <summary>
        /// Target of every outgoing message, parsed from args[2] by initializeLocalVariables; it
        /// stays zero for modes that do not call that method.
        /// </summary>
        internal IntPtr windowHandle;
        /// <summary>
        /// Set from WndProc on the UI thread and read by the worker between steps; only
        /// initializeLocalVariables clears it, and a stopped run reports -100.
        /// </summary>
        private bool isStopped;
        /// <summary>
        /// Flipped by each Msg_Pause; while it is true, checkPause holds the SWMM worker before its
        /// next step.
        /// </summary>
        private bool isPaused;
        private int scenarioIndex;
        /// <summary>
        /// Taken from args[5] and used only to space the progress messages.
        /// </summary>
        private double durationInSeconds;
        private Thread threadUpdate;
        /// <summary>
        /// Latest simulated time in days, written by the worker and read by the progress senders.
        /// </summary>
        private double elapsedTime;
        /// <summary>
        /// True from initializeLocalVariables until the worker's finally block; the timer and the
        /// EPANET polling loop both end when it becomes false.
        /// </summary>
        private bool running;
        private System.Windows.Forms.Timer tmrRunSWMM;
        /// <summary>
        /// Throttle state for doUpdateRunSWMM5, reset by runSWMM5: factor is 1% of the duration in
        /// seconds, threshold is the next elapsed time in days that forces a message, LastUpdate
        /// counts those steps, lastValue is the last time seen, and last is the clock time of the
        /// last time-based message.
        /// </summary>
        private double factor;
        private int LastUpdate;
        private double threshold;
        private double lastValue;
        private DateTime last;


        public FormRunSWMM5(string[] args)
        {
            this.args = args;
            scenarioIndex = -1;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            WindowState = FormWindowState.Normal;
            // Placing the window above the screen and hiding it from the taskbar keeps it out of
            // sight while it still owns a handle that can receive WM_COPYDATA.
            Top = 0 - this.Height * 2;
            // Work starts only once the form is shown, so its handle exists before the first
            // message goes out.
            Shown += new EventHandler(runSWMM5_Shown);
        }

        private void runSWMM5_Shown(object sender, EventArgs e)
        {
            try
            {
                string arg = args[0];
                switch (arg)
                {
                    case "-r":
                        if (initializeLocalVariables())
                        {
                            startSWMM5RunAsync();
                            startTimer();
                            // The SWMM run continues on a task; returning here skips Close, so the
                            // form stays open until the timer sees running become false.
                            return;
                        }
                        break;
                    case "-r2":
                        // Does not return until the EPANET run has finished, so the Close below
                        // follows the end of the run.
                        startEPANET2Run();
                        break;
                    case "-d":
                        deleteResults();
                        break;
                    case "-grid":
                        runGrid();
                        break;
                    case "-convert":
                        convertMDBtoXML();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a non-numeric argument, is written to the console, and the
                // form still closes.
                Console.Write(ex.Message);
            }

            Close();
        }

        /// <summary>
        /// Runs the two conversion checks in turn; an exception in the first skips the second and
        /// lands in the handler in runSWMM5_Shown.
        /// </summary>
        private void convertMDBtoXML()
        {
            ExtentThumbnailManager.CheckConvertMDB();
            FileThumbnailManager.CheckConvertFileMDB();
        }

        /// <summary>
        /// Runs each non-empty line of the file args[2] as a SQL statement against the dBASE IV
        /// data in the folder args[1], then deletes that file. An argument count other than three,
        /// or a missing folder or file, returns without doing anything.
        /// </summary>
        private void deleteResults()
        {
            int i;
            OleDbConnection conn = null;
            if (args.Length != 3)
            {
                return;
            }

            string dataPath = args[1];
            if (String.IsNullOrEmpty(dataPath))
            {
                return;
            }

            if (!Directory.Exists(dataPath))
            {
                return;
            }

            string sqlFile = args[2];
            if (String.IsNullOrEmpty(sqlFile))
            {
                return;
            }

            if (!File.Exists(sqlFile))
            {
                return;
            }

            string[] sqls = File.ReadAllLines(sqlFile);

            // The Jet provider opens the folder itself as the data source for dBASE IV tables.
            conn = new OleDbConnection(string.Format("Provider=Microsoft.Jet.OLEDB.4.0;" +
                "Data Source={0};Extended Properties=dBASE IV;User ID=Admin;Password=;", dataPath));
            // A failure to open the connection throws out to runSWMM5_Shown, and the SQL file is
            // then kept.
            conn.Open();
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;
            for (i = 0; i < sqls.Length; i++)
            {
                if (string.IsNullOrEmpty(sqls[i]))
                    continue;

                cmd.CommandText = sqls[i];
                // Each statement fails on its own: its error is written to the console and the
                // remaining statements still run.
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Console.Write(ex.Message);
                }
            }

            conn.Close();
            conn = null;

            // The file is deleted only after every statement has been tried.
            File.Delete(sqlFile);
        }     

        /// <summary>
        /// Reads the arguments for a grid run and passes them to RunGrid.Run, which blocks until
        /// that run ends; with fewer than eight arguments it returns without running.
        /// </summary>
        private void runGrid()
        {
            if (args.Length < 8)
            {
                return;
            }

            string inpPath = args[1];
            string serverAddress = args[2];
            int port = Convert.ToInt32(args[3]);
            int index = Convert.ToInt32(args[4]);
            SWMM5Fns.TSWMM version;

            try
            {
                // A version name that Enum.Parse rejects falls back to SWMM5_2_3, as in runSWMM5.
                version = (SWMM5Fns.TSWMM)Enum.Parse(typeof(SWMM5Fns.TSWMM), args[5]);
            }
            catch
            {
                version = SWMM5Fns.TSWMM.SWMM5_2_3;
            }

            // RunGrid reads args[6] as an OLE Automation start date and args[7] as a duration in
            // seconds.
            double startOA = Convert.ToDouble(args[6]);
            double duration = Convert.ToDouble(args[7]);
            RunGrid rg = new RunGrid();
            rg.Run(inpPath,serverAddress, port, index, version, startOA, duration);
        }

        /// <summary>
        /// Runs runEPANET2 on its own thread while this UI thread polls progress; if the arguments
        /// are invalid, neither starts.
        /// </summary>
        private void startEPANET2Run()
        {         
            if (initializeLocalVariables())
            {

                threadUpdate = new Thread(runEPANET2);
                threadUpdate.Start();
                // Does not return until runEPANET2 clears running.
                doUpdateRunEPANET();

            }   
        }

        /// <summary>
        /// Stores the arguments shared by SWMM and EPANET runs: args[1] is the input file, args[2]
        /// the target window handle, args[4] the scenario index and args[5] the duration in
        /// seconds; each run parses args[3] as the engine version. Returns false for fewer than six
        /// arguments or a missing input file, but the flags are reset first, so running is true
        /// even after a false return.
        /// </summary>
        private bool initializeLocalVariables()
        {
            running = true;

            isStopped = false;

            isPaused = false;

            elapsedTime = 0;

            if (args.Length < 6)
            {
                return false;
            }

            inpPath = args[1];

            if (String.IsNullOrEmpty(inpPath))
            {
                return false;
            }

            if (!File.Exists(inpPath))
            {
                return false;
            }

            // A non-numeric value throws out to runSWMM5_Shown.
            windowHandle = (IntPtr)Convert.ToInt64(args[2]);

            scenarioIndex = Convert.ToInt32(args[4]);

            durationInSeconds = Convert.ToDouble(args[5]);

            return true;
        }
        
        /// <summary>
        /// Worker thread body for an EPANET run: open, hydraulics, quality, then report, each step
        /// only if the previous one returned 0. The engine is closed whatever the result.
        /// </summary>
        private void runEPANET2()
        {
            try
            {
                VEPANET ver;
                try
                {
                    // Version name comes from args[3], with EPANET2_2 as the fallback.
                    ver = (VEPANET)Enum.Parse(typeof(VEPANET), args[3]);
                }
                catch
                {
                    ver = VEPANET.EPANET2_2;
                }


                // GetHandle marshals the call to the UI thread, because this code runs on the
                // worker thread.
                sendCancel(GetHandle());

                long err = 0;

                string rptPath = Path.ChangeExtension(inpPath, ".rpt");

                string outPath = Path.ChangeExtension(inpPath, ".out");

                EPANETFns epanetFns = new EPANETFns(ver, scenarioIndex);
                err = epanetFns.Open(inpPath, rptPath, outPath);
                if (err == 0)
                {
                    // Both solvers receive the progress and cancel callbacks, so they update
                    // elapsedTime and can see isStopped.
                    err = epanetFns.SolveH(updateProgressDisplayEPANET, isRunCancelled);

                    if (err == 0)
                    {
                        err = epanetFns.SolveQ(updateProgressDisplayEPANET, isRunCancelled);
                    }

                    if (err == 0)
                    {
                        epanetFns.Report();
                    }
                }

                epanetFns.Close();

                // A stop overrides whatever code the engine returned, so the controlling window
                // receives -100 for a cancelled run.
                if (isStopped)
                {
                    err = -100;
                }

                sendError(err);
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                // -1 reports an exception in this process rather than an engine error.
                sendError(-1);
            }
            finally
            {
                // Clearing this ends doUpdateRunEPANET, which lets the UI thread close the form.
                running = false;
            }
        }

        /// <summary>
        /// Progress callback for EPANETFns; only the time in days is kept, and the scenario
        /// argument is not used.
        /// </summary>
        private void updateProgressDisplayEPANET(double timeInDays, int scenarioIndex)
        {
            elapsedTime = timeInDays;
        }

        private bool isRunCancelled()
        {
            return isStopped;    
        }

        /// <summary>
        /// The caller in runSWMM5_Shown gets control back at the first await, and runSWMM5 reports
        /// its own errors through sendError.
        /// </summary>
        private async void startSWMM5RunAsync()
        {
            await Task.Run(() => 
            {
                runSWMM5();
            });
        }

        /// <summary>
        /// A Windows Forms timer, so each tick runs on the UI thread, here every 100 ms.
        /// </summary>
        private void startTimer()
        {
            tmrRunSWMM = new System.Windows.Forms.Timer();
            tmrRunSWMM.Interval = 100;
            tmrRunSWMM.Tick += tmrRunSWMM_Tick;
            tmrRunSWMM.Start();

        }

        private void tmrRunSWMM_Tick(object sender, EventArgs e)
        {
            if (running == true)
            {
                Application.DoEvents();
                doUpdateRunSWMM5();
            }
            else
            {
                
                // Once the worker clears running, the timer is stopped and disposed before the
                // form closes, so no further tick runs.
                tmrRunSWMM.Enabled = false;
                tmrRunSWMM.Dispose();
                Close();
            }
        }

        /// <summary>
        /// Returns the form's handle from any thread; when called from a worker, it uses Invoke to
        /// read Handle on the UI thread.
        /// </summary>
        public IntPtr GetHandle()
        {
            if (this.InvokeRequired)
            {
                GetHandleCallback d = new GetHandleCallback(getHandle);
                return (IntPtr)Invoke(d, null);

            }
            else
            {
                return this.Handle;
            }
        }

        private IntPtr getHandle()
        {
            return this.Handle;
        }


        private  void runSWMM5()
        {
            // Resets the throttle that doUpdateRunSWMM5 uses on the UI thread; factor is 1% of the
            // duration in seconds.
            factor = durationInSeconds / 100;
            LastUpdate = 0;
            threshold = 0;
            lastValue = 0;
            last = DateTime.Now;


            try
            {
                SWMM5Fns.TSWMM ver;
                try
                {
                    ver = (SWMM5Fns.TSWMM)Enum.Parse(typeof(SWMM5Fns.TSWMM), args[3]);
                }
                catch
                {
                    ver = SWMM5Fns.TSWMM.SWMM5_2_3;
                }

                // Sends first, giving the controlling window the handle that WndProc listens on
                // for Stop and Pause.
                sendCancel(GetHandle());

                long err = 0;

                string rptPath, outPath;
                float errRunoff = 0, errFlow = 0, errQual = 0;

                rptPath = Path.ChangeExtension(inpPath, ".rpt");

                outPath = Path.ChangeExtension(inpPath, ".out");

                SWMM5Fns swmm5 = new SWMM5Fns(ver);
                err = swmm5.Open(inpPath, rptPath, outPath);
                if (err == 0)
                {                  
                    double elapsedTimeInDays = 0;

                    err = swmm5.Start(1);
                    if (err == 0)
                    {
                        // The loop ends when Step returns an elapsed time of 0 or less, returns an
                        // error, or a stop is requested; elapsedTime is published after every step
                        // for the timer.
                        do
                        {
                            // Blocks here while paused, so a pause takes effect between steps.
                            checkPause();
                            err = swmm5.Step(ref elapsedTimeInDays);
                            elapsedTime = elapsedTimeInDays;
                            
                        }
                        while (elapsedTimeInDays > 0 && err == 0 && isStopped == false); 
                    }

                    swmm5.End();

                    // Mass balance errors are read only after End, and they stay 0 if Open failed.
                    swmm5.GetMassBalErr(ref errRunoff, ref errFlow, ref errQual);
                }
                // Msg_Closing goes out before the engine is closed, followed by the three balance
                // messages; the error code always comes last.
                sendBalance(0, Msg_Closing);
                swmm5.Close();
               

                sendBalance(errRunoff, Msg_ErrRunoff);

                sendBalance(errFlow, Msg_ErrFlow);

                sendBalance(errQual, Msg_ErrQual);

                if (isStopped)
                {
                    err = -100;
                }
                
                sendError(err);
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                sendError(-1);
            }
            finally
            {
                // Clearing this lets the next timer tick close the form.
                running = false;
            }
        }

       

        /// <summary>
        /// Called on each timer tick. Sends progress only when the simulated time has advanced and
        /// has either passed the next 1% mark or come more than one second after the last
        /// time-based message.
        /// </summary>
        private void doUpdateRunSWMM5()
        {
            // Read once, because the worker may change it while this method runs.
            double elapsedTimeTemp = elapsedTime;
            TimeSpan diff;
            DateTime now;

            if (elapsedTimeTemp > lastValue)
            {
                lastValue = elapsedTimeTemp;
                now = DateTime.Now;
                diff = now - last;
                if (elapsedTimeTemp > threshold)
                {
                    LastUpdate++;
                    // Only one step is added per message: with a duration of 864000 s, factor is
                    // 8640, so the marks fall at 0.1, 0.2, 0.3 day and so on. A jump from 0 to
                    // 0.25 day moves the mark only to 0.1, so the following advances also send
                    // until the mark passes them.
                    threshold = factor * LastUpdate / SecondsInOneDay;
                    sendProgress(elapsedTimeTemp);
                }
                else if (diff.TotalSeconds > 1)
                {
                    last = now;
                    sendProgress(elapsedTimeTemp);
                }
            }
        }

        /// <summary>
        /// Runs on the SWMM worker: it checks once a second while paused and leaves early on a
        /// stop, so a stopped run does not stay paused.
        /// </summary>
        private void checkPause()
        {
            while (isPaused)
            {
                Thread.Sleep(1000);
                Application.DoEvents();
                if (isStopped)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// UI-thread loop for EPANET runs, with the same throttle as doUpdateRunSWMM5 but local
        /// state. Each pass sleeps 100 ms and pumps messages, so WndProc still handles Stop and
        /// Pause.
        /// </summary>
        private void doUpdateRunEPANET()
        {
           int LastUpdate = 0;

            double factor = durationInSeconds / 100;
            double threshold = 0;
            double lastValue;
            DateTime last = DateTime.Now;
            TimeSpan diff;

            lastValue = 0;

            while (running == true)
            {
                double ellapseTimeTemp = elapsedTime;

                if (ellapseTimeTemp > lastValue)
                {


                    lastValue = ellapseTimeTemp;

                    DateTime now = DateTime.Now;
                    diff = now - last;

                    if (ellapseTimeTemp > threshold)
                    {
                        LastUpdate++;
                        threshold = factor * LastUpdate / SecondsInOneDay;
                        sendProgress(ellapseTimeTemp);
                    }
                    else if (diff.TotalSeconds > 1)
                    {
                        last = now;
                        sendProgress(ellapseTimeTemp);
                    }

                }

                Thread.Sleep(100);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Sends this form's handle, widened to long to fit the Data field.
        /// </summary>
        private void sendCancel(IntPtr handle)
        {
            Data dataToSend = new Data();
            dataToSend.Msg = Msg_CancelHandle;
            dataToSend.CancelHandle = (long)handle;
            dataToSend.ScenarioIndex = scenarioIndex;
            sendData(dataToSend);

        }

        /// <summary>
        /// Sends one mass balance figure in Error2; msg says which figure it is.
        /// </summary>
        private void sendBalance(float balanceError, int msg)
        {
            Data dataToSend = new Data();
            dataToSend.Msg = msg;
            dataToSend.Error2 = balanceError;
            dataToSend.ScenarioIndex = scenarioIndex;
            sendData(dataToSend);
        }

        private void sendError(long err)
        {
            Data dataToSend = new Data();
            dataToSend.Msg = Msg_Err;
            dataToSend.Error = err;
            dataToSend.ScenarioIndex = scenarioIndex;
            sendData(dataToSend);

        }

        /// <summary>
        /// Progress carries the simulated time in days and the current clock time as an OLE
        /// Automation date.
        /// </summary>
        private void sendProgress(double elapsedTime)
        {
            Data dataToSend = new Data();
            dataToSend.EllapseTime = elapsedTime;
            dataToSend.Now = DateTime.Now.ToOADate();
            dataToSend.Msg = Msg_Progress;
            dataToSend.ScenarioIndex = scenarioIndex;
            sendData(dataToSend);
        }

        private void sendData(Data dataToSend)
        {
            SendData(dataToSend, windowHandle);
        }

        /// <summary>
        /// Copied byte for byte into each message, so the receiver must use the same field order
        /// and types; GetDataFromMsg recognises it only by its exact size.
        /// </summary>
        internal struct Data
        {
            public int Msg;
            public double EllapseTime;
            public double Now;
            public long Error;
            public float Error2;
            public long CancelHandle;
            public int ScenarioIndex;
        }

        /// <summary>
        /// Matches the Windows COPYDATASTRUCT layout: dwData is left zero, cbData holds the byte
        /// count, and lpData holds the address of the copied block.
        /// </summary>
        internal struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal extern static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Copies a Data into unmanaged memory and wraps it in a COPYDATASTRUCT, returning the
        /// address of that structure.
        /// </summary>
        internal static IntPtr GetDataPointer(Data dataToSend) 
        {

            IntPtr dataBuffPointer = IntPtrAlloc(dataToSend);

            int size = Marshal.SizeOf(dataToSend);

            return GetDataPointer(dataBuffPointer, size);

        }

        /// <summary>
        /// Only the structure is allocated here; the buffer it points to stays with the caller.
        /// </summary>
        internal static IntPtr GetDataPointer(IntPtr buffer, int size)
        {
            COPYDATASTRUCT cds;
            cds.dwData = IntPtr.Zero;
            cds.lpData = buffer;
            cds.cbData = size;

            return IntPtrAlloc(cds);
        }

        /// <summary>
        /// Copies the data and its COPYDATASTRUCT into unmanaged memory and sends them; SendMessage
        /// frees the structure, and this method frees the data block.
        /// </summary>
        internal static void SendData(Data dataToSend, IntPtr windowHandle)
        {
            IntPtr dataBuffPointer = IntPtrAlloc(dataToSend);

            int size = Marshal.SizeOf(dataToSend);

            IntPtr dataPointer = GetDataPointer(dataBuffPointer, size);

            // SendMessage waits until the target window has handled the message, so both blocks
            // can be freed once it returns.
            SendMessage(windowHandle, dataPointer);

            IntPtrFree(ref dataBuffPointer);

        }

        internal static void SendMessage(IntPtr windowHandle, IntPtr dataBuffPointer)
        {
            SendMessage(windowHandle, WM_COPYDATA, IntPtr.Zero, dataBuffPointer);

            // Frees the COPYDATASTRUCT block; the parameter is a copy, so only this local is
            // zeroed.
            IntPtrFree(ref dataBuffPointer);         
        }

        /// <summary>
        /// Allocates unmanaged memory of the marshalled size of param and copies param into it; the
        /// caller frees it with IntPtrFree.
        /// </summary>
        public static IntPtr IntPtrAlloc<T>(T param)
        {
            IntPtr retval = Marshal.AllocHGlobal(Marshal.SizeOf(param));
            Marshal.StructureToPtr(param, retval, false);
            return retval;
        }

        /// <summary>
        /// Zeroes the pointer after freeing it, so a second call with the same variable does
        /// nothing.
        /// </summary>
        public static void IntPtrFree(ref IntPtr preAllocated)
        {
            if (IntPtr.Zero != preAllocated)
            {
                Marshal.FreeHGlobal(preAllocated);
                preAllocated = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Msg_Stop sets isStopped, Msg_Pause flips isPaused, and any other WM_COPYDATA content is
        /// dropped; WM_COPYDATA never reaches the base handler, while all other messages do.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_COPYDATA)
            {
                string url;
                Data data = GetDataFromMsg(m, out url);

                if (data.Msg == Msg_Stop)
                {
                    isStopped = true;
                }
                else if (data.Msg == Msg_Pause)
                {
                    // Each Msg_Pause flips the state, so the same message both pauses and resumes.
                    isPaused = !isPaused;
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// A payload exactly the size of Data becomes a Data. Any other non-empty payload is read
        /// as ASCII text into url, and an empty Data with Msg 0 is returned, which WndProc ignores.
        /// </summary>
        internal static Data GetDataFromMsg(Message m, out string url)
        {
            url = null;
            COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam,
                                                            typeof(COPYDATASTRUCT));
            if (cds.cbData == Marshal.SizeOf(typeof(Data)))
            {
                return(Data)Marshal.PtrToStructure(cds.lpData, typeof(Data));
            }
            else if (cds.cbData > 0)
            {
                byte[] strbytes = new byte[cds.cbData];
                Marshal.Copy(cds.lpData, strbytes, 0, cds.cbData);
                url = Encoding.ASCII.GetString(strbytes);
                return new Data();
            }
            return new Data();
        }
    }
}
