namespace ButtonAlignment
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
