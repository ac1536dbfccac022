using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Stubs.Hosting;
using Xunit;

namespace BriroVia.Tests
{
    /// <summary>The classes of the older version (AndroidActivity, BriroViaAppDelegate, StageLayer, SetupActivity).</summary>
    public class OlderVersionTests
    {
        const string OlderLauncher = "BriroVia.AndroidActivity";

        [Fact]
        public void AndroidActivityStartsToItsTitleScreenAndPlayEntersTheHouse()
        {
            var run = new HostRun().Run("wait 3\nshow\ntap 824 568\nwait 2\nshow\n", "--activity", OlderLauncher);
            Assert.Equal(0, run.ExitCode);
            var title = run.Screens[0];
            Assert.Equal("  StageLayer at (512,-384) size 1024x768", title[1]);
            Assert.Contains(title, l => l.Contains("RotatedSprite \"title_bg.png\" at (512,384) size 1024x768"));
            Assert.Contains(title, l => l.Contains("RotatedSprite \"play_button.png\" at (824,568)"));
            // Play (StageLayer routes the touch to the button) zooms the house in: the start room fills the screen.
            var house = run.Screens[1];
            Assert.Contains(house, l => l.Contains("RotatedSprite \"classroom.png\" at (512,384) size 1024x768"));
            Assert.DoesNotContain(house, l => l.Contains("\"title_bg.png\""));
        }

        [Fact]
        public void BackInTheOlderLauncherReturnsToTheTitleThenLeavesTheApp()
        {
            var run = new HostRun().Run("wait 3\ntap 824 568\nwait 2\nback\nwait 1\nshow\nback\nwait 1\nshow\n",
                "--activity", OlderLauncher);
            Assert.Equal(0, run.ExitCode);
            var headers = run.Output.Split('\n').Where(l => l.StartsWith("--- screen")).ToList();
            // The first Back (in the house) brings the title screen back; the second (on the title) leaves the app.
            Assert.Contains(run.Screens[0], l => l.Contains("\"title_bg.png\""));
            Assert.DoesNotContain("(app in background)", headers[0]);
            Assert.Contains("(app in background)", headers[1]);
            Assert.Contains("ApplicationDidEnterBackground", File.ReadAllText(Path.Combine(run.DataDir, "cache", "log.txt")));
        }

        [Fact]
        public void SetupActivityAnswersTheSetupIntentWithOk()
        {
            Paths.DataDir = Path.Combine(Path.GetTempPath(), "briroVia-test-" + Guid.NewGuid().ToString("N"));
            Device.App = typeof(SetupActivity).Assembly;
            // What a sibling app's setup request carries (BriroViaAppDelegate.ApplicationDidBecomeActive builds it):
            // the apps still to set up, then the one to return to.
            var intent = new Intent();
            intent.PutExtra("launchData", "setup/com.brirovia.school");
            Device.Launch("BriroVia.SetupActivity", intent);
            Assert.Null(Device.Current);
            Assert.Equal(Result.Ok, Device.LastResult);
            Assert.Equal("Result to be returned....", Device.LastResultData.DataString);
        }
    }
}
