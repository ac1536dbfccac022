using BriroVia;

namespace GeometryModels
{
	/// <summary>A rectangle kept by reference (a part of an object, a surface of a room).</summary>
	internal class RectObject
	{
		private readonly CGRect rect;

		public RectObject(CGRect rect)
		{
			this.rect = rect;
		}

		public CGRect GetRect()
		{
			return rect;
		}

		public CGRect ToRect() => GetRect();

		public CGRect ToCGRect() => GetRect();

		public CGRect ToCCRect() => GetRect();

		public CGRect ConvertToCCRect() => GetRect();

		// the parts' rects are kept in the object's own coordinates, with positive sizes
		public CGRect Absolute() => GetRect();

		public CGRect Standardized() => GetRect();

		public CGRect ForPad() => GetRect();

		public CGRect Shrink_beginner() => GetRect();
	}
}
