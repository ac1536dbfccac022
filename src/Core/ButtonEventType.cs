namespace ButtonEvents
{
	/// <summary>The touch events a button answers.</summary>
	internal enum ButtonEventType
	{
		TouchDown,
		TouchUpInside,
		TouchUpOutside
	}
}
