using Android.App;
using Android.Content;
using CocosSharp;
using BriroVia;

namespace BriroVia
{
	public class DHLayerColor : CCNode
	{
		int width;
		int height;
		CCColor4B color;
		CCDrawNode dn;
		public DHLayerColor (CCColor4B color4B, int width, int height)
		: base (new CCSize (width, height))
		{
			this.width = width;
			this.height = height;
			this.color = color4B;
			IsOpacityCascaded = true;
			ContentSize = new CCSize(width,height);
			Color = new CCColor3B (0, 0, 0);
		}

		public override void UpdateColor ()
		{
			if (dn != null)
			{
				RemoveChild (dn);
			}
			dn = new CCDrawNode ();
			AddChild (dn);
			dn.DrawRect (new CCRect (0, 0, width, height), new CCColor4B (color.R, color.G, color.B, DisplayedOpacity));
		}

		public override byte Opacity
		{
			get
			{
				return RealOpacity;
			}
			set
			{
				base.Opacity = value;
				UpdateColor ();
			}
		}
	}
}
