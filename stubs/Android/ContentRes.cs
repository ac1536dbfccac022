// Stand-in for Mono.Android: Android.Content.Res (AssetManager over Paths.AssetsDir, AssetFileDescriptor,
// Resources.Configuration).
using System;
using System.IO;
using Stubs.Hosting;

namespace Android.Content.Res
{
    public sealed class AssetManager : Java.Lang.Object
    {
        internal AssetManager()
        {
        }

        public Stream Open(string fileName)
        {
            return File.OpenRead(Find(fileName));
        }

        public AssetFileDescriptor OpenFd(string fileName)
        {
            string path = Find(fileName);
            return new AssetFileDescriptor(path, new FileInfo(path).Length);
        }

        // Asset names are relative to the assets folder; a missing one is a FileNotFoundException naming it.
        internal static string Find(string fileName)
        {
            string path = Path.Combine(Paths.AssetsDir, fileName.TrimStart('/'));
            if (!File.Exists(path))
            {
                throw new Java.IO.FileNotFoundException(fileName);
            }
            return path;
        }
    }

    // An asset opened as a file: the descriptor, where the asset starts in it and how long it is. Assets are
    // plain files here, so it starts at 0 and spans the file.
    public sealed class AssetFileDescriptor : Java.Lang.Object
    {
        private readonly Java.IO.FileDescriptor descriptor;

        internal AssetFileDescriptor(string path, long length)
        {
            descriptor = new Java.IO.FileDescriptor(path);
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor
        {
            get { return descriptor; }
        }

        public long StartOffset
        {
            get { return 0; }
        }

        public long Length { get; }

        public void Close()
        {
            descriptor.Closed = true;
        }
    }

    public sealed class Resources : Java.Lang.Object
    {
        internal Resources()
        {
        }

        public Configuration Configuration
        {
            get { return new Configuration(); }
        }
    }

    public sealed class Configuration : Java.Lang.Object
    {
        internal Configuration()
        {
            // 1024x768 pixels at 160 dpi is 1024x768 dp: an extra-large, not long, screen.
            ScreenLayout = ScreenLayout.SizeXlarge | ScreenLayout.LongNo;
            string[] parts = Device.Locale.Split('-', '_');
            Locale = new Java.Util.Locale(parts[0].ToLowerInvariant(), parts.Length > 1 ? parts[1].ToUpperInvariant() : "");
        }

        public ScreenLayout ScreenLayout { get; }

        public Java.Util.Locale Locale { get; }
    }

    [Flags]
    public enum ScreenLayout
    {
        SizeMask = 0x0f,
        SizeLarge = 0x03,
        SizeXlarge = 0x04,
        LongNo = 0x10,
    }
}
