namespace N0L2ngytema2ODqLiKc
{
	/// <summary>The touch events a button answers.</summary>
	internal enum ButtonEventType
	{
		TouchDown,
		TouchUpInside,
		TouchUpOutside
	}
}
