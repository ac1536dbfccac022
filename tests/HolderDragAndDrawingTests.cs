using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace BriroVia.Tests
{
    /// <summary>
    /// Holders, custom drags, physics and drawing, through the host on the house data's rooms
    /// (columns 90-93: holders, custom drags, the board, physics).
    /// </summary>
    public class HolderDragAndDrawingTests
    {
        const string Play = "wait 2\ntap 824 568\nwait 2\n";
        const string Right = "tap 994 300\nwait 2\n";
        const string Left = "tap 30 300\nwait 2\n";

        // The centre of a screen line ("... at (x,y) ...").
        static (int X, int Y) At(string line)
        {
            Match m = Regex.Match(line, @"at \((-?\d+),(-?\d+)\)");
            Assert.True(m.Success, line);
            return (int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
        }

        static (int X, int Y) Image(List<string> screen, string image)
        {
            return At(screen.Single(l => l.Contains("\"" + image + "\"")));
        }

        // How many pixels of the board's drawing are not black (the sprite that shows its render texture; the people's
        // pictures are render textures too).
        const string Board = "size 400x300 lit=";

        static int Lit(List<string> screen) => ScreenText.Lit(screen, Board);

        // ObjectView.Hold -> Holders.<part>: the cup stack's landing rule (Return_cup) holds a dropped cup on the part
        // "cupstack", and Holders.Cupstack lines the cups up, upside down, 4 px above each other; a bag hung on the
        // hook (Holders.Baghook) runs its own holder key ("Holder": Holders.Schoolbag shrinks the book in it). A drawer
        // of a cabinet with a ghost_offset shows its pencil as a ghost in the room, where the pencil lies, and a drag
        // takes it out.
        [Fact]
        public void CupsDroppedOnTheStackLineUpAndADrawersGhostIsTakenOut()
        {
            var run = new HostRun().StartIn(90, 0).Run(Play + "show\ndrag 440 725 330 380\nwait 1\ndrag 540 725 335 370\nwait 1\n" +
                "drag 966 694 966 470\nwait 1\ndrag 790 428 600 600\nwait 1\nshow\n");
            Assert.Equal(0, run.ExitCode);
            List<string> before = run.Screens[0], after = run.Screens[1].Where(l => !l.Contains("FrameNode")).ToList();
            Assert.Equal(new[] { (328, 296), (328, 300) }, before.Where(l => l.Contains("\"i9_cup.png\" at (328")).Select(At).OrderBy(p => p.Y));
            Assert.Equal((790, 428), Image(before, "i9_pencil.png"));
            Assert.Equal(new[] { 288, 292, 296, 300 }, after.Where(l => l.Contains("\"i9_cup.png\"")).Select(At).Where(p => p.X == 328).Select(p => p.Y).OrderBy(y => y));
            int bag = after.FindIndex(l => l.Contains("\"i9_schoolbag.png\""));
            Assert.Contains("\"i9_baghook.png\"", after[bag - 2]);
            Assert.EndsWith(" scale=0.9", after[bag - 1]);
            Assert.EndsWith(" scale=0.68", after[bag + 1]);
            Assert.Equal(600, Image(after, "i9_pencil.png").X);
            Assert.True(Image(after, "i9_pencil.png").Y > 700);
        }

        // CustomDrags.DoDrag (key 10756, also at the touch's start): the trolley rolls along the floor, the
        // wheelchair turns its wheels by where it is, the syringe is held 25 px above the finger, a hanger slid along
        // its rail pushes the others along, the wheel turns with the finger, and the car driven off the road's right
        // end goes on in the next room, which opens (DragTouch).
        [Fact]
        public void CustomDragObjectsFollowTheirOwnDragRules()
        {
            var run = new HostRun().StartIn(91, 0).Run(Play + "drag 120 700 220 600\ndrag 310 680 410 680\ndrag 830 740 850 600\nshow\n" +
                "wait 1\ndrag 140 180 240 180\n" +
                "wait 1\ndrag 700 710 660 670\nwait 1\nshow\ndrag 940 720 930 740\nwait 1\ndrag 930 760 1060 760\nwait 2\nshow\n");
            Assert.Equal(0, run.ExitCode);
            List<string> dragged = run.Screens[0];
            Assert.Equal((220, 700), Image(dragged, "i9_trolley.png"));
            int wheel = dragged.FindIndex(l => l.Contains("\"i9_wheel_front.png\""));
            Assert.Contains(" rot=-50", dragged[wheel - 1]);
            (int X, int Y) syringe = Image(dragged, "i9_syringe.png");
            Assert.Equal(850, syringe.X);
            Assert.InRange(syringe.Y, 570, 580);
            Assert.Equal(new[] { 240, 250, 260 }, run.Screens[1].Where(l => l.Contains("\"i9_hanger.png\"")).Select(l => At(l).X));
            int turned = run.Screens[1].FindIndex(l => l.Contains("\"i9_wheel.png\""));
            Assert.Contains(" rot=-270", run.Screens[1][turned - 1]);
            List<string> next = run.Screens[2];
            Assert.Contains(next, l => l.Contains("\"i9_board.png\" at (512,384)"));
            Assert.True(Image(next, "i9_car.png").X < 100);
        }

        // PlayfieldLayer.CreateBody / StepPhysics: each frame the physics box is put back where its body is (the stand-in
        // moves no body), so a drag leaves it in place; the ball's mouse-joint drag (CustomDrags.Physics) takes its
        // joint at the touch's start and lets it go at the end.
        [Fact]
        public void PhysicsObjectsStayWithTheirBodies()
        {
            var run = new HostRun().StartIn(93, 0).Run(Play + "drag 650 700 800 650\ndrag 340 710 500 600\nwait 1\nshow\n");
            Assert.Equal(0, run.ExitCode);
            Assert.Equal((650, 700), Image(run.LastScreen, "i9_physbox.png"));
            Assert.Equal((340, 710), Image(run.LastScreen, "i9_physball.png"));
        }

        // CustomDrags.Draw draws on the board's SketchLayer (key "board", made by Animations.Blackboard_init); the
        // eraser dragged over the board (Interactions.Erase) darkens what it passes over, 60 % a pass, until it is gone.
        [Fact]
        public void DrawingOnTheBoardLightsItsPixelsAndRubbingClearsThem()
        {
            string rub = string.Concat(Enumerable.Repeat("drag 550 385 200 385\nwait 0.5\ndrag 200 385 550 385\nwait 0.5\n", 4));
            var run = new HostRun().StartIn(92, 0).Run(Play + "show\ndrag 250 325 500 325\nwait 1\nshow\n" + rub + "show\n");
            Assert.Equal(0, run.ExitCode);
            Assert.DoesNotContain(run.Screens[0], l => l.Contains(Board));
            Assert.True(Lit(run.Screens[1]) > 2000);
            Assert.Equal(0, Lit(run.Screens[2]));
        }

        // SketchLayer.Plist / new SketchLayer(plist): the drawing is saved with the board in the house diff (after a
        // room change, 15 s after the last save) and is back on the board after a restart.
        [Fact]
        public void TheDrawingIsStillThereAfterARestart()
        {
            var first = new HostRun().StartIn(92, 0).Run(Play + "drag 250 325 500 325\nwait 1\nshow\nhold 850 550 16\n" + Right);
            Assert.Equal(0, first.ExitCode);
            int drawn = Lit(first.Screens[0]);
            var second = new HostRun(first.DataDir).Run(Play + Left + "show\n");
            Assert.Equal(0, second.ExitCode);
            Assert.Equal(drawn, Lit(second.LastScreen));
        }
    }
}
