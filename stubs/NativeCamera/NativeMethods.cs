// Stand-in for the app's native WebM decoder (NativeCamera.NativeMethods, the P/Invoke declarations of a native
// library shipped with the app; no package serves it). It reads the WebM (Matroska) container for real: the
// headers up to the video track's size, then one frame per SimpleBlock or BlockGroup. It does not decode VP8: a
// frame's pixels are a picture made from the block's bytes (a colour from its payload, black over as many top rows
// as the frame count, modulo the height), so each frame differs and the TV shows them; each frame is logged, as the
// library logs to the device log. Buffers are native memory, as the library's are.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NativeCamera
{
    public static class NativeMethods
    {
        public enum DecodeStatus
        {
            Failed = -1,
            // Headers read (the decoder knows the video's size), or the end of the stream reached.
            Completed = 0,
            // A frame was decoded.
            First = 1,
        }

        private static readonly Dictionary<long, Decoder> decoders = new Dictionary<long, Decoder>();
        private static long lastHandle;

        public static IntPtr CreateFrameBuffer()
        {
            lock (decoders)
            {
                lastHandle++;
                decoders[lastHandle] = new Decoder();
                return new IntPtr(lastHandle);
            }
        }

        public static void InitializeFrameBuffer(IntPtr handle, uint flags)
        {
            Get(handle).Reset();
        }

        // Reads from data[offset..offset+length) up to the end of the headers (before any frame) or of the next
        // frame; consumed is how many bytes that took.
        public static DecodeStatus Decode(IntPtr handle, byte[] data, int offset, int length, out int consumed)
        {
            return Get(handle).Decode(data, offset, length, out consumed);
        }

        public static uint GetWidthInBlocks(IntPtr handle)
        {
            return (uint)(Get(handle).Width + 15) / 16;
        }

        public static uint GetHeightInBlocks(IntPtr handle)
        {
            return (uint)(Get(handle).Height + 15) / 16;
        }

        // valid: the headers are read; width and height: the decoded picture (whole 16x16 blocks); displayWidth and
        // displayHeight: the part of it that shows (the track's pixel size).
        public static void GetFrameInfo(IntPtr handle, out uint valid, out uint height, out uint displayWidth, out uint width, out uint displayHeight)
        {
            Decoder d = Get(handle);
            valid = d.Width > 0 ? 1u : 0u;
            width = GetWidthInBlocks(handle) * 16;
            height = GetHeightInBlocks(handle) * 16;
            displayWidth = (uint)d.Width;
            displayHeight = (uint)d.Height;
        }

        // The last frame as 32-bit pixels (ABGR, the picture's full width a row), or zero before the first frame.
        public static IntPtr GetPixelData(IntPtr handle, out uint width, out uint height, out uint stride)
        {
            Decoder d = Get(handle);
            width = GetWidthInBlocks(handle) * 16;
            height = GetHeightInBlocks(handle) * 16;
            stride = width * 4;
            return d.Pixels;
        }

        // The last frame as YUV 4:2:0 planes (Y, then U, then V), or zero before the first frame.
        public static IntPtr GetFrameData(IntPtr handle, out uint width, out uint height, out uint stride)
        {
            Decoder d = Get(handle);
            width = GetWidthInBlocks(handle) * 16;
            height = GetHeightInBlocks(handle) * 16;
            stride = width;
            return d.Planes;
        }

        private static Decoder Get(IntPtr handle)
        {
            lock (decoders)
            {
                Decoder d;
                if (!decoders.TryGetValue(handle.ToInt64(), out d))
                {
                    throw new ArgumentException("Not a frame buffer: " + handle);
                }
                return d;
            }
        }

        private sealed class Decoder
        {
            private const uint EbmlHeader = 0x1A45DFA3, Segment = 0x18538067, Cluster = 0x1F43B675, Tracks = 0x1654AE6B,
                TrackEntry = 0xAE, Video = 0xE0, PixelWidth = 0xB0, PixelHeight = 0xBA, TrackType = 0x83,
                SimpleBlock = 0xA3, BlockGroup = 0xA0, Block = 0xA1;

            private bool headersRead;
            private int frames;

            internal int Width { get; private set; }

            internal int Height { get; private set; }

            internal IntPtr Pixels { get; private set; }

            internal IntPtr Planes { get; private set; }

            internal void Reset()
            {
                headersRead = false;
                frames = 0;
                Width = 0;
                Height = 0;
            }

            internal DecodeStatus Decode(byte[] data, int offset, int length, out int consumed)
            {
                consumed = 0;
                if (data == null || offset < 0 || offset > data.Length)
                {
                    return DecodeStatus.Failed;
                }
                int end = (int)Math.Min((long)offset + Math.Max(length, 0), data.Length);
                int pos = offset;
                while (pos < end)
                {
                    uint id;
                    long size;
                    int header = ReadElementHeader(data, pos, end, out id, out size);
                    if (header < 0)
                    {
                        consumed = pos - offset;
                        return DecodeStatus.Failed;
                    }
                    int body = pos + header;
                    long next = size < 0 ? end : body + size;
                    if (id == Segment || id == Cluster)
                    {
                        // Containers: go inside.
                        pos = body;
                        continue;
                    }
                    if (next > end)
                    {
                        consumed = pos - offset;
                        return DecodeStatus.Failed;
                    }
                    if (!headersRead)
                    {
                        if (id == Tracks)
                        {
                            ReadTracks(data, body, (int)next);
                            consumed = (int)next - offset;
                            if (Width <= 0 || Height <= 0)
                            {
                                return DecodeStatus.Failed;
                            }
                            headersRead = true;
                            Allocate();
                            return DecodeStatus.Completed;
                        }
                        if (id != EbmlHeader && pos == offset && offset == 0)
                        {
                            // Not a WebM file.
                            return DecodeStatus.Failed;
                        }
                    }
                    else if (id == SimpleBlock || id == Block)
                    {
                        DrawFrame(data, body, (int)next);
                        consumed = (int)next - offset;
                        return DecodeStatus.First;
                    }
                    else if (id == BlockGroup)
                    {
                        // Its Block comes next, inside it.
                        pos = body;
                        continue;
                    }
                    pos = (int)next;
                }
                consumed = end - offset;
                return headersRead ? DecodeStatus.Completed : DecodeStatus.Failed;
            }

            private void ReadTracks(byte[] data, int pos, int end)
            {
                while (pos < end)
                {
                    uint id;
                    long size;
                    int header = ReadElementHeader(data, pos, end, out id, out size);
                    if (header < 0 || size < 0 || pos + header + size > end)
                    {
                        return;
                    }
                    int body = pos + header;
                    if (id == TrackEntry || id == Video)
                    {
                        ReadTracks(data, body, (int)(body + size));
                        if (Width > 0 && Height > 0)
                        {
                            return;
                        }
                    }
                    else if (id == PixelWidth)
                    {
                        Width = (int)ReadUnsigned(data, body, (int)size);
                    }
                    else if (id == PixelHeight)
                    {
                        Height = (int)ReadUnsigned(data, body, (int)size);
                    }
                    else if (id == TrackType && ReadUnsigned(data, body, (int)size) != 1)
                    {
                        // Not a video track.
                        return;
                    }
                    pos = (int)(body + size);
                }
            }

            private void Allocate()
            {
                int w = (Width + 15) / 16 * 16;
                int h = (Height + 15) / 16 * 16;
                if (Pixels != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(Pixels);
                    Marshal.FreeHGlobal(Planes);
                }
                Pixels = Marshal.AllocHGlobal(w * h * 4);
                Planes = Marshal.AllocHGlobal(w * h * 3 / 2);
                var black = new byte[w * h * 4];
                Marshal.Copy(black, 0, Pixels, black.Length);
                Marshal.Copy(black, 0, Planes, w * h * 3 / 2);
            }

            // The block's payload (after its track number, timecode and flags) gives the frame's colour; black covers
            // one top row more each frame, over the height.
            private void DrawFrame(byte[] data, int body, int end)
            {
                frames++;
                int w = (Width + 15) / 16 * 16;
                int h = (Height + 15) / 16 * 16;
                uint hash = 2166136261;
                for (int i = Math.Min(body + 4, end); i < end; i++)
                {
                    hash = (hash ^ data[i]) * 16777619;
                }
                byte r = (byte)hash, g = (byte)(hash >> 8), b = (byte)(hash >> 16);
                int dark = frames % Math.Max(Height, 1);
                var pixels = new int[w * h];
                var planes = new byte[w * h * 3 / 2];
                for (int y = 0; y < h; y++)
                {
                    byte pr = y < dark ? (byte)0 : r, pg = y < dark ? (byte)0 : g, pb = y < dark ? (byte)0 : b;
                    int pixel = unchecked((int)(0xFF000000u | ((uint)pb << 16) | ((uint)pg << 8) | pr));
                    byte luma = (byte)((pr * 77 + pg * 150 + pb * 29) >> 8);
                    for (int x = 0; x < w; x++)
                    {
                        pixels[y * w + x] = pixel;
                        planes[y * w + x] = luma;
                    }
                }
                for (int i = w * h; i < planes.Length; i++)
                {
                    planes[i] = 128;
                }
                Marshal.Copy(pixels, 0, Pixels, pixels.Length);
                Marshal.Copy(planes, 0, Planes, planes.Length);
                Android.Util.Log.Debug("NativeCamera", "frame " + frames + " decoded, " + Width + "x" + Height + ", colour #" + r.ToString("x2") + g.ToString("x2") + b.ToString("x2"));
            }

            // An EBML element header: the ID (1 to 4 bytes, marker bits kept) and the size (1 to 8 bytes; all ones
            // is "unknown", answered as -1). Answers the header's length, or -1 if it doesn't fit or is malformed.
            private static int ReadElementHeader(byte[] data, int pos, int end, out uint id, out long size)
            {
                id = 0;
                size = -1;
                if (pos >= end)
                {
                    return -1;
                }
                int idLength = LeadingLength(data[pos], 4);
                if (idLength < 0 || pos + idLength > end)
                {
                    return -1;
                }
                for (int i = 0; i < idLength; i++)
                {
                    id = (id << 8) | data[pos + i];
                }
                int at = pos + idLength;
                if (at >= end)
                {
                    return -1;
                }
                int sizeLength = LeadingLength(data[at], 8);
                if (sizeLength < 0 || at + sizeLength > end)
                {
                    return -1;
                }
                long value = data[at] & (0xFF >> sizeLength);
                bool allOnes = value == (0xFF >> sizeLength);
                for (int i = 1; i < sizeLength; i++)
                {
                    value = (value << 8) | data[at + i];
                    allOnes &= data[at + i] == 0xFF;
                }
                size = allOnes ? -1 : value;
                return idLength + sizeLength;
            }

            private static int LeadingLength(byte first, int max)
            {
                for (int i = 0; i < max; i++)
                {
                    if ((first & (0x80 >> i)) != 0)
                    {
                        return i + 1;
                    }
                }
                return -1;
            }

            private static long ReadUnsigned(byte[] data, int pos, int length)
            {
                long value = 0;
                for (int i = 0; i < length && i < 8; i++)
                {
                    value = (value << 8) | data[pos + i];
                }
                return value;
            }
        }
    }
}
