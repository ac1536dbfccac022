using CocosSharp;

namespace GameObjects
{
	/// <summary>An image of the game by name: a frame of a loaded sprite sheet, else an image file.</summary>
	internal class SpriteCache
	{
		private readonly string textureName;
		private readonly CCSize size;

		private SpriteCache(string name)
		{
			textureName = name;
			size = GetSprite().ContentSize;
		}

		public static SpriteCache Create(string name)
		{
			return new SpriteCache(name);
		}

		public static CCSprite CreateSprite(string name)
		{
			return Create(name).GetSprite();
		}

		/// <summary>The frame of that name in the loaded sprite sheets, or null.</summary>
		public static CCSpriteFrame LoadSpriteFrame(string name)
		{
			return CCSpriteFrameCache.SharedSpriteFrameCache[name];
		}

		/// <summary>A new sprite of the image.</summary>
		public CCSprite GetSprite()
		{
			CCSpriteFrame frame = LoadSpriteFrame(textureName);
			return frame != null ? new CCSprite(frame) : new CCSprite(textureName);
		}

		public string GetTextureName()
		{
			return textureName;
		}

		public CCSize GetSize()
		{
			return size;
		}

		public CCSize GetContentSize() => GetSize();

		public CCSize GetTextureSize() => GetSize();

		public CCSize GetPixelSize() => GetSize();
	}
}
