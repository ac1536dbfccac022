/*
 * A CocosSharp sprite that fakes a 3D tilt by moving the corner vertices of its single texture
 * quad in the plane and in Z. Each axis keeps its own skew angle in degrees. After the base sprite
 * fills in the quad, the callback uses the cosine of the angle to shorten one edge and the sine to
 * push it in depth. The pivot point decides which edge moves. Depth is divided by a factor that
 * comes from the screen aspect ratio, which is read once and cached for all instances.
 */
using CocosSharp;
using System;

namespace Sprites
{
	internal class RotatedSprite : CCSprite
	{
		/// <summary>
		/// Tilt in degrees about the vertical axis; zero leaves the horizontal vertex positions
		/// from the base class untouched.
		/// </summary>
		private float skewAngleX;

		private float skewAngleY;

		/// <summary>
		/// Static and shared; zero means it has not been read yet, so the screen size is looked up
		/// only on the first quad update.
		/// </summary>
		private static float screenAspectRatio;

		private CCPoint pivotPoint;

		public float GetSpinAngle()
		{
			return RotationX;
		}

		public void SetSpinAngle(float angle)
		{
			Rotation = angle;
		}

		public float GetSkewAngleX()
		{
			return skewAngleX;
		}

		public void SetSkewAngleX(float angle)
		{
			skewAngleX = angle;
			texQuadDirty = true;
			RefreshQuads();
		}

		public float GetSkewAngleY()
		{
			return skewAngleY;
		}

		public void SetSkewAngleY(float angle)
		{
			skewAngleY = angle;
			texQuadDirty = true;
			RefreshQuads();
		}

		public CCPoint GetPivotPoint()
		{
			return pivotPoint;
		}

		public void SetPivotPoint(CCPoint point)
		{
			pivotPoint = point;
			RefreshQuads();
		}

		static RotatedSprite()
		{
			// This assigns a static on CCSprite itself, so it applies to every CCSprite created
			// afterwards, not only this subclass.
			CCSprite.DefaultTexelToContentSizeRatios = CCSize.One;
		}

		public RotatedSprite()
		{
		}

		public RotatedSprite(CCTexture2D texture = null, CCRect? rect = null, bool rotated = false)
			: base(texture, rect, rotated)
		{
		}

		public RotatedSprite(CCSpriteFrame spriteFrame)
			: base(spriteFrame)
		{
		}

		public RotatedSprite(CCSize texturePixelSize, CCSpriteFrame spriteFrame)
			: base(texturePixelSize, spriteFrame)
		{
		}

		public RotatedSprite(string filename, CCRect? rect = null)
			: base(filename, rect)
		{
		}

		protected void RefreshQuads()
		{
		}

		protected override void UpdateSpriteTextureQuadsCallback(ref CCV3F_C4B_T2F_Quad[] quad)
		{
			base.UpdateSpriteTextureQuadsCallback(ref quad);
			if (screenAspectRatio == 0f)
			{
				CCSize screenSize = GameData.ResourceCache.GetScreenSize();
				screenAspectRatio = screenSize.Width / screenSize.Height;
			}
			// With a 16:9 screen: 1.778 squared is 3.16, halved is 1.58, squared is 2.50, which is
			// capped to 1.9. With 4:3 it gives 0.79, which deepens the tilt instead.
			double depthScale = screenAspectRatio * screenAspectRatio / 2f;
			depthScale *= depthScale;
			if (depthScale > 1.9)
			{
				depthScale = 1.9;
			}
			if (GetSkewAngleX() != 0f)
			{
				// With an angle of 60 and a width of 100, offsetX is 50 and depthX is 86.6 / 1.9 ≈
				// 45.6.
				double offsetX = Math.Cos(GetSkewAngleX() / 180.0 * Math.PI) * base.ContentSize.Width;
				double depthX = Math.Sin(GetSkewAngleX() / 180.0 * Math.PI) * base.ContentSize.Width;
				depthX /= depthScale;
				// A nonzero pivot X moves the left edge and keeps the right edge fixed; a zero
				// pivot X moves the right edge.
				if (GetPivotPoint().X != 0f)
				{
					CCVertex3F bottomLeft = quad[0].BottomLeft.Vertices;
					bottomLeft.X = (float)(base.ContentSize.Width - offsetX);
					bottomLeft.Z = (float)(-depthX);
					quad[0].BottomLeft.Vertices = bottomLeft;
					CCVertex3F topLeft = quad[0].TopLeft.Vertices;
					topLeft.X = (float)(base.ContentSize.Width - offsetX);
					topLeft.Z = (float)(-depthX);
					quad[0].TopLeft.Vertices = topLeft;
				}
				else
				{
					CCVertex3F bottomRight = quad[0].BottomRight.Vertices;
					bottomRight.X = (float)offsetX;
					bottomRight.Z = (float)depthX;
					quad[0].BottomRight.Vertices = bottomRight;
					CCVertex3F topRight = quad[0].TopRight.Vertices;
					topRight.X = (float)offsetX;
					topRight.Z = (float)depthX;
					quad[0].TopRight.Vertices = topRight;
				}
			}
			if (GetSkewAngleY() == 0f)
			{
				return;
			}
			// Same as the horizontal case, but the edges move along Y and the signs on Z are
			// reversed.
			double offsetY = Math.Cos(GetSkewAngleY() / 180.0 * Math.PI) * base.ContentSize.Height;
			double depthY = Math.Sin(GetSkewAngleY() / 180.0 * Math.PI) * base.ContentSize.Height;
			depthY /= depthScale;
			if (GetPivotPoint().Y != 0f)
			{
				CCVertex3F bottomRight = quad[0].BottomRight.Vertices;
				bottomRight.Y = (float)(base.ContentSize.Height - offsetY);
				bottomRight.Z = (float)depthY;
				quad[0].BottomRight.Vertices = bottomRight;
				CCVertex3F bottomLeft = quad[0].BottomLeft.Vertices;
				bottomLeft.Y = (float)(base.ContentSize.Height - offsetY);
				bottomLeft.Z = (float)depthY;
				quad[0].BottomLeft.Vertices = bottomLeft;
			}
			else
			{
				CCVertex3F topRight = quad[0].TopRight.Vertices;
				topRight.Y = (float)offsetY;
				topRight.Z = (float)(-depthY);
				quad[0].TopRight.Vertices = topRight;
				CCVertex3F topLeft = quad[0].TopLeft.Vertices;
				topLeft.Y = (float)offsetY;
				topLeft.Z = (float)(-depthY);
				quad[0].TopLeft.Vertices = topLeft;
			}
		}
	}
}
