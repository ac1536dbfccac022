// Stand-in for CocosSharp 1.6: CCTexture2D (a texture's size and settings; pixels only where code reads or
// writes them, or, for an image file, where it is drawn into a render texture), CCGraphicsResource and
// CCContentManager (where content files are found).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace CocosSharp
{
    public class CCGraphicsResource : IDisposable
    {
        internal bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public class CCTexture2D : CCGraphicsResource
    {
        public static bool OptimizeForPremultipliedAlpha = true;

        static readonly Dictionary<string, CCTexture2D> cache = new Dictionary<string, CCTexture2D>();

        Texture2D xnaTexture;
        readonly bool hasPixels;
        string path;
        Texture2D decoded;

        // The file name the code loaded the texture from, as it passed it (null for made textures).
        internal string Name { get; private set; }

        public int PixelsWide { get; private set; }

        public int PixelsHigh { get; private set; }

        public bool IsAntialiased { get; set; }

        // Only textures made in memory (render targets, sized or XNA textures) carry pixels; images loaded
        // from files are not decoded, so theirs is null.
        public Texture2D XNATexture
        {
            get
            {
                if (xnaTexture == null && hasPixels && PixelsWide > 0 && PixelsHigh > 0)
                {
                    xnaTexture = new Texture2D(CCApplication.XnaDeviceManager.GraphicsDevice, PixelsWide, PixelsHigh, false, SurfaceFormat.Color);
                }
                return xnaTexture;
            }
        }

        // The texture's pixels if it has been given or drawn any (null for a file image or an untouched target).
        internal Texture2D PixelsIfAny
        {
            get { return xnaTexture; }
        }

        // What a render texture draws of it: its pixels, or those of the image file it was loaded from, decoded then.
        internal Texture2D DrawnPixels
        {
            get
            {
                if (xnaTexture == null && decoded == null && path != null)
                {
                    decoded = ImageHeader.Decode(path);
                }
                return xnaTexture ?? decoded;
            }
        }

        CCTexture2D(string name, int width, int height, bool hasPixels)
        {
            Name = name;
            PixelsWide = width;
            PixelsHigh = height;
            this.hasPixels = hasPixels;
            IsAntialiased = true;
        }

        public CCTexture2D(Texture2D texture)
        {
            xnaTexture = texture;
            hasPixels = true;
            IsAntialiased = true;
            PixelsWide = texture != null ? texture.Width : 0;
            PixelsHigh = texture != null ? texture.Height : 0;
        }

        public CCTexture2D(int pixelsWide, int pixelsHigh, CCSurfaceFormat pixelFormat, bool premultipliedAlpha, bool mipMap)
            : this(null, pixelsWide, pixelsHigh, true)
        {
        }

        // Encoded image bytes (PNG): only the size is read.
        public CCTexture2D(byte[] data, CCSurfaceFormat pixelFormat, bool mipMap)
            : this(null, 0, 0, false)
        {
            int width, height;
            if (ImageHeader.TryReadSize(data, out width, out height))
            {
                PixelsWide = width;
                PixelsHigh = height;
            }
            else
            {
                CCLog.Log("CCTexture2D: image data is not a PNG; the texture is 0x0");
            }
        }

        internal static CCTexture2D Load(string fileName)
        {
            lock (cache)
            {
                CCTexture2D texture;
                if (cache.TryGetValue(fileName, out texture))
                {
                    return texture;
                }
                int width = 0, height = 0;
                string path = CCContentManager.SharedContentManager.Resolve(fileName, ".png");
                if (path == null)
                {
                    CCLog.Log("CCTexture2D: image not found: " + fileName);
                }
                else if (!ImageHeader.TryReadSize(ImageHeader.ReadStart(path), out width, out height))
                {
                    CCLog.Log("CCTexture2D: not a PNG image: " + fileName);
                }
                texture = new CCTexture2D(fileName, width, height, false);
                texture.path = width > 0 ? path : null;
                cache.Add(fileName, texture);
                return texture;
            }
        }
    }

    // The size of a PNG from its IHDR chunk (also after an Apple CgBI chunk), and the pixels of one.
    internal static class ImageHeader
    {
        // The pixels (RGBA, the first row at the top) of an image file, decoded by StbImageSharp, premultiplied by
        // alpha if CCTexture2D.OptimizeForPremultipliedAlpha.
        internal static Texture2D Decode(string path)
        {
            StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(path), StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            byte[] pixels = image.Data;
            for (int i = 0; i < pixels.Length && CCTexture2D.OptimizeForPremultipliedAlpha; i += 4)
            {
                for (int c = 0; c < 3; c++)
                {
                    pixels[i + c] = (byte)(pixels[i + c] * pixels[i + 3] / 255);
                }
            }
            var texture = new Texture2D(CCApplication.XnaDeviceManager.GraphicsDevice, image.Width, image.Height, false, SurfaceFormat.Color);
            texture.SetData(pixels);
            return texture;
        }

        internal static bool TryReadSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || data.Length < 24)
            {
                return false;
            }
            for (int i = 0; i < signature.Length; i++)
            {
                if (data[i] != signature[i])
                {
                    return false;
                }
            }
            int offset = 8;
            for (int chunk = 0; chunk < 4 && offset + 16 <= data.Length; chunk++)
            {
                int length = ReadBigEndian(data, offset);
                string type = System.Text.Encoding.ASCII.GetString(data, offset + 4, 4);
                if (type == "IHDR")
                {
                    width = ReadBigEndian(data, offset + 8);
                    height = ReadBigEndian(data, offset + 12);
                    return true;
                }
                offset += length + 12;
            }
            return false;
        }

        internal static byte[] ReadStart(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                var start = new byte[Math.Min(256, stream.Length)];
                int read = 0;
                while (read < start.Length)
                {
                    int n = stream.Read(start, read, start.Length - read);
                    if (n <= 0)
                    {
                        break;
                    }
                    read += n;
                }
                return start;
            }
        }

        static int ReadBigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }

    // Content lives under Stubs.Hosting.Paths.AssetsDir: RootDirectory, then RootDirectory/<search path>.
    public class CCContentManager
    {
        public static CCContentManager SharedContentManager = new CCContentManager();

        readonly List<string> searchPaths = new List<string>();

        internal CCContentManager()
        {
        }

        internal string RootDirectory { get; set; }

        public List<string> SearchPaths
        {
            get { return searchPaths; }
        }

        // The full path of a content file, or null. A name may already include the root directory; a name
        // without an extension also matches with defaultExtension.
        internal string Resolve(string name, string defaultExtension)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string assets = Stubs.Hosting.Paths.AssetsDir;
            string root = RootDirectory ?? "";
            var candidates = new List<string>();
            if (Path.IsPathRooted(name))
            {
                candidates.Add(name);
            }
            candidates.Add(Path.Combine(assets, root, name));
            foreach (string searchPath in searchPaths.ToArray())
            {
                candidates.Add(Path.Combine(assets, root, searchPath, name));
            }
            candidates.Add(Path.Combine(assets, name));
            foreach (string candidate in candidates)
            {
                if (File.Exists(candidate))
                {
                    return candidate;
                }
                if (defaultExtension != null && !Path.HasExtension(candidate) && File.Exists(candidate + defaultExtension))
                {
                    return candidate + defaultExtension;
                }
            }
            return null;
        }
    }
}
