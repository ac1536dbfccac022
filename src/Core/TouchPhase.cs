namespace TouchPhase
{
	/// <summary>The phase of a touch, under the names the different parts of the code give it.</summary>
	internal enum TouchPhase
	{
		Began,
		Moved,
		Ended,
		Cancelled,
		TouchBegan = Began,
		Started = Began,
		TOUCH_BEGIN = Began,
		TouchMoved = Moved,
		TOUCH_MOVING = Moved,
		TouchEnded = Ended,
		TOUCH_END = Ended,
		Canceled = Cancelled,
		TouchCancelled = Cancelled,
		TOUCH_CANCEL = Cancelled
	}
}
