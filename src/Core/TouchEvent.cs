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
				Add(value);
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

		public ValueFactory GetAnyTouch() => GetTouch();

		/// <summary>Adds a value once.</summary>
		public void Add(ValueFactory value)
		{
			if (value != null && !Contains(value))
			{
				items.Add(value);
			}
		}

		/// <summary>Whether the set holds the value.</summary>
		public bool Contains(ValueFactory value)
		{
			return items.Contains(value);
		}
	}
}
