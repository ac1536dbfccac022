/*
 * Drives room interactions: tipping a fish food tin to pour food, standing it back up, swapping a
 * CD into a stereo, and handing a vase to a holder. Each public method returns false when the
 * interaction does not apply. Animated steps go through UiView.Schedule, using a small state
 * object's methods as callbacks. Flags stored on the object ("interact", "repeating", "wash",
 * "changing") carry state between calls.
 */
using System;
using CocosSharp;
using Nodes;
using Randomness;
using Localization;
using GameData;

namespace BriroVia {
	partial class Interactions {
		public static bool Fishfoodpour (ObjectView obj, ObjectView subject) {
			FishfoodPourState state = new FishfoodPourState ();
			state.TargetView = obj;
			if (subject == null) {
				return false;
			}

			ParticleEmitter fishfood = null;
			// If the subject has several emitters, the last one found is used.
			foreach (UiView view in subject.GetSubviewList ()) {
				if (view is ParticleEmitter emitter) {
					fishfood = emitter;
				}
			}

			// The tilt is scheduled only once. "interact" blocks rescheduling while the tilt runs,
			// and UpdateFlag sets "repeating" afterwards so that later calls pour.
			if (!obj.Object.Bool ("repeating") && !obj.Object.Bool ("interact")) {
				UiView.Schedule (0.3, 0d, AnimationOptions.EaseType.EaseInOut, state.TiltBack, state.UpdateFlag);
				obj.Object.BoolValue ("interact", true);
			}

			// Food pours when Vector_y turns from positive to negative between calls, because
			// "wash" holds the previous Vector_y. For example, a stored 3 and a current -2 pour
			// once; the next call sees -2 stored and does not pour.
			if (obj.Object.Bool ("repeating") && obj.Object.Vector_y < 0f && obj.Object.Value ("wash") > 0f) {
				CCPoint pos = obj.ConvertPointBetweenViews (new CCPoint (obj.Object.Width / 2f, 0f), subject);
				// Particles start at the tin's bottom centre, converted into the subject's
				// coordinates. The amount is 2 when the default count is zero and 5 otherwise.
				fishfood.StartAtParticle (pos, typeof(Effects3.SparkParticle), ResourceCache.GetDefaultCount () == 0 ? 2 : 5, ResourceCache.GetDefaultCount () == 0 ? 2f : 5f, null);
				obj.PlaySound ();
				fishfood.Start ();
				fishfood.UpdateParticles (0f);
				fishfood.Stop ();
				// Stamps the current UTC time onto another room object, looked up by id.
				obj.RoomView.GetObjectViewById (ResourceStrings.DecryptResourceString (14780)).Object.ObjectValue (ResourceStrings.DecryptResourceString (26224), DateTime.UtcNow);
			}

			obj.Object.ValueValue ("wash", obj.Object.Vector_y);
			return true;
		}
		public static bool Fishfoodpour_stop (ObjectView obj) {
			ResetRotationAction state = new ResetRotationAction ();
			state.TargetView = obj;
			ObjectView subject = obj.InteractingWith;
			if (subject == null) {
				return false;
			}

			// Clearing both flags lets the next Fishfoodpour tilt the tin again.
			obj.Object.BoolValue ("repeating", false);
			obj.Object.BoolValue ("interact", false);
			if (obj.GetRotationValue () != 0f) {
				UiView.Schedule (0.3, 0d, AnimationOptions.EaseType.EaseInOut, state.ResetOpacity, null);
				return true;
			}
			return false;
		}

		public static bool Changecd (ObjectView newcd, ObjectView stereo) {
			ChangeCdState state = new ChangeCdState ();
			state.TargetView = newcd;
			state.SourceView = stereo;
			if (!newcd.Object.IsType ("cd")) {
				return false;
			}

			// The position is converted into stereo coordinates before reparenting, so the CD
			// keeps its on-screen place.
			newcd.ApplyPosition (newcd.GetSuperview ().ConvertPointBetweenViews (newcd.GetPositionValue (), stereo));
			stereo.AddSubview (newcd);
			stereo.Object.BoolValue ("changing", true);
			Animations.Stereo (stereo);
			UiView.Schedule (1.2, 0d, AnimationOptions.EaseType.Spring, state.PositionTop, state.PlayStereo);
			newcd.SetUserInteractionEnabled (false);

			// The previous CD is found through the id stored in the stereo's "cd" string. It is
			// converted back to room coordinates and reparented to the room.
			ObjectView old = stereo.RoomView.GetObjectViewById (stereo.Object.String ("cd"));
			old.SetUserInteractionEnabled (true);
			old.ApplyPosition (stereo.RoomView.ConvertPointFromView (old.GetPositionValue (), stereo));
			stereo.RoomView.AddSubview (old);
			stereo.Object.StringValue ("cd", newcd.Object.Name);
			// Adds a random horizontal offset. For a non-negative random number the offset ranges
			// from -60 to 59; for example, 150 % 120 = 30, giving -30.
			old.Object.PlaceAt (new CCPoint (old.GetPositionValue ().X + AppUtilities.NextRandomNumber () % 120 - 60f, old.GetPositionValue ().Y));
			old.UpdatePosition ();
			return true;
		}

		public static bool Vase(ObjectView xobject, ObjectView subject) {
			if (!xobject.Object.IsType("quad_vase")) {
				return false;
			}
			subject.Hold (xobject, "prize_vase");
			subject.Object.StopMoving();
			xobject.Object.Position_state = "bp_on_lap";
			xobject.UpdateImage ();
			subject.PlaySound();
			xobject.UpdatePosition ();
			xobject.attachment.SetState (1);
			return true;
		}

		/// <summary>The fish food tin tips over the tank; once tipped it keeps pouring.</summary>
		private sealed class FishfoodPourState {
			public ObjectView TargetView;

			internal void TiltBack () {
				TargetView.SetRotationValue (-45f);
			}

			internal void UpdateFlag (bool f) {
				TargetView.Object.BoolValue ("repeating", true);
			}
		}

		/// <summary>The fish food tin stands up again.</summary>
		private sealed class ResetRotationAction {
			public ObjectView TargetView;

			internal void ResetOpacity () {
				TargetView.SetRotationValue (0f);
				TargetView.SetOpacityValue (1f);
			}
		}

		/// <summary>The new CD goes into the stereo's slot on top; then the stereo plays again.</summary>
		private sealed class ChangeCdState {
			public ObjectView TargetView;
			public ObjectView SourceView;

			internal void PositionTop () {
				TargetView.ApplyPosition (new CCPoint (SourceView.Object.Width / 2f, 0f));
			}

			/// <summary>
			/// Clears "changing" before rerunning Animations.Stereo, so the stereo animates in its
			/// normal state.
			/// </summary>
			internal void PlayStereo (bool f) {
				SourceView.Object.BoolValue ("changing", false);
				Animations.Stereo (SourceView);
			}
		}
	}
}
