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
        /// <summary>Environment variables of the host process (e.g. http_proxy, for the app's network calls).</summary>
        public Dictionary<string, string> Environment { get; } = new Dictionary<string, string>();

        public HostRun(string dataDir = null)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "briroVia-test-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>A copy of the build output, for a run on changed assets (its HostDir).</summary>
        public static string CopyHost()
        {
            string dir = Path.Combine(Path.GetTempPath(), "briroVia-host-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(dir, Path.GetRelativePath(AppContext.BaseDirectory, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            return dir;
        }

        /// <summary>
        /// Makes the next start open the room at that column and row of the house, as the app does with the room it
        /// remembers in its preferences from the last run.
        /// </summary>
        public HostRun StartIn(int column, int row)
        {
            string prefs = Path.Combine(DataDir, "shared_prefs");
            Directory.CreateDirectory(prefs);
            File.WriteAllText(Path.Combine(prefs, "settings.xml"),
                "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\n<map>\n" +
                "  <int name=\"roomleft\" value=\"" + column + "\" />\n" +
                "  <int name=\"roomup\" value=\"" + row + "\" />\n" +
                "  <int name=\"roomoffset\" value=\"0\" />\n</map>\n");
            return this;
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
            foreach (KeyValuePair<string, string> variable in Environment)
            {
                info.Environment[variable.Key] = variable.Value;
            }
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
