/*
 * TimedAction runs once on its first scheduler Update: it either reports completion right away or
 * passes its stored duration, easing and callbacks to UiView.AnimateInternal.
 */
using System;
using Nodes;

namespace Animation
{
	class TimedAction : CocosSharp.ICCUpdatable
	{
		Action<bool> onFinished;
		Action onComplete;
		AnimationOptions.EaseType easeType;
		float duration;

		public void Update(float dt)
		{
			// Unscheduling first means the action does not run again on later ticks.
			UiView.Application.Scheduler.Unschedule(this);
			// With no onComplete there is nothing to animate, so onFinished is called with true at
			// once.
			if (onComplete == null)
			{
				onFinished(true);
				return;
			}
			UiView.AnimateInternal(duration, 0d, easeType, onComplete, onFinished);
		}

		public TimedAction(float _duration, AnimationOptions.EaseType _easeType, Action _onComplete, Action<bool> _onFinished)
		{
			duration = _duration;
			easeType = _easeType;
			onComplete = _onComplete;
			onFinished = _onFinished;
		}
	}
}
