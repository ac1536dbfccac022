namespace BriroVia
{
	/// <summary>The coder an object is archived with or restored from (NSCoder in the iOS code).</summary>
	internal class PlistChange
	{
	}
}
