using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static BriroVia.Tests.ScreenText;

namespace BriroVia.Tests
{
    /// <summary>Sound and music, the microphone announcement, the TV video.</summary>
    public class SoundTests
    {
        // Play, then the classroom's bell, the arrows to the hall (right) and from it back (left), the corridor's
        // microphone and the hall's TV.
        const string Play = "wait 2\ntap 824 568\nwait 3\n";
        const string Bell = "tap 190 640\n";
        const string Right = "tap 994 300\n";
        const string Left = "tap 30 300\n";
        const string Mic = "tap 730 360\n";
        const string Tv = "tap 330 210\n";

        // A `sound:` line of a screen: kind, source, playing, position, duration, volume.
        sealed class Sound
        {
            public string Kind, Source;
            public bool Playing;
            public double Position, Duration, Volume;
        }

        static List<Sound> Sounds(List<string> screen)
        {
            var sounds = new List<Sound>();
            foreach (string line in screen)
            {
                Match m = Regex.Match(line, "^sound: (\\w+)(?: \"([^\"]*)\")? (playing|paused) ([\\d.]+)/([\\d.]+) s volume ([\\d.]+)");
                if (m.Success)
                {
                    Func<int, double> n = i => double.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
                    sounds.Add(new Sound { Kind = m.Groups[1].Value, Source = m.Groups[2].Value, Playing = m.Groups[3].Value == "playing",
                        Position = n(4), Duration = n(5), Volume = n(6) });
                }
            }
            return sounds;
        }


        [Fact]
        public void TheBellSoundsTheRoomMusicFadesOutOnLeavingAndResumesWhereItWas()
        {
            var run = new HostRun().Run(Play + Bell + "wait 0.2\nshow\n" + Right + "wait 0.3\nshow\nwait 3\nshow\n" + Left + "wait 0.3\nshow\n");
            Assert.Equal(0, run.ExitCode);
            // the bell: a sound effect of 1 s (Content/bell.bin), playing; the classroom's music plays
            List<Sound> classroom = Sounds(run.Screens[0]);
            Assert.Contains(classroom, s => s.Kind == "SoundEffectInstance" && s.Playing && s.Duration == 1.0);
            Sound music = classroom.Single(s => s.Source == "Content/audio/music_class.mp3");
            Assert.True(music.Playing && music.Volume >= 1.0);
            // in the hall: the classroom's music fades out while the hall's comes in, then it is gone
            Sound fading = Sounds(run.Screens[1]).Single(s => s.Source == "Content/audio/music_class.mp3");
            Assert.InRange(fading.Volume, 0.01, 0.99);
            Assert.DoesNotContain(Sounds(run.Screens[2]), s => s.Source == "Content/audio/music_class.mp3");
            // back in the classroom, its music goes on from where it was, not from the start
            Sound resumed = Sounds(run.Screens[3]).Single(s => s.Source == "Content/audio/music_class.mp3");
            Assert.True(resumed.Playing);
            Assert.InRange(resumed.Position, music.Position, music.Duration);
        }

        // Object sounds: SoundPool (sfx/<name>.mp3) below API 26 (O), else NVorbis into an XNA SoundEffect
        // (Content/<name>.bin). Music: a file under 100 KB above API 26 as such a sound effect (the hall's), else a
        // MediaPlayer: MediaPlayerWrapper up to API 17, the sequential player above (the classroom's is over 100 KB).
        [Theory]
        [InlineData(17, "Creating sound effect from asset: bell", "Creating media player for music", "Creating media player for music")]
        [InlineData(25, "Creating sound effect from asset: bell", "Creating sequential audio player", "Creating sequential audio player")]
        [InlineData(26, "Creating sound pool for bell.bin", "Creating sequential audio player", "Creating sequential audio player")]
        [InlineData(29, "Creating sound pool for bell.bin", "Creating sequential audio player", "Creating audio player for music")]
        public void TheSoundBackEndFollowsTheApiLevelAndTheFileSize(int sdk, string bell, string classroomMusic, string hallMusic)
        {
            var run = new HostRun().Run(Play + Bell + "wait 0.2\nshow\n" + Right + "wait 1\n", "--sdk", sdk.ToString(CultureInfo.InvariantCulture));
            Assert.Equal(0, run.ExitCode);
            string[] log = AppLog(run).Split('\n');
            // the player that loads a track logged its making just before
            Func<string, string> creatorOf = file =>
            {
                int loading = Array.FindIndex(log, l => l.Contains("Loading " + file));
                Assert.True(loading > 0, "no music " + file);
                return log.Take(loading).Last(l => l.Contains("Creating "));
            };
            Assert.Contains(log, l => l.Contains(bell));
            Assert.Contains(classroomMusic, creatorOf("music_class.mp3"));
            Assert.Contains(hallMusic, creatorOf("music_hall.mp3"));
            // the bell plays on the back-end chosen
            Assert.Contains(Sounds(run.Screens[0]), s => s.Playing &&
                (sdk < 26 ? s.Kind == "SoundPool" && s.Source == "sfx/bell.mp3" : s.Kind == "SoundEffectInstance"));
        }

        // The microphone hears 3 s of silence, then a steady level of 0.1. Tapped, it records once the level rises,
        // six seconds at most; Play_announcement mixes the recording (x4, at unity volume: the mic's value is 1/12)
        // with two echoes (10000 and 20000 samples later, the second at half), drawing it out by 6/5 (every sixth
        // sample twice), writes cache/temp.wav (44.1 kHz mono) and plays it.
        [Fact]
        public void TheAnnouncementPlaysTheRecordingWithItsEchoes()
        {
            string wav = Path.Combine(Path.GetTempPath(), "briroVia-mic-" + Guid.NewGuid().ToString("N") + ".wav");
            const int rate = 22050;
            short level = (short)Math.Round(0.1 * 32768);
            using (var writer = new BinaryWriter(File.Create(wav)))
            {
                int samples = rate * 63;
                writer.Write("RIFF".ToCharArray());
                writer.Write(36 + samples * 2);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(rate);
                writer.Write(rate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write("data".ToCharArray());
                writer.Write(samples * 2);
                for (int i = 0; i < samples; i++)
                {
                    writer.Write(i < rate * 3 ? (short)0 : level);
                }
            }
            try
            {
                var run = new HostRun().Run(Play + Left + "wait 1.5\n" + Mic + "wait 0.2\nshow\nwait 45\nshow\n", "--mic", wav);
                Assert.Equal(0, run.ExitCode);
                Assert.Contains(run.Screens[0], l => l.Contains("\"mic_record.png\""));
                Assert.Contains(run.LastScreen, l => l.Contains("\"mic.png\""));
                Assert.Contains("Creating sound pool for Mic_Off.bin", AppLog(run));

                byte[] file = File.ReadAllBytes(Path.Combine(run.DataDir, "cache", "temp.wav"));
                Assert.Equal(44100, BitConverter.ToInt32(file, 24));
                // byte rate and block alignment of 16-bit mono
                Assert.Equal((88200, 2), (BitConverter.ToInt32(file, 28), BitConverter.ToInt16(file, 32)));
                short[] mix = new short[(file.Length - 44) / 2];
                Buffer.BlockCopy(file, 44, mix, 0, mix.Length * 2);
                // the runs of equal samples: the recording with both echoes, then the first echo with the second,
                // then the second alone, each echo step 10000 samples drawn out to 12000
                var runs = new List<int[]>();
                foreach (short s in mix)
                {
                    if (runs.Count > 0 && Math.Abs(runs[runs.Count - 1][0] - s) <= 2)
                    {
                        runs[runs.Count - 1][1]++;
                    }
                    else
                    {
                        runs.Add(new[] { (int)s, 1 });
                    }
                }
                int[][] tail = runs.Skip(runs.Count - 3).ToArray();
                Assert.InRange(tail[0][0], level * 5.5 - 3, level * 5.5 + 3);
                Assert.InRange(tail[1][0], level * 1.5 - 3, level * 1.5 + 3);
                Assert.Equal(12000, tail[1][1]);
                Assert.InRange(tail[2][0], level * 0.5 - 3, level * 0.5 + 3);
                Assert.Equal(12000, tail[2][1]);
            }
            finally
            {
                File.Delete(wav);
            }
        }

        [Fact]
        public void TheTvShowsTheFramesOfItsVideo()
        {
            var run = new HostRun().Run(Play + Right + "wait 2\n" + Tv + "wait 10\n");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains("Video decoded, starting playback on the TV", AppLog(run));
            // frames of game/videos/clip.webm (64x36), one after another, each another picture (24 a second of real
            // time: Tv_android counts them by the clock)
            string[] frames = run.Log.Split('\n').Where(l => l.StartsWith("log: NativeCamera frame ")).ToArray();
            Assert.True(frames.Length >= 2, run.Log);
            Assert.All(frames, f => Assert.Contains("64x36", f));
            for (int i = 1; i < frames.Length; i++)
            {
                Assert.NotEqual(frames[i - 1].Substring(frames[i - 1].IndexOf("colour", StringComparison.Ordinal)),
                    frames[i].Substring(frames[i].IndexOf("colour", StringComparison.Ordinal)));
            }
        }
    }
}
