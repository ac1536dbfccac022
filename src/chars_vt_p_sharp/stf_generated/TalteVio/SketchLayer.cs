/*
 * Holds a drawable layer. Lines, segments and rectangles are queued on a CCDrawNode in doubled
 * coordinates and the layer is marked for redraw. GetTexture then bakes them into a render texture
 * twice the size of Width by Height, using a second texture as scratch space, and empties the draw
 * node. When persistence is on, the baked pixels are read back into a byte buffer so that Plist
 * can save them. The PropertyBag constructor and InitWithPlist restore the id, size, visibility
 * and those bytes, and the next GetTexture uploads the bytes. Initialize must run before drawing,
 * because it creates the draw node, the sprite and the pen.
 */
using System;
using Android.OS;
using GameData;
using CocosSharp;
using Collections2;
using Dictionaries;
using ExtensionMethods;
using GameItems;
using Localization;
using Microsoft.AppCenter.Crashes;
using PlistValues;
using Randomness;
using Serialization;

namespace Models
{
	internal class SketchLayer : ValueFactory
	{
		protected char Separator;
		protected object Tag;
		protected CCColor4F penColor;
		protected ObjectList Attributes;
		/// <summary>
		/// When true, GetTexture copies the GPU pixels into pixelBuffer after each redraw, and
		/// Plist writes them out.
		/// </summary>
		protected bool persistPixels;
		public CCDrawNode Canvas;
		private CCRenderTexture copyTexture;
		private CCRenderTexture renderTexture;
		private CCSprite sprite;
		/// <summary>
		/// Bytes restored from a plist and waiting to be uploaded; the first redraw consumes them
		/// and sets this to null.
		/// </summary>
		private DataValue pixelData;
		/// <summary>
		/// Allocated on first readback at PixelsHigh * PixelsWide * 4 bytes, four per pixel; for
		/// example, a 100x50 layer has a 200x100 texture and needs 80,000 bytes.
		/// </summary>
		private byte[] pixelBuffer;
		private bool visible;
		/// <summary>
		/// Set by every draw call and by the restore paths; while it is false, GetTexture returns
		/// the existing texture without compositing.
		/// </summary>
		private bool needsRedraw;

		public string uuid { get; private set; }

		public bool GetVisible()
		{
			return visible;
		}

		public void SetVisible(bool value)
		{
			visible = value;
		}

		public bool GetNeedsRedraw()
		{
			return needsRedraw;
		}

		private void SetNeedsRedraw(bool value)
		{
			needsRedraw = value;
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		public SketchLayer()
		{
		}

		public SketchLayer(int width, int height) : this(width, height, true)
		{
		}

		public SketchLayer(int width, int height, bool persist)
		{
			Width = width;
			Height = height;
			persistPixels = persist;
			Initialize();
		}

		/// <summary>
		/// Replaces the sprite, canvas, pen and attributes, so calling this after drawing discards
		/// queued strokes and resets the pen to opaque white. An id is generated only when none is
		/// set: the scene name plus a shared counter, which is advanced on each attempt until no
		/// registered object has that id.
		/// </summary>
		public void Initialize()
		{
			sprite = new CCSprite();
			Canvas = new CCDrawNode();
			penColor = new CCColor4F(1f, 1f, 1f, 1f);
			Attributes = new ObjectList(Array.Empty<ValueFactory>());
			ResourceCache cache = ResourceCache.GetInstance();
			if (uuid == null)
			{
				// For example, with scene "S" and counter 7 the id is "S7" and the counter becomes
				// 8; if "S7" is already registered, "S8" is tried next.
				do
				{
					string sceneName = cache.GetSceneName();
					ResourceCache counter = ResourceCache.GetInstance();
					long stamp = counter.GetTimestamp();
					counter.SetTimestamp(stamp + 1L);
					uuid = sceneName + stamp.ToString();
				}
				while (ResourceCache.GetRegisteredObject(uuid) != null);
			}
			AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(41266) + uuid);
			ResourceCache.NoOp(this);
		}

		public CCTexture2D GetTexture()
		{
			if (renderTexture == null)
			{
				// Both targets are twice the layer size because every draw call doubles its
				// coordinates.
				renderTexture = new CCRenderTexture(new CCSize(Width * 2, Height * 2), new CCSize(Width * 2, Height * 2), CCSurfaceFormat.Color, CCDepthFormat.None, CCRenderTargetUsage.DiscardContents);
				copyTexture = new CCRenderTexture(new CCSize(Width * 2, Height * 2), new CCSize(Width * 2, Height * 2), CCSurfaceFormat.Color, CCDepthFormat.None, CCRenderTargetUsage.DiscardContents);
			}
			if (!GetNeedsRedraw())
			{
				CCRenderTexture current = renderTexture;
				return current != null ? current.Texture : null;
			}
			// The restored bytes are uploaded once and then dropped, so later redraws keep
			// building on the current texture instead of reloading the saved image.
			if (pixelData != null && pixelData.GetBytes() != null)
			{
				renderTexture.Texture.XNATexture.SetData<byte>(pixelData.GetBytes());
				pixelData = null;
			}
			// The targets use DiscardContents, so the current image is first drawn into
			// copyTexture and then drawn back into renderTexture beneath the new strokes. Both
			// sprites are offset by ResourceCache.GetDefaultRotation() on each axis.
			CCSprite source = new CCSprite(renderTexture.Texture, null, false);
			source.Position = new CCPoint(source.ContentSize.Width / 2f - ResourceCache.GetDefaultRotation(), source.ContentSize.Height / 2f + ResourceCache.GetDefaultRotation());
			copyTexture.Begin();
			source.Visit();
			copyTexture.End();
			copyTexture.ForceRender();
			renderTexture.Texture.IsAntialiased = false;
			CCSprite copy = new CCSprite(copyTexture.Texture, null, false);
			copy.Position = new CCPoint(source.ContentSize.Width / 2f - ResourceCache.GetDefaultRotation(), source.ContentSize.Height / 2f + ResourceCache.GetDefaultRotation());
			renderTexture.Begin();
			copy.Visit();
			Canvas.Visit();
			renderTexture.End();
			renderTexture.ForceRender();
			// The strokes are now part of the texture; clearing them keeps the next redraw from
			// drawing them a second time.
			Canvas.Clear();
			renderTexture.Texture.IsAntialiased = true;
			SetNeedsRedraw(false);
			// A failed readback is reported to crash tracking on Lollipop and newer and is
			// otherwise ignored; the texture is still returned.
			try
			{
				if (persistPixels)
				{
					if (pixelBuffer == null)
					{
						pixelBuffer = new byte[renderTexture.Texture.PixelsHigh * renderTexture.Texture.PixelsWide * 4];
					}
					renderTexture.Texture.XNATexture.GetData<byte>(pixelBuffer);
				}
			}
			catch (Exception ex)
			{
				if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
				{
					Crashes.TrackError(ex, null);
				}
			}
			return renderTexture.Texture;
		}

		/// <summary>
		/// Creates the targets if they are missing, clears renderTexture to transparent black, and
		/// marks the layer so the next GetTexture composites.
		/// </summary>
		public void PrepareRenderTexture()
		{
			if (renderTexture == null)
			{
				renderTexture = new CCRenderTexture(new CCSize(Width * 2, Height * 2), new CCSize(Width * 2, Height * 2), CCSurfaceFormat.Color, CCDepthFormat.None, CCRenderTargetUsage.DiscardContents);
				copyTexture = new CCRenderTexture(new CCSize(Width * 2, Height * 2), new CCSize(Width * 2, Height * 2), CCSurfaceFormat.Color, CCDepthFormat.None, CCRenderTargetUsage.DiscardContents);
			}
			renderTexture.BeginWithClear(0, 0, 0, 0, 1f, 0);
			renderTexture.End();
			renderTexture.ForceRender();
			SetNeedsRedraw(true);
		}

		public void DrawSoftSegment(float x1, float y1, float x2, float y2)
		{
			// This changes the shared pen alpha for good, so later DrawLine calls also draw at 0.7
			// alpha.
			penColor.A = 0.7f;
			Canvas.BlendFunc = CCBlendFunc.NonPremultiplied;
			Canvas.DrawSegment(new CCPoint(x1 * 2f, y1 * 2f), new CCPoint(x2 * 2f, y2 * 2f), 3f, penColor, CCLineCap.Round);
			SetNeedsRedraw(true);
		}

		public void DrawLine(float x1, float y1, float x2, float y2)
		{
			DrawLineWithWidth(x1, y1, x2, y2, 3f);
		}

		/// <summary>
		/// Only the endpoints are doubled; the width is passed through unchanged.
		/// </summary>
		public void DrawLineWithWidth(float x1, float y1, float x2, float y2, float width)
		{
			Canvas.DrawLine(new CCPoint(x1 * 2f, y1 * 2f), new CCPoint(x2 * 2f, y2 * 2f), width, (CCColor4B)penColor, CCLineCap.Square);
			SetNeedsRedraw(true);
		}

		public void DrawShadowSegment(float x1, float y1, float x2, float y2)
		{
			Canvas.BlendFunc = CCBlendFunc.NonPremultiplied;
			// A fixed translucent black stroke, 9 wide, that leaves the pen color untouched.
			Canvas.DrawSegment(new CCPoint(x1 * 2f, y1 * 2f), new CCPoint(x2 * 2f, y2 * 2f), 9f, new CCColor4F(0f, 0f, 0f, 0.6f), CCLineCap.Round);
			SetNeedsRedraw(true);
		}

		/// <summary>
		/// Paints opaque black rather than making the area transparent.
		/// </summary>
		public void ClearRect(int x, int y, int width, int height) => DrawBlackRect(x, y, width, height);

		public void DrawBlackRect(int x, int y, int width, int height)
		{
			Canvas.BlendFunc = CCBlendFunc.NonPremultiplied;
			Canvas.DrawRect(new CCRect(x * 2, y * 2, width * 2, height * 2), (CCColor4B)new CCColor4F(0f, 0f, 0f, 1f));
			SetNeedsRedraw(true);
		}

		public void SetPenColor(CCColor4F color)
		{
			penColor = color;
		}

		public void SetPenColorFromBytes(CCColor4B color)
		{
			// Maps each byte from the range 0–255 to 0–1; for example, 128 becomes about 0.502.
			penColor = new CCColor4F(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
		}

		/// <summary>
		/// For the pixel entry, bytes still waiting to be uploaded take priority over the last
		/// readback. The entry is left out when persistence is off or neither source exists.
		/// </summary>
		public PropertyBag Plist()
		{
			PropertyBag plist = new PropertyBag();
			plist[ResourceStrings.DecryptResourceString(40450)] = ValueFactory.FromString(uuid);
			plist[ResourceStrings.DecryptResourceString(5220)] = ValueFactory.FromInt(Width);
			plist[ResourceStrings.DecryptResourceString(5302)] = ValueFactory.FromInt(Height);
			plist[ResourceStrings.DecryptResourceString(13896)] = ValueFactory.FromBool(GetVisible());
			plist[ResourceStrings.DecryptResourceString(13908)] = ValueFactory.FromBool(persistPixels);
			if (persistPixels)
			{
				if (pixelData != null)
				{
					plist[ResourceStrings.DecryptResourceString(41306)] = pixelData;
				}
				else if (pixelBuffer != null)
				{
					plist[ResourceStrings.DecryptResourceString(41306)] = ValueFactory.FromBytes(pixelBuffer);
				}
			}
			return plist;
		}

		/// <summary>
		/// The size is read as ints, and the pixel entry is cast with 'as', so a value of another
		/// type becomes null. Initialize runs after the id is assigned, so the saved id is kept
		/// rather than regenerated.
		/// </summary>
		public void InitWithPlist(PropertyBag p)
		{
			uuid = p[ResourceStrings.DecryptResourceString(40450)].ToString();
			Width = MyExtensions.IntValue(p[ResourceStrings.DecryptResourceString(5220)]);
			Height = MyExtensions.IntValue(p[ResourceStrings.DecryptResourceString(5302)]);
			SetVisible(MyExtensions.BoolValue(p[ResourceStrings.DecryptResourceString(13896)]));
			persistPixels = MyExtensions.BoolValue(p[ResourceStrings.DecryptResourceString(13908)]);
			pixelData = p[ResourceStrings.DecryptResourceString(41306)] as DataValue;
			Initialize();
			SetNeedsRedraw(true);
		}

		public SketchLayer(PropertyBag plist)
		{
			AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(41312));
			uuid = plist[ResourceStrings.DecryptResourceString(40450)].ToString();
			// The size is read as a float and truncated, so 12.9 becomes 12.
			Width = (int)MyExtensions.FloatValue(plist[ResourceStrings.DecryptResourceString(5220)]);
			Height = (int)MyExtensions.FloatValue(plist[ResourceStrings.DecryptResourceString(5302)]);
			SetVisible(MyExtensions.BoolValue(plist[ResourceStrings.DecryptResourceString(13896)]));
			persistPixels = MyExtensions.BoolValue(plist[ResourceStrings.DecryptResourceString(13908)]);
			Initialize();
			// The direct cast throws InvalidCastException if the entry holds a value of another
			// type.
			pixelData = (DataValue)plist[ResourceStrings.DecryptResourceString(41306)];
			SetNeedsRedraw(true);
		}

		public object AsObject()
		{
			return this;
		}

		public ObjectList GetChildren()
		{
			// Always a new, empty list.
			return new ObjectList(Array.Empty<ValueFactory>());
		}

		/// <summary>
		/// The serializer overrides write nothing for this layer.
		/// </summary>
		internal override void ToXml(System.Text.StringBuilder builder, int level)
		{
		}

		internal override void ToBinary(BinaryOutput output)
		{
		}

		internal override void ToASCII(System.Text.StringBuilder builder, int level)
		{
		}

		internal override void ToASCIIGnuStep(System.Text.StringBuilder builder, int level)
		{
		}

		public override bool Equals(ValueFactory other)
		{
			// Reference equality, so two layers with the same id and pixels are still different
			// objects.
			return (object)this == (object)other;
		}
	}
}
