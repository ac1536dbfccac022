using System.Collections.Generic;
using System.Linq;
using Xunit;
using static BriroVia.Tests.ScreenText;

namespace BriroVia.Tests
{
    /// <summary>
    /// What is drawn into a render texture shows on the screen (the TV's video in its cascaded view, the
    /// clothes in a person's picture), and an open dialog takes the touches.
    /// </summary>
    public class RenderTextureAndDialogTests
    {
        // The hall's TV (a cascaded view of 160x120) on, three looks at it while it plays, then off: its video frames
        // (NativeCamera stand-in: black over one more top row each frame) show, then nothing.
        [Fact]
        public void TheTvShowsItsVideoWhileOnAndNothingWhenOff()
        {
            var run = new HostRun().Run("sleep 2\ntap 330 210\nsleep 1\nshow\nsleep 0.3\nshow\nsleep 0.3\nshow\ntap 330 210\nsleep 1\nshow\n",
                "--extra", "launchData=room/1/0/0");
            Assert.Equal(0, run.ExitCode);
            int[] playing = run.Screens.Take(3).Select(s => Lit(s, "size 160x120")).ToArray();
            Assert.All(playing, lit => Assert.True(lit > 0));
            Assert.True(playing.Distinct().Count() > 1, string.Join(" ", playing));
            Assert.Equal(0, Lit(run.LastScreen, "size 160x120"));
        }

        // The T-shirt dropped on the girl of room 80 is worn: her picture takes tshirt_girl.png, whose rows 50-109
        // are painted (80 x 60 pixels).
        [Fact]
        public void ATShirtWornShowsInThePersonsPicture()
        {
            var run = new HostRun().Run("sleep 2\nshow\ndrag 530 725 240 710\nwait 1\nshow\n", "--extra", "launchData=room/80/0/0");
            Assert.Equal(0, run.ExitCode);
            Assert.Equal(0, Lit(run.Screens[0], "(240,650) size 80x200"));
            Assert.Equal(4800, Lit(run.LastScreen, "(240,650) size 80x200"));
        }

        // The corridor's shop entrance opens the update dialog; a tap on the arrow to the next room closes it and
        // leaves the room as it was.
        [Fact]
        public void ATapOutsideAnOpenDialogClosesItAndGoesNoFurther()
        {
            var run = new HostRun().Run("sleep 2\nshow\ntap 120 520\nwait 1\nshow\ntap 994 300\nwait 2\nshow\n", "--extra", "launchData=room/-1/0/0");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains(run.Screens[1], l => l.StartsWith("dialog: Update your BriroVia apps"));
            Assert.DoesNotContain(run.LastScreen, l => l.StartsWith("dialog:"));
            Assert.Equal(Room(run.Screens[0]), Room(run.LastScreen));
        }
    }
}
