/*
 * Opens RunSWMM5.exe's -workbook browser window through the host program and measures it with
 * xwininfo, using the window id posted in message 6. The window is driven by commands on the
 * host's input. FormBrowser.GetCode is checked on its own.
 */
using System;
using System.Diagnostics;
using Xunit;

namespace RunSWMM5.Tests
{
    /// <summary>-workbook: the browser window driven by the calling window.</summary>
    public class WorkbookTests
    {
        /// <summary>The window's size as the X server has it.</summary>
        private static string size(long handle)
        {
            Process info = Process.Start(new ProcessStartInfo("xwininfo", "-id " + handle) { UseShellExecute = false, RedirectStandardOutput = true });
            string text = info.StandardOutput.ReadToEnd();
            info.WaitForExit();
            // xwininfo prints Width and Height on consecutive lines; the result is "WxH", for
            // example "800x650".
            return System.Text.RegularExpressions.Regex.Match(text, @"Width: (\d+)\s+Height: (\d+)").Result("$1x$2");
        }

        [Fact]
        public void Window_TakesTheCallersCommands_AndAsksForTheResizeOnClosing()
        {
            // 800 and 650 are the starting size, which is checked below.
            using (ProgramRun run = ProgramRun.Host("-workbook", "{handle}", "800", "650", "true", "about:blank"))
            {
                string handleLine = run.NextMsg(6);
                long handle = long.Parse(System.Text.RegularExpressions.Regex.Match(handleLine, @"CancelHandle=(\d+)").Groups[1].Value);
                // One second lets the window be mapped before it is measured.
                System.Threading.Thread.Sleep(1000);
                Assert.Equal("800x650", size(handle));

                // Command 4 with a width and a height resizes the window to 500×700.
                run.Send("send 4 500 700");
                System.Threading.Thread.Sleep(1000);
                Assert.Equal("500x700", size(handle));

                run.Send("send 2");
                run.Send("send 3");
                run.Send("text about:blank#next");
                run.Send("send 5");

                // After the last command the program must post message 1 and exit with 0.
                run.NextMsg(1);
                Assert.Contains("exit 0", run.WaitForExit());
            }
        }

        [Fact]
        public void GetCode_ReadsTheCommandCodeOfALink()
        {
            Assert.Equal(7, FormBrowser.GetCode(new Uri("http://host/page.html?a=1&pcswmmcode=7")));
            // A link with no pcswmmcode parameter, or one whose value is not a number, gives -1.
            Assert.Equal(-1, FormBrowser.GetCode(new Uri("http://host/page.html?a=1")));
            Assert.Equal(-1, FormBrowser.GetCode(new Uri("http://host/page.html?pcswmmcode=seven")));
        }
    }
}
