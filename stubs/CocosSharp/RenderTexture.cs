// Stand-in for CocosSharp 1.6: CCRenderTexture (an offscreen target: its texture and the sprite that shows it;
// what is visited between Begin and End is not drawn, only the sizes and state are kept).
namespace CocosSharp
{
    public class CCRenderTexture
    {
        public CCRenderTexture(CCSize contentSize, CCSize textureSizeInPixels, CCSurfaceFormat colorFormat, CCDepthFormat depthFormat, CCRenderTargetUsage usage)
        {
            Texture = new CCTexture2D((int)textureSizeInPixels.Width, (int)textureSizeInPixels.Height, colorFormat, true, false);
            Sprite = new CCSprite(Texture);
            Sprite.ContentSize = contentSize;
        }

        public CCTexture2D Texture { get; private set; }

        public CCSprite Sprite { get; private set; }

        internal bool IsDrawing { get; private set; }

        public void Begin()
        {
            IsDrawing = true;
        }

        public void BeginWithClear(byte r, byte g, byte b, byte a, float depth, int stencil)
        {
            IsDrawing = true;
        }

        public void End()
        {
            IsDrawing = false;
        }
    }
}
