/*
 * Static handlers for what happens when one ObjectView is dropped on, moved over or lifted from
 * another: placing stackable things, flipping a fork over a plate, sliding food from a spatula
 * onto a plate, stacking things on trays, putting trays in holders, spearing food with a fork and
 * dropping fruit into a basket. Most handlers run a chain of guards that return false at the first
 * failure and true once the interaction is done. A successful placement usually reparents through
 * Hold with a slot key, sets Object.Center in the holder's space and then calls UpdatePosition.
 * ForkCapture and SubjectCapture keep the target view so the callbacks passed to UiView.Animate
 * can reach it.
 */
using System;
using CocosSharp;
using Dictionaries;
using Collections2;
using GameItems;
using ExtensionMethods;
using Nodes;
using Localization;



namespace BriroVia
{
    partial class Interactions
    {

        public static bool Prioritise_placement (ObjectView thing, ObjectView surface)
        {
            if (!thing.Object.Stackable)
            {
                return false;
            }

            // The cast to int truncates toward zero, so a stored 1.7 gives order 1 and -1.7 gives
            // -1.
            int order = (int)surface.Object.Value (ResourceStrings.DecryptResourceString (30520));

            if (order != 0)
            {
                // Each order step shifts the attachment by 200: order 2 shifts by 400 and order -1
                // by -200, while order 0 skips the shift.
                thing.attachment.ShiftBy (order * 200);
            }

            thing.PutDownAtMinZ (order);

            return true;
        }

        public static bool Put_over_plate (ObjectView plate, ObjectView fork)
        {
            // The capture is filled before any guard, and its FlipTargetOnce is later the
            // animation callback that rotates this fork.
            var capture = new ForkCapture ();
            capture.Target = fork;

            if (!capture.Target.Object.Moving)
            {
                return false;
            }

            if (!plate.GetUserInteractionEnabled ())
            {
                return false;
            }

            // The fork must carry nothing and the plate must hold at least one subview, or the
            // flip is skipped.
            if (capture.Target.GetSubviewList().Count >0)
            {
                return false;
            }

            if (plate.GetSubviewList().Count==0)
            {
                return false;
            }

            UiView.Animate (0.2, capture.FlipTargetOnce);

            return true;
        }

        public static void Put_over_plate_stop (ObjectView subject)
        {
            var capture = new SubjectCapture ();
            capture.Target = subject;

            // Resource 20132 is the state Hold_on_tray gives things of type 28414 after turning
            // them to -90, so such a fork keeps that rotation instead of being reset to 0.
            if (capture.Target.Object.State.IsEqualToString (ResourceStrings.DecryptResourceString (20132)))
            {
                return;
            }

            UiView.Animate (0.2, capture.ResetTargetRotationOnce);
        }


        public static bool Food_on_plate (ObjectView plate, ObjectView spatula)
        {
            // The spatula must carry at least one subview, because later the first one is taken as
            // the food.
            if (spatula.GetSubviewList().Count == 0)
            {
                return false;
            }

            if (!plate.Object.IsType(ResourceStrings.DecryptResourceString(28464)))
            {
                return false;
            }

            if (plate.Object.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(29108)))
            {
                return false;
            }

            // The plate is rejected when anything sits in its slot keyed by resource 28464, the
            // same key the plate's type check uses; a null Holding counts as empty.
            var covering = (plate.Object.Holding == null) ? null : plate.Object.Holding[ResourceStrings.DecryptResourceString(28464)] as ObjectList;

            if (covering != null && covering.Count > 0)
            {
                return false;
            }

            // Find the first free spot on the plate
            string position = null;

            // Slots are tried in this fixed order and the first empty one wins, where a null
            // Holding or a missing key also counts as empty; if the first two are filled, the
            // third is used.
            foreach (var spot in new[]
                     {
                         ResourceStrings.DecryptResourceString(30464),
                         ResourceStrings.DecryptResourceString(30478),
                         ResourceStrings.DecryptResourceString(30492),
                         ResourceStrings.DecryptResourceString(30506)
                     })
            {
                var holding = plate.Object.Holding;
                var stack = (holding == null) ? null : holding.GetValue(spot) as ObjectList;

                if (stack == null || stack.Count == 0)
                {
                    position = spot;
                    break;
                }
            }

            if (position == null)
            {
                return false;
            }

            if (!plate.GetUserInteractionEnabled())
            {
                return false;
            }

            // Four or more subviews reject the drop, so at most three can already be there.
            if (plate.GetSubviewList().Count > 3)
            {
                return false;
            }

            // Speed exactly 200 still passes, and Vector_y must be at least 1.
            if (spatula.Object.MovingSpeed() > 200)
            {
                return false;
            }

            if (spatula.Object.Vector_y < 1f)
            {
                return false;
            }

            ObjectView foodView = spatula.GetSubviewList()[0] as ObjectView;

            // Check if the food is above the plate
            if (plate.GetSuperview().ConvertPointBetweenViews(plate.GetPositionValue(), plate.RoomView).Y <
                    foodView.GetSuperview().ConvertPointBetweenViews(foodView.GetPositionValue(), plate.RoomView).Y)
            {
                return false;
            }

            // Check if it's actually going to reach the plate
            if ( !foodView.IntersectsWith(plate))
            {
                return false;
            }

            // p1 is computed while the food still sits under the spatula, converting from its
            // current superview into plate space, before Drop and Hold reparent it.
            CCPoint p1 = plate.ConvertPointFromView(foodView.GetPositionValue(), foodView.GetSuperview());

            spatula.Drop(foodView);

            plate.Hold(foodView, position);

            // Each slot has its own center: for a 120 by 90 plate, the four slots in search order
            // get (60,48), (30,34), (90,33) and (60,20.5).
            if (position.IsEqualToString(ResourceStrings.DecryptResourceString(30464)))
            {
                foodView.Object.Center = new CCPoint(plate.Object.Width / 2f,
                                      plate.Object.Height / 2f + 3);
            }
            else if (position.IsEqualToString(ResourceStrings.DecryptResourceString(30478)))
            {
                foodView.Object.Center = new CCPoint(plate.Object.Width / 4f,
                                      plate.Object.Height / 3f + 4);
            }
            else if (position.IsEqualToString(ResourceStrings.DecryptResourceString(30492)))
            {
                foodView.Object.Center = new CCPoint(plate.Object.Width / 4f * 3f,
                           plate.Object.Height / 3f + 3);
            }
            else if (position.IsEqualToString(ResourceStrings.DecryptResourceString(30506)))
            {
                foodView.Object.Center = new CCPoint(plate.Object.Width / 2f,
                           plate.Object.Height / 4f - 2);
            }

            // The running move animation is stopped before p1 is applied and the position
            // refreshed.
            foodView.StopMoveAnimation();
            foodView.ApplyPosition(p1);
            foodView.UpdatePosition();

            // If a holder of type 5042 contains the plate, it is flagged for a fetcher update; the
            // lookup is done twice.
            if (plate.Object.GetHolderOfType(ResourceStrings.DecryptResourceString(5042)) != null)
            {
                plate.Object.GetHolderOfType(ResourceStrings.DecryptResourceString(5042)).NeedsFetcherUpdate = true;
            }

            // The spatula's boolean value 28642 is cleared before the sound plays.
            spatula.Object.BoolValue(ResourceStrings.DecryptResourceString(28642), false);
            plate.RoomView.PlaySound(ResourceStrings.DecryptResourceString(29176), false);

            return true;
        }

        

        public static bool Tray_on_counter (ObjectView tray, ObjectView counter)
        {
            // The drop sound plays and true is returned whatever the type; only type 28360 is
            // attached to slot 30538, with its X kept and its Y set to -10.
            tray.PlayDropSound ();

            if (tray.Object.IsType (ResourceStrings.DecryptResourceString (28360)))
            {
                counter.Hold (tray, ResourceStrings.DecryptResourceString (30538));
                tray.Object.Center = new CCPoint (tray.Object.Center.X, -10f);
                tray.UpdatePosition ();
            }

            return true;
        }



         public static bool Hold_on_tray(ObjectView thing, ObjectView trayView)
        {
            if (trayView == null)
            {
                return false;
            }

            if (!trayView.GetUserInteractionEnabled())
            {
                return false;
            }

            if (thing == null)
            {
                return false;
            }

            // Things of type 28360, the type Hold_tray requires of its tray, are refused here.
            if (thing.Object.IsType(ResourceStrings.DecryptResourceString(28360)))
            {
                return false;
            }

            // Check if the object is outside of the bounce
            if (thing.Object.Height > 100)
            {
                return false;
            }

            if (thing.Object.Width > 100)
            {
                return false;
            }

            // Find the topmost object stacked on the tray
            DHObject top = trayView.Object;
            var stack = (top.Holding == null) ? null : top.Holding.GetValue(ResourceStrings.DecryptResourceString(27472)) as ObjectList;

            // Each level follows element 0 of the key 27472 list until a list is missing or empty,
            // so the thing lands on the topmost stacked object and not on the tray itself.
            while (stack != null && stack.Count > 0)
            {
                top = stack[0] as DHObject;
                stack = (top.Holding == null) ? null : top.Holding.GetValue(ResourceStrings.DecryptResourceString(27472)) as ObjectList;
            }

            if (top != trayView.Object)
            {
                trayView = trayView.FindObjectView(top);
            }

            // Both points are taken in room coordinates so the tray and the thing can be compared
            // directly.
            var counter_position = trayView.RoomView.ConvertPointFromView (trayView.GetPositionValue (), trayView.GetSuperview ());

            var recipe_position = trayView.RoomView.ConvertPointFromView (thing.GetPositionValue (), thing.GetSuperview ());

            if (counter_position.Y < recipe_position.Y)
            {
                return false;
            }
            // The thing's horizontal extent must fit inside the target's: a target at X 200 and
            // width 100 spans 150 to 250, so a thing at 240 with width 30 reaches 255 and is
            // refused.
            if (counter_position.X + trayView.GetFrameRect().Size.Width / 2 < recipe_position.X + thing.GetFrameRect().Size.Width / 2)
            {
                return false;
            }
            else if (counter_position.X - trayView.GetFrameRect().Size.Width / 2 > recipe_position.X - thing.GetFrameRect().Size.Width / 2)
            {
                return false;
            }

            trayView.Hold(thing, ResourceStrings.DecryptResourceString(28360));

            // X is clamped into the target's width: with target width 100 and thing width 30, a
            // center X of 95 gives 95+15>100 and becomes 85. Y is set to 0 here and replaced
            // below.
            if (thing.Object.Center.X + thing.Object.Width / 2 > trayView.Object.Width)
            {
                thing.Object.Center = new CCPoint(trayView.Object.Width - thing.Object.Width / 2, 0);
            }

            if (thing.Object.Center.X < thing.Object.Width / 2)
            {
                thing.Object.Center = new CCPoint(thing.Object.Width / 2, 0);
            }

            // The thing rests 11 below the target's height: a target 40 high and a thing 20 high
            // give Y 19.
            thing.Object.Center = new CCPoint(thing.Object.Center.X, trayView.Object.Height - 11
                - thing.Object.Height / 2);

            // These type checks are not exclusive, so a thing matching several gets each
            // adjustment in turn. Type 28414 is turned to -90, set to state 20132 and passed to
            // Holders.Fork, and its Y becomes the target height minus 15.
            if (thing.Object.IsType(ResourceStrings.DecryptResourceString(28414)))
            {
                thing.SetRotationValue(-90);
                thing.Object.State = ResourceStrings.DecryptResourceString(20132);
                thing.UpdateImage();
                Holders.Fork(thing);
                thing.Object.Center = new CCPoint(thing.Object.Center.X, trayView.Object.Height - 15);
            }

            if (thing.Object.IsType(ResourceStrings.DecryptResourceString(16966)))
            {
                thing.Object.Center = new CCPoint(thing.Object.Center.X, 2);
            }

            if (thing.Object.IsType(ResourceStrings.DecryptResourceString(13506)))
            {
                thing.Object.Center = new CCPoint(thing.Object.Center.X, thing.Object.Center.Y - 10);
            }

            thing.UpdatePosition();

            thing.PlayDropSound();

            return true;
        }

        public static bool Hold_tray(ObjectView trayView, ObjectView holder)
        {
            if (trayView == null)
            {
                return false;
            }
            else if (holder == null)
            {
                return false;
            }
            else if (holder.GetSubviewList().Count > 0)
            {
                return false;
            }
            else if (!trayView.Object.IsType(ResourceStrings.DecryptResourceString(28360)))
            {
                return false;
            }

            holder.Hold(trayView, ResourceStrings.DecryptResourceString(30556));

            // The tray is centered in the holder's space, then Position_state becomes 20360 and
            // UpdateImage refreshes the view for the new state.
            trayView.Object.Center = new CCPoint(holder.Object.Width / 2, holder.Object.Height / 2);
            trayView.UpdatePosition();

            trayView.Object.Position_state = ResourceStrings.DecryptResourceString(20360);
            trayView.UpdateImage();

            return true;
        }

        public static bool Fork_food(ObjectView food,ObjectView fork)
		{
			// The fork must be empty and moving, and only then is the food's interactivity
			// checked.
			if (fork.GetSubviewList ().Count > 0) {
				return false;
			}

			if (fork.Object.Moving) {
				if (!food.GetUserInteractionEnabled ()) {
					return false;
				}
			} else {
				return false;
			}

			CCPoint NewVector = new CCPoint(10,20);

			// Fork-local point (10,20) is converted into the food's space, and the food is speared
			// only if its content rect contains that point.
			CCPoint food_position = food.ConvertPointFromView (NewVector, fork);


			if (!CGRect.ContainsPoint (food.GetContentRect (), food_position)) {

				return false;

			}

            if (!food.Object.IsHeld)
            {
                return false;
            }

            // Only food held by an object of type 28464, the plate type in Food_on_plate, can be
            // taken; it is detached at the model level before the fork holds it under slot 28432.
            if (!food.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(28464)))
            {
                return false;
            }

            food.Object.Held_by.Drop(food.Object);

			fork.Hold (food, ResourceStrings.DecryptResourceString (28432));

			return true;
		}

		public static bool Canteen_place_in_basket_test (DHObject fruit, DHObject basket)
		{

			// Only fruit of type 30100 passes.
			if (fruit.IsType (ResourceStrings.DecryptResourceString (30100))) {
				return true;
			}
			return false;
		}

		public static bool Canteen_place_in_basket (ObjectView fruit, ObjectView basket)
		{
            // The fruit's Center is taken from the basket's view position, lowered by half the
            // basket's height, and its X scale becomes 0.7.
            fruit.Object.Center = new CCPoint(basket.GetPositionValue().X,
                basket.GetPositionValue().Y - basket.Object.Height / 2f);

            fruit.SetScaleXValue(0.7F);

            // The fruit goes 10 below the basket in Z and is scheduled to destroy itself after
            // 0.25 seconds, so it is removed shortly after it enters the basket.
            fruit.Object.Z = basket.Object.Z -10;

            ((CCNode)fruit).ScheduleOnce(fruit.Destroy, 0.25f);

			return true;
		}

        /// <summary>The fork over a plate turns over, ready to pick food.</summary>
        private sealed class ForkCapture
        {
            /// <summary>
            /// Set before FlipTargetOnce is handed to UiView.Animate, because the callback reads it
            /// when it runs.
            /// </summary>
            public ObjectView Target;

            internal void FlipTargetOnce ()
            {
                Target.SetRotationValue (180f);
            }
        }

        /// <summary>The fork taken off the plate turns back.</summary>
        private sealed class SubjectCapture
        {
            public ObjectView Target;

            /// <summary>
            /// Sets the rotation back to 0, undoing the 180 from ForkCapture.
            /// </summary>
            internal void ResetTargetRotationOnce ()
            {
                Target.SetRotationValue (0f);
            }
        }
    }
}
