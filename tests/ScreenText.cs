using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace BriroVia.Tests
{
    /// <summary>Reading the host's screen text and the app's log, for the tests of several jobs.</summary>
    internal static class ScreenText
    {
        // The centre and size of a screen line ("... at (x,y) size wxh ...").
        public static (int X, int Y, int W, int H) Box(string line)
        {
            Match m = Regex.Match(line, @"at \((-?\d+),(-?\d+)\) size (\d+)x(\d+)");
            Assert.True(m.Success, line);
            int[] n = Enumerable.Range(1, 4).Select(i => int.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
            return (n[0], n[1], n[2], n[3]);
        }

        public static (int X, int Y, int W, int H) Image(List<string> screen, string image)
        {
            return Box(screen.Single(l => l.Contains("\"" + image + "\"")));
        }

        // How many pixels are not black in the picture (a render texture) of the screen line that has this text.
        public static int Lit(List<string> screen, string line)
        {
            return int.Parse(Regex.Match(screen.Single(l => l.Contains(line)), @" lit=(\d+)").Groups[1].Value, CultureInfo.InvariantCulture);
        }

        // The lines of the room shown (the PlayfieldLayer and what it holds, up to the people bar).
        public static List<string> Room(List<string> screen)
        {
            return screen.SkipWhile(l => !l.Contains("PlayfieldLayer")).TakeWhile(l => !l.Contains("RoomLayer")).ToList();
        }

        // The line of the view that holds an image (the line before the image's).
        public static string ViewOf(List<string> screen, string image)
        {
            return screen[screen.FindIndex(l => l.Contains("\"" + image + "\"")) - 1];
        }

        // The app's own log of the run (or its previous one, Log.txt), in the data folder.
        public static string AppLog(HostRun run, string name = "log.txt")
        {
            return File.ReadAllText(Path.Combine(run.DataDir, "cache", name));
        }
    }
}
