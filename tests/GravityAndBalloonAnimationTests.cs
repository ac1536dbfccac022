using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static BriroVia.Tests.ScreenText;

namespace BriroVia.Tests
{
    /// <summary>
    /// More object animations through the host, on the house data's objects (rooms of
    /// columns 60-64). AnimationTests cover the dispatch and the queue; here the rule of Animations.Gravity that the
    /// physics job rests on (a falling object bounces on a bounceable surface with the bounce sound and comes to rest
    /// on it), and the balloon tied to its weight (Animations.Balloon: its string, drawn in front of the weight).
    /// </summary>
    public class GravityAndBalloonAnimationTests
    {
        static int Number(string line, string pattern)
        {
            Match m = Regex.Match(line, pattern);
            Assert.True(m.Success, line);
            return int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void AFallingBallBouncesOnTheTrampolineWithItsSoundAndRestsOnItAndTheBalloonGetsItsString()
        {
            // the animations time themselves by the clock, so the run keeps pace with it (sleep). The balls' room
            // (column 60) is entered from the office on its right: its animations start when it is shown.
            string watch = string.Concat(Enumerable.Repeat("sleep 0.1\nshow\n", 30));
            var run = new HostRun().StartIn(61, 0).Run("sleep 3\ntap 824 568\nsleep 1\ntap 30 300\n" + watch);
            Assert.Equal(0, run.ExitCode);
            const string Y = @"at \(-?\d+,(-?\d+)\)";
            List<int> y = run.Screens.Select(s => Number(ViewOf(s, "i6_gravity_ball.png"), Y)).ToList();
            // it falls from the air, goes up again (a bounce), with the bounce sound (0.7 s), and ends on the
            // trampoline's top (560) rather than on the floor below it
            Assert.Contains(Enumerable.Range(1, y.Count - 1), i => y[i] < y[i - 1] - 20);
            Assert.Contains(run.Output.Split('\n'), l => l.StartsWith("sound: ") && l.Contains("/0.70 s"));
            Assert.Equal(530, y.Last());
            // the balloon has its string of six links, floats above the weight it is tied to, drawn in front of it
            List<string> last = run.LastScreen;
            string balloon = ViewOf(last, "i6_balloon.png"), weight = ViewOf(last, "i6_balloon_weight.png");
            Assert.Equal(6, last.Count(l => l.Contains("\"i6_balloon_link.png\"")));
            Assert.True(Number(balloon, Y) < Number(weight, Y));
            Assert.True(Number(balloon, @" z=(\d+)") > Number(weight, @" z=(\d+)"));
        }
    }
}
