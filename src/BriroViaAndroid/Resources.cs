namespace BriroVia
{
	/// <summary>Fixed parts of the names the game looks up.</summary>
	internal static class Resources
	{
		// Interactions.<action>_stop runs when an object leaves the one it was interacting with
		public const string InteractingWithPostfix = "_stop";
	}
}
