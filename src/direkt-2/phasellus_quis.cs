/*
 * Fork_meal lets a moving, empty fork take a randomly chosen item off a meal once contact has
 * lasted long enough, and Fork_meal_stop resets that contact. Both share a timestamp stored on the
 * fork's object under key 30226. The first call records the current UTC time, later calls measure
 * elapsed time against it, and the stop handler clears it so the delay starts over. Two small
 * private classes hold the target view so that its rotation can be animated through an Action.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;

namespace BriroVia
{
	partial class Interactions
	{
		public static bool Fork_meal (ObjectView fork, ObjectView meal)
		{
			var state = new ForkMealState ();
			state.Target = fork;
			var e = state.Target;
			CCPoint cCPoint;
			if (!e.Object.Moving) {
				return false;
			}
			if (e.GetSubviewList().Count > 0) {
				return false;
			}
			// If no start time is stored, the current time is stored and used, so the first call
			// starts the timer.
			var dateTime = e.Object.ObjectValue(ResourceStrings.DecryptResourceString(30226)).UnboxValue() as DateTime?;
			if (!dateTime.HasValue) {
				dateTime = DateTime.UtcNow;
				e.Object.ObjectValue(ResourceStrings.DecryptResourceString(30226), dateTime);
			}
			// Stored time minus now is zero or negative, so its negated seconds give the elapsed
			// time. At 0.3 s the call returns true at once. At 0.7 s a flat fork is turned over,
			// but the 1 s check still returns true. From 1 s on, the position checks run.
			TimeSpan timeSpan = dateTime.Value.Subtract(DateTime.UtcNow);
			if (-timeSpan.TotalSeconds < 0.5) {
				return true;
			}
			if (e.GetRotationValue() == 0f) {
				UiView.Animate(0.2, new Action(state.TurnTargetAround));
			}
			timeSpan = dateTime.Value.Subtract(DateTime.UtcNow);
			if (-timeSpan.TotalSeconds < 1) {
				return true;
			}
			cCPoint = new CCPoint(10f, 20f);
			// Point (10, 20) in the fork's coordinates is converted into the meal's coordinates
			// and then tested against the meal's content rectangle.
			cCPoint = meal.ConvertPointFromView(cCPoint, e);
			// The fork's vertical speed must be strictly between 0 and 4.
			if (e.Object.Vector_y <= 0f || e.Object.Vector_y >= 4f) {
				return true;
			}
			if (!CGRect.ContainsPoint(meal.GetContentRect(), cCPoint)) {
				return true;
			}
			var dHMutableDictionary = new Dictionaries.PropertyBag ();
			var list = new List<string>();
			list.Add(ResourceStrings.DecryptResourceString(30242));
			list.Add(ResourceStrings.DecryptResourceString(30256));
			list.Add(ResourceStrings.DecryptResourceString(30274));
			// One of the three strings is picked by random remainder. It takes the place of the
			// subject string used in Scoop_food's otherwise identical property bag.
			var text = list[Randomness.AppUtilities.NextRandomNumber() % list.Count];
			dHMutableDictionary.SetObjectForKey (ResourceStrings.DecryptResourceString(30298) + text, ResourceStrings.DecryptResourceString(14232));
			dHMutableDictionary.SetObjectForKey (ResourceStrings.DecryptResourceString(29296), ResourceStrings.DecryptResourceString(2658));
			dHMutableDictionary.SetObjectForKey (ResourceStrings.DecryptResourceString(30324) + text + ResourceStrings.DecryptResourceString(11860), ResourceStrings.DecryptResourceString(5206));
			dHMutableDictionary.SetObjectForKey (ResourceStrings.DecryptResourceString(29350), ResourceStrings.DecryptResourceString(29380));
			dHMutableDictionary.SetValueForKey (GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(5866));
			dHMutableDictionary.SetValueForKey (GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(29408));
			dHMutableDictionary.SetValueForKey (GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(10714));
			dHMutableDictionary.SetValueForKey (GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(28568));
			dHMutableDictionary.SetValueForKey (GameItems.ValueFactory.FromLong(-10L), ResourceStrings.DecryptResourceString(5290));
			dHMutableDictionary.SetValueForKey (GameItems.ValueFactory.FromLong(-10L), ResourceStrings.DecryptResourceString(5296));
			var dataObject = new DHObject(dHMutableDictionary, e.Object.Room);
			dataObject.State = ResourceStrings.DecryptResourceString(22518);
			e.Object.Room.AddObject(dataObject);
			var fork2 = new ObjectView(dataObject);
			e.RoomView.AddObjectView(fork2);
			fork2.ApplyPosition (e.RoomView.ConvertPointFromView (new CCPoint (8f, e.Object.Height - 4f), e));
			// Unlike in Scoop_food, the new object gets no string 26224 and is held under slot
			// 28432.
			e.Hold(fork2, ResourceStrings.DecryptResourceString(28432));
			return true;
		}

		public static void Fork_meal_stop (ObjectView subject) {
			var state = new ForkMealStopState ();
			state.Target = subject;
			// Nothing is reset while the fork's state equals resource 20132. Otherwise, clearing
			// the timestamp makes the next Fork_meal call start the delay again.
			if (!state.Target.Object.State.IsEqualToString(ResourceStrings.DecryptResourceString(20132))) {
				state.Target.Object.ObjectValue(ResourceStrings.DecryptResourceString(30226), null);
				UiView.Animate(0.2, new Action(state.ClearTargetRotation));
			}
		}

		/// <summary>The fork over the meal turns over, ready to pick food.</summary>
		private sealed class ForkMealState {
			public ObjectView Target;

			/// <summary>
			/// Passed to UiView.Animate as the Action of a 0.2 s animation.
			/// </summary>
			internal void TurnTargetAround () {
				Target.SetRotationValue (180f);
			}
		}

		/// <summary>The fork taken off the meal turns back.</summary>
		private sealed class ForkMealStopState {
			public ObjectView Target;

			internal void ClearTargetRotation () {
				Target.SetRotationValue (0f);
			}
		}
	}
}
