using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static BriroVia.Tests.ScreenText;

namespace BriroVia.Tests
{
    /// <summary>
    /// Rooms and touches through the host, on the house data's objects: taps (doors, an
    /// action, a swing, a sound), drag and drop (surfaces, stacks, landing rules, pushing, the room edges), the arrows,
    /// entrances, the people bar, back, the notice dialog and a room of a sibling app.
    /// </summary>
    public class RoomTests
    {
        const string Play = "wait 2\ntap 824 568\nwait 2\n";
        const string Left = "tap 30 300\nwait 2\n";
        const string Right = "tap 994 300\nwait 2\n";

        // The room's background: its first image.
        static string Background(List<string> screen) => Room(screen).First(l => l.Contains("RotatedSprite \""));


        [Fact]
        public void TapOpensAndClosesDoorsRunsTheActionAndPlaysTheSoundAndAPullSwingsTheLamp()
        {
            var run = new HostRun().Run(Play + "tap 150 725\nshow\n" +
                "tap 60 220\ntap 250 80\ndrag 500 80 600 100\ntap 675 200\ntap 755 200\nwait 1\nshow\n" +
                "tap 258 220\nwait 1\nshow\n");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains(run.Screens[0], l => l.StartsWith("sound: SoundEffectInstance playing"));
            Assert.Contains("Load sfx: ball.bin", AppLog(run));
            List<string> tapped = run.Screens[1];
            // the cupboard's leaves swing open together ("class"), the second gate closes the first ("other_side")
            Assert.True(Image(tapped, "cupboard_l.png").W < 90);
            Assert.True(Image(tapped, "cupboard_r.png").W < 90);
            Assert.Equal((675, 200, 70, 200), Image(tapped, "gate_a.png"));
            Assert.True(Image(tapped, "gate_b.png").W < 70);
            Assert.Contains(tapped, l => l.Contains("\"lightbox_on.png\" at (250,80)"));
            // the lamp swings towards the finger that pulls it
            int lamp = tapped.FindIndex(l => l.Contains("\"lamp.png\""));
            Assert.Contains(" rot=55.01", tapped[lamp - 1]);
            // a tap on the open leaf closes both
            Assert.Equal((65, 220, 90, 200), Image(run.Screens[2], "cupboard_l.png"));
            Assert.Equal((155, 220, 90, 200), Image(run.Screens[2], "cupboard_r.png"));
        }

        [Fact]
        public void DragPutsAnObjectOnTheTableAndPushesTheBeachBall()
        {
            var run = new HostRun().Run(Play + "drag 150 725 660 725\nwait 2\nshow\ndrag 660 725 450 380\nwait 1\nshow\n");
            Assert.Equal(0, run.ExitCode);
            // dragged along the floor it hits the beach ball, which rolls away; the ball falls to the floor
            Assert.True(Image(run.Screens[0], "beachball.png").X > 700);
            Assert.Equal((660, 725), (Image(run.Screens[0], "ball.png").X, Image(run.Screens[0], "ball.png").Y));
            // dropped above the table it stands on the table's top (y 420)
            Assert.Equal((450, 395, 60, 50), Image(run.Screens[1], "ball.png"));
            // dragged upwards through the beach ball it throws the ball up and away
            run = new HostRun().Run(Play + "drag 150 767 760 700\nwait 0.1\nshow\n");
            Assert.True(Image(run.LastScreen, "beachball.png").X > 700);
        }

        // Room2.FindLanding: a stackable box lands on another; the pencil box's landing rule (return_pencil_test) lets
        // a brick fall through to the floor and takes the pencil, which Return_pencil then puts away.
        [Fact]
        public void LandingStacksAndFollowsTheSurfacesTestRule()
        {
            var run = new HostRun().Run(Play + Right + "drag 270 700 110 600\nwait 1\ndrag 610 730 550 420\nwait 1\nshow\n" +
                "drag 450 740 480 420\nwait 1\nshow\n");
            Assert.Equal(0, run.ExitCode);
            Assert.Equal((110, 600), (Image(run.Screens[0], "box2.png").X, Image(run.Screens[0], "box2.png").Y));
            Assert.Equal((550, 730), (Image(run.Screens[0], "brick.png").X, Image(run.Screens[0], "brick.png").Y));
            Assert.Contains(run.Screens[0], l => l.Contains("\"pencil.png\""));
            Assert.DoesNotContain(run.Screens[1], l => l.Contains("\"pencil.png\""));
        }

        // GameLayer.UpdateFrame: let go slowly at the right edge, the ball goes to the room on the right (the hall, at its
        // left side); thrown at the edge, it stays.
        [Fact]
        public void ASlowDropAtTheEdgeCarriesTheObjectIntoTheNextRoom()
        {
            var thrown = new HostRun().Run(Play + "drag 150 725 1020 725\nwait 2\nshow\n");
            Assert.Contains(thrown.LastScreen, l => l.Contains("\"classroom.png\""));
            Assert.Contains(thrown.LastScreen, l => l.Contains("\"ball.png\" at (1020,725)"));

            var carried = new HostRun().Run(Play + "drag 150 725 960 725\nwait 1\ndrag 960 725 1020 725\nwait 2\nshow\n");
            Assert.Equal(0, carried.ExitCode);
            List<string> room = Room(carried.LastScreen);
            Assert.Contains(room, l => l.Contains("\"hall.png\""));
            Assert.Contains(room, l => l.Contains("\"ball.png\" at (30,725)"));
        }

        [Fact]
        public void ArrowsScrollTheHallMoveBetweenRoomsAndARestartReturnsToTheLastRoom()
        {
            var run = new HostRun();
            run.Run(Play + Right + "show\n" + Right + "show\n" + Left + "show\n" + Left + "show\n" + Left + "show\n");
            Assert.Equal(0, run.ExitCode);
            string[] rooms = run.Screens.Select(Background).ToArray();
            Assert.Contains("\"hall.png\" at (1024,384)", rooms[0]);
            Assert.Contains("\"hall.png\" at (512,384)", rooms[1]);
            Assert.Contains("\"hall.png\" at (1024,384)", rooms[2]);
            Assert.Contains("\"classroom.png\" at (512,384)", rooms[3]);
            Assert.Contains("\"corridor.png\" at (512,384)", rooms[4]);

            run.Run(Play + "show\n");
            Assert.Contains("\"corridor.png\" at (512,384)", Background(run.LastScreen));
        }

        [Fact]
        public void APersonDroppedOnTheStairsGoesUpToTheArtRoom()
        {
            var run = new HostRun().Run(Play + Left + "drag 640 650 920 600\nwait 2\nshow\n");
            Assert.Equal(0, run.ExitCode);
            List<string> room = Room(run.LastScreen);
            Assert.Contains(room, l => l.Contains("\"artroom.png\""));
            Assert.Contains(room, l => l.Contains("RotatedSprite at") && l.Contains("size 80x200"));
        }

        [Fact]
        public void ThePeopleBarTurnsPagesHandsOutADollAndTakesItBack()
        {
            var run = new HostRun().Run(Play + "tap 1000 140\nwait 1\nshow\ntap 1000 140\nwait 1\n" +
                "tap 1000 140\nwait 1\ntap 1000 140\nwait 1\ntap 1000 140\nwait 1\ntap 1000 140\nwait 1\ntap 1000 140\nwait 1\n" +
                "tap 1000 140\nwait 1\ntap 1000 140\nwait 1\ntap 1000 140\nwait 1\nshow\n" +
                "drag 904 60 500 500\nwait 2\nshow\ndrag 500 650 800 100\nwait 2\nshow\n");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains(run.Screens[0], l => l.Contains("\"school.png\""));
            // after the last page the first again: the family, whose first doll stands at the right
            Assert.Contains(run.Screens[1], l => l.Contains("\"family.png\""));
            Assert.Contains(run.Screens[1], l => l.Contains("ObjectView at (904,60)"));
            // dragged out, the doll stands in the classroom; dragged back onto the bar, it is stored there again
            Assert.Contains(Room(run.Screens[2]), l => l.Contains("ObjectView at (500,650)"));
            Assert.DoesNotContain(Room(run.Screens[3]), l => l.Contains("ObjectView at (500,650)"));
            Assert.Contains(run.Screens[3], l => l.Contains("ObjectView at (904,60)"));
        }

        [Fact]
        public void BackInARoomReturnsToTheTitleAndOnTheTitleLeavesTheApp()
        {
            var run = new HostRun().Run(Play + "back\nwait 2\nshow\nback\nwait 1\nshow\n");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains(run.Screens[0], l => l.Contains("\"play_button.png\""));
            Assert.DoesNotContain(run.Screens[0], l => l.Contains("\"classroom.png\""));
            Assert.Contains("(app in background)", run.Output.Split('\n').Last(l => l.StartsWith("--- screen")));
        }

        // No sibling app is installed, so ResourceCache.IsFlagsValid holds and the title has no notice button; an
        // entrance in the state "install" shows the notice (Animations.Entrance, GameLayer.ShowAlertDialog).
        [Fact]
        public void TheNoticeDialogComesFromAnEntranceWaitingForItsApp()
        {
            var run = new HostRun().Run("wait 2\nshow\n" + "tap 824 568\nwait 2\n" + Left + "tap 180 430\nwait 1\nshow\nback\nshow\n");
            Assert.Equal(0, run.ExitCode);
            Assert.DoesNotContain(run.Screens[0], l => l.Contains("alert_button.png"));
            Assert.Contains(run.Screens[1], l => l.StartsWith("dialog: Update your BriroVia apps | "));
            Assert.DoesNotContain(run.Screens[2], l => l.StartsWith("dialog:"));
        }

        // The house app is not installed: its sign shows "closed", and its room (below the corridor) only clears the
        // house while the code asks the PackageManager for the app to launch.
        [Fact]
        public void ARoomOfASiblingAppThatIsNotInstalledLaunchesNothing()
        {
            var run = new HostRun().Run(Play + Left + "show\ntap 512 749\nwait 2\nshow\n");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains(run.Screens[0], l => l.Contains("\"arrow_house_closed.png\""));
            Assert.Contains("Launching com.brirovia with launch data room/-1/-1/0", AppLog(run));
            Assert.DoesNotContain(run.Screens[1], l => l.Contains("PlayfieldLayer"));
            Assert.DoesNotContain("(app in background)", run.Output);
        }
    }
}
