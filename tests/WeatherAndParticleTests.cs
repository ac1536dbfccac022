using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace BriroVia.Tests
{
    /// <summary>
    /// The weather and time-of-day panel and the particles, on the house data's rooms: the
    /// "weather" room (column 100; darkness, rain, snow, a window) and the "cookout" room (column 101; a barbecue).
    /// </summary>
    public class WeatherAndParticleTests
    {
        const string Play = "wait 2\ntap 824 568\nwait 2\n";
        // The panel (leftPanel) at the top left: its one button opens it; open, it shows the day row and the night
        // row, the selection first in each row (columns at x 230, 305, 380; the rows at y 40 and 107).
        const string OpenPanel = "tap 230 40\nwait 1\n";
        const string Bbq = "tap 500 500\n";

        sealed class Node
        {
            public string Type, Image;
            public int X, Y, Opacity;
        }

        // The nodes of a screen with an image: type, image, centre, opacity (255 when not shown).
        static List<Node> Nodes(List<string> screen)
        {
            var nodes = new List<Node>();
            foreach (string line in screen)
            {
                Match m = Regex.Match(line, "^\\s*(\\w+) \"([^\"]*)\" at \\((-?\\d+),(-?\\d+)\\)(?:.* opacity=(\\d+))?");
                if (m.Success)
                {
                    nodes.Add(new Node { Type = m.Groups[1].Value, Image = m.Groups[2].Value,
                        X = int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture), Y = int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture),
                        Opacity = m.Groups[5].Success ? int.Parse(m.Groups[5].Value, CultureInfo.InvariantCulture) : 255 });
                }
            }
            return nodes;
        }

        static List<Node> Particles(List<string> screen, string type) => Nodes(screen).Where(n => n.Type == type).ToList();

        // The darkness over the weather room (Animations.Daynight on "light_source"): its opacity, 0 when hidden.
        static int Darkness(List<string> screen) => Nodes(screen).SingleOrDefault(n => n.Image == "light_source.png")?.Opacity ?? 0;

        static List<string> Slots(List<string> screen) =>
            Nodes(screen).Where(n => n.Image.StartsWith("busy") || n.Image.StartsWith("slot")).Select(n => n.Image).ToList();

        [Fact]
        public void ThePanelOpensOnItsFirstTapAndNightWithRainDarkensTheRoomAndRainsUntilDayAndClear()
        {
            // a first start: night and clear. The first tap only opens the panel; day and clear (the day row's first
            // button, below); open again: night and rain (the night row below now, its rain button second), looked at
            // each 3 frames for a second and then after 2 s; open again: day and clear (second in its row now).
            string watch = string.Concat(Enumerable.Repeat("wait 0.05\nshow\n", 20));
            var run = new HostRun().StartIn(100, 0).Run(Play + "show\n" + OpenPanel + "show\n" +
                "tap 230 107\nwait 3\nshow\n" + OpenPanel + "tap 305 107\n" + watch + "wait 2\nshow\n" +
                OpenPanel + "tap 305 107\nwait 3\nshow\n");
            Assert.Equal(0, run.ExitCode);
            List<List<string>> s = run.Screens;
            Assert.Equal(25, s.Count);
            Assert.Equal(new[] { "slot.png" }, Slots(s[0]));
            Assert.Equal(255, Darkness(s[0]));
            // opened: six buttons, nothing chosen yet
            Assert.Equal(new[] { "busy.png", "busy_done.png", "busy_stop.png", "slot.png", "slot_completed.png", "slot_cancelled.png" },
                Slots(s[1]).OrderBy(n => n.StartsWith("slot")).ToArray());
            Assert.Equal(255, Darkness(s[1]));
            // day and clear: the darkness is gone, no rain
            Assert.Equal(new[] { "busy.png" }, Slots(s[2]));
            Assert.Equal(0, Darkness(s[2]));
            Assert.Empty(Particles(s[2], "SwayingParticle"));
            // night and rain: the light level goes down step by step to full darkness
            List<List<string>> watched = s.GetRange(3, 20);
            Assert.InRange(Darkness(watched[0]), 1, 254);
            Assert.True(Darkness(watched[1]) > Darkness(watched[0]));
            Assert.Equal(new[] { "slot_completed.png" }, Slots(s[23]));
            Assert.Equal(255, Darkness(s[23]));
            // the rain starts at the top of the room and falls through it, the count held to the maximum (150)
            List<Node> first = Particles(watched.First(w => Particles(w, "SwayingParticle").Count > 0), "SwayingParticle");
            List<Node> later = Particles(s[23], "SwayingParticle");
            Assert.True(first.Max(p => p.Y) < 384);
            Assert.True(later.Count > first.Count && later.Count <= 150);
            Assert.True(later.Max(p => p.Y) > 500);
            // day and clear again: the rain stops and its particles are removed as they leave; the darkness is gone
            Assert.Equal(new[] { "busy.png" }, Slots(s[24]));
            Assert.Empty(Particles(s[24], "SwayingParticle"));
            Assert.Equal(0, Darkness(s[24]));
        }

        [Fact]
        public void TheChoiceIsSavedWithTheHouseAndThereAfterARestart()
        {
            // night and rain, then (15 s of clock after the first save) to the next room, which saves the house;
            // a new start in the same data folder opens that room; back to the weather room
            var first = new HostRun().StartIn(100, 0).Run(Play + OpenPanel + "tap 305 40\nsleep 16\ntap 994 300\nwait 2\n");
            Assert.Equal(0, first.ExitCode);
            var again = new HostRun(first.DataDir).Run(Play + "tap 30 300\nwait 3\nshow\n");
            Assert.Equal(0, again.ExitCode);
            List<string> screen = again.LastScreen;
            Assert.Contains(screen, l => l.Contains("\"weather.png\""));
            Assert.Equal(new[] { "slot_completed.png" }, Slots(screen));
            Assert.Equal(255, Darkness(screen));
            Assert.NotEmpty(Particles(screen, "SwayingParticle"));
        }

        [Fact]
        public void AnEmitterSpawnsAtItsRateUpToItsMaximumLoopsItsSoundAndRemovesItsParticlesWhenStopped()
        {
            // the barbecue: a tap lights the fire (12 streaks a frame, at most 12, the "bbq" sound) and the smoke
            // (one particle each 100 frames, at most 15 or 25); a second tap puts both out
            var run = new HostRun().StartIn(101, 0).Run(Play + "show\n" + Bbq + "wait 1\nshow\nwait 8\nshow\n" + Bbq +
                "wait 1\nshow\nwait 12\nshow\n");
            Assert.Equal(0, run.ExitCode);
            List<List<string>> s = run.Screens;
            Assert.Empty(Particles(s[0], "StreakParticle"));
            Assert.DoesNotContain(s[0], l => l.StartsWith("sound:"));
            // lit: the fire at its maximum, its sound looping at full volume (particle count / maximum)
            Assert.Equal(12, Particles(s[1], "StreakParticle").Count);
            Assert.Equal(12, Particles(s[2], "StreakParticle").Count);
            Assert.Contains(s[1], l => Regex.IsMatch(l, "^sound: \\w+ playing .* volume 1\\.00 looping"));
            // the smoke comes at its rate: one at once, then one each 100 frames (9 s: frames 1, 101, ... 501)
            Assert.Single(Particles(s[1], "SpreadingParticle"));
            Assert.Equal(6, Particles(s[2], "SpreadingParticle").Count);
            // out: the fire's particles are gone and its sound with them; the smoke rises away and is removed
            Assert.Empty(Particles(s[3], "StreakParticle"));
            Assert.DoesNotContain(s[3], l => l.StartsWith("sound:"));
            Assert.NotEmpty(Particles(s[3], "SpreadingParticle"));
            Assert.Empty(Particles(s[4], "SpreadingParticle"));
        }
    }
}
