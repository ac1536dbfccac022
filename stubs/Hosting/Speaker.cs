// Stand-in support: the device's audio output as the host shows it. The media stand-ins (MediaPlayer, SoundPool,
// MonoGame's SoundEffectInstance) report here what they would be playing; `show` lists the players that are
// playing or paused. Not an imitation of any library.
using System;
using System.Collections.Generic;

namespace Stubs.Hosting
{
    public static class Speaker
    {
        private static readonly List<Func<string>> players = new List<Func<string>>();

        // One line for each player that plays or is paused, in the order they were made:
        //   <kind> "<source>" playing|paused <position>/<duration> s volume <v>[ looping]
        public static IReadOnlyList<string> Sounds
        {
            get
            {
                var lines = new List<string>();
                lock (players)
                {
                    players.RemoveAll(describe => describe == null);
                    for (int i = players.Count - 1; i >= 0; i--)
                    {
                        string line = players[i]();
                        if (line == Gone)
                        {
                            players.RemoveAt(i);
                        }
                        else if (line != null)
                        {
                            lines.InsertRange(0, line.Split('\n'));
                        }
                    }
                }
                return lines;
            }
        }

        // What a describer answers once its player is collected.
        internal const string Gone = "\0";

        // Registers a player without keeping it alive: describe answers its line (or lines), or null while it is silent.
        internal static void Add<T>(T player, Func<T, string> describe) where T : class
        {
            var weak = new WeakReference<T>(player);
            lock (players)
            {
                players.Add(() =>
                {
                    T target;
                    return weak.TryGetTarget(out target) ? describe(target) : Gone;
                });
            }
        }

        // A file a player reads, as the host knows it: an asset by its name, a file of the app's data folder from there.
        internal static string Source(string path)
        {
            if (path == null)
            {
                return null;
            }
            string full = System.IO.Path.GetFullPath(path);
            foreach (string root in new[] { Paths.AssetsDir, Paths.DataDir })
            {
                if (root != null && full.StartsWith(System.IO.Path.GetFullPath(root).TrimEnd('/') + "/"))
                {
                    return System.IO.Path.GetRelativePath(root, full).Replace('\\', '/');
                }
            }
            return System.IO.Path.GetFileName(full);
        }

        internal static string Line(string kind, string source, bool playing, double position, double duration, float volume, bool looping)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1} {2} {3:0.00}/{4:0.00} s volume {5:0.00}{6}",
                kind, source == null ? "" : " \"" + source + "\"", playing ? "playing" : "paused", position, duration, volume, looping ? " looping" : "");
        }
    }
}
