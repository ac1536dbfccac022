using Collections2;

namespace BriroVia
{
	/// <summary>A line drawn on an object, kept in its values: the points of the stroke in the order they were drawn.</summary>
	internal class StrokeData : ObjectList
	{
	}
}
