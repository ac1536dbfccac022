using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace BriroVia.Tests
{
    /// <summary>Runs the host program (as the README's run command does) on a script and keeps what it printed.</summary>
    public sealed class HostRun
    {
        public string Output { get; private set; }
        public string Log { get; private set; }
        public int ExitCode { get; private set; }
        public string DataDir { get; }
        /// <summary>The folder of the host program and the app's assets it runs with (the build output by default).</summary>
        public string HostDir { get; set; } = AppContext.BaseDirectory;

        public HostRun(string dataDir = null)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "briroVia-test-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>Starts the app (a launcher activity, or the default one) and runs the script lines.</summary>
        public HostRun Run(string script, params string[] args)
        {
            string host = Path.Combine(HostDir, "Host.dll");
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.ArgumentList.Add(host);
            info.ArgumentList.Add("--data");
            info.ArgumentList.Add(DataDir);
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            using (Process process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(script);
                process.StandardInput.Close();
                Output = process.StandardOutput.ReadToEnd();
                Log = error.Result;
                process.WaitForExit();
                ExitCode = process.ExitCode;
            }
            return this;
        }

        /// <summary>The screens printed by the script's `show` lines, in order; each is its list of lines.</summary>
        public List<List<string>> Screens
        {
            get
            {
                var screens = new List<List<string>>();
                List<string> current = null;
                foreach (string line in Output.Split('\n'))
                {
                    if (line.StartsWith("--- screen"))
                    {
                        current = new List<string>();
                    }
                    else if (line.StartsWith("--- end") && current != null)
                    {
                        screens.Add(current);
                        current = null;
                    }
                    else if (current != null)
                    {
                        current.Add(line);
                    }
                }
                return screens;
            }
        }

        public List<string> LastScreen => Screens.Last();
    }
}
