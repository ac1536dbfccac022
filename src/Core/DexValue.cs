namespace BriroVia
{
	/// <summary>Names of the object values that a frame with one fixed side (a hinged lid, a curtain) reads.</summary>
	internal static class DexValue
	{
		internal static class Key
		{
			/// <summary>The width of the side that stays put.</summary>
			public const string SideFixed = "side_width";

			/// <summary>Which way the frame opens.</summary>
			public const string FlipDirection = "flip_direction";
		}

		internal static class Value
		{
			internal static class FlipDirection
			{
				public const string Horizontal = "horizontal";
			}
		}
	}
}
