// Stand-in for CocosSharp 1.6: CCRenderTexture (an offscreen target: its texture and the sprite that shows it).
// Between Begin and End, what is visited is drawn into the texture's pixels (Raster.cs); the target is made with
// CCRenderTargetUsage.DiscardContents, so as with MonoGame its old contents are discarded (cleared to transparent)
// when it is set as the target again.
namespace CocosSharp
{
    public class CCRenderTexture
    {
        public CCRenderTexture(CCSize contentSize, CCSize textureSizeInPixels, CCSurfaceFormat colorFormat, CCDepthFormat depthFormat, CCRenderTargetUsage usage)
        {
            Texture = new CCTexture2D((int)textureSizeInPixels.Width, (int)textureSizeInPixels.Height, colorFormat, true, false);
            Sprite = new CCSprite(Texture);
            Sprite.ContentSize = contentSize;
            ContentSize = contentSize;
        }

        public CCTexture2D Texture { get; private set; }

        public CCSprite Sprite { get; private set; }

        // The size of the space drawn into, spread over the texture's pixels.
        internal CCSize ContentSize { get; private set; }

        internal bool IsDrawing { get; private set; }

        public void Begin()
        {
            BeginWithClear(0, 0, 0, 0, 1f, 0);
        }

        public void BeginWithClear(byte r, byte g, byte b, byte a, float depth, int stencil)
        {
            IsDrawing = true;
            // a target nothing has drawn into yet is transparent already
            if (Texture.PixelsIfAny != null || r != 0 || g != 0 || b != 0 || a != 0)
            {
                if (Texture.XNATexture != null)
                {
                    Raster.Clear(Texture.XNATexture, r, g, b, a);
                }
            }
            Raster.Push(this);
        }

        public void End()
        {
            IsDrawing = false;
            Raster.Pop(this);
        }
    }
}
