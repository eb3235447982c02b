/*
 * Drives RunSWMM5.exe's -r2 mode through the host program and checks the Data messages it posts:
 * message 6 first, several progress messages 1, and message 2 last, whose Error field holds the
 * run's code. Each test writes a small EPANET input whose Duration picks the case: a run to the
 * end, a longer run stopped by command 8, or a duration that cannot be read.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace RunSWMM5.Tests
{
    /// <summary>-r2: an EPANET run reported to the calling window, which can stop it.</summary>
    public class EpanetRunTests
    {
        private static string writeInput(string folder, string duration)
        {
            string path = Path.Combine(folder, "network.inp");
            // With a one-second quality step the report counts one period per second plus the
            // start: 1440 hours is 5,184,000 s, so there are 5,184,001 periods.
            File.WriteAllText(path, "[TITLE]\nTest\n\n[TIMES]\nDuration " + duration + "\nHydraulic Timestep 0:00:01\nQuality Timestep 1 SEC\n\n[END]\n");
            return path;
        }

        private static ProgramRun start(string inp)
        {
            // "5184000" is the 1440-hour input in seconds.
            return ProgramRun.Host("-r2", inp, "{handle}", "EPANET2_2", "2", "5184000");
        }

        [Fact]
        public void Run_SendsHandleProgressAndCode()
        {
            string inp = writeInput(ProgramRun.NewFolder(), "1440 HOURS");
            using (ProgramRun run = start(inp))
            {
                // MsgOf returns -1 for a line with no Msg field, so this filter keeps only the
                // posted messages.
                var msgs = run.WaitForExit().Select(ProgramRun.MsgOf).Where(m => m > 0).ToList();

                Assert.Equal(6, msgs.First());
                Assert.Equal(2, msgs.Last());
                Assert.True(msgs.Count(m => m == 1) > 1);
                Assert.Equal(0, ProgramRun.ErrorOf(run.Lines.Last(l => ProgramRun.MsgOf(l) == 2)));
                Assert.Contains("Quality periods solved: 5184001, to 5184000 s", File.ReadAllText(Path.ChangeExtension(inp, ".rpt")));
            }
        }

        [Fact]
        public void Stop_EndsTheRunWithMinus100()
        {
            // 17,520 hours is two years, so the run is still going when command 8 arrives.
            string inp = writeInput(ProgramRun.NewFolder(), "17520:00");
            using (ProgramRun run = start(inp))
            {
                run.NextMsg(1);
                run.Send("send 8");

                Assert.Equal(-100, ProgramRun.ErrorOf(run.NextMsg(2)));
            }
        }

        [Fact]
        public void UnreadableInput_EndsWithTheEngineCode()
        {
            string inp = writeInput(ProgramRun.NewFolder(), "a day");
            using (ProgramRun run = start(inp))
            {
                Assert.Equal(213, ProgramRun.ErrorOf(run.NextMsg(2)));
            }
        }
    }
}
