namespace BriroVia
{
	/// <summary>Fixed names of the game's files and object values.</summary>
	internal static class Vars
	{
		// the empty file name: with an extension it names no sound (".mp3"), or gives the extension to put on one
		public const string Dummy = "";

		// an object whose sound plays once to its end
		public const string CheckForCompleted = "sound_once";

		public static string Mp3(this string name) => name + ".mp3";

		public static string M4a(this string name) => name + ".m4a";
	}
}
