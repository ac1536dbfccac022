namespace BriroVia
{
	/// <summary>Names of object states and attributes that the pouring and bin interactions read and write.</summary>
	internal static class Names
	{
		internal static class State
		{
			public const string empty = "empty";
		}

		internal static class Attribute
		{
			// the bottle or can has just poured
			public const string poured = "poured";
			// the object counts as held (a bin takes only such objects)
			public const string held = "held";
			// the tap is running
			public const string filling = "filling";
		}
	}
}
