// Stand-in support for Mono.Android's media classes: reads an audio file's length (WAV, Ogg Vorbis, MP3) the way a
// decoder's header parsing would, so that players can report Duration and finish on time. Internal.
using System;
using System.IO;

namespace Android.Media
{
    internal static class AudioData
    {
        // Reads the bytes a data source names: a file, or a part of one (offset, length).
        internal static byte[] Read(string path, long offset, long length)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                long available = Math.Max(0, stream.Length - offset);
                var bytes = new byte[Math.Min(length < 0 ? available : length, available)];
                stream.Seek(offset, SeekOrigin.Begin);
                int done = 0;
                while (done < bytes.Length)
                {
                    int n = stream.Read(bytes, done, bytes.Length - done);
                    if (n <= 0)
                    {
                        break;
                    }
                    done += n;
                }
                return bytes;
            }
        }

        // The duration in milliseconds, or -1 if the data is in none of the formats known here.
        internal static int DurationMs(byte[] data)
        {
            double seconds = Wav(data);
            if (seconds < 0)
            {
                seconds = OggVorbis(data);
            }
            if (seconds < 0)
            {
                seconds = Mp3(data);
            }
            return seconds < 0 ? -1 : (int)Math.Round(seconds * 1000.0);
        }

        private static double Wav(byte[] d)
        {
            if (d.Length < 12 || Tag(d, 0) != "RIFF" || Tag(d, 8) != "WAVE")
            {
                return -1;
            }
            // As a WAV extractor does: frames of channels x sample size, at the sample rate (the header's byte rate
            // only where those are missing).
            int byteRate = 0;
            int pos = 12;
            while (pos + 8 <= d.Length)
            {
                string id = Tag(d, pos);
                int size = BitConverter.ToInt32(d, pos + 4);
                if (id == "fmt " && pos + 20 <= d.Length)
                {
                    byteRate = BitConverter.ToInt32(d, pos + 16);
                    if (pos + 24 <= d.Length && BitConverter.ToInt16(d, pos + 10) > 0 && BitConverter.ToInt16(d, pos + 22) > 0)
                    {
                        byteRate = BitConverter.ToInt32(d, pos + 12) * BitConverter.ToInt16(d, pos + 10) * ((BitConverter.ToInt16(d, pos + 22) + 7) / 8);
                    }
                }
                else if (id == "data")
                {
                    long dataSize = Math.Min((uint)size, d.Length - pos - 8);
                    return byteRate > 0 ? (double)dataSize / byteRate : -1;
                }
                pos += 8 + size + (size & 1);
            }
            return -1;
        }

        private static double OggVorbis(byte[] d)
        {
            if (d.Length < 28 || Tag(d, 0) != "OggS")
            {
                return -1;
            }
            // First page: its first packet is the Vorbis identification header (sample rate at byte 12).
            int segments = d[26];
            int packet = 27 + segments;
            if (packet + 16 > d.Length || d[packet] != 1 || System.Text.Encoding.ASCII.GetString(d, packet + 1, 6) != "vorbis")
            {
                return -1;
            }
            int sampleRate = BitConverter.ToInt32(d, packet + 12);
            // Last page: its granule position is the number of samples decoded by the end of the stream.
            for (int pos = d.Length - 27; pos >= 0; pos--)
            {
                if (d[pos] == (byte)'O' && Tag(d, pos) == "OggS")
                {
                    long granule = BitConverter.ToInt64(d, pos + 6);
                    return sampleRate > 0 ? (double)Math.Max(granule, 0) / sampleRate : -1;
                }
            }
            return -1;
        }

        private static readonly int[,] Mp3Bitrates =
        {
            // MPEG-1 layer I, II, III; MPEG-2/2.5 layer I, II/III (kbit/s by index 0..15)
            { 0, 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448, -1 },
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384, -1 },
            { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, -1 },
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256, -1 },
            { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, -1 },
        };

        private static readonly int[] Mp3SampleRates = { 44100, 48000, 32000 };

        // Walks the MPEG audio frames (after an ID3v2 tag) and adds up their samples.
        private static double Mp3(byte[] d)
        {
            int pos = 0;
            if (d.Length >= 10 && Tag(d, 0).StartsWith("ID3"))
            {
                int size = (d[6] << 21) | (d[7] << 14) | (d[8] << 7) | d[9];
                pos = 10 + size + ((d[5] & 0x10) != 0 ? 10 : 0);
            }
            double seconds = 0;
            int frames = 0;
            while (pos + 4 <= d.Length)
            {
                if (d[pos] != 0xFF || (d[pos + 1] & 0xE0) != 0xE0)
                {
                    if (frames > 0 && Tag(d, pos) == "TAG")
                    {
                        break;
                    }
                    pos++;
                    continue;
                }
                int version = (d[pos + 1] >> 3) & 3;      // 0: 2.5, 2: 2, 3: 1
                int layer = 4 - ((d[pos + 1] >> 1) & 3);  // 1..3 (4 = reserved)
                int bitrateIndex = d[pos + 2] >> 4;
                int rateIndex = (d[pos + 2] >> 2) & 3;
                int padding = (d[pos + 2] >> 1) & 1;
                if (version == 1 || layer == 4 || rateIndex == 3 || bitrateIndex == 0 || bitrateIndex == 15)
                {
                    pos++;
                    continue;
                }
                bool mpeg1 = version == 3;
                int sampleRate = Mp3SampleRates[rateIndex] >> (mpeg1 ? 0 : version == 2 ? 1 : 2);
                int row = mpeg1 ? layer - 1 : (layer == 1 ? 3 : 4);
                int bitrate = Mp3Bitrates[row, bitrateIndex] * 1000;
                int samples;
                int length;
                if (layer == 1)
                {
                    samples = 384;
                    length = (12 * bitrate / sampleRate + padding) * 4;
                }
                else
                {
                    samples = layer == 3 && !mpeg1 ? 576 : 1152;
                    length = samples / 8 * bitrate / sampleRate + padding;
                }
                seconds += (double)samples / sampleRate;
                frames++;
                pos += Math.Max(length, 1);
            }
            return frames > 0 ? seconds : -1;
        }

        private static string Tag(byte[] d, int pos)
        {
            return pos + 4 <= d.Length ? System.Text.Encoding.ASCII.GetString(d, pos, 4) : "";
        }
    }
}
