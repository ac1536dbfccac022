/*
 * Static handlers decide what happens when one object view is brought onto another: an eraser on a
 * shelf, an item going into a school bag, a person at a door or on a swing. Each returns true when
 * it handled the pairing and false to decline it. Putting an item into a bag can start a timed
 * lift-and-drop animation that moves a full bag off a "kat" holder. Entrance moves a person into
 * the room tile beyond a door, loads that room for a local touch and fades the old view out. The
 * small nested action classes keep the view references that the animation callbacks need.
 */
using System;
using System.Linq;

using CocosSharp;
using Box2D.Common;
using System.Numerics;
using ExtensionMethods;

namespace BriroVia {
    partial class Interactions
    {
        #region School

        /// <summary>
        /// Lays the item on a shelf top that slopes down from left to right, so its height depends
        /// on where along the shelf it is dropped.
        /// </summary>
        public static bool School_eraser_place(ObjectView item, ObjectView shelf){

            // Clears horizontal velocity so the item stays where it is placed.
            item.Object.Vector_x = 0;

            var shelfY = (int)(shelf.Object.Center.Y + shelf.Object.Height / 2f);
            var height = shelf.Object.Height;

            var x0 = shelf.Object.Center.X - (int)shelf.Object.Width / 2;
            var width = (int)shelf.Object.Width;
            
            var x = (int)item.Object.Center.X;
            // Linear interpolation along the slope. With shelf centre (100, 50), width 200 and
            // height 40, shelfY is 70 and x0 is 0, so an item at x 50 gets y = 70 - 50/200*40 =
            // 60.
            item.Object.Center = new CCPoint(x,  shelfY - ((x-x0)/width * height) );
            // Takes the shelf's Z so the item is drawn at the shelf's depth.
            item.Object.Z = shelf.Object.Z;
            item.UpdatePosition();
            item.Object.Position_state = "PUT";
            return true;
        }

        /// <summary>
        /// Only the item's type is checked; the shelf argument is never read.
        /// </summary>
        public static bool School_eraser_place_flat_test(DHObject item, DHObject shelf){
            if (item.IsType("rubber"))
                return true;
            return false;
        }

        public static bool School_eraser_place_flat(ObjectView item, ObjectView shelf){

            item.Object.Position_state = "PUT";
            return true;

        }

        /// <summary>
        /// Repeats the rejection rules that School_put_in_bag applies itself: the item must be a
        /// "bag" or "all_stationary" type, must not be flagged not_on_floor, and the bag must not
        /// be held by a "walker".
        /// </summary>
        public static bool School_put_in_bag_test(DHObject item, DHObject bag) {

            if (!item.IsType("bag") && !item.IsType("all_stationary"))
                return false;

            if ((item.Bool("not_on_floor")))
                return false;

			if (bag.IsHeld && bag.held_by.IsType("walker"))
				return false;

            if (item.Bool(Localization.ResourceStrings.DecryptResourceString(10804)))
                return false;
            return true;
        }

        public static bool School_put_in_bag(ObjectView item, ObjectView bag) {

            var lift = new LiftAndCenterAction();
            lift.TargetView = bag;

            if (item.Object.Bool(Localization.ResourceStrings.DecryptResourceString(10804)))
                return false;

            if (item.Object.Bool("not_on_floor"))
                return false;

            // If the item is wider than 70, its image is redrawn with an empty position state and
            // the width is checked again. If it is still too wide, the saved state and image are
            // restored and the item is refused. Copy keeps the saved state separate from the
            // cleared one.
            if (item.Object.Width > 70f){
                var state = item.Object.Position_state.Copy();
                item.Object.Position_state = "";
                item.UpdateImage();

                if (item.Object.Width > 70f){
                    item.Object.Position_state = state;
                    item.UpdateImage();
                    return false;
                }
            }

            if (bag.Object.IsHeld && bag.Object.held_by.IsType("walker"))
				return false;

            // The item's position, in bag coordinates, must lie in the bag's lower half and past a
            // left margin of 10 for the narrow bag type or 20 otherwise.
            var point = item.GetSuperview().ConvertPointBetweenViews(item.GetPositionValue(), bag);

            if (point.Y > bag.Object.Height / 2f)
                return false;

            var narrowMargin = bag.Object.IsType(Localization.ResourceStrings.DecryptResourceString(28112));

            if (point.X < (narrowMargin ? 10 : 20))
                return false;

            // After Hold, the clamps below compare Center with the bag's own width, keeping the
            // item inside the bag horizontally.
            bag.Hold(item, "bag");

            // A rubber loses its position state. Its clamps below use its Height, where other
            // items use Width.
            if (item.Object.IsType("rubber")){
                item.Object.Position_state = "";
                item.UpdateImage();
            }
            item.SetScaleXValue(0.68f);

            if (item.Object.IsType("rubber")){
                // Example: bag width 200, rubber height 30, centre x 190. Since 190 + 15 > 199, x
                // becomes 200 - 15 - 1 = 184. The left clamp then keeps x at 35 or more.
                if (item.Object.Center.X + item.Object.Height / 2f > bag.Object.Width - 1)
                {
                    item.Object.Center = new CCPoint(bag.Object.Width - item.Object.Height / 2f - 1, 0);
                }

                if (item.Object.Center.X < item.Object.Height / 2f + 20)
                { //in front of bag
                    item.Object.Center = new CCPoint(item.Object.Height / 2f + 20, 0);
                }
            }
            else{
                if (item.Object.Center.X + item.Object.Width / 2f > bag.Object.Width - 1)//on floor to right of bag
                {
                    item.Object.Center = new CCPoint(bag.Object.Width - item.Object.Width / 2f - 1, 0);
                }

                if (item.Object.Center.X < item.Object.Width / 2f + (narrowMargin ? 10 : 20))
                {
                    item.Object.Center = new CCPoint(item.Object.Width / 2f + (narrowMargin ? 10 : 20), 0);
                }
            }

            item.RoomView.delay_add_object(Localization.ResourceStrings.DecryptResourceString(28174), false);

            // Picks the vertical resting point with a small random jitter. For a normal bag, y =
            // height/2 + jitter + 40 - x/2, so items further right sit lower: height 40, x 60 and
            // jitter 2 give 20 + 2 + 10 = 32. The narrow bag uses height/2 + jitter - 4.
            if (narrowMargin)
                item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Height / 2f + Randomness.AppUtilities.NextRandomNumber() % 4 - 4f);
            else
                item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Height / 2f + Randomness.AppUtilities.NextRandomNumber() % 4 + (40f - item.Object.Center.X / 2f));

            // Items taller than 100 are lowered by a further 15.
            if (item.Object.Height > 100)
                item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Center.Y - 15);

            // Caps the item's scaled top edge at 10 below the bag's height.
            if (item.Object.Center.Y + item.Object.Height * ((CCNode)item).ScaleY / 2f > bag.Object.Height - 10f)
                item.Object.Center = new CCPoint(item.Object.Center.X, bag.Object.Height - 10f - item.Object.Height * ((CCNode)item).ScaleY / 2f);

            item.UpdatePosition();

            // The drop below runs only when the bag has reached max_objects, is not moving and is
            // held by a "kat".
            if (bag.Object.GetObjectsOn("bag").Count < bag.Object.Value("max_objects"))
                return true;

            if (bag.Object.Moving)
                return true;

            if (!bag.Object.IsHeld || !bag.Object.held_by.IsType("kat"))
                return true;

            // The bag view cannot be touched during the 1.5 second ease-in lift. HandleDrop
            // enables it again, moves it into room coordinates and drops it through the holder's
            // view.
            var drop = new PickUpAndDropAction();
            drop.LiftAction = lift;
            drop.LiftAction.TargetView.SetUserInteractionEnabled(false);
            drop.DropTarget = bag.RoomView.ViewForObject(bag.Object.held_by);

            Nodes.UiView.AnimateInternal(1.5, 0d,
                AnimationOptions.EaseType.CurveEaseIn | AnimationOptions.EaseType.AllowUserInteraction,
                new Action(drop.LiftAction.RaiseAboveView),
                new Action<bool>(drop.HandleDrop));

            return true;
        }

        /// <summary>
        /// Only "kat" and two other resource-named types may use a door. The door must not lead to
        /// a closed room and must not be in the "locked" or "unlocked" state.
        /// </summary>
        public static bool Entrance(ObjectView person, ObjectView door) {
            var remove = new RemoveViewAction();
            remove.TargetView = person;

            if (!person.Object.IsType("kat")
                && !person.Object.IsType(Localization.ResourceStrings.DecryptResourceString(10768))
                && !person.Object.IsType(Localization.ResourceStrings.DecryptResourceString(12708)))
                return false;

            var to_room = door.RoomView.GetRoom().FindObjectByName(door.Object.String("to_room"));
            if (to_room != null && !to_room.Open)
                return false;

            if (door.Object.State.IsEqualToString("locked")){
                return false;
            }

            if (door.Object.State.IsEqualToString("unlocked")){
                return false;
            }

            var cache = GameData.ResourceCache.GetInstance();

            // The target tile offset comes from stored door values. A nonzero offset value
            // replaces the base value and is taken relative to the room's index for Y and its
            // light level for X.
            int roomY = (int)door.Object.Value(Localization.ResourceStrings.DecryptResourceString(12116));
            int offsetY = (int)door.Object.Value(Localization.ResourceStrings.DecryptResourceString(12030));
            if (offsetY != 0)
                roomY = offsetY - door.Object.Room.GetIndex();

            // A door leading to a non-negative Y rejects people whose bottom edge is below the
            // door's. A negative Y rejects people whose middle is above the door's bottom edge,
            // unless they have the exempt type.
            if (roomY >= 0 && CGRect.GetMaxY(person.GetFrameRect()) > CGRect.GetMaxY(door.GetFrameRect()))
                return false;

            if (roomY < 0
                && CGRect.GetMidY(person.GetFrameRect()) < CGRect.GetMaxY(door.GetFrameRect())
                && !person.Object.IsType(Localization.ResourceStrings.DecryptResourceString(12708)))
                return false;

            int roomX = (int)door.Object.Value(Localization.ResourceStrings.DecryptResourceString(12074));
            int offsetX = (int)door.Object.Value(Localization.ResourceStrings.DecryptResourceString(11980));
            if (offsetX != 0)
                roomX = offsetX - door.Object.Room.GetLightLevel();

            var p = cache.GetTileAt(door.Object.Room, roomX, roomY);

            // A tile whose named room has a false flag is logged and refused.
            if (p.GetRoomName() != null && !GameData.ResourceCache.GetFlagValue(p.GetRoomName(), true)){
                Randomness.AppUtilities.InitializeLogging("CREATE ROOM ERROR" + p.GetRoomName());
                return false;
            }

            // Shifts the person by 512 per room_1 unit, unless the new tile has the same width as
            // the current room.
            int extraX = (int)door.Object.Value("room_1") * 512;
            if (p.GetWidth() == person.RoomView.GetRoom().GetWidth())
                extraX = 0;

            // Transfers before repositioning, so the new Center applies in the destination room.
            person.RoomView.GetRoom().TransferHeld(person.Object, p);

            person.Object.Center = new CCPoint(
                person.Object.Center.X + extraX + Randomness.AppUtilities.NextRandomNumber() % 100 - 50f, //random offset to stop people joining together
                650 + Randomness.AppUtilities.NextRandomNumber() % 100 - person.Object.Height / 2f
            );

            if (person.Object.IsType(Localization.ResourceStrings.DecryptResourceString(12708))){
                person.Object.Center = new CCPoint(person.Object.Center.X, 830 - person.Object.Height / 2f);
            }

            // Z is taken from the bottom edge, so depth ordering follows where the feet are.
            person.Object.Z = person.Object.Center.Y + person.Object.Height / 2;

            // A person not moved by local touch is removed at once. Otherwise the destination room
            // is loaded and the old view fades over 0.3 seconds before removal.
            if (!person.MPCisLocalTouch){
                person.RemoveFromSuperview();
                return true;
            }

            GameData.ResourceCache.GetCurrentHandler().LoadRoom(p, (int)door.Object.Value("room_1"), false);

            Nodes.UiView.AnimateWithCompletion(0.3, new Action(remove.RaiseToTop), new Action<bool>(remove.OnRemoved));

            return true;
        }

        public static bool Entrance_downstairs(ObjectView person, ObjectView door) {
            if (CGRect.GetMaxY(person.GetFrameRect()) > CGRect.GetMaxY(door.GetFrameRect()))
                return false;

            // Moves the view to y 2000 before running the normal door checks.
            person.ApplyPosition(new CCPoint(person.GetPositionValue().X, 2000));//move them off sceen
            return Entrance(person, door);
        }


        /// <summary>
        /// The view being interacted with is told to stop the try-on for this object.
        /// </summary>
        public static void TryOn_stop(ObjectView Object) {
            var t = Object.InteractingWith;
            ObjectView parent = t;
            parent.StopTryingOn(Object);
        }

        public static void Sitting_stop(ObjectView Object) {
            // Held objects keep their current position state.
            if (Object.Object.IsHeld)
                return;
            
            Object.Object.Position_state = "floor";
            Object.UpdateImage();

        }

        #endregion

        public static bool Swing(ObjectView person, ObjectView swing) {

            var center = person.GetPositionValue();
            var point = person.GetSuperview().ConvertPointBetweenViews(center, swing);

            // The person's position, converted to swing coordinates, must fall inside the seat
            // rectangle.
            if (!CGRect.ContainsPoint(swing.Object.GetRectFor("seat").ConvertToCCRect(), point))
                return false;

            var seat = swing.Object.GetObjectOn("seat");
            // Only one person fits on the seat: the current one is stopped and their has_character
            // flag cleared before the new person is held.
            if (seat != null)//kick other person off swing
            {
                seat.StopMoving();
                seat.BoolValue("has_character", false);
            }

            swing.Hold(person, "seat");
            person.Object.BoolValue("has_character", true);

            person.ApplyPosition(new CCPoint(CGRect.GetMidX(swing.Object.GetRectFor("seat").ConvertToCCRect()),
                                   CGRect.GetMidY(swing.Object.GetRectFor("seat").ConvertToCCRect()))
            );
            person.Object.Center = person.GetPositionValue();
            swing.Object.StopMoving();

            // Converts the swing's angle from radians to degrees; 0.5 radians gives about 28.6
            // degrees.
            person.SetRotationValue((float)((swing.Object.Value("angle") * 180) / 3.141592653589793));
            person.Object.BoolValue("is_walking", false);
            return true;

        }

        /// <summary>The full school bag on the person's arm lifts a little, then settles back.</summary>
        private sealed class LiftAndCenterAction
        {
            public ObjectView TargetView;

            internal void RaiseAboveView()
            {
                // Shifts the view by 20 toward smaller y; this is the animated lift.
                TargetView.ApplyPosition(new CCPoint(TargetView.GetPositionValue().X, TargetView.GetPositionValue().Y - 20f));
            }

            internal void CenterTargetView()
            {
                // Snaps the view back to its model centre and clears the animation transform.
                TargetView.ApplyPosition(TargetView.Object.Center);
                TargetView.ResetTransform();
            }
        }

        /// <summary>The person puts the full school bag down in the room.</summary>
        private sealed class PickUpAndDropAction
        {
            public LiftAndCenterAction LiftAction;
            public ObjectView DropTarget;

            internal void HandleDrop(bool f)
            {
                // The drop is abandoned if either view has left its room during the animation.
                if (LiftAction.TargetView.RoomView == null)
                    return;
                if (DropTarget.RoomView == null)
                    return;
                LiftAction.TargetView.SetUserInteractionEnabled(true);
                // Converts the bag's position into room coordinates before DropTarget.Drop takes
                // it.
                LiftAction.TargetView.ApplyPosition(LiftAction.TargetView.RoomView.ConvertPointFromView(LiftAction.TargetView.GetPositionValue(), LiftAction.TargetView.GetSuperview()));
                DropTarget.Drop(LiftAction.TargetView);
                Game.RoomLayer.Instance.QueueObject(DropTarget.Object);
                Game.RoomLayer.Instance.MarkNeedsDisplay();
                // Places the bag at the lowest Z for its position, relative to the holder's Z,
                // then settles it back to centre over 0.1 seconds and plays a sound.
                LiftAction.TargetView.Object.PlaceAtMinz(LiftAction.TargetView.GetPositionValue(), DropTarget.Object.Z);
                Nodes.UiView.Animate(0.1, LiftAction.CenterTargetView);
                LiftAction.TargetView.RoomView.PlaySound(Localization.ResourceStrings.DecryptResourceString(34548), false);
            }
        }

        /// <summary>The person going through the door comes to the front and fades out, then leaves this room.</summary>
        private sealed class RemoveViewAction
        {
            public ObjectView TargetView;

            internal void RaiseToTop()
            {
                // Called inside the animation block, so setting opacity to 0 fades the view while
                // it sits in front.
                TargetView.FindSuperview().BringSubviewToFront(TargetView);
                TargetView.SetOpacityValue(0f);
            }

            internal void OnRemoved(bool f)
            {
                // Runs once the fade animation completes.
                TargetView.RemoveFromSuperview();
            }
        }
    }
}
