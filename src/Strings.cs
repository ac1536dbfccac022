namespace BriroVia
{
	/// <summary>Fixed texts of the game.</summary>
	internal static class Strings
	{
		// the key that names the failing animation in a crash report
		public const string DictKeyAnimation = "animation";

		// keys of an object's values, names of its holding spots, types and pose states, as the interactions name them
		public const string moving = "moving";
		public const string ongoingslide = "ongoingslide";
		public const string ontubeslide = "ontubeslide";
		public const string hats = "hats";
		public const string draintaken = "draintaken";
		public const string heat = "heat";
		public const string state = "state";
		public const string leftcloset = "leftcloset";
		public const string fruit = "fruit";
		public const string food = "food";
		public const string toys = "toys";
	}
}
