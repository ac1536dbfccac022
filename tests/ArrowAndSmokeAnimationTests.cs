using System.Collections.Generic;
using System.Linq;
using Xunit;
using static BriroVia.Tests.ScreenText;

namespace BriroVia.Tests
{
    /// <summary>
    /// More object animations, through the host on the house data's objects: the rules
    /// of these files that a job rests on and no other test covers (the arrows to the other locations and the
    /// stores' darkness, the smoke puffs).
    /// </summary>
    public class ArrowAndSmokeAnimationTests
    {
        const string Play = "wait 2\ntap 824 568\nwait 2\n";

        static bool Shows(List<string> screen, string image) => Room(screen).Any(l => l.Contains("\"" + image + "\""));

        // Only the school app (this one) is installed: its arrow is open, the others closed (the mall's always), the
        // ambulance goes (no hospital app) and the school bus stays. The stores' darkness is over the store until a tap
        // on the switch turns the store's lights on.
        [Fact]
        public void ArrowsOpenOnlyForInstalledAppsAndTheStoreLightsClearTheDarkness()
        {
            var run = new HostRun().StartIn(73, 0).Run(Play + "show\ntap 475 325\nwait 0.5\nshow\n");
            Assert.Equal(0, run.ExitCode);
            List<string> before = run.Screens[0];
            Assert.True(Shows(before, "i7_arrow_school_open.png"));
            foreach (string where in new[] { "house", "stores", "mall", "hospital" })
            {
                Assert.True(Shows(before, "i7_arrow_" + where + "_closed.png"), where);
            }
            Assert.False(Shows(before, "i7_ambulance.png"));
            Assert.True(Shows(before, "i7_schoolbus.png"));
            Assert.True(Shows(before, "i7_store_darkness.png"));
            Assert.False(Shows(run.Screens[1], "i7_store_darkness.png"));
        }

        // Opening a microwave door left on turns it off and lets out three smoke puffs (Animations.CreateSmokePuff):
        // they show the smoke image, see-through, and fade away (Animations.Smoke) within a few seconds.
        [Fact]
        public void SmokePuffsShowTheSmokeImageAndFadeAway()
        {
            var run = new HostRun().StartIn(70, 0).Run(Play + "show\ntap 640 365\nwait 0.3\nshow\nwait 3\nshow\n");
            Assert.Equal(0, run.ExitCode);
            List<List<string>> s = run.Screens;
            Assert.True(Shows(s[0], "i7_item_on.png"));
            Assert.False(Shows(s[0], "smoke.png"));
            Assert.True(Shows(s[1], "i7_Item.png"));
            List<string> puffs = Room(s[1]).Where(l => l.Contains("\"smoke.png\"")).ToList();
            Assert.Equal(3, puffs.Count);
            Assert.All(puffs, l => Assert.Contains(" opacity=", l));
            Assert.False(Shows(s[2], "smoke.png"));
        }
    }
}
