namespace NnZSmyywIWrWtpdM7pk
{
	/// <summary>How a button's image is fitted to it.</summary>
	internal enum AlignmentMode
	{
		Default,
		Normal,
		Left,
		ScaleToFill
	}
}
