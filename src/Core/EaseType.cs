using System;

namespace AnimationOptions
{
	/// <summary>
	/// Animation options as the iOS code had them (UIViewAnimationOptions): flags, and in bits 16-17 the timing
	/// curve, read back with <c>options &amp; CurveLinear</c>. The other names are the ones later parts of the code
	/// gave the same options.
	/// </summary>
	[Flags]
	internal enum EaseType
	{
		None = 0,
		LayoutSubviews = 1 << 0,
		AllowUserInteraction = 1 << 1,
		Repeat = 1 << 3,
		Autoreverse = 1 << 4,
		CurveEaseInOut = 0 << 16,
		CurveEaseIn = 1 << 16,
		CurveEaseOut = 2 << 16,
		CurveLinear = 3 << 16,
		A00000002 = AllowUserInteraction,
		A00030002 = CurveLinear | AllowUserInteraction,
		EaseInOut = CurveEaseInOut,
		EaseOut = CurveEaseOut,
		QuadOut = CurveEaseOut,
		EaseOutQuad = CurveEaseOut,
		SineOut = CurveEaseOut,
		PolynominalOut = CurveEaseOut,
		BackEaseOut = CurveEaseOut,
		Spring = CurveEaseOut,
		LinearOut = CurveEaseOut,
		UntilIndexLimit = CurveEaseOut,
		Linear = CurveLinear,
		LinearNone = CurveLinear,
		Once = CurveLinear,
		LinearReverse = CurveLinear | Autoreverse,
		Shake = CurveEaseInOut | Autoreverse
	}
}
