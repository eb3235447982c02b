/*
 * Runs RunSWMM5.exe's -grid mode against a server program on a loopback port and reads what that
 * server prints. Lines starting "1: " come from the control connection and lines starting "2: "
 * from the report connection. Most tests start a run, wait for the report connection to close, and
 * then check its messages. One test answers the control connection itself through a TcpListener,
 * and one calls RunGrid.GetError directly on report files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace RunSWMM5.Tests
{
    /// <summary>-grid: a SWMM run for the run server, over its control and report connections.</summary>
    public class GridRunTests
    {
        private static ProgramRun start(string inp, int port, string duration)
        {
            // The port is the one the server printed; the other arguments are passed as they are.
            return ProgramRun.Mono(ProgramRun.Exe, null, "-grid", inp, "127.0.0.1", port.ToString(), "3", "SWMM5_2_3", "43831", duration);
        }

        /// <summary>Runs to the end against a new server, and returns what the server printed.</summary>
        private static List<string> runToEnd(string inp, string duration)
        {
            int port;
            // Disposing these kills the server and waits for the run to end.
            using (ProgramRun server = ProgramRun.Server(out port))
            using (ProgramRun run = start(inp, port, duration))
            {
                run.WaitForExit();
                // The run's exit does not mean the server has printed everything; waiting for "2:
                // closed" makes Lines complete.
                server.Next(l => l == "2: closed");
                return server.Lines;
            }
        }

        private static string reportConnection(List<string> lines)
        {
            return string.Join("\n", lines.Where(l => l.StartsWith("2: ")));
        }

        [Fact]
        public void Run_ReportsProgressTheFullDurationAndDone()
        {
            List<string> lines = runToEnd(SwmmRunTests.WriteInput(ProgramRun.NewFolder(), 10), "864000");

            Assert.Contains("1: REQ", lines);
            // A progress report has four '|'-separated fields, numbered 0 to 3.
            Assert.Contains(lines, l => Regex.IsMatch(l, @"^2: 0,43201\|1,.+\|2,\d+\|3,-?\d+$"));
            // The last three report lines must be field 0 with the full 864,000 s, then 4, then
            // the close.
            Assert.Equal(new[] { "2: 0,864000", "2: 4", "2: closed" }, lines.Skip(lines.Count - 3));
        }

        [Fact]
        public void MissingInput_ReportsNotFoundThenDone()
        {
            string inp = Path.Combine(ProgramRun.NewFolder(), "missing.inp");

            string report = reportConnection(runToEnd(inp, "864000"));

            Assert.Contains("2: 5,Input file not found (" + inp + ").", report);
            // The report connection still ends with 4 after the error.
            Assert.EndsWith("4\n2: closed", report);
        }

        [Fact]
        public void ZeroDuration_ReportsItsMessage()
        {
            string inp = SwmmRunTests.WriteInput(ProgramRun.NewFolder(), 10);

            string report = reportConnection(runToEnd(inp, "0"));

            Assert.Contains("2: 5,Unable to run - Zero duration.", report);
            Assert.Contains("5,Error: Check " + inp.Replace(".inp", ".rpt") + " at ", report);
        }

        [Fact]
        public void RefusedReportConnection_RunsNothing()
        {
            string inp = SwmmRunTests.WriteInput(ProgramRun.NewFolder(), 10);
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (ProgramRun run = start(inp, ((IPEndPoint)listener.LocalEndpoint).Port, "864000"))
            using (Socket control = listener.AcceptSocket())
            {
                // The control connection is answered up to REQ; the report connection is refused.
                listener.Stop();
                // Each Receive waits for the program's reply before the next send, so the three
                // sends stay in step with it; 256 bytes is room for one reply.
                byte[] buffer = new byte[256];
                control.Send(Encoding.ASCII.GetBytes("hello"));
                control.Receive(buffer);
                control.Send(Encoding.ASCII.GetBytes("ack"));
                control.Receive(buffer);
                control.Send(Encoding.ASCII.GetBytes("ack"));
                run.WaitForExit();
            }

            // The missing report file shows that nothing was run.
            Assert.False(File.Exists(Path.ChangeExtension(inp, ".rpt")));
        }

        [Fact]
        public void Cancel_EndsTheRunWithoutDone_AndRemovesTheResults()
        {
            // 7,300 days makes the run long enough to cancel; in seconds that is 630,720,000,
            // which still fits in an int.
            string inp = SwmmRunTests.WriteInput(ProgramRun.NewFolder(), 20 * 365);
            int port;
            using (ProgramRun server = ProgramRun.Server(out port))
            using (ProgramRun run = start(inp, port, (20 * 365 * 86400).ToString()))
            {
                // Cancel is sent only after the first progress report, so the run has started by
                // then.
                server.Next(l => l.StartsWith("2: 0,"));
                server.Send("cancel");
                run.WaitForExit();
                server.Next(l => l == "2: closed");

                Assert.Contains("2: Run was canceled.", server.Lines);
                // Done (4) may come alone or as the last field of a progress report; neither may
                // appear here.
                Assert.DoesNotContain(server.Lines, l => l.EndsWith("|4") || l == "2: 4");
                Assert.False(File.Exists(Path.ChangeExtension(inp, ".rpt")));
                Assert.False(File.Exists(Path.ChangeExtension(inp, ".out")));
            }
        }

        [Fact]
        public void GetError_ReadsTheFirstErrorWithItsContinuation()
        {
            string folder = ProgramRun.NewFolder();
            string rpt = Path.Combine(folder, "a.rpt");
            // In a.rpt the first error line ends with a colon, and the line after it is taken; the
            // next ERROR line ends the text.
            File.WriteAllText(rpt, "  Report\n\n  ERROR 209: missing dates:\n  START_DATE is needed.\n  ERROR 300: later\n");
            string single = Path.Combine(folder, "b.rpt");
            File.WriteAllText(single, "  ERROR 303: cannot open input file.\n  next\n");

            // The error line loses its leading spaces, the continuation line keeps them, and each
            // line ends with the separator passed in.
            Assert.Equal("ERROR 209: missing dates:<br/>  START_DATE is needed.<br/>", RunGrid.GetError(rpt, "<br/>"));
            // Here the line after the error is not taken.
            Assert.Equal("ERROR 303: cannot open input file.<br/>", RunGrid.GetError(single, "<br/>"));
            // A file that does not exist gives an empty string.
            Assert.Equal("", RunGrid.GetError(Path.Combine(folder, "none.rpt"), "<br/>"));
        }
    }
}
