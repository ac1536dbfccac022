using System.Collections.Generic;
using GameItems;

namespace Input3
{
	/// <summary>The set of touches (or other values) that one event carries.</summary>
	internal class TouchEvent
	{
		private readonly List<ValueFactory> items = new List<ValueFactory>();

		public TouchEvent()
		{
		}

		public TouchEvent(params ValueFactory[] values)
		{
			foreach (ValueFactory value in values)
			{
				vx8JUG0O5A(value);
			}
		}

		/// <summary>Any one of the values: the touch, for an event of one touch.</summary>
		public ValueFactory GetTouch()
		{
			return items.Count > 0 ? items[0] : null;
		}

		public ValueFactory GetFirstTouch() => GetTouch();

		public ValueFactory GetSource() => GetTouch();

		public ValueFactory GetTracker() => GetTouch();

		public ValueFactory jEmJCCV4MW() => GetTouch();

		/// <summary>Adds a value once.</summary>
		public void vx8JUG0O5A(ValueFactory value)
		{
			if (value != null && !DlDJRxFCD6(value))
			{
				items.Add(value);
			}
		}

		/// <summary>Whether the set holds the value.</summary>
		public bool DlDJRxFCD6(ValueFactory value)
		{
			return items.Contains(value);
		}
	}
}
