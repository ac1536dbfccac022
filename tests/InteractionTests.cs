using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static BriroVia.Tests.ScreenText;

namespace BriroVia.Tests
{
    /// <summary>
    /// Interactions between objects and dressing up, through the host, on the house data's rooms
    /// of columns 80..86. A dragged object under 100 high rides 45 above the finger.
    /// </summary>
    public class InteractionTests
    {
        const string Play = "wait 2\ntap 824 568\nwait 2\n";

        static int Indent(string line) => line.Length - line.TrimStart().Length;

        // The drawn line (sprite) of the object that holds the object drawn by the line containing `what`: the
        // sprite of the view two levels up, or the room's background when the object stands in the room.
        static string Holder(List<string> room, string what)
        {
            int i = room.FindIndex(l => l.Contains(what));
            Assert.True(i >= 0, what);
            int holder = i;
            while (Indent(room[holder]) != Indent(room[i]) - 4)
            {
                holder--;
            }
            for (int j = holder + 1; j < room.Count && Indent(room[j]) > Indent(room[holder]); j++)
            {
                if (Indent(room[j]) == Indent(room[holder]) + 2 && room[j].TrimStart().StartsWith("RotatedSprite"))
                {
                    return room[j].Trim();
                }
            }
            return null;
        }

        // Eat, Pour and Hold_on_tray, each picked from an object's rules by the drop and called by name.
        [Fact]
        public void DroppingOneObjectOnAnotherRunsTheirInteraction()
        {
            var run = new HostRun().StartIn(81, 0).Run(Play + "drag 80 650 445 620\nwait 1\ndrag 265 735 610 635\nwait 1\n" +
                "drag 335 735 820 700\nwait 1\nshow\n");
            Assert.Equal(0, run.ExitCode);
            List<string> room = Room(run.LastScreen);
            // the boy's mouth on the apple: a bite; the cup at the orange juice's spout: orange juice
            Assert.Contains(room, l => l.Contains("\"apple8_bite_1.png\" at (445,585)"));
            Assert.Contains(room, l => l.Contains("\"cup8_orange.png\" at (610,575)"));
            // the donut on the tray
            Assert.StartsWith("RotatedSprite \"tray8.png\"", Holder(room, "\"donut8.png\""));
        }

        // The boy eats the apple, is taken away and brought back to it 5 s later (by the clock) to eat again: a bite
        // takes 30 from his hunger (100 at first), which grows a point a second in between; the house saved as the app
        // leaves keeps it.
        [Fact]
        public void HungerGrowsAPointASecondBetweenTwoBites()
        {
            var run = new HostRun().StartIn(81, 0).Run(Play + "drag 80 650 445 620\nwait 1\ndrag 445 700 150 700\nwait 1\nsleep 5\n" +
                "drag 150 700 445 670\nwait 1\nsleep 16\nback\nwait 1\nback\nwait 1\n");
            Assert.Equal(0, run.ExitCode);
            string save;
            using (var reader = new StreamReader(new GZipStream(File.OpenRead(Path.Combine(run.DataDir, "files", "savegame", "Content.dmp")),
                CompressionMode.Decompress)))
            {
                save = reader.ReadToEnd();
            }
            string hunger = Regex.Match(save, @"<key>hunger</key>\s*<real>([\d.]+)</real>").Groups[1].Value;
            Assert.InRange(double.Parse(hunger, CultureInfo.InvariantCulture), 45, 50);
        }

        // TryOn while the T-shirt passes over the girl and TryOn_stop after; Wear on the drop; a hat in her hat slot
        // and taken off again; a lollipop in her right hand; she sits on the chair.
        [Fact]
        public void APersonTriesOnWearsHoldsAndSits()
        {
            const string girl = "size 80x200";
            var run = new HostRun().StartIn(80, 0).Run(Play + "drag 530 725 100 715\nwait 1\nshow\n" +
                "drag 100 725 240 710\nwait 1\ndrag 640 735 240 635\nwait 1\nshow\n" +
                "drag 240 560 600 700\nwait 1\ndrag 790 725 270 720\nwait 1\ndrag 240 650 445 620\nwait 1\nshow\n");
            Assert.Equal(0, run.ExitCode);
            List<string> passed = Room(run.Screens[0]);
            Assert.Contains(passed, l => l.Contains("\"tshirt.png\" at (100,725) size 60x50 z=-1") && !l.Contains("opacity"));

            List<string> dressed = Room(run.Screens[1]);
            Assert.DoesNotContain(dressed, l => l.Contains("\"tshirt.png\""));
            Assert.Contains(girl, Holder(dressed, "\"hat.png\" at (240,560)"));

            List<string> seated = Room(run.Screens[2]);
            Assert.StartsWith("RotatedSprite \"i8dress.png\"", Holder(seated, "\"hat.png\" at (600,735)"));
            Assert.Contains(girl, Holder(seated, "\"lollipop.png\""));
            Assert.StartsWith("RotatedSprite \"chair.png\"", Holder(seated, girl));
        }

        // A rule dragged over (moving) runs while the mop passes over the footprint, each time wiping a little.
        [Fact]
        public void AMovingRuleRunsWhileOneObjectIsDraggedOverAnother()
        {
            var run = new HostRun().StartIn(82, 0).Run(Play + "drag 710 690 540 690\nwait 1\nshow\n");
            Assert.Equal(0, run.ExitCode);
            string footprint = Room(run.LastScreen).Single(l => l.Contains("\"footprint8.png\""));
            Assert.Matches(@"opacity=2[0-4]\d$", footprint);
        }

        // check_position_state / check_state: the towel must still overlap in the folded state, so one dropped at the
        // edge lands as an ordinary drop; a rule whose action names no method does nothing.
        [Fact]
        public void RulesCheckThePositionStateAndAMissingMethodLeavesAnOrdinaryDrop()
        {
            var run = new HostRun().StartIn(86, 0).Run(Play + "drag 345 740 200 655\nwait 1\ndrag 375 740 312 655\nwait 1\n" +
                "drag 645 740 500 655\nwait 1\ndrag 675 740 612 655\nwait 1\ndrag 955 740 800 655\nwait 1\nshow\n");
            Assert.Equal(0, run.ExitCode);
            List<string> room = Room(run.LastScreen);
            Assert.StartsWith("RotatedSprite \"shelfbox8.png\"", Holder(room, "\"towel1.png\""));
            Assert.StartsWith("RotatedSprite \"trunk8.png\"", Holder(room, "\"towel3.png\""));
            Assert.Contains(room, l => l.Contains("\"towel2.png\" at (312,740)"));
            Assert.Contains(room, l => l.Contains("\"towel4.png\" at (612,740)"));
            Assert.Contains(room, l => l.Contains("\"towel5.png\" at (800,740)"));
            foreach (string towel in new[] { "towel2", "towel4", "towel5" })
            {
                Assert.StartsWith("RotatedSprite \"i8rules.png\"", Holder(room, "\"" + towel + ".png\""));
            }
        }
    }
}
