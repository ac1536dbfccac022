// The host: does Android's part and no more. It starts a launcher activity of the app through its lifecycle,
// runs the game's frames, delivers the touches and key presses of a script and prints what the screen shows.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Stubs.Hosting;

namespace Host
{
    public static class Program
    {
        const string Usage =
            "usage: Host [--activity NAME|ACTION] [--extra KEY=VALUE]... [--data DIR] [--mic FILE.wav] [--sdk N] [--wifi] [SCRIPT|-]\n" +
            "script lines: tap X Y | drag X1 Y1 X2 Y2 [SECONDS] | hold X Y SECONDS | wait SECONDS | sleep SECONDS | back | launch | show\n" +
            "(X Y are pixels of the 1024x768 window, origin top left)";

        public static int Main(string[] args)
        {
            string activity = "TalteVio.MainActivity";
            string script = "-";
            Android.Content.Intent intent = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--activity": activity = args[++i]; break;
                    case "--extra":
                        // a string extra of the started activity's intent, as another app or `am start --es` gives it
                        string[] extra = args[++i].Split('=', 2);
                        intent = intent ?? new Android.Content.Intent();
                        intent.PutExtra(extra[0], extra.Length > 1 ? extra[1] : "");
                        break;
                    case "--data": Paths.DataDir = Path.GetFullPath(args[++i]); break;
                    case "--mic": Device.MicrophoneWav = Path.GetFullPath(args[++i]); break;
                    case "--sdk": Device.SdkInt = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    case "--wifi": Device.WifiEnabled = true; break;
                    case "-h":
                    case "--help": Console.WriteLine(Usage); return 0;
                    default: script = args[i]; break;
                }
            }

            TextReader input = script == "-" ? Console.In : new StreamReader(script);
            Device.App = Assembly.Load("BriroVia");
            Device.Launch(activity, intent);
            Frames(1);
            Settle();

            string line;
            int lineNumber = 0;
            while ((line = input.ReadLine()) != null)
            {
                lineNumber++;
                string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }
                try
                {
                    Settle();
                    Run(words);
                }
                catch (FormatException)
                {
                    Console.WriteLine("line " + lineNumber + ": cannot read '" + line.Trim() + "'\n" + Usage);
                    Environment.Exit(2);
                }
            }
            Console.Out.Flush();
            // The app's worker threads are not ours to wait for: the run ends with the script.
            Environment.Exit(0);
            return 0;
        }

        static float Number(string word)
        {
            return float.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        static void Run(string[] w)
        {
            switch (w[0])
            {
                case "tap":
                    Engine.TouchBegan(1, Number(w[1]), Number(w[2]));
                    Frames(2);
                    Engine.TouchEnded(1, Number(w[1]), Number(w[2]));
                    Frames(2);
                    break;
                case "drag":
                    float x1 = Number(w[1]), y1 = Number(w[2]), x2 = Number(w[3]), y2 = Number(w[4]);
                    Engine.TouchBegan(1, x1, y1);
                    Frames(2);
                    int steps = w.Length > 5 ? Math.Max(1, (int)Math.Round(Number(w[5]) * 60f)) : 20;
                    // one step a frame, and as long for real: the app measures a drag's speed with the clock
                    PacedFrames(steps, i => Engine.TouchMoved(1, x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps));
                    Engine.TouchEnded(1, x2, y2);
                    Frames(2);
                    break;
                case "hold":
                    // the app times a press with the clock (DateTime.Now): the finger stays down that long for real
                    DateTime released = DateTime.UtcNow.AddSeconds(Number(w[3]));
                    Engine.TouchBegan(1, Number(w[1]), Number(w[2]));
                    Wait(Number(w[3]));
                    while (DateTime.UtcNow < released)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    Engine.TouchEnded(1, Number(w[1]), Number(w[2]));
                    Frames(2);
                    break;
                case "wait":
                    Wait(Number(w[1]));
                    break;
                case "sleep":
                    // as wait, but the frames keep pace with the clock: the app times some things with DateTime.Now
                    // (the 15 s between two saves of the house), and that much real time passes
                    PacedFrames((int)Math.Round(Number(w[1]) * 60f), null);
                    Settle();
                    break;
                case "back":
                    if (!Device.DismissDialog())
                    {
                        GamePadInput.Back = true;
                        Frames(2);
                        GamePadInput.Back = false;
                    }
                    Frames(2);
                    break;
                case "launch":
                    // the app's icon in the launcher: the running app comes to the front as it was, or starts anew
                    Device.Launch(Android.Content.Intent.ActionMain);
                    Frames(2);
                    break;
                case "show":
                    Console.WriteLine("--- screen at " + Engine.Time.ToString("0.00", CultureInfo.InvariantCulture) + " s" +
                        (Device.InBackground ? " (app in background)" : ""));
                    Console.Write(Engine.Screen());
                    foreach (string dialog in Device.Dialogs)
                    {
                        Console.WriteLine("dialog: " + dialog);
                    }
                    foreach (string sound in Speaker.Sounds)
                    {
                        Console.WriteLine("sound: " + sound);
                    }
                    if (Device.LastResult != Android.App.Result.Canceled || Device.LastResultData != null)
                    {
                        // what the last finished activity answered its caller (the host, for the activity it started)
                        Console.WriteLine("result: " + Device.LastResult + (Device.LastResultData != null ? " " + Device.LastResultData.DataString : ""));
                    }
                    Console.WriteLine("--- end");
                    break;
                default:
                    throw new FormatException();
            }
        }

        static void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60f);
            for (int done = 0; done < frames; done += 60)
            {
                Frames(Math.Min(60, frames - done));
                Settle();
            }
        }

        // The game's frames run as fast as the machine allows, but the app's own worker threads (the house loader,
        // the microphone, downloads) run in real time: before going on, let them finish what they are doing, that
        // is wait until the process uses (almost) no processor time while the frames stand still, and (where the
        // system tells) none of its other threads is waiting for a processor: on a busy machine a starved thread
        // uses no time either.
        static void Settle()
        {
            var process = System.Diagnostics.Process.GetCurrentProcess();
            var deadline = DateTime.UtcNow.AddSeconds(5);
            int quiet = 0;
            while (quiet < 2 && DateTime.UtcNow < deadline)
            {
                process.Refresh();
                TimeSpan before = process.TotalProcessorTime;
                System.Threading.Thread.Sleep(10);
                process.Refresh();
                quiet = process.TotalProcessorTime - before < TimeSpan.FromMilliseconds(2) && !OthersRunnable(process.Id) ? quiet + 1 : 0;
            }
        }

        // Linux: whether a thread of the process other than this (main) one is running or ready to run.
        static bool OthersRunnable(int pid)
        {
            try
            {
                foreach (string task in Directory.GetDirectories("/proc/self/task"))
                {
                    if (Path.GetFileName(task) == pid.ToString(CultureInfo.InvariantCulture))
                    {
                        continue;
                    }
                    string stat = File.ReadAllText(Path.Combine(task, "stat"));
                    if (stat.Substring(stat.LastIndexOf(')') + 2, 1) == "R")
                    {
                        return true;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return false;
        }

        // Frames at the pace of the clock, one each frame time of real time; step(i) comes before the i-th frame.
        static void PacedFrames(int count, Action<int> step)
        {
            DateTime start = DateTime.UtcNow;
            for (int i = 1; i <= count; i++)
            {
                while (DateTime.UtcNow < start.AddSeconds(i * Engine.FrameTime))
                {
                    System.Threading.Thread.Sleep(1);
                }
                step?.Invoke(i);
                Frames(1);
            }
        }

        static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Device.RunMainThreadQueue();
                Engine.Frame();
            }
        }
    }
}
