/*
 * Wraps a CocosSharp sprite loaded by name and records its size and a loaded flag. It also
 * supports sprite-sheet frames whose real textures are loaded only when a frame is first fetched.
 * ImageNamed builds an image and loads its sprite. SetLoadedCallback runs a callback at once if
 * loading is done, or keeps it until loading finishes. LazyLoadSpriteFrame registers a sheet
 * against a tiny placeholder texture whose height encodes the sheet's position in a static list,
 * and FetchSpriteFrame reads that height back to load the real sheet on demand.
 */
using System;
using Xamarin.Essentials;
using CocosSharp;
using Utils = Randomness.AppUtilities;
using DHHouse = GameData.ResourceCache;

namespace BriroVia
{
    public class DHImage
    {
        /// <summary>
        /// Plist names in registration order. Each entry's index plus one is the pixel height of
        /// its placeholder texture.
        /// </summary>
        private static System.Collections.Generic.List<string> SpriteFrames;
        private Action LoadedCallback;

        static Amib.Threading.SmartThreadPool threadpool;

        public CocosSharp.CCSize Size   { get; private set; }
        public bool Lazy { get; private set; }
        public bool Loaded { get; private set; }
        private CocosSharp.CCSprite _cgimage;
        public CocosSharp.CCSprite CGImage  { 
            private set { _cgimage = value; }
            get {
                // A cached sprite whose texture has zero pixel width is treated as not drawable,
                // so it is fetched again by Name and the cache is replaced.
                if (_cgimage.Texture.PixelsWide > 0)
                {
                    return _cgimage;
                }
                _cgimage = FetchSprite(Name);
                return _cgimage;
            } 
        }
        public String Name  { get; private set; }
        public void SetLoadedCallback(Action loadcallback)
        {
            LoadedCallback = loadcallback;
            // If loading has already finished, the callback runs immediately and is then dropped,
            // so it fires at most once on either path.
            if (Loaded)
            {
                LoadedCallback();
                LoadedCallback = null;
            }
        }
        public static DHImage ImageNamed(string name, bool lazy = false)
        {
            // lazy is overwritten here, so ImageNamed loads synchronously through the else branch
            // and returns an image that is already Loaded.
            lazy = false;
            // A null name yields null rather than an empty image.
            if (name == null)
                return null;
            DHImage im = new DHImage();
            if (lazy)
            {
                im.Loaded = false;
                im.Lazy = true;
                im.Size = DHHouse.imageSize(name);

                if (threadpool == null)
                {
                    threadpool = new Amib.Threading.SmartThreadPool(10000, 5, 5);
                }
                threadpool.QueueWorkItem(new Amib.Threading.Action(() =>
                {
                    Utils.Log("loading " + name + " in background");
                    im._loadImage(name);
                    im.Loaded = true;
                    if (im.LoadedCallback != null)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            if (im.CGImage.ContentSize.Width == 0)
                            {   // Try reload on main thread - drawing in background thread seems to fail
                                Utils.Log("Trying reload on main thread : " + im.Name);
                                System.Console.WriteLine("Trying reload on main thread : " + im.Name);
                                im.Loaded = false;
                                im._loadImage(name);
                                im.Loaded = true;
                            }
                            im.LoadedCallback();
                            im.LoadedCallback = null;
                        });
                    }
                }), Amib.Threading.WorkItemPriority.Normal);
            }
            else
            {
                // Loaded stays false during the load and is set only after _loadImage returns.
                im.Loaded = false;
                im.Lazy = false;
                im._loadImage(name);
                im.Loaded = true;
            }
            return im;
        }
        public DHImage()
        {
        }

        public static void LazyLoadSpriteFrame(string plistFileName)
        {
            if (SpriteFrames == null)
            {
                SpriteFrames = new System.Collections.Generic.List<string>();
            }

            // The placeholder is 1 pixel wide and Count+1 pixels high. The first plist registered
            // gets height 1, the second height 2, and so on.
            CCTexture2D tex = new CCTexture2D(1, (SpriteFrames.Count + 1), CCSurfaceFormat.Color, true, false); // Create a place holder texture so we can spot this spriteframe
            CCSpriteFrameCache.SharedSpriteFrameCache.AddSpriteFrames(plistFileName, tex);

            SpriteFrames.Add(plistFileName);
        }
        public static CCSprite FetchSprite(string name)
        {
            CCSprite newspr = new CCSprite(name);
            return newspr;
        }
        public static CCSpriteFrame FetchSpriteFrame(string name)
        {
            CCSpriteFrame frame = CCSpriteFrameCache.SharedSpriteFrameCache[name];
            if (frame == null)
                return null;
            // Placeholders are exactly 1 pixel wide, so any wider texture is real. For a
            // placeholder, the height is turned back into a list index: the third plist registered
            // has height 3 and maps to SpriteFrames[2].
            if (frame.Texture.PixelsWide > 1)
            {
                return frame;
            }

            // Place holder frame, so load actual texture
            string plistfilename = SpriteFrames[frame.Texture.PixelsHigh - 1];

            Utils.Log("Loading real texture " + plistfilename + " in order to find " + name);
            // Overwriting is allowed so the real sheet's frames replace the placeholder-backed
            // frames already cached under the same names. Premultiplied-alpha optimisation is
            // switched off for the texture about to load.
            CCSpriteFrameCache.SharedSpriteFrameCache.AllowFrameOverwrite = true;
            CCTexture2D.OptimizeForPremultipliedAlpha = false;

            CCSpriteFrameCache.SharedSpriteFrameCache.AddSpriteFrames(plistfilename);

            // The frame is looked up again so the caller receives the one backed by the real
            // texture.
            return CCSpriteFrameCache.SharedSpriteFrameCache[name];
        }
        public void LoadSprite(CCSprite3D tex)
        {
            // An image built from a 3D sprite takes a fixed name and counts as loaded at once.
            Name = "__sprite";
            _cgimage = tex;
            Size = _cgimage.ContentSize;
            Loaded = true;
        }
        private void _loadImage(String filename)
        {
            // A null or empty name clears the sprite and leaves Name and Size as they were.
            if ((filename == null) || (filename.Equals("")))
            {
                _cgimage = null;
                return;
            }
            Name = filename;
            _cgimage = FetchSprite(filename);
            Size = _cgimage.ContentSize;
        }
    }
}
