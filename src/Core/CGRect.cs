using System;
using CocosSharp;

namespace BriroVia
{
	/// <summary>A rectangle as the iOS code kept it: origin and size, y growing downwards; null where there is none.</summary>
	internal class CGRect
	{
		public CCPoint origin;
		public CCSize size;

		public CGRect(float x, float y, float width, float height)
		{
			origin = new CCPoint(x, y);
			size = new CCSize(width, height);
		}

		public CCSize Size
		{
			get { return size; }
		}

		public static CGRect Make(float x, float y, float width, float height)
		{
			return new CGRect(x, y, width, height);
		}

		public static float GetMinX(CGRect rect)
		{
			return Math.Min(rect.origin.X, rect.origin.X + rect.size.Width);
		}

		public static float GetMaxX(CGRect rect)
		{
			return Math.Max(rect.origin.X, rect.origin.X + rect.size.Width);
		}

		public static float GetMidX(CGRect rect)
		{
			return rect.origin.X + rect.size.Width / 2f;
		}

		public static float GetMinY(CGRect rect)
		{
			return Math.Min(rect.origin.Y, rect.origin.Y + rect.size.Height);
		}

		public static float GetMaxY(CGRect rect)
		{
			return Math.Max(rect.origin.Y, rect.origin.Y + rect.size.Height);
		}

		public static float GetMidY(CGRect rect)
		{
			return rect.origin.Y + rect.size.Height / 2f;
		}

		public static float GetWidth(CGRect rect)
		{
			return Math.Abs(rect.size.Width);
		}

		public static float GetHeight(CGRect rect)
		{
			return Math.Abs(rect.size.Height);
		}

		public static bool ContainsPoint(CGRect rect, CCPoint point)
		{
			return point.X >= GetMinX(rect) && point.X < GetMaxX(rect) && point.Y >= GetMinY(rect) && point.Y < GetMaxY(rect);
		}

		public static bool IntersectsRect(CGRect a, CGRect b)
		{
			return GetMinX(a) < GetMaxX(b) && GetMinX(b) < GetMaxX(a) && GetMinY(a) < GetMaxY(b) && GetMinY(b) < GetMaxY(a);
		}

		public static CGRect Offset(CGRect rect, int dx, int dy)
		{
			return Make(rect.origin.X + dx, rect.origin.Y + dy, rect.size.Width, rect.size.Height);
		}
	}
}
