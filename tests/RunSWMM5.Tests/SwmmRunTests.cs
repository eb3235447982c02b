/*
 * Drives RunSWMM5.exe's -r mode through the host program, which posts message 6 first, then
 * progress messages 1, then 7, 3, 4, 5 and a final 2 whose Error field is the run's code. Commands
 * reach the run as "send" lines on the host's input: 8 stops it with -100, and 9 pauses it and
 * then resumes it. WriteInput builds the SWMM inputs and is also used by GridRunTests. The
 * -checkVC2015 test runs a copy of the program in a folder of its own.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace RunSWMM5.Tests
{
    /// <summary>
    /// -r: a SWMM run reported to the calling window, which can stop and pause it; and
    /// -checkVC2015.
    /// </summary>
    public class SwmmRunTests
    {
        /// <summary>Writes a SWMM input of the given length at a one-second routing step.</summary>
        internal static string WriteInput(string folder, int days, bool withDates = true)
        {
            string path = Path.Combine(folder, "model.inp");
            DateTime start = new DateTime(2020, 1, 1);
            // END_DATE is the start plus the given days: 365 days from 01/01/2020 is 12/31/2020,
            // since 2020 is a leap year. The date lines are left out when withDates is false.
            string dates = withDates
                ? "START_DATE 01/01/2020\nSTART_TIME 00:00\nEND_DATE " + start.AddDays(days).ToString("MM/dd/yyyy") + "\nEND_TIME 00:00:00\n"
                : "";
            File.WriteAllText(path, "[TITLE]\nTest\n\n[OPTIONS]\nFLOW_ROUTING DYNWAVE\n" + dates + "ROUTING_STEP 0:00:01\nREPORT_STEP 24:00:00\n");
            return path;
        }

        private static ProgramRun start(string inp, int days)
        {
            // The duration is the days in seconds, so 365 days gives 31,536,000; the "4" comes
            // back as ScenarioIndex in message 6.
            return ProgramRun.Host("-r", inp, "{handle}", "SWMM5_2_3", "4", (days * 86400).ToString());
        }

        [Fact]
        public void Run_SendsHandleProgressClosingBalancesAndCode()
        {
            string inp = WriteInput(ProgramRun.NewFolder(), 365);
            using (ProgramRun run = start(inp, 365))
            {
                var msgs = run.WaitForExit().Select(ProgramRun.MsgOf).Where(m => m > 0).ToList();

                Assert.Equal(6, msgs.First());
                Assert.Contains(1, msgs);
                // SkipWhile drops everything before the first 7, so the closing sequence must be
                // exactly these five messages with nothing after them.
                Assert.Equal(new[] { 7, 3, 4, 5, 2 }, msgs.SkipWhile(m => m != 7));
                Assert.Equal(0, ProgramRun.ErrorOf(run.Lines.Last(l => ProgramRun.MsgOf(l) == 2)));
                Assert.Contains("ScenarioIndex=4", run.Lines.First(l => ProgramRun.MsgOf(l) == 6));
                // At a one-second routing step, 365 days is 31,536,000 steps.
                Assert.Contains("Routing steps taken: 31536000", File.ReadAllText(Path.ChangeExtension(inp, ".rpt")));
            }
        }

        [Fact]
        public void Stop_EndsTheRunWithMinus100()
        {
            string inp = WriteInput(ProgramRun.NewFolder(), 20 * 365);
            using (ProgramRun run = start(inp, 20 * 365))
            {
                run.NextMsg(1);
                run.Send("send 8");

                Assert.Equal(-100, ProgramRun.ErrorOf(run.NextMsg(2)));
                // A stopped run still exits with code 0.
                Assert.Contains("exit 0", run.WaitForExit());
            }
        }

        [Fact]
        public void Pause_HoldsProgressUntilResumed()
        {
            string inp = WriteInput(ProgramRun.NewFolder(), 4 * 365);
            using (ProgramRun run = start(inp, 4 * 365))
            {
                run.NextMsg(1);
                run.Send("send 9");
                // After one second for the pause to take hold, no new line may arrive in the next
                // two seconds; Drain returns every line so far, so equal counts mean nothing
                // arrived.
                System.Threading.Thread.Sleep(1000);
                int held = run.Drain().Count;
                System.Threading.Thread.Sleep(2000);
                Assert.Equal(held, run.Drain().Count);

                // A second 9 resumes the run, so progress continues and it ends with code 0.
                run.Send("send 9");
                run.NextMsg(1);
                Assert.Equal(0, ProgramRun.ErrorOf(run.NextMsg(2)));
            }
        }

        [Fact]
        public void InputWithoutDates_EndsWithTheEngineCode()
        {
            // Without the date lines the run must end with a non-zero code and write an ERROR into
            // the report.
            string inp = WriteInput(ProgramRun.NewFolder(), 1, withDates: false);
            using (ProgramRun run = start(inp, 1))
            {
                Assert.NotEqual(0, ProgramRun.ErrorOf(run.NextMsg(2)));
                Assert.Contains("ERROR ", File.ReadAllText(Path.ChangeExtension(inp, ".rpt")));
            }
        }

        [Fact]
        public void CheckVC2015_RunsTheInstallerOnlyWithoutTheEngine()
        {
            foreach (bool withEngine in new[] { false, true })
            {
                string folder = ProgramRun.NewFolder();
                // Each pass uses a new folder holding a copy of the program, so only whether the
                // engine DLL is copied here decides the case.
                string exe = Path.Combine(folder, "RunSWMM5.exe");
                string marker = Path.Combine(folder, "installed");
                File.Copy(ProgramRun.Exe, exe);
                if (withEngine)
                {
                    File.Copy(Path.Combine(ProgramRun.ProgramFolder, "swmm5_1_013.dll"), Path.Combine(folder, "swmm5_1_013.dll"));
                }
                string installer = Path.Combine(folder, "vc_redist.x86.exe");
                // A shell script carries the installer's name and writes the marker after a
                // one-second pause, so the marker exists at the assert when the program lets the
                // installer finish.
                File.WriteAllText(installer, "#!/bin/sh\nsleep 1\necho done > '" + marker + "'\n");
                // chmod makes the script runnable.
                System.Diagnostics.Process.Start("chmod", "+x '" + installer + "'").WaitForExit();

                using (ProgramRun run = ProgramRun.Mono(exe, folder, "-checkVC2015"))
                {
                    run.WaitForExit();
                }

                Assert.Equal(!withEngine, File.Exists(marker));
            }
        }
    }
}
