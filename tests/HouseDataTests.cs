using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static BriroVia.Tests.ScreenText;

namespace BriroVia.Tests
{
    /// <summary>
    /// What the house data gives four jobs: the holders of room 900 let their top item be taken out, the
    /// beachball of the classroom hits with its sound, the ATM of the hall gives its card, and the room at column 202,
    /// row 99 opens when the remembered room is not in the house.
    /// </summary>
    public class HouseDataTests
    {
        static bool OnTheFloor(List<string> screen, string image, int x)
        {
            return screen.Any(l => l.Contains("\"" + image + "\"") && System.Math.Abs(Box(l).X - x) <= 5 && Box(l).Y > 700);
        }

        // ObjectView: a holder with a sound is touchable, so HitTestWithRadius finds the item on top of it that its
        // Holders rule (Cupstack, Coneholder, Platestack, Forkstack) made touchable.
        [Fact]
        public void TheTopItemOfEachHolderIsTakenOutThenTheNextCup()
        {
            var run = new HostRun().Run("sleep 3\ndrag 328 296 500 700\nwait 1\ndrag 328 300 600 700\nwait 1\n" +
                "drag 254 213 700 700\nwait 1\ndrag 168 196 800 700\nwait 1\ndrag 86 219 900 700\nwait 1\nshow\n",
                "--extra", "launchData=room/90/0/0");
            Assert.Equal(0, run.ExitCode);
            List<string> screen = run.LastScreen;
            Assert.True(OnTheFloor(screen, "i9_cup.png", 500) && OnTheFloor(screen, "i9_cup.png", 600));
            Assert.DoesNotContain(screen, l => l.Contains("\"i9_cup.png\" at (328,"));
            Assert.True(OnTheFloor(screen, "i9_cone.png", 700) && OnTheFloor(screen, "i9_plate.png", 800) && OnTheFloor(screen, "i9_fork.png", 900));
        }

        // Animations.Snowball: where the thrown beachball hits, it plays its sound at the volume of its speed (the
        // release played it at 1.00), shows its dust particles, and a second later it is gone.
        [Fact]
        public void AThrownBeachballHitsWithItsSoundAndParticlesAndGoes()
        {
            string frames = string.Concat(Enumerable.Repeat("wait 0.25\nshow\n", 12));
            var run = new HostRun().Run("sleep 3\ntap 824 568\ndrag 685 705 800 400\n" + frames);
            Assert.Equal(0, run.ExitCode);
            List<string> hit = run.Screens.First(s => s.Any(l => l.Contains("FadeParticle")));
            Assert.Contains(hit, l => Regex.IsMatch(l, "^sound: SoundEffectInstance playing .* volume 0\\.\\d\\d$"));
            Assert.DoesNotContain(run.LastScreen, l => l.Contains("\"beachball.png\""));
        }

        // Animations.UpdateAtm: taps 1-5 count on the ATM's label, the 6th copies the card the ATM holds in
        // get_atm_card and brings it out of the ATM.
        [Fact]
        public void TheSixthTapOnTheAtmGivesTheCard()
        {
            string tap = "tap 90 380\nwait 0.3\n";
            var run = new HostRun().Run("sleep 3\n" + string.Concat(Enumerable.Repeat(tap, 5)) + "show\n" + tap + "wait 3\nshow\n",
                "--extra", "launchData=room/56/0/0");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains(run.Screens[0], l => l.Contains("CCLabel \"VIS\""));
            Assert.Single(run.Screens[0], l => l.Contains("\"atm_card.png\""));
            Assert.Contains(run.LastScreen, l => l.Contains("\"atm_card.png\" at (139,388)"));
            Assert.Contains(run.LastScreen, l => l.Contains("CCLabel \"Thank you!\""));
        }

        // GameLayer.ResetStoredViews: a link to a room that is not in the house opens the room at (202, 99), and so
        // does the next start.
        [Fact]
        public void ARoomNotInTheHouseOpensTheFallbackRoomNowAndAtTheNextStart()
        {
            var link = new HostRun().Run("sleep 3\nwait 1\nshow\n", "--extra", "launchData=room/9/9/0");
            Assert.Equal(0, link.ExitCode);
            Assert.Contains(Room(link.LastScreen), l => l.Contains("\"fallback.png\" at (512,384) size 1024x768"));
            var next = new HostRun(link.DataDir).Run("sleep 3\ntap 824 568\nwait 2\nshow\n");
            Assert.Equal(0, next.ExitCode);
            Assert.Contains(Room(next.LastScreen), l => l.Contains("\"fallback.png\" at (512,384) size 1024x768"));
        }
    }
}
