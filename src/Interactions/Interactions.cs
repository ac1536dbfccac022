/*
 * Static interaction handlers that each take an acting view and a target view (or a point) and
 * return false to refuse, or true after changing state, image, position, sound or holding. Several
 * handlers pass state to each other through the object's named values. Toothpaste sets a brush
 * state that Brush clears. Poster_hover sets "hover", which Poster_hang requires and which
 * Poster_hover_stop and Poster_hang clear. Drag_doll and Drag_doll_stop write the same string key.
 * The *_subview_check methods decide from a point in the container's space, and sometimes the
 * container's size or state, whether to accept it.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;
using Randomness;
using GameData;

namespace BriroVia
{
    partial class Interactions
    {
		public static bool Toothpaste(ObjectView brush, ObjectView paste)
		{
			// A brush already in the state set below is refused, so paste is applied once until
			// Brush clears that state.
			if (MyExtensions.IsEqualToString(brush.Object.State, ResourceStrings.DecryptResourceString(16256)))
			{
				return false;
			}
			// The paste's point (1, 5) is mapped into brush space and must land with X from 0 to
			// 20 and Y at most 10; for example, (15, 8) passes and (25, 8) fails.
			CCPoint pos = brush.ConvertPointFromView(new CCPoint(1, 5), paste);
			if ((pos.Y > 10) || (pos.X < 0) || (pos.X > 20))
			{
				return false;
			}
			// A paste moving faster than 50 is refused even when it is well placed.
			if (paste.Object.MovingSpeed() > 50)
			{
				return false;
			}
			brush.Object.State = ResourceStrings.DecryptResourceString(16256);
			brush.UpdateImage();
			paste.PlaySound();
			return true;
		}

		public static bool Towel(ObjectView person, ObjectView towel)
		{
			// Only a towel that this same person holds is refused; a towel held by anyone else, or
			// by no one, is accepted.
			if (towel.Object.Held && towel.Object.Held_by == person.Object)
			{
				return false;
			}
			// Each call lowers both counters by one, and any result below 1 becomes 0; for
			// example, 3 becomes 2, and 1.5 becomes 0.5 and then 0.
			float towelProgress = person.Object.Value("towel_progress");
			towelProgress--;
			if (towelProgress < 1)
			{
				towelProgress = 0;
			}
			person.Object.ValueValue("towel_progress", towelProgress);
			float washProgress = person.Object.Value("progress");
			washProgress--;
			if (washProgress < 1)
			{
				washProgress = 0;
			}
			person.Object.ValueValue("progress", washProgress);
			// The sound plays only for speeds strictly between 520 and 1000, but the call returns
			// true at any speed.
			if ((towel.Object.MovingSpeed() > 520) && (towel.Object.MovingSpeed() < 1000))
			{
				towel.PlaySound();
			}
			return true;
		}
		
		public static bool Brush(ObjectView person, ObjectView brush) 
		{
			// A brush moving slower than 320 is refused.
			if ((brush.Object.MovingSpeed() < 320))
			{
				return false;
			}
			// The person's position is taken into brush space, and its Y must reach Height/2 − 80;
			// a person of height 300 needs Y ≥ 70.
			CCPoint pos = person.GetSuperview().ConvertPointBetweenViews(person.GetPositionValue(), brush);
			if (pos.Y < (person.Object.Height / 2 - 80))
			{
				return false;
			}

			brush.PlaySound();
			// Clearing the state lets Toothpaste accept this brush again.
			brush.Object.State = "";
			
			return true;
		}
		

		public static bool Lather(ObjectView Object, ObjectView subject) {

			// The first view's position in subject space must have Y of at least its height/2 − 90
			// and X in the middle half of the subject; a subject of width 200 accepts X from 50 to
			// 150.
			CCPoint p = Object.GetSuperview().ConvertPointBetweenViews(Object.GetPositionValue(), subject);
			if ((p.Y < Object.Object.Height / 2 - 90))
			{
				return false;
			}
			if ((p.X < subject.Object.Width / 4))
			{
				return false;
			}
			if ((p.X > (3 * subject.Object.Width) / 4))
			{
				return false;
			}
			// Progress is set straight to 100, while Towel lowers it one step per call.
			Object.Object.ValueValue("progress", 100);
			subject.PlaySound();
			return true;
		}
		

		public static bool Replace_toilet_roll(ObjectView roll, ObjectView holder)
		{
			// A boolean setting decides whether the used roll goes back through Reset or is
			// destroyed.
			bool keepRoll = AppUtilities.GetBoolSetting(ResourceStrings.DecryptResourceString(6482));
			if (keepRoll)
			{
				roll.Reset();
			}
			else
			{
				roll.Destroy();
			}

			// The holder's value under one key is copied into another before its state and image
			// change.
			holder.Object.ValueValue(ResourceStrings.DecryptResourceString(29900), holder.Object.Value(ResourceStrings.DecryptResourceString(29924)));
			holder.Object.State = ResourceStrings.DecryptResourceString(13792);
			holder.UpdateImage();
			return true;
		}
		
		public static bool Poster_hover(ObjectView poster, ObjectView wall)
		{
			// A poster that is still held gets no hover effect.
			if (poster.Object.Held)
			{
				return false;
			}

			poster.Object.Position_state = ResourceStrings.DecryptResourceString(26266);
			poster.Object.BoolValue("hover", true);
			poster.UpdateImage();
			// The horizontal scale of 1.1 stays until something else resets it; Drag_doll and
			// Place_doll set it back to 1.
			poster.SetScaleXValue(1.1f);
			return true;
		}

        public static bool Poster_hover_stop(ObjectView poster)
        {
            // Only a moving poster leaves hover; otherwise the call returns false and the "hover"
            // flag stays set.
            if (!(poster.Object.Moving))
            {
                return false;
            }

            poster.Object.Position_state = ResourceStrings.DecryptResourceString(5942);
            poster.Object.BoolValue("hover", false);
            poster.UpdateImage();

            return true;
        }

        public static bool Poster_hang(ObjectView poster, ObjectView wall)
		{
			// Hanging needs the flag set by Poster_hover.
			if (!(poster.Object.Bool("hover")))
			{
				return false;
			}

			// The wall takes hold of the poster first, and then the center is clamped so the
			// poster lies within the wall's width and height.
			wall.Hold(poster, ResourceStrings.DecryptResourceString(29964));
			poster.Object.BoolValue("hover", false);

			// The left clamp runs before the right clamp, so a poster wider than the wall ends up
			// right-aligned. For example, with a wall 300 wide and a poster 100 wide, a center X
			// of 280 becomes 250.
			if (poster.Object.Center.X - poster.Object.Width / 2 < 0)
			{
				poster.Object.Center = new CCPoint(poster.Object.Width / 2, poster.Object.Center.Y);
			}
			if (poster.Object.Center.X + poster.Object.Width / 2 > wall.Object.Width)
			{
				poster.Object.Center = new CCPoint(wall.Object.Width - poster.Object.Width / 2, poster.Object.Center.Y);
			}
			if (poster.Object.Center.Y - poster.Object.Height / 2 < 0)
			{
				poster.Object.Center = new CCPoint(poster.Object.Center.X, poster.Object.Height / 2);
			}
			if (poster.Object.Center.Y + poster.Object.Height / 2 > wall.Object.Height)
			{
				poster.Object.Center = new CCPoint(poster.Object.Center.X, wall.Object.Height - poster.Object.Height / 2);
			}

			poster.UpdatePosition();
			poster.PlayDropSound();
			return true;
		}

		public static bool Open_book(ObjectView Object, ObjectView subject)
		{
			// An object of any other type just plays its drop sound and counts as handled.
			if (!(Object.Object.IsType(ResourceStrings.DecryptResourceString(29988))))
			{
				Object.PlayDropSound();
				return true;
			}

			// The subject's "type" string chooses one of two position states, with a third as the
			// fallback.
			if (MyExtensions.IsEqualToString(subject.Object.String("type"), ResourceStrings.DecryptResourceString(13322)))
			{
				Object.Object.Position_state = ResourceStrings.DecryptResourceString(21968);
			}
			else if (MyExtensions.IsEqualToString(subject.Object.String("type"), ResourceStrings.DecryptResourceString(21598)))
			{
				Object.Object.Position_state = ResourceStrings.DecryptResourceString(21988);
			}
			else
			{
				Object.Object.Position_state = ResourceStrings.DecryptResourceString(21956);
			}

			Object.UpdateImage();
			return true;
		}

		/// <summary>
		/// Accepts every pair and changes nothing.
		/// </summary>
		public static bool Null(ObjectView ob1, ObjectView ob2)
		{
			return true;
		}

		public static bool Drag_doll(ObjectView doll, ObjectView floor)
		{
			// The test point is the doll's position moved by half its frame height on Y, and it
			// must lie inside the floor's content rectangle.
			CCPoint feet = doll.GetSuperview().ConvertPointBetweenViews(new CCPoint(doll.GetPositionValue().X, doll.GetPositionValue().Y + doll.GetFrameRect().Size.Height / 2), floor);
			if (!CGRect.ContainsPoint(floor.GetContentRect(), feet))
			{
				return false;
			}
			doll.Object.StringValue(ResourceStrings.DecryptResourceString(10756), ResourceStrings.DecryptResourceString(30030));
			doll.SetScaleXValue(1f);
			return true;
		}

		public static bool Drag_doll_stop(ObjectView Object)
		{
			// If the doll is still moving, its state is cleared and the string key is set to null;
			// otherwise the key gets a fixed value. The Z order is raised to 200000 in both cases.
			if (Object.Object.Moving)
			{
				Object.Object.State = "";
				Object.UpdateImage();
				Object.Object.StringValue(ResourceStrings.DecryptResourceString(10756), null);
			}
			else
			{
				Object.Object.StringValue(ResourceStrings.DecryptResourceString(10756), ResourceStrings.DecryptResourceString(30042));
			}
			Object.attachment.SetZOrder(200000);
			return true;
		}

		public static bool Place_doll(ObjectView doll, ObjectView house)
		{
			CCPoint feet = doll.GetSuperview().ConvertPointBetweenViews(new CCPoint(doll.GetPositionValue().X, doll.GetPositionValue().Y + doll.GetFrameRect().Size.Height / 2), house);
			if (!CGRect.ContainsPoint(house.GetContentRect(), feet))
			{
				return false;
			}
			// The Z order scales with the object's Z; for example, Z 1.5 gives 300, with the
			// fraction dropped by the int cast.
			doll.attachment.SetZOrder((int)(200 * doll.Object.Z));
			doll.Object.Position_state = ResourceStrings.DecryptResourceString(8234);
			doll.SetScaleXValue(1f);
			return true;
		}

		public static bool Locker_surface(ObjectView thing, ObjectView surface)
		{
			// Certain types, one flag and any view with a physics body are refused before any
			// state changes.
			if (thing.Object.IsType(ResourceStrings.DecryptResourceString(23972)))
			{
				return false;
			}
			if (thing.Object.IsType(ResourceStrings.DecryptResourceString(18162)) || thing.Object.IsType(ResourceStrings.DecryptResourceString(5042)))
			{
				return false;
			}
			if (thing.Object.Bool(ResourceStrings.DecryptResourceString(28080)))
			{
				return false;
			}
			if (thing.B2Body != null)
			{
				return false;
			}

			// The position state is cleared while measuring and is restored below if the thing
			// does not fit.
			string previousState = MyExtensions.Copy(thing.Object.Position_state);
			thing.Object.Position_state = "";
			thing.UpdateImage();

			bool fits = true;
			CCPoint pos = surface.ConvertPointFromView(thing.GetPositionValue(), thing.GetSuperview());
			if (pos.X > surface.Object.Width)
			{
				fits = false;
			}
			if (pos.X < 0)
			{
				fits = false;
			}
			// For example, a thing 100 high needs a surface at least 70 high (90 ≤ h + 20), and
			// one 100 wide needs a surface at least 81 wide; its X in surface space must also lie
			// between 0 and the surface width.
			if (thing.Object.Height * 0.9 > surface.Object.Height + 20)
			{
				fits = false;
			}
			if (thing.Object.Width * 0.81 > surface.Object.Width)
			{
				fits = false;
			}

			if (fits)
			{
				surface.Hold(thing, ResourceStrings.DecryptResourceString(20662));
				thing.PlayDropSound();
				return true;
			}

			thing.Object.Position_state = previousState;
			thing.UpdateImage();
			return false;
		}

		public static bool Over_makeup(ObjectView makeup, ObjectView brush) {
			// The state object carries the brush into the animation callback.
			OverMakeupState state = new OverMakeupState();
			state.Target = brush;
			if (!state.Target.Object.Moving)
			{
				return false;
			}
			// A turn is started only when the rotation is exactly 0.
			if (state.Target.GetRotationValue() == 0)
			{
				UiView.Animate(0.2, new Action(state.RotateTargetBy180));
			}
			return true;
		}

		/// <summary>
		/// Unlike the other handlers, this one returns nothing and always animates the rotation
		/// back to 0.
		/// </summary>
		public static void Over_makeup_stop(ObjectView subject) {
			OverMakeupStopState state = new OverMakeupStopState();
			state.Target = subject;
			UiView.Animate(0.2, new Action(state.ResetTargetRotation));
		}

		public static bool Drawer_subview_check(ObjectView drawer, CCPoint p)
		{
			// For example, with close_range 20 and height 100, closedY is 70. A center Y within 5
			// of it counts as closed and refuses every point, so a center of 73 returns false.
			int closedY = (int)(drawer.Object.Value("close_range") + drawer.Object.Height / 2);

			if (drawer.Object.Center.Y - closedY < 5)
			{
				return false;
			}
			if (p.Y < 15)
			{
				return true;
			}
			// Past 10 from closed, points up to Y 40 are accepted when ResourceCache is ready and
			// up to Y 60 when it is not. Between 5 and 10, only Y below 15 is accepted.
			if (ResourceCache.IsReady())
			{
				if ((drawer.Object.Center.Y - closedY > 10) && (p.Y < 40))
				{
					return true;
				}
				return false;
			}
			if ((drawer.Object.Center.Y - closedY > 10) && (p.Y < 60))
			{
				return true;
			}
			return false;
		}

		public static bool Bag_subview_check(ObjectView bag, CCPoint p)
		{
			// The fixed-limit checks use strict comparisons, so a point exactly on a limit is
			// refused.
			if ((p.Y < 40))
			{
				return true;
			}
			return false;
		}
		public static bool Plate_subview_check(ObjectView bag, CCPoint p)
		{
			if ((p.Y < 20))
			{
				return true;
			}
			return false;
		}
		public static bool Toaster_subview_check(ObjectView bag, CCPoint p)
		{
			if ((p.Y < 25))
			{
				return true;
			}
			return false;
		}
		public static bool Bread_subview_check(ObjectView bag, CCPoint p)
		{
			// Two position states refuse every point; in any other state, only points with X past
			// 50 are accepted.
			if (MyExtensions.IsEqualToString(bag.Object.Position_state, ResourceStrings.DecryptResourceString(19096)))
			{
				return false;
			}
			if (MyExtensions.IsEqualToString(bag.Object.Position_state, ResourceStrings.DecryptResourceString(5942)))
			{
				return false;
			}
			if (p.X > 50)
			{
				return true;
			}
			return false;
		}
		public static bool Wheelchair_subview_check(ObjectView chair, CCPoint p)
		{
			return p.Y < 80;
		}
		public static bool Car_subview_check(ObjectView chair, CCPoint p)
		{
			return p.Y < 120;
		}
		public static bool Bumpercar_subview_check(ObjectView chair, CCPoint p)
		{
			// Both limits must hold, so (100, 10) passes and (200, 10) fails.
			if (!(p.Y < 20))
			{
				return false;
			}
			return p.X < 167;
		}
		public static bool Ambulance_subview_check(ObjectView chair, CCPoint p)
		{
			// Below Y 75 any X is accepted; higher up, X must be at least 180 and Y below 205, so
			// (200, 150) passes and (100, 150) fails.
			if (p.Y < 75)
			{
				return true;
			}
			if (p.X < 180)
			{
				return false;
			}
			return p.Y < 205;
		}

		public static bool Schoolbus_subview_check(ObjectView chair, CCPoint p)
		{
			return p.Y < 180;
		}
		public static bool Schoolbag_subview_check(ObjectView bag, CCPoint p)
		{
			// The limit follows the bag's height; a bag 100 high accepts Y below 60.
			if ((p.Y < bag.Object.Height - 40))
			{
				return true;
			}
			return false;
		}

		public static bool Mopbucket_subview_check(ObjectView bag, CCPoint p)
        {
            if ((p.Y < 70))
            {
                return true;
            }
            return false;
        }
        public static bool Tray_subview_check(ObjectView bag, CCPoint p)
        {
            if ((p.Y < 24))
            {
                return true;
            }
            return false;
        }

        public static bool Vase_subview_check(ObjectView bag, CCPoint p)
        {
            if ((p.Y < 2))
            {
                return true;
            }
            return false;
        }

        public static bool Plate_hack(ObjectView Object, ObjectView subject)
        {
            // Objects of any other type pass through unchanged; this type is shifted 8 lower in Y.
            if ((!Object.Object.IsType(ResourceStrings.DecryptResourceString(28464))))
            {
                return true;
            }
            Object.Object.Center = new CCPoint(Object.Object.Center.X, (Object.Object.Center.Y - 8));
            return true;
        }

        public static bool Plate_stand(ObjectView Object, ObjectView subject)
        {
            // The drop sound plays in every case. Only an empty plate of this type gets the new
            // state and is lowered by 2.
            Object.PlayDropSound();
            if (!(Object.Object.IsType(ResourceStrings.DecryptResourceString(28464))))
            {
                return true;
            }
            if ((Object.GetSubviewList().Count > 0))
            {
                return true;
            }

            Object.Object.Position_state = ResourceStrings.DecryptResourceString(29108);
            Object.UpdateImage();
            Object.Object.Center = new CCPoint(Object.Object.Center.X, (Object.Object.Center.Y - 2));

            return true;
        }

        /// <summary>The brush over the make-up turns over.</summary>
        private sealed class OverMakeupState
        {
            /// <summary>
            /// Set before Animate runs, since the callback reads it.
            /// </summary>
            public ObjectView Target;

            internal void RotateTargetBy180()
            {
                // Adds 180 to the rotation read when the callback runs, rather than setting an
                // absolute value.
                Target.SetRotationValue(Target.GetRotationValue() + 180f);
            }
        }

        /// <summary>The brush taken off the make-up turns back.</summary>
        private sealed class OverMakeupStopState
        {
            public ObjectView Target;

            internal void ResetTargetRotation()
            {
                Target.SetRotationValue(0f);
            }
        }
    }
}
