/*
 * Static handlers in the partial Interactions class decide what happens when one object view meets
 * another: returning a fork, plate or cup to a holder, resting a spatula, and scooping a new item
 * onto a spatula from a subject. Each handler tests type, position or flag conditions on the
 * views' data objects and returns false when the interaction does not apply; otherwise it changes
 * holding, position or image and may play a sound. Scoop_food and Scoop_food_stop share flags
 * stored on the spatula's object under keys 28642 and 30418, so the stop handler decides whether
 * later scooping is refused.
 */
using System;
using System.Linq;
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;

namespace BriroVia
{
	partial class Interactions
	{
		public static bool Return_fork (ObjectView fork, ObjectView holder)
		{
			// A fork that already holds a subview is refused, so only an empty fork can be put
			// back.
			if (fork.GetSubviewList().Count > 0) {
				return false;
			}
			if (!fork.Object.IsType(ResourceStrings.DecryptResourceString(28414))) {
				return false;
			}
			// Refused when the fork's Y is greater than the holder's, so the fork must sit at or
			// below the holder's Y.
			if (fork.GetPositionValue().Y > holder.GetPositionValue().Y) {
				return false;
			}
			fork.RoomView.PlaySound (ResourceStrings.DecryptResourceString (30344), false);
			holder.Hold(fork, ResourceStrings.DecryptResourceString(20084));
			return true;
		}

		public static bool Return_plate (ObjectView tray, ObjectView holder)
		{
			if (tray.Object.IsType(ResourceStrings.DecryptResourceString(28464))) {
				holder.Hold(tray, ResourceStrings.DecryptResourceString(20022));
				tray.Object.Center = tray.GetPositionValue();
				// Counts the objects on that slot after this tray was added. With one or two, the
				// tray's own drop sound plays. From three on, a room sound named by the same slot
				// resource plays instead.
				if (holder.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(20022)).Count <= 2) {
					tray.PlayDropSound();
				} else {
					tray.RoomView.PlaySound (ResourceStrings.DecryptResourceString (20022), false);
				}
				return true;
			}
			return false;
		}

		public static bool Return_cup (ObjectView cup, ObjectView holder)
		{
			// The negated test accepts a cup whose value under key 13792 is at most 1, so exactly
			// 1 passes and 1.5 does not.
			if (cup.Object.IsType(ResourceStrings.DecryptResourceString(16966)) && !(cup.Object.Value(ResourceStrings.DecryptResourceString(13792)) > 1f)) {
				holder.Hold(cup, ResourceStrings.DecryptResourceString(20046));
				cup.Object.Center = cup.GetPositionValue();
				cup.Object.Position_state = ResourceStrings.DecryptResourceString(20066);
				cup.UpdateImage();
				return true;
			}
			return false;
		}

		/// <summary>
		/// This is a check on the model objects only: it uses the same type test as Spatula_rest
		/// but changes nothing, and the subject is not used.
		/// </summary>
		public static bool Spatula_rest_test (DHObject Object, DHObject subject)
		{
			if (!Object.IsType(ResourceStrings.DecryptResourceString(28478))) {
				return false;
			}
			return true;
		}

		public static bool Spatula_rest (ObjectView Object, ObjectView subject)
		{
			if (Object.Object.IsType(ResourceStrings.DecryptResourceString(28478))) {
				Object.Object.Position_state = ResourceStrings.DecryptResourceString(30376);
				// Shifts the spatula upward by a random number's remainder modulo 5 and tilts it
				// by a random remainder modulo 10.
				Object.ApplyPosition(new CCPoint(Object.GetPositionValue().X, Object.GetPositionValue().Y + Randomness.AppUtilities.NextRandomNumber() % 5));
				Object.SetRotationValue (Randomness.AppUtilities.NextRandomNumber() % 10);
				subject.RoomView.PlaySound (ResourceStrings.DecryptResourceString (30392), false);
				Object.UpdateImage();
				return true;
			}
			return false;
		}

		public static bool Scoop_food_stop (ObjectView Object)
		{
			// If the spatula holds something when scooping stops, flag 28642 is set, and from then
			// on Scoop_food returns false.
			if (Object.GetSubviewList().Count > 0) {
				Object.Object.BoolValue(ResourceStrings.DecryptResourceString(28642), true);
			}
			// Flag 30418 is cleared on every call, and Scoop_food does not scoop while this flag
			// is false.
			Object.Object.BoolValue(ResourceStrings.DecryptResourceString(30418), false);
			return true;
		}

		public static bool Scoop_food (ObjectView spatula, ObjectView subject)
		{
			// The spatula's origin is converted into the subject's coordinates, and a negative X
			// refuses the interaction.
			if (spatula.ConvertPointBetweenViews(new CCPoint(0f, 0f), subject).X < 0f) {
				return false;
			}
			if (spatula.Object.Bool(ResourceStrings.DecryptResourceString(28642))) {
				return false;
			}
			// From here on, a failed condition returns true without scooping, unlike the false
			// returns above.
			if (!spatula.Object.Bool(ResourceStrings.DecryptResourceString(30418))) {
				return true;
			}
			// The spatula's vertical speed must be above 0 and at most 8. For example, 5 passes,
			// while 0 and 9 return early.
			if (spatula.Object.Vector_y <= 0f || spatula.Object.Vector_y > 8f) {
				return true;
			}
			if (spatula.GetSubviewList().Count != 0) {
				return true;
			}
			var dHMutableDictionary = new Dictionaries.PropertyBag();
			// Two of the bag's strings are built from the subject's string 26224, so the new
			// object's entries depend on the subject.
			dHMutableDictionary.SetObjectForKey (ResourceStrings.DecryptResourceString(30298) + subject.Object.String(ResourceStrings.DecryptResourceString(26224)), ResourceStrings.DecryptResourceString(14232));
			dHMutableDictionary.SetObjectForKey (ResourceStrings.DecryptResourceString(29296), ResourceStrings.DecryptResourceString(2658));
			dHMutableDictionary.SetObjectForKey (ResourceStrings.DecryptResourceString(30324) + subject.Object.String(ResourceStrings.DecryptResourceString(26224)) + ResourceStrings.DecryptResourceString(11860), ResourceStrings.DecryptResourceString(5206));
			dHMutableDictionary.SetObjectForKey (ResourceStrings.DecryptResourceString(29350), ResourceStrings.DecryptResourceString(29380));
			dHMutableDictionary.SetValueForKey (GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(5866));
			dHMutableDictionary.SetValueForKey (GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(29408));
			dHMutableDictionary.SetValueForKey (GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(10714));
			dHMutableDictionary.SetValueForKey (GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(28568));
			dHMutableDictionary.SetValueForKey (GameItems.ValueFactory.FromLong(-10L), ResourceStrings.DecryptResourceString(5290));
			dHMutableDictionary.SetValueForKey (GameItems.ValueFactory.FromLong(-10L), ResourceStrings.DecryptResourceString(5296));
			// The new data object is created for the spatula's room and added to it before its
			// view exists.
			var dataObject = new DHObject(dHMutableDictionary, spatula.Object.Room);
			dataObject.State = ResourceStrings.DecryptResourceString(22518);
			spatula.Object.Room.AddObject(dataObject);
			dataObject.StringValue(ResourceStrings.DecryptResourceString(26224), subject.Object.String(ResourceStrings.DecryptResourceString(26224)));
			var fork = new ObjectView(dataObject);
			spatula.RoomView.AddObjectView(fork);
			// The item is placed at (8, height − 4) in the spatula's own coordinates, converted to
			// room coordinates, and then held under slot 10792.
			fork.ApplyPosition (spatula.RoomView.ConvertPointFromView (new CCPoint (8f, spatula.Object.Height - 4f), spatula));
			spatula.Hold(fork, ResourceStrings.DecryptResourceString(10792));
			spatula.UpdateImage();
			fork.UpdatePosition();
			// Flag 30432 is set only after a successful scoop. The sound name comes from the
			// subject's string 30450.
			spatula.Object.BoolValue(ResourceStrings.DecryptResourceString(30432), true);
			subject.RoomView.PlaySound(subject.Object.String(ResourceStrings.DecryptResourceString(30450)), false);
			return true;
		}
	}
}
