using System.Linq;
using Xunit;

namespace BriroVia.Tests
{
    public class StartTests
    {
        [Fact]
        public void LaunchShowsTheTitleScreen()
        {
            var run = new HostRun().Run("wait 1\nshow\n");
            Assert.Equal(0, run.ExitCode);
            var screen = run.LastScreen;
            Assert.Contains(screen, l => l.Contains("\"title_bg.png\""));
            Assert.Contains(screen, l => l.Contains("\"play_button.png\""));
            Assert.Contains(screen, l => l.Contains("\"parents.png\""));
            Assert.Contains(screen, l => l.Contains("CCLabel \"5.1.0\""));
        }
    }
}
