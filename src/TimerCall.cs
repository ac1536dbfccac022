using System;
using CocosSharp;
using FetcherView = Game.RoomLayer;

namespace BriroVia
{
	public class TimerCall<T>
	{
		private Action<T> action;
		private T thing;
		private Action SimpleAction;

		public TimerCall (Action<T> action, T thing, float delay)
		{
			this.action = action;
			this.thing = thing;
			FetcherView.SharedFetcherView.ScheduleOnce (DoAction, delay);
		}

		void DoAction (float f)
		{
			action (thing);
		}

		public TimerCall (Action action, float delay)
		{
			SimpleAction = action;
			FetcherView.SharedFetcherView.ScheduleOnce (DoActionSimple, delay);
		}

		void DoActionSimple (float f)
		{
			SimpleAction ();
		}
	}
}
