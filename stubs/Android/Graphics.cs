// Stand-in for Mono.Android: Android.Graphics.Bitmap (size, row bytes, copying its pixels into a buffer).
namespace Android.Graphics
{
    // Pixels in RGB_565, two bytes each.
    public sealed class Bitmap : Java.Lang.Object
    {
        private readonly byte[] pixels;

        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new byte[RowBytes * height];
        }

        public int Width { get; }

        public int Height { get; }

        public int RowBytes
        {
            get { return Width * 2; }
        }

        public void CopyPixelsToBuffer(Java.Nio.Buffer dst)
        {
            ((Java.Nio.ByteBuffer)dst).Put(pixels, 0, pixels.Length);
        }
    }
}
