/*
 * Static handlers decide what happens when one game object view is dropped on or moved into
 * another in a room: lighting a stove, resting an item on a plate, serving from a pan onto a
 * plate, and breaking an egg into a pan. A false result means the interaction was rejected; the
 * checks come before any change, so a rejection leaves the objects as they were. Each handler
 * changes the model object's state, position or attributes, then refreshes its view with
 * UpdateImage and UpdatePosition. Serve_egg can hand off to Hold_on_plate, and Break_egg_place
 * hands off to Break_egg with its arguments swapped.
 */
using System;
using CocosSharp;
using CocosDenshion;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Localization;
using BriroVia;

namespace BriroVia
{
    partial class Interactions
    {

        /// <summary>
        /// Returns true on every path. The subject's name picks which stove object is used, taking
        /// the first match in the room.
        /// </summary>
        public static bool Ignite(ObjectView Object, ObjectView subject)
        {
            // The drop sound plays before any check, so it also plays on the early return below.
            Object.PlayDropSound();

            ObjectView stove;
            if (ExtensionMethods.MyExtensions.IsEqualToString(subject.Object.Name, ResourceStrings.DecryptResourceString(29012)))
            {
                stove = Object.RoomView.getFirstObject(ResourceStrings.DecryptResourceString(29046));
            }
            else
            {
                stove = Object.RoomView.getFirstObject(ResourceStrings.DecryptResourceString(29062));
            }

            if (ExtensionMethods.MyExtensions.IsEqualToString(Object.Object.Name, ResourceStrings.DecryptResourceString(29078)))
            {
                return true;
            }

            // The stove animation runs when exactly one of two things holds: the stove's flag is
            // set, or the dropped object has the given type. If both or neither hold, nothing
            // animates.
            if (stove.Object.Bool(ResourceStrings.DecryptResourceString(12152)))
            {
                if (!Object.Object.IsType(ResourceStrings.DecryptResourceString(29088)))
                {
                    Animations.Stove(stove);
                }
            }
            else if (Object.Object.IsType(ResourceStrings.DecryptResourceString(29088)))
            {
                Animations.Stove(stove);
            }

            return true;
        }


        public static bool Hold_on_plate(ObjectView thing, ObjectView plateView) // something is holding another object and dropping it on a plate
        {
            if (!plateView.GetUserInteractionEnabled())
            {
                return false;
            }

            if (ExtensionMethods.MyExtensions.IsEqualToString(plateView.Object.Position_state, ResourceStrings.DecryptResourceString(29108)))
            {
                return false;
            }

            if (thing.Object.Bool(ResourceStrings.DecryptResourceString(5700)))
            {
                return false;
            }

            // The limit is 100 in each dimension, so a side of exactly 100 is still accepted.
            if (thing.Object.Height > 100)
            {
                return false;
            }

            if (thing.Object.Width > 100)
            {
                return false;
            }

            // Only a count above 8 rejects, so a plate already holding 8 objects in this slot
            // still takes a ninth.
            if (plateView.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(29122)).Count > 8)
            {
                return false;
            }

            // Both points are converted into room coordinates so that views with different parents
            // can be compared. The thing is accepted only when the plate's Y is at least the
            // thing's Y.
            CCPoint plateGoal = plateView.RoomView.ConvertPointFromView(plateView.GetPositionValue(), plateView.GetSuperview());
            CCPoint thingPoint = plateView.RoomView.ConvertPointFromView(thing.GetPositionValue(), thing.GetSuperview());

            if (plateGoal.Y < thingPoint.Y)
            {
                return false;
            }

            plateView.Hold(thing, ResourceStrings.DecryptResourceString(29122));
            thing.Object.Position_state = "";
            thing.UpdateImage();

            // The clamps treat Center as plate-local. For example, with plate width 80, thing
            // width 30 and center X 75, the right edge is 90, which is past 80, so X becomes 65.
            // The Y of 0 is replaced below.
            if (thing.Object.Center.X + thing.Object.Width / 2 > plateView.Object.Width)
            {
                thing.Object.Center = new CCPoint(plateView.Object.Width - thing.Object.Width / 2, 0);
            }

            // This is the left-edge clamp: with width 30, a center X of 10 becomes 15.
            if (thing.Object.Center.X < thing.Object.Width / 2)
            {
                thing.Object.Center = new CCPoint(thing.Object.Width / 2, 0);
            }

            // The Y is set from the heights. For example, plate height 40 and thing height 20 give
            // Y = 40 - 10 - 8 = 22.
            thing.Object.Center = new CCPoint(thing.Object.Center.X, plateView.Object.Height - thing.Object.Height / 2 - 8);

            // This type is rotated, given a new state and passed to Holders.Fork. Its Y then
            // becomes plate height minus 15, whatever its own height.
            if (thing.Object.IsType(ResourceStrings.DecryptResourceString(28414)))
            {
                thing.SetRotationValue(-90);
                thing.Object.State = ResourceStrings.DecryptResourceString(20132);
                thing.UpdateImage();
                Holders.Fork(thing);
                thing.Object.Center = new CCPoint(thing.Object.Center.X, plateView.Object.Height - 15);
            }

            // The view position is updated last, so it shows the final clamped Center.
            thing.UpdatePosition();
            thing.PlayDropSound();
            return true;
        }

     
        /// <summary>
        /// Only the pan's first subview is considered. The plate must have the right type and an
        /// empty slot, and must accept interaction. The pan must move no faster than 200 and must
        /// not have a negative Vector_y. The food must intersect the plate.
        /// </summary>
        public static bool Serve_egg(ObjectView plate, ObjectView pan)
        {
            var holders = pan.GetSubviewList();
            if (holders.Count == 0)
            {
                return false;
            }

            if (!plate.Object.IsType(ResourceStrings.DecryptResourceString(28464)))
            {
                return false;
            }

            if (ExtensionMethods.MyExtensions.IsEqualToString(plate.Object.Position_state, ResourceStrings.DecryptResourceString(29108)))
            {
                return false;
            }

            Dictionaries.PropertyBag holding = plate.Object.Holding;
            // A plate with no holding bag has null contents and passes this check.
            GameItems.ValueFactory contents = holding != null ? holding[ResourceStrings.DecryptResourceString(28464)] : null;
            if (contents is Collections2.ObjectList contentList && contentList.Count > 0)
            {
                return false;
            }

            if (!plate.GetUserInteractionEnabled())
            {
                return false;
            }

            if (pan.Object.MovingSpeed() > 200)
            {
                return false;
            }

            if (pan.Object.Vector_y < 0)
            {
                return false;
            }

            ObjectView food = (ObjectView)holders[0];

            if (plate.GetSuperview().ConvertPointBetweenViews(plate.GetPositionValue(), plate.RoomView).Y < food.GetSuperview().ConvertPointBetweenViews(food.GetPositionValue(), plate.RoomView).Y)
            {
                return false;
            }

            if (!food.IntersectsWith(plate))
            {
                return false;
            }

            // This food type goes through Hold_on_plate instead. Its X scale is reset only when
            // the placement succeeded.
            if (food.Object.IsType(ResourceStrings.DecryptResourceString(29140)))
            {
                bool placed = Hold_on_plate(food, plate);
                if (placed)
                {
                    food.SetScaleXValue(1f);
                }
                return placed;
            }

            // The slot must be missing or an empty list. Any other value leaves holdState null and
            // rejects the serve.
            string holdState = null;
            GameItems.ValueFactory current = holding != null ? holding.ValueForKey(ResourceStrings.DecryptResourceString(29158)) : null;
            if (current == null || (current is Collections2.ObjectList currentList && currentList.Count == 0))
            {
                holdState = ResourceStrings.DecryptResourceString(29158);
            }

            if (holdState == null)
            {
                return false;
            }

            // The target point is captured before Drop and Hold, while the food's superview is
            // still the pan.
            CCPoint plateGoal = plate.ConvertPointFromView(food.GetPositionValue(), food.GetSuperview());

            pan.Drop(food);
            plate.Hold(food, holdState);
            food.StopMoveAnimation();
            food.Object.Center = new CCPoint(plate.Object.Width / 2, plate.Object.Height / 2);
            food.ApplyPosition(plateGoal);
            food.UpdatePosition();

            // A holder of that type on the plate is flagged for a fetcher update.
            if (plate.Object.GetHolderOfType(ResourceStrings.DecryptResourceString(5042)) != null)
            {
                plate.Object.GetHolderOfType(ResourceStrings.DecryptResourceString(5042)).NeedsFetcherUpdate = true;
            }

            plate.RoomView.NotifyRoom(ResourceStrings.DecryptResourceString(29176), false);

            // After a serve, the pan's string property is set to a new value and its background
            // sound stops.
            pan.Object.StringValue(ResourceStrings.DecryptResourceString(13828), ResourceStrings.DecryptResourceString(19676));
            pan.StopBackgroundSound();

            return true;
        }


        /// <summary>
        /// Accepts every call with no checks. It puts the food in the same pan slot that Break_egg
        /// uses for a newly created egg.
        /// </summary>
        public static bool Hold_in_pan(ObjectView food, ObjectView pan)
        {

            pan.Hold(food, ResourceStrings.DecryptResourceString(29198));

            food.Object.Position_state = "";
            food.UpdateImage();

            return true;

        }

  
        /// <summary>
        /// Stops the egg's movement, then delegates to Break_egg, which takes the pan first.
        /// </summary>
        public static bool Break_egg_place(ObjectView egg, ObjectView pan)
        {
            egg.Object.StopMoving();
            return Break_egg(pan, egg);
        }


        public static bool Break_egg(ObjectView pan, ObjectView egg)
        {
            // Only an egg with an empty state can break, and breaking sets a non-empty state, so a
            // second call on the same egg returns false.
            if (!ExtensionMethods.MyExtensions.IsEqualToString(egg.Object.State, ""))
            {
                return false;
            }

            // A moving egg needs Vector_y of at least 10, and only a Vector_x above 10 rejects it.
            // For example, Vector_y 12 with Vector_x 4 passes, while Vector_y 8 fails.
            if (egg.Object.Moving)
            {
                if (egg.Object.Vector_y < 10f)
                {
                    return false;
                }

                if (egg.Object.Vector_x > 10f)
                {
                    return false;
                }
            }

            ObjectView holder = null;
            if (pan.GetSubviewList().Count > 0)
            {
                holder = (ObjectView)pan.GetSubviewList()[0];

                // The pan's first held object is rejected if it already has the state assigned
                // further down, so it can take the broken state only once.
                if (ExtensionMethods.MyExtensions.IsEqualToString(holder.Object.State, ResourceStrings.DecryptResourceString(29220)))
                {
                    return false;
                }
            }

            egg.Object.BoolValue(ResourceStrings.DecryptResourceString(17394), true);
            egg.Object.State = ResourceStrings.DecryptResourceString(17414);
            egg.UpdateImage();

            if (holder != null)
            {
                holder.Object.State = ResourceStrings.DecryptResourceString(29220);
                holder.UpdateImage();
            }
            else
            {
                // With nothing in the pan, a new object is built from an attribute bag, added to
                // the room, held by the pan and faded in.
                ScaleToOneAction scaleAction = new ScaleToOneAction();

                pan.StopBackgroundSound();
                pan.Object.StringValue(ResourceStrings.DecryptResourceString(13828), ResourceStrings.DecryptResourceString(29248));

                Dictionaries.PropertyBag attributes = new Dictionaries.PropertyBag();
                ExtensionMethods.MyExtensions.SetObjectForKey(attributes, ResourceStrings.DecryptResourceString(29274), ResourceStrings.DecryptResourceString(14232));
                ExtensionMethods.MyExtensions.SetObjectForKey(attributes, ResourceStrings.DecryptResourceString(29296), ResourceStrings.DecryptResourceString(2658));
                ExtensionMethods.MyExtensions.SetObjectForKey(attributes, ResourceStrings.DecryptResourceString(29320), ResourceStrings.DecryptResourceString(5206));
                ExtensionMethods.MyExtensions.SetObjectForKey(attributes, ResourceStrings.DecryptResourceString(29350), ResourceStrings.DecryptResourceString(29380));
                ExtensionMethods.MyExtensions.SetObjectForKey(attributes, ResourceStrings.DecryptResourceString(29394), ResourceStrings.DecryptResourceString(23094));
                ExtensionMethods.MyExtensions.SetValueForKey(attributes, GameItems.ValueFactory.FromLong(1L), ResourceStrings.DecryptResourceString(23066));
                ExtensionMethods.MyExtensions.SetValueForKey(attributes, GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(5866));
                ExtensionMethods.MyExtensions.SetValueForKey(attributes, GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(29408));
                ExtensionMethods.MyExtensions.SetValueForKey(attributes, GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(10714));
                ExtensionMethods.MyExtensions.SetValueForKey(attributes, GameItems.ValueFactory.FromBool(true), ResourceStrings.DecryptResourceString(28568));
                // The new object starts at the egg view's current X and Y.
                ExtensionMethods.MyExtensions.SetValueForKey(attributes, GameItems.ValueFactory.FromFloat(egg.GetPositionValue().X), ResourceStrings.DecryptResourceString(5290));
                ExtensionMethods.MyExtensions.SetValueForKey(attributes, GameItems.ValueFactory.FromFloat(egg.GetPositionValue().Y), ResourceStrings.DecryptResourceString(5296));

                Dictionaries.PropertyBag attributes2 = new Dictionaries.PropertyBag();
                // The nested bag stores the same state value that an existing holder would receive
                // on the other branch.
                ExtensionMethods.MyExtensions.SetObjectForKey(attributes2, ResourceStrings.DecryptResourceString(29436), ResourceStrings.DecryptResourceString(29220));
                ExtensionMethods.MyExtensions.SetObjectForKey(attributes, attributes2, ResourceStrings.DecryptResourceString(29480));

                // The model object is added to the room before its view is created, added to the
                // room view and held by the pan.
                DHObject eggObject = new DHObject(attributes, pan.Object.Room);
                pan.Object.Room.AddObject(eggObject);

                scaleAction.TargetView = new ObjectView(eggObject);
                pan.RoomView.AddObjectView(scaleAction.TargetView);
                pan.Hold(scaleAction.TargetView, ResourceStrings.DecryptResourceString(29198));
                scaleAction.TargetView.ApplyPosition(scaleAction.TargetView.Object.Center);
                // The view starts fully transparent. Animate then runs SetScaleOne over one second
                // to bring scale and opacity to 1.
                scaleAction.TargetView.SetOpacityValue(0f);

                Nodes.UiView.Animate(1d, scaleAction.SetScaleOne);
            }

            pan.RoomView.NotifyRoom(ResourceStrings.DecryptResourceString(29496), false);

            // The result is whether the egg is still moving, so a break on a stationary egg
            // returns false even though it was applied.
            return egg.Object.Moving;
        }

        /// <summary>The new egg in the pan fades in.</summary>
        private sealed class ScaleToOneAction
        {
            /// <summary>
            /// Must be set before Animate runs, because SetScaleOne reads it.
            /// </summary>
            public ObjectView TargetView;

            internal void SetScaleOne()
            {
                TargetView.SetScaleXValue(1f);
                TargetView.SetOpacityValue(1f);
            }
        }
    }

}
