using System.Linq;
using Xunit;
using static BriroVia.Tests.ScreenText;

namespace BriroVia.Tests
{
    /// <summary>
    /// Coming back to the app from the launcher (the activity resumes, the game comes to the foreground and
    /// each delegate undoes what leaving did), and a drag that takes its time (the fork picks food from the pot).
    /// </summary>
    public class ForegroundAndSlowDragTests
    {
        const string Play = "wait 2\ntap 824 568\nwait 2\n";

        // The house room below the corridor belongs to a sibling app: entering it empties the house and pauses the
        // animations (GameLayer.BeginSelection), and only the return to the foreground undoes that.
        [Fact]
        public void ComingBackAfterLeavingForASiblingRoomBringsTheHouseBack()
        {
            var run = new HostRun().Run(Play + "tap 30 300\nwait 2\ntap 512 749\nwait 2\nback\nwait 1\nback\nwait 1\nshow\n" +
                "launch\nwait 2\nshow\n" + Play + "show\n");
            Assert.Equal(0, run.ExitCode);
            var headers = run.Output.Split('\n').Where(l => l.StartsWith("--- screen")).ToList();
            Assert.Contains("(app in background)", headers[0]);
            Assert.DoesNotContain("(app in background)", headers[1]);
            Assert.Contains(run.Screens[1], l => l.Contains("\"play_button.png\""));
            Assert.Contains(run.Screens[2], l => l.Contains("RotatedSprite \"corridor.png\" at (512,384) size 1024x768"));
            Assert.Contains("ApplicationWillEnterForeground", AppLog(run));
        }

        [Fact]
        public void TheOlderDelegateAsksTheSiblingAppsWhenTheAppComesBack()
        {
            var run = new HostRun().Run("wait 3\nback\nwait 1\nlaunch\nwait 2\ntap 824 568\nwait 2\nshow\n",
                "--activity", "BriroVia.AndroidActivity");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains(run.LastScreen, l => l.Contains("RotatedSprite \"classroom.png\" at (512,384) size 1024x768"));
            string log = AppLog(run);
            Assert.Contains("applicationDidBecomeActive", log);
            Assert.Contains("Looping mybriroviahospital", log);
        }

        // Fork_meal fires after more than a second of slow movement over the meal: the fork then holds a bite of it
        // (pasta, noodles or vegetables, at random).
        [Fact]
        public void ASlowDragOfTheForkOverThePotPicksABite()
        {
            var run = new HostRun().Run("wait 2\ndrag 725 700 250 580\nwait 1\ndrag 250 650 250 740 2\nwait 1\nshow\n",
                "--extra", "launchData=room/81/0/0");
            Assert.Equal(0, run.ExitCode);
            string meal = run.LastScreen.Single(l => l.Contains("\"meal_"));
            Assert.Equal(Image(run.LastScreen, "fork8.png").X, Box(meal).X);
        }
    }
}
