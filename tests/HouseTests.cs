using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Claunia.PropertyList;
using Dictionaries;
using Serialization;
using Xunit;

namespace BriroVia.Tests
{
    /// <summary>The house data, the plist library, loading; Play enters the first room; the parent button.</summary>
    public class HouseTests
    {
        const string Play = "tap 824 568\nwait 2\n";
        const string Parent = "974 50";

        static readonly string HouseFile = Path.Combine(AppContext.BaseDirectory, "Assets", "house.plist");

        // The start room of the data (column 0, row 0) and the screen line of an object of it: the image centred
        // on x + w/2, y + h/2 (x, y is the object's top left corner, as DHObject.CompleteInit reads it).
        static NSDictionary StartRoom()
        {
            var house = (NSDictionary)PropertyListParser.Parse(HouseFile);
            return ((NSArray)house["rooms"]).OfType<NSDictionary>()
                .Single(r => ((NSNumber)r["column"]).ToInt() == 0 && ((NSNumber)r["row"]).ToInt() == 0);
        }

        static string Placed(NSDictionary o)
        {
            Func<string, double> n = k => ((NSNumber)o[k]).ToDouble();
            return string.Format(CultureInfo.InvariantCulture, "\"{0}\" at ({1},{2}) size {3}x{4}", o["image"],
                Math.Round(n("x") + n("w") / 2), Math.Round(n("y") + n("h") / 2), n("w"), n("h"));
        }

        static NSDictionary Cup() =>
            ((NSArray)StartRoom()["objects"]).OfType<NSDictionary>().Single(o => o["name"].ToString() == "cup");

        [Fact]
        public void PlayShowsTheStartRoomWithTheObjectsOfTheHouseData()
        {
            var run = new HostRun().Run("wait 2\n" + Play + "show\n");
            Assert.Equal(0, run.ExitCode);
            NSDictionary room = StartRoom();
            Assert.Contains(run.LastScreen, l => l.Contains("\"" + room["image"] + "\" at (512,384) size 1024x768"));
            foreach (NSDictionary o in ((NSArray)room["objects"]).OfType<NSDictionary>())
            {
                Assert.Contains(run.LastScreen, l => l.Contains(Placed(o)));
            }
        }

        // The asset read as HouseLoader reads it, written as SaveCacheFile writes a save (DbgDump) and read back as
        // RestoreHouseFromDiff reads one: the same text again, and plist-cil finds the same content in it.
        [Fact]
        public void ThePlistLibraryWritesBackTheHouseWithTheSameContent()
        {
            byte[] asset = File.ReadAllBytes(HouseFile);
            string dump = ((PropertyBag)Serializer.Deserialize(new MemoryStream(asset))).DbgDump();
            byte[] saved = Encoding.ASCII.GetBytes(dump);
            // (plist-cil reads a whole number written as a real in the GNUstep text form, <*R1024>, as an integer: that
            // is all that may change)
            Func<string, string> wholeRealsAsIntegers = text => Regex.Replace(Regex.Replace(text,
                @"<\*R(-?\d+)>", "<*I$1>"), @"<real>(-?\d+)</real>", "<integer>$1</integer>");
            Assert.Equal(wholeRealsAsIntegers(dump), wholeRealsAsIntegers(((PropertyBag)Serializer.ReadFromBytes(saved)).DbgDump()));
            Assert.Equal(wholeRealsAsIntegers(PropertyListParser.Parse(asset).ToXmlPropertyList()),
                wholeRealsAsIntegers(PropertyListParser.Parse(saved).ToXmlPropertyList()));
        }

        [Fact]
        public void HoldingTheParentButtonOverTenSecondsPutsAMovedObjectBack()
        {
            string cup = Placed(Cup());
            var match = Regex.Match(cup, @"at \((\d+),(\d+)\)");
            string from = match.Groups[1].Value + " " + match.Groups[2].Value;
            var run = new HostRun().Run("wait 2\n" + Play + "drag " + from + " 700 200\nwait 2\nshow\nback\nwait 2\n" +
                "hold " + Parent + " 11\nwait 3\nshow\n");
            Assert.Equal(0, run.ExitCode);
            Assert.DoesNotContain(run.Screens[0], l => l.Contains(cup));
            Assert.Contains(run.LastScreen, l => l.Contains(cup));
            Assert.Contains("Loading...", File.ReadAllText(Path.Combine(run.DataDir, "cache", "log.txt")));
        }

        // A press the length of the bar (about 2 s) and under 10 s resumes the game without a reset.
        [Fact]
        public void AShortParentPressResumesTheGame()
        {
            var run = new HostRun().Run("wait 2\n" + Play + "back\nwait 2\nhold " + Parent + " 3\nwait 2\nshow\n");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains(run.LastScreen, l => l.Contains(Placed(Cup())));
            Assert.DoesNotContain("Loading...", File.ReadAllText(Path.Combine(run.DataDir, "cache", "log.txt")));
        }

        // LoadHouseState: RestoreHouseFromDiff fails on the broken asset, the failure is logged and the loader falls
        // back to reading the asset itself (ResetPreferences, then Deserialize on the loader thread), which fails
        // the same way and, unhandled on that thread, ends the app.
        [Fact]
        public void ABrokenHouseAssetIsLoggedAndTheFallbackReadEndsTheApp()
        {
            string dir = HostRun.CopyHost();
            File.WriteAllText(Path.Combine(dir, "Assets", "house.plist"), "<plist><dict><key>rooms</key>");
            var run = new HostRun { HostDir = dir }.Run("wait 2\nshow\n");
            Directory.Delete(dir, true);
            string log = File.ReadAllText(Path.Combine(run.DataDir, "cache", "log.txt"));
            int failed = log.IndexOf("House load failed: ", StringComparison.Ordinal);
            Assert.True(failed >= 0);
            Assert.Contains("RestoreHouseFromDiff", log.Substring(failed));
            Assert.Contains("Reset preferences", log.Substring(failed));
            Assert.NotEqual(0, run.ExitCode);
            Assert.Matches(@"Unhandled exception[\s\S]*HouseLoader\.LoadHouseState", run.Log);
        }
    }
}
