namespace Rendering
{
	/// <summary>A colour tint, each channel 0 to 1.</summary>
	internal class TintColor
	{
		public float R { get; set; }

		public float G { get; set; }

		public float B { get; set; }

		public float A { get; set; }
	}
}
