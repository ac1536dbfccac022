// Stand-in for MonoGame's Android build: Microsoft.Xna.Framework.Graphics: Texture2D and SurfaceFormat
// (GraphicsDevice is the empty shell in Shells.cs). There is no GPU: a texture keeps its pixels in memory, in its
// surface format (4 bytes a pixel for Color, 2 for Bgr565), starting all zero; SetData and GetData copy them, and
// like MonoGame they insist that the data covers the whole texture. Mipmap levels beyond the first are not kept.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat
    {
        Color = 0,
        Bgr565 = 1
    }

    public partial class Texture2D
    {
        private readonly byte[] pixels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipmap, SurfaceFormat format)
        {
            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }
            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width", "Texture width must be greater than zero");
            }
            if (height <= 0)
            {
                throw new ArgumentOutOfRangeException("height", "Texture height must be greater than zero");
            }
            Width = width;
            Height = height;
            pixels = new byte[width * height * BytesPerPixel(format)];
        }

        public int Width { get; }

        // The pixel bytes themselves (the renderer stand-in draws into them; lock them while using them).
        internal byte[] Pixels
        {
            get { return pixels; }
        }

        public int Height { get; }

        public void SetData<T>(T[] data) where T : struct
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            SetData(data, 0, data.Length);
        }

        public void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
            ReadOnlySpan<byte> bytes = MemoryMarshal.AsBytes(Elements(data, startIndex, elementCount));
            lock (pixels)
            {
                bytes.CopyTo(pixels);
            }
        }

        public void GetData<T>(T[] data) where T : struct
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            Span<byte> bytes = MemoryMarshal.AsBytes(Elements(data, 0, data.Length));
            lock (pixels)
            {
                pixels.CopyTo(bytes);
            }
        }

        private Span<T> Elements<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (startIndex < 0 || elementCount < 0 || startIndex + elementCount > data.Length)
            {
                throw new ArgumentException("startIndex and elementCount must lie within data");
            }
            int size = elementCount * Unsafe.SizeOf<T>();
            if (size != pixels.Length)
            {
                throw new ArgumentException("elementCount is not the right size, elementCount * sizeof(T) is " + size
                    + ", but data size is " + pixels.Length + " bytes.", "elementCount");
            }
            return new Span<T>(data, startIndex, elementCount);
        }

        private static int BytesPerPixel(SurfaceFormat format)
        {
            switch (format)
            {
                case SurfaceFormat.Color:
                    return 4;
                case SurfaceFormat.Bgr565:
                    return 2;
                default:
                    throw new ArgumentException("Unknown surface format " + format, "format");
            }
        }
    }
}
