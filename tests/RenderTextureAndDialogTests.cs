using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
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

        // Trousers (a copy of the T-shirt worn as "bottom", whose trousers_girl.png lights rows 150-189) worn with the
        // T-shirt: both are drawn into her picture, 4800 + 3200 pixels.
        [Fact]
        public void TwoGarmentsWornBothShowInThePersonsPicture()
        {
            string dir = HostRun.CopyHost();
            string house = Path.Combine(dir, "Assets", "house.plist");
            string text = File.ReadAllText(house);
            int tshirt = text.IndexOf("<dict>\n\t\t\t\t\t<key>id</key>\n\t\t\t\t\t<integer>289</integer>", StringComparison.Ordinal);
            int hat = text.IndexOf("<dict>\n\t\t\t\t\t<key>id</key>\n\t\t\t\t\t<integer>290</integer>", StringComparison.Ordinal);
            string trousers = text.Substring(tshirt, hat - tshirt).Replace("<integer>289<", "<integer>450<")
                .Replace(">tshirt<", ">trousers<").Replace("tshirt_PERSON", "trousers_PERSON").Replace(">top<", ">bottom<")
                .Replace("<real>500</real>", "<real>900</real>");
            File.WriteAllText(house, text.Insert(hat, trousers));
            File.WriteAllBytes(Path.Combine(dir, "Assets", "Content", "Objects", "trousers_girl.png"), Png(80, 200, 150, 189));
            var run = new HostRun { HostDir = dir }.Run("sleep 2\ndrag 530 725 240 710\nwait 1\ndrag 930 725 240 710\nwait 1\nshow\n",
                "--extra", "launchData=room/80/0/0");
            Directory.Delete(dir, true);
            Assert.Equal(0, run.ExitCode);
            Assert.Equal(8000, Lit(run.LastScreen, "(240,650) size 80x200"));
        }

        // A PNG of width x height, white in the rows from `first` to `last` and clear elsewhere.
        static byte[] Png(int width, int height, int first, int last)
        {
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                for (int y = 0; y < height; y++)
                {
                    zlib.WriteByte(0);
                    zlib.Write(Enumerable.Repeat((byte)(y >= first && y <= last ? 255 : 0), width * 4).ToArray());
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            void Chunk(string type, byte[] data)
            {
                byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                uint crc = 0xFFFFFFFF;
                foreach (byte b in body)
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++)
                    {
                        crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
                    }
                }
                png.Write(BigEndian((uint)data.Length));
                png.Write(body);
                png.Write(BigEndian(~crc));
            }
            Chunk("IHDR", BigEndian((uint)width).Concat(BigEndian((uint)height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk("IDAT", pixels.ToArray());
            Chunk("IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(uint value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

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
