using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RunSWMM5.Tests
{
    /// <summary>
    /// Starts a program from the test's output folder, where RunSWMM5.exe and the stand-ins are
    /// copied, with MONO_IOMAP=all and an APPDATA folder of its own, and collects the lines it
    /// prints.
    /// </summary>
    internal sealed class ProgramRun : IDisposable
    {
        internal static readonly string ProgramFolder = AppContext.BaseDirectory;
        internal static readonly string Exe = Path.Combine(ProgramFolder, "RunSWMM5.exe");
        private const int Timeout = 60000;

        private readonly Process process;
        private bool endByKill;
        private readonly BlockingCollection<string> incoming = new BlockingCollection<string>();
        internal readonly List<string> Lines = new List<string>();

        private ProgramRun(string file, IEnumerable<string> args, string appData)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, string.Join(" ", args.Select(quote)))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = ProgramFolder
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["APPDATA"] = appData ?? NewFolder();
            process = Process.Start(info);
            new Thread(() => read(process.StandardOutput, "", true)) { IsBackground = true }.Start();
            new Thread(() => read(process.StandardError, "stderr: ", false)) { IsBackground = true }.Start();
        }

        private void read(StreamReader reader, string prefix, bool isOutput)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                incoming.Add(prefix + line);
            }
            if (isOutput)
            {
                incoming.CompleteAdding();
            }
        }

        /// <summary>Runs RunSWMM5.exe through the calling-program stand-in.</summary>
        internal static ProgramRun Host(params string[] args)
        {
            return new ProgramRun(Path.Combine(ProgramFolder, "host"), new[] { Exe }.Concat(args), null);
        }

        /// <summary>Runs a RunSWMM5.exe with mono, as the calling program starts it.</summary>
        internal static ProgramRun Mono(string exe, string appData, params string[] args)
        {
            return new ProgramRun("mono", new[] { exe }.Concat(args), appData);
        }

        /// <summary>Starts the run-server stand-in on a free port.</summary>
        internal static ProgramRun Server(out int port)
        {
            ProgramRun server = new ProgramRun(Path.Combine(ProgramFolder, "gridserver"), new[] { "0" }, null);
            port = int.Parse(server.Next(l => l.StartsWith("port ")).Substring(5));
            server.endByKill = true;
            return server;
        }

        internal static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "runswmm5-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Waits for the next line that matches, and fails with all lines seen if none comes.</summary>
        internal string Next(Func<string, bool> match)
        {
            string line;
            while (incoming.TryTake(out line, Timeout))
            {
                Lines.Add(line);
                if (match(line))
                {
                    return line;
                }
            }
            Assert.Fail("no matching line; got:\n" + string.Join("\n", Lines));
            return null;
        }

        /// <summary>Waits for the next Data message with this Msg.</summary>
        internal string NextMsg(int msg)
        {
            return Next(l => MsgOf(l) == msg);
        }

        /// <summary>Takes every line printed until now, without waiting.</summary>
        internal List<string> Drain()
        {
            string line;
            while (incoming.TryTake(out line))
            {
                Lines.Add(line);
            }
            return Lines;
        }

        internal void Send(string line)
        {
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        /// <summary>Waits for the end of the output and of the process, and returns all lines.</summary>
        internal List<string> WaitForExit()
        {
            Assert.True(process.WaitForExit(Timeout), "still running; got:\n" + string.Join("\n", Drain()));
            string line;
            while (!incoming.IsCompleted && incoming.TryTake(out line, Timeout))
            {
                Lines.Add(line);
            }
            return Drain();
        }

        internal static int MsgOf(string line)
        {
            Match m = Regex.Match(line, @"Msg=(-?\d+) ");
            return m.Success ? int.Parse(m.Groups[1].Value) : -1;
        }

        internal static long ErrorOf(string line)
        {
            return long.Parse(Regex.Match(line, @" Error=(-?\d+) ").Groups[1].Value);
        }

        private static string quote(string arg)
        {
            return arg.Contains(" ") ? "\"" + arg + "\"" : arg;
        }

        /// <summary>Lets a run end by itself, so that none outlives its test; the server is killed.</summary>
        public void Dispose()
        {
            if (endByKill || !process.WaitForExit(Timeout))
            {
                process.Kill();
            }
            process.Dispose();
        }
    }
}
