using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static BriroVia.Tests.ScreenText;

namespace BriroVia.Tests
{
    /// <summary>
    /// Object animations through the host, on the house data's objects (rooms of
    /// columns 50-59): the lift, the animations run once, every frame and on a tap, and the rules of the per-frame
    /// queue (inactive rooms skipped, a failing animation reported while the others go on).
    /// </summary>
    public class AnimationTests
    {
        const string Play = "wait 2\ntap 824 568\nwait 2\n";

        // The pictures an object showed on several screens (its images have that prefix).
        static HashSet<string> Pictures(HostRun run, string prefix)
        {
            return new HashSet<string>(run.Screens.SelectMany(s => s).Select(l => Regex.Match(l, "\"(" + prefix + "[^\"]*)\""))
                .Where(m => m.Success).Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void TheLiftCarriesWhatStandsInItsCabToTheOtherFloor()
        {
            // on floor 1 (column 51) a call fetches the lift from floor 0 with the box in its cab; the doors open (the
            // door animation times itself by the clock: sleep); then the cab's button takes the lift, the box and the
            // player down to floor 0
            var run = new HostRun().StartIn(51, 0).Run(Play + "show\ntap 700 430\nsleep 8\nshow\ntap 615 440\nwait 6\nshow\n");
            Assert.Equal(0, run.ExitCode);
            Assert.DoesNotContain(run.Screens[0], l => l.Contains("\"lift_box.png\""));
            Assert.Equal((460, 520), (Image(run.Screens[0], "lift_door_left.png").X, Image(run.Screens[0], "lift_door_left.png").Y));
            List<string> arrived = run.Screens[1];
            Assert.Contains(arrived, l => l.Contains("\"i5_lift1.png\""));
            Assert.Equal((520, 700, 80, 100), Image(arrived, "lift_box.png"));
            Assert.True(Image(arrived, "lift_door_left.png").X < 360);
            Assert.True(Image(arrived, "lift_door_right.png").X > 680);
            List<string> down = run.Screens[2];
            Assert.Contains(down, l => l.Contains("\"i5_lift0.png\""));
            Assert.Equal((520, 700, 80, 100), Image(down, "lift_box.png"));
        }

        [Fact]
        public void AnimationsRunOnceOnTheFirstDrawEveryFrameAndOnATap()
        {
            // the hall (column 56): the cash machine's label and the light switch's light level are set up once, the
            // flag changes its picture every 16 frames, a tap counts on the cash machine and tilts the stage's lever
            var run = new HostRun().StartIn(56, 0).Run(Play + "show\nwait 0.1\nshow\nwait 0.1\nshow\nwait 0.1\nshow\n" +
                "wait 0.1\nshow\ntap 90 380\ntap 530 240\nwait 0.1\nshow\n");
            Assert.Equal(0, run.ExitCode);
            List<string> first = run.Screens[0];
            Assert.True(first.Any(l => l.Contains("CCLabel \"245 €\"")), string.Join("\n", first));
            Assert.DoesNotContain(first, l => l.Contains("\"light_level.png\""));
            Assert.True(Pictures(run, "flag_").Count >= 2, run.Output);
            List<string> tapped = run.Screens.Last();
            Assert.True(tapped.Any(l => l.Contains("CCLabel \"1Q\"")), string.Join("\n", tapped));
            Assert.Contains(" rot=", ViewOf(tapped, "stage_lever.png"));
        }

        [Fact]
        public void TheQueueSkipsTheAnimationsOfRoomsNotShown()
        {
            // the oven bakes its pizza 2 a frame up to 1000 (8.3 s) while the kitchen (column 54) is shown: away in the
            // clinic for 8 s it stays raw, back in the kitchen it gets done
            var run = new HostRun().StartIn(54, 0).Run(Play + "show\ntap 994 300\nwait 8\ntap 30 300\nwait 1\nshow\nwait 6\nshow\n");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains(run.Screens[0], l => l.Contains("\"pizza_raw.png\""));
            Assert.Contains(run.Screens[1], l => l.Contains("\"i5_kitchen.png\""));
            Assert.Contains(run.Screens[1], l => l.Contains("\"pizza_raw.png\""));
            Assert.Contains(run.Screens[2], l => l.Contains("\"pizza.png\""));
        }

        [Fact]
        public void AFailingAnimationIsReportedAndTheOthersGoOn()
        {
            // in room i5_faults (column 59) Lift_doors fails (no lift controller): on the first draw the failure goes
            // to AppCenter with the animation's name, the sign drawn after it is still turned round; every frame it
            // fails before the flag in the queue, and the flag still changes its picture
            var run = new HostRun().StartIn(59, 0).Run(Play + "show\nwait 0.1\nshow\nwait 0.1\nshow\nwait 0.1\nshow\nwait 0.1\nshow\n");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains("appcenter: error System.ArgumentNullException", run.Log);
            Assert.Contains("{animation=lift_doors}", run.Log);
            Assert.Contains(" scale=-1,1", ViewOf(run.Screens[0], "sign.png"));
            Assert.True(Pictures(run, "flag_").Count >= 2);
        }
    }
}
