// Stand-in for CocosSharp 1.6: CCSprite (a textured quad: texture, texture rect, flips, blend; the quad is
// rebuilt at draw time and handed to UpdateSpriteTextureQuadsCallback), CCSprite3D, CCSpriteFrame and
// CCSpriteFrameCache (sprite sheets from .plist files).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CocosSharp
{
    public class CCSprite : CCNode
    {
        public static CCSize DefaultTexelToContentSizeRatios { get; set; } = CCSize.One;

        CCTexture2D texture;
        CCRect textureRectInPixels;
        CCSpriteFrame spriteFrame;
        bool flipY;
        bool isAntialiased = true;
        CCV3F_C4B_T2F_Quad[] quads = new CCV3F_C4B_T2F_Quad[1];

        protected bool texQuadDirty = true;

        // What the screen text names the sprite by: the file or frame it came from.
        internal string ImageName;

        public CCSprite()
        {
            anchorPoint = new CCPoint(0.5f, 0.5f);
            BlendFunc = CCBlendFunc.AlphaBlend;
        }

        public CCSprite(CCTexture2D texture = null, CCRect? texRectInPixels = null, bool rotated = false)
            : this()
        {
            SetTexture(texture, texRectInPixels);
            if (texture != null)
            {
                ImageName = texture.Name;
            }
        }

        public CCSprite(string fileName, CCRect? texRectInPixels = null)
            : this(CCTexture2D.Load(fileName), texRectInPixels)
        {
            ImageName = fileName;
        }

        public CCSprite(CCSpriteFrame spriteFrame)
            : this()
        {
            SetFrame(spriteFrame);
        }

        public CCSprite(CCSize contentSize, CCSpriteFrame spriteFrame)
            : this(spriteFrame)
        {
            this.contentSize = contentSize;
        }

        void SetTexture(CCTexture2D newTexture, CCRect? rectInPixels)
        {
            texture = newTexture;
            if (newTexture == null)
            {
                return;
            }
            textureRectInPixels = rectInPixels ?? new CCRect(0, 0, newTexture.PixelsWide, newTexture.PixelsHigh);
            CCSize ratio = DefaultTexelToContentSizeRatios;
            contentSize = new CCSize(textureRectInPixels.Size.Width / ratio.Width, textureRectInPixels.Size.Height / ratio.Height);
            transformIsDirty = true;
            texQuadDirty = true;
        }

        void SetFrame(CCSpriteFrame frame)
        {
            spriteFrame = frame;
            if (frame == null)
            {
                return;
            }
            SetTexture(frame.Texture, frame.RectInPixels);
            contentSize = frame.ContentSize;
            ImageName = frame.Name ?? (frame.Texture != null ? frame.Texture.Name : null);
        }

        public CCTexture2D Texture
        {
            get { return texture; }
            set
            {
                if (value == texture)
                {
                    return;
                }
                // An empty sprite takes the whole new texture.
                bool empty = texture == null || textureRectInPixels.Size.Width == 0 || textureRectInPixels.Size.Height == 0;
                if (empty)
                {
                    SetTexture(value, null);
                }
                else
                {
                    texture = value;
                    texQuadDirty = true;
                }
                spriteFrame = null;
                ImageName = value != null ? value.Name : null;
            }
        }

        public CCSpriteFrame SpriteFrame
        {
            get { return spriteFrame ?? (texture == null ? null : new CCSpriteFrame(texture, textureRectInPixels, contentSize, ImageName)); }
            set { SetFrame(value); }
        }

        public override CCSize ContentSize
        {
            get { return base.ContentSize; }
            set
            {
                base.ContentSize = value;
                texQuadDirty = true;
            }
        }

        public CCBlendFunc BlendFunc { get; set; }

        public bool FlipY
        {
            get { return flipY; }
            set
            {
                flipY = value;
                texQuadDirty = true;
            }
        }

        public bool IsAntialiased
        {
            get { return texture != null ? texture.IsAntialiased : isAntialiased; }
            set
            {
                isAntialiased = value;
                if (texture != null)
                {
                    texture.IsAntialiased = value;
                }
            }
        }

        // Draw time: rebuild the quad if something changed it; inside a render texture, a texture that carries
        // pixels, or an image file's, is drawn into it.
        protected override void VisitRenderer(ref CCAffineTransform worldTransform)
        {
            if (texQuadDirty)
            {
                UpdateSpriteTextureQuads();
            }
            if (Raster.Target != null)
            {
                Raster.Sprite(worldTransform, contentSize, textureRectInPixels, texture, flipY, DisplayedOpacity, BlendFunc);
            }
        }

        void UpdateSpriteTextureQuads()
        {
            float width = contentSize.Width;
            float height = contentSize.Height;
            quads[0].BottomLeft.Vertices = new CCVertex3F { X = 0, Y = 0, Z = 0 };
            quads[0].BottomRight.Vertices = new CCVertex3F { X = width, Y = 0, Z = 0 };
            quads[0].TopLeft.Vertices = new CCVertex3F { X = 0, Y = height, Z = 0 };
            quads[0].TopRight.Vertices = new CCVertex3F { X = width, Y = height, Z = 0 };
            UpdateSpriteTextureQuadsCallback(ref quads);
            texQuadDirty = false;
        }

        // The box of the quad as drawn (its corners' x and y; the depth is left out), in node space.
        internal CCRect DrawnBounds
        {
            get
            {
                if (texQuadDirty)
                {
                    UpdateSpriteTextureQuads();
                }
                CCV3F_C4B_T2F_Quad q = quads[0];
                float[] xs = { q.BottomLeft.Vertices.X, q.BottomRight.Vertices.X, q.TopLeft.Vertices.X, q.TopRight.Vertices.X };
                float[] ys = { q.BottomLeft.Vertices.Y, q.BottomRight.Vertices.Y, q.TopLeft.Vertices.Y, q.TopRight.Vertices.Y };
                return new CCRect(xs.Min(), ys.Min(), xs.Max() - xs.Min(), ys.Max() - ys.Min());
            }
        }

        // Subclasses may bend the freshly built quad (vertex positions in content space).
        protected virtual void UpdateSpriteTextureQuadsCallback(ref CCV3F_C4B_T2F_Quad[] quads)
        {
        }
    }

    public class CCSprite3D : CCSprite
    {
    }

    public class CCSpriteFrame
    {
        internal CCSpriteFrame(CCTexture2D texture, CCRect rectInPixels, CCSize contentSize, string name)
        {
            Texture = texture;
            RectInPixels = rectInPixels;
            ContentSize = contentSize;
            Name = name;
        }

        internal string Name { get; private set; }

        internal CCRect RectInPixels { get; private set; }

        public CCSize ContentSize { get; private set; }

        public CCTexture2D Texture { get; set; }
    }

    public class CCSpriteFrameCache
    {
        static readonly CCSpriteFrameCache shared = new CCSpriteFrameCache();

        readonly Dictionary<string, CCSpriteFrame> frames = new Dictionary<string, CCSpriteFrame>();

        CCSpriteFrameCache()
        {
        }

        public static CCSpriteFrameCache SharedSpriteFrameCache
        {
            get { return shared; }
        }

        public bool AllowFrameOverwrite { get; set; }

        public CCSpriteFrame this[string name]
        {
            get
            {
                lock (frames)
                {
                    CCSpriteFrame frame;
                    return name != null && frames.TryGetValue(name, out frame) ? frame : null;
                }
            }
        }

        // The texture named in the plist's metadata (or the plist's name with .png).
        public void AddSpriteFrames(string plistFileName)
        {
            AddSpriteFrames(plistFileName, null);
        }

        public void AddSpriteFrames(string plistFileName, CCTexture2D pobTexture)
        {
            string path = CCContentManager.SharedContentManager.Resolve(plistFileName, ".plist");
            if (path == null)
            {
                CCLog.Log("CCSpriteFrameCache: plist not found: " + plistFileName);
                return;
            }
            XElement root;
            using (var reader = System.Xml.XmlReader.Create(path, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Ignore }))
            {
                root = XDocument.Load(reader).Root.Element("dict");
            }
            XElement frameDict = Value(root, "frames");
            if (frameDict == null)
            {
                CCLog.Log("CCSpriteFrameCache: no frames in " + plistFileName);
                return;
            }
            if (pobTexture == null)
            {
                XElement metadata = Value(root, "metadata");
                string textureName = (string)Value(metadata, "realTextureFileName") ?? (string)Value(metadata, "textureFileName");
                string folder = Path.GetDirectoryName(plistFileName);
                textureName = textureName != null ? Path.Combine(folder, textureName) : Path.ChangeExtension(plistFileName, ".png");
                pobTexture = CCTexture2D.Load(textureName);
            }
            foreach (var entry in Entries(frameDict))
            {
                XElement frame = entry.Value;
                CCRect rect;
                string rectText = (string)(Value(frame, "frame") ?? Value(frame, "textureRect"));
                if (rectText != null)
                {
                    float[] n = Numbers(rectText);
                    rect = new CCRect(n[0], n[1], n[2], n[3]);
                }
                else
                {
                    rect = new CCRect(Number(frame, "x"), Number(frame, "y"), Number(frame, "width"), Number(frame, "height"));
                }
                string sourceText = (string)(Value(frame, "sourceSize") ?? Value(frame, "spriteSourceSize"));
                CCSize size = rect.Size;
                if (sourceText != null)
                {
                    float[] n = Numbers(sourceText);
                    size = new CCSize(n[0], n[1]);
                }
                lock (frames)
                {
                    if (AllowFrameOverwrite || !frames.ContainsKey(entry.Key))
                    {
                        frames[entry.Key] = new CCSpriteFrame(pobTexture, rect, size, entry.Key);
                    }
                }
            }
        }

        // Plist dicts: <key>k</key> followed by its value element.
        static IEnumerable<KeyValuePair<string, XElement>> Entries(XElement dict)
        {
            XElement[] items = dict.Elements().ToArray();
            for (int i = 0; i + 1 < items.Length; i += 2)
            {
                yield return new KeyValuePair<string, XElement>(items[i].Value, items[i + 1]);
            }
        }

        static XElement Value(XElement dict, string key)
        {
            if (dict == null)
            {
                return null;
            }
            foreach (var entry in Entries(dict))
            {
                if (entry.Key == key)
                {
                    return entry.Value;
                }
            }
            return null;
        }

        static float Number(XElement dict, string key)
        {
            XElement value = Value(dict, key);
            return value == null ? 0 : float.Parse(value.Value, CultureInfo.InvariantCulture);
        }

        // "{{x,y},{w,h}}" -> x, y, w, h.
        static float[] Numbers(string text)
        {
            return text.Split(new[] { '{', '}', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => float.Parse(part, CultureInfo.InvariantCulture))
                .Concat(new float[4])
                .ToArray();
        }
    }
}
