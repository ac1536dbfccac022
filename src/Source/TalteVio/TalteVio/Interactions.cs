/*
 * Static handlers decide whether an object dropped onto another is accepted, and if so place and
 * animate it; each bool handler returns false to reject. Most methods ending in _test take only
 * the DHObject models, repeat the type, height or holder checks of a view-based partner, and move
 * nothing. Several view-based handlers attach the item with Hold under a named slot, clamp its
 * Center inside the receiver, add a random height offset and start sounds or animations. Small
 * nested classes carry the views a timed animation needs and supply its step and completion
 * callbacks. Sm_scan and Sm_scan_stop share a flag stored on the scanner's object.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using Localization;
using BriroVia;

namespace BriroVia
{
    partial class Interactions
    {
        /// <summary>
        /// Accepts only items of one type and only into a bag not held by a holder of a second
        /// type. A full bag then triggers a handover animation.
        /// </summary>
        public static bool Cs_put_in_bag(ObjectView item, ObjectView bag)
        {
            // The holder is built before the checks so that the completion callbacks can later
            // reach the bag through it.
            BagHolder holder = new BagHolder();
            holder.Bag = bag;
            if (!item.Object.IsType(ResourceStrings.DecryptResourceString(28156))) {
                return false;
            }
            // Held is tested first, so Held_by is only read when the bag has a holder.
            if (holder.Bag.Object.Held && holder.Bag.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(16396))) {
                return false;
            }
            CCPoint position = item.GetPositionValue();
            // The item's position is converted into the bag's coordinate space so it can be
            // compared with the bag's own height.
            CCPoint inBag = item.GetSuperview().ConvertPointBetweenViews(position, holder.Bag);
            // An item whose converted Y is above half the bag height is refused and left where it
            // was dropped.
            if (inBag.Y > holder.Bag.Object.Height / 2) {
                return false;
            }
            holder.Bag.Hold(item, ResourceStrings.DecryptResourceString(19110));
            // The vertical squash matches the 0.6 factor used when its height offset is computed
            // below.
            item.ScaleY = 0.6f;
            // Keeps the right edge at least 5 inside the bag. For example, with bag width 200,
            // item width 40 and center 185, the right edge is 205 > 195, so the center becomes 200
            // - 20 - 5 = 175. Y is zeroed here but overwritten below.
            if (item.Object.Center.X + (item.Object.Width / 2) > holder.Bag.Object.Width - 5)
            {
                item.Object.Center = new CCPoint(holder.Bag.Object.Width - (item.Object.Width / 2) - 5, 0);
            }
            // A left edge under 5 is moved to 10, not 5. For example, width 40 and center 20 give
            // a left edge of 0, so the center becomes 30.
            if (item.Object.Center.X - (item.Object.Width / 2) < 5)
            {
                item.Object.Center = new CCPoint((item.Object.Width / 2) + 10, 0);
            }
            item.RoomView.PlayAnimation(ResourceStrings.DecryptResourceString(28174), false);
            // Y is half the squashed height minus 32, plus a random step. For example, height 100
            // and a random remainder of 4 give 30 - 32 + 4 = 2.
            item.Object.Center = new CCPoint(item.Object.Center.X, (float)(item.Object.Height * 0.6f / 2) - 32 + Randomness.AppUtilities.NextRandomNumber() % 6);
            item.UpdateImage();
            item.UpdatePosition();
            // The count of items in the same slot is compared with a per-bag value. The bag must
            // also be still and held by a holder of a third type before the bag is handed on.
            var objectsOn = holder.Bag.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(19110)) as Collections2.ObjectList;
            if (objectsOn != null
                && objectsOn.Count >= holder.Bag.Object.Value(ResourceStrings.DecryptResourceString(28194))
                && !holder.Bag.Object.Moving
                && holder.Bag.Object.Held
                && holder.Bag.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(5042)))
            {
                ItemHolder carrier = new ItemHolder();
                carrier.Helper = holder;
                // Interaction stays off for the whole 1.5-second animation and is switched back on
                // in UpdateTargetDrop.
                carrier.Helper.Bag.SetUserInteractionEnabled(false);
                // The view of whoever holds the bag becomes the drop target.
                carrier.Target = carrier.Helper.Bag.RoomView.ViewForObject(carrier.Helper.Bag.Object.Held_by);
                // The animation runs MoveTargetAboveAnchor as its step and UpdateTargetDrop on
                // completion.
                Nodes.UiView.AnimateInternal(1.5, 0, AnimationOptions.EaseType.CurveEaseIn | AnimationOptions.EaseType.AllowUserInteraction, carrier.Helper.MoveTargetAboveAnchor, carrier.UpdateTargetDrop);
            }
            return true;
        }

        public static bool Fs_place_in_basket_test(DHObject fruit, DHObject basket) {
            return fruit.IsType(ResourceStrings.DecryptResourceString(30100));
        }

        /// <summary>
        /// The basket's first subview gives the wanted fruit name. This needs at least one subview,
        /// and that subview must be an ObjectView, or the cast fails.
        /// </summary>
        public static bool Fs_place_in_basket(ObjectView fruit, ObjectView basket)
        {
            string passFruit = ((ObjectView)basket.GetSubviewList()[0]).Object.Name;

            if (!fruit.Object.IsType(ResourceStrings.DecryptResourceString(30100))) {
                return false;
            }
            // A fruit of the right type but another name is still accepted. It is narrowed and
            // drawn two Z levels in front of the basket, and it is not removed.
            if (!passFruit.IsEqualToString(fruit.Object.Name)) {
                fruit.SetScaleXValue(0.8f);
                fruit.Object.Z = basket.Object.Z + 2;
                return true;
            }
            // A matching fruit is moved to half the basket height below the basket's position and
            // put one Z level behind it. It is halved in width and destroyed after 0.25.
            fruit.Object.Center = new CCPoint(basket.GetPositionValue().X, basket.GetPositionValue().Y - basket.Object.Height / 2);
            fruit.Object.Z = basket.Object.Z - 1;
            fruit.SetScaleXValue(0.5f);
            new Scheduling.DelayedInvoker<ObjectView>(fruit.Destroy, 0.25f);
            return true;
        }

        /// <summary>
        /// Uses the same checks as Fs_put_in_juicer: the right type plus a non-null string
        /// property.
        /// </summary>
        public static bool Fs_put_in_juicer_test(DHObject fruit, DHObject  bag) {
            if (fruit.IsType(ResourceStrings.DecryptResourceString(30100))) {
                if (fruit.String(ResourceStrings.DecryptResourceString(17168)) == null) {
                    return false;
                }
            } else {
                return false;
            }
            return true;
        }

        public static bool Fs_put_in_juicer(ObjectView fruit, ObjectView juicer)
        {
            // The state object keeps the fruit, the juicer and the target point alive for the
            // animation callbacks.
            JuicerState state = new JuicerState();
            state.Fruit = fruit;
            state.Container = juicer;
            if (state.Fruit.Object.IsType(ResourceStrings.DecryptResourceString(30100))) {
                if (state.Fruit.Object.String(ResourceStrings.DecryptResourceString(17168)) == null) {
                    return false;
                }
            } else {
                return false;
            }

            Animations.Bother_dog(state.Container);
            // The target is the juicer's horizontal middle, 10 past its edge, expressed in the
            // fruit's superview coordinates so ApplyPosition can use it.
            state.Position = state.Fruit.GetSuperview().ConvertPointFromView(new CCPoint(state.Container.Object.Width / 2f, -10), state.Container);
            // Animating stays true until FloatTargetUp clears it when the 0.15-second move ends.
            state.Fruit.Animating = true;
            state.Fruit.Object.Z = 0;
            state.Fruit.Object.Position_state = ResourceStrings.DecryptResourceString(5942);
            state.Fruit.attachment.SetDepthOffset(0);
            Nodes.UiView.AnimateInternal(0.15, 0, AnimationOptions.EaseType.CurveLinear | AnimationOptions.EaseType.AllowUserInteraction, state.MoveToPosition, state.FloatTargetUp);
            return true;
        }

        /// <summary>
        /// Accepts items of one type whose Vector_x is zero or positive. Repeated scans while the
        /// flag is set return true without blinking or sounding.
        /// </summary>
        public static bool Sm_scan(ObjectView item, ObjectView beep) {
            ScanState scan = new ScanState();
            if (!item.Object.IsType(ResourceStrings.DecryptResourceString(31270))) {
                return false;
            }
            if (item.Object.Vector_x < 0) {
                return false;
            }
            var beepTime = System.DateTime.UtcNow;

            if (beep.Object.Bool(ResourceStrings.DecryptResourceString(31288))) {
                return true;
            } else {
                // Sets the flag and stores the current UTC time under a second key on the scanner
                // object. The flag stays set until Sm_scan_stop clears it.
                beep.Object.BoolValue(ResourceStrings.DecryptResourceString(31288), true);
                beep.Object.ObjectValue(ResourceStrings.DecryptResourceString(31308), beepTime);
            }
            // The screen to blink is looked up by name in the shared cache, not taken from the
            // arguments.
            DHObject bar = ResourceCache.GetNamedObjects()[ResourceStrings.DecryptResourceString(31328)];
            scan.Target = item.RoomView.ViewForObject(bar);
            // Stopping running actions and forcing full opacity lets a new blink start cleanly
            // even if an earlier one was cut off.
            scan.Target.StopAllActions();
            scan.Target.SetOpacityValue(1);
            // Fades out over 0.2, then StartScanAnimation fades back in over another 0.2.
            Nodes.UiView.AnimateInternal(0.2, 0, AnimationOptions.EaseType.AllowUserInteraction, scan.FadeTargetOut, scan.StartScanAnimation);
            beep.PlaySound();
            return true;
        }

        /// <summary>
        /// Clears the same flag on the object this view is interacting with, so a later Sm_scan can
        /// blink again.
        /// </summary>
        public static void Sm_scan_stop(ObjectView Object) {
            Object.InteractingWith.Object.BoolValue(ResourceStrings.DecryptResourceString(31288), false);
        }

        public static bool Sm_put_in_trolley_test(DHObject item, DHObject bag) {
            // Items taller than 100 must be of one type. Anything taller than 255 is refused. For
            // example, height 120 passes only for that type, and 300 never passes.
            if (item.Height > 100) {
                if (!item.IsType(ResourceStrings.DecryptResourceString(5042))) {
                    return false;
                }
            }
            if (item.Height > 255) {
                return false;
            }
            if (bag.Held && bag.Held_by.IsType(ResourceStrings.DecryptResourceString(16396))) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Repeats the model checks from Sm_put_in_trolley_test, then also checks where the item
        /// was dropped.
        /// </summary>
        public static bool Sm_put_in_trolley(ObjectView item, ObjectView bag) {
            if (item.Object.Height > 100 && !item.Object.IsType(ResourceStrings.DecryptResourceString(5042))) {
                return false;
            }
            if (item.Object.Height > 255) {
                return false;
            }
            if (bag.Object.Held && bag.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(16396))) {
                return false;
            }
            // Despite its name, this holds the item's position in the bag's coordinates.
            var bagContents = item.GetSuperview().ConvertPointBetweenViews(item.GetPositionValue(), bag);
            // Items of that type are tested by center X between 20 and the bag width. Other items
            // are tested by a left edge of at least 35.
            if (item.Object.IsType(ResourceStrings.DecryptResourceString(5042))) {
                if (bagContents.X < 20) {
                    return false;
                }
                if (bagContents.X > bag.Object.Width) {
                    return false;
                }
            } else {
                if (bagContents.X - (item.Object.Width / 2) < 35) {
                    return false;
                }
            }
            // The item's top, center Y plus half its height, must not pass 150.
            if (bagContents.Y + (item.Object.Height / 2) > 150) {
                return false;
            }
            bag.Hold(item, ResourceStrings.DecryptResourceString(22940));
            // Items of the type that Cs_put_in_bag accepts lose their position state and redraw.
            if (item.Object.IsType(ResourceStrings.DecryptResourceString(28156))) {
                item.Object.Position_state = "";
                item.UpdateImage();
            }
            item.SetScaleXValue(0.95f);
            // Items of that type are clamped by center to the range 65 to width - 35. Others are
            // clamped by their edges to 35 to width - 25. For example, bag width 300, item width
            // 50 and center 290 give a right edge of 315 > 275, so the center becomes 250.
            if (item.Object.IsType(ResourceStrings.DecryptResourceString(5042))) {
                if (item.Object.Center.X > bag.Object.Width - 35) {
                    item.Object.Center = new CCPoint(bag.Object.Width - 35, 0);
                }
                if (item.Object.Center.X < 65) {
                    item.Object.Center = new CCPoint(65, 0);
                }
            } else {
                if (item.Object.Center.X + (item.Object.Width / 2) > bag.Object.Width - 25) {
                    item.Object.Center = new CCPoint(bag.Object.Width - (item.Object.Width / 2) - 25, 0);
                }
                if (item.Object.Center.X - (item.Object.Width / 2) < 35) {
                    item.Object.Center = new CCPoint((item.Object.Width / 2) + 35, 0);
                }
            }
            item.PlayDropSound();
            // The animation name comes from a string property of the bag and plays at 0.6 speed.
            item.RoomView.PlayAnimation(bag.Object.String(ResourceStrings.DecryptResourceString(13666)), false).SetSpeed(0.6f);
            // p is reused for both height and depth. For example, height 80 and p = 7 give Y = -40
            // + 105 + 7 = 72, with a depth offset of 7.
            float p = Randomness.AppUtilities.NextRandomNumber() % 21;
            item.Object.Center = new CCPoint(item.Object.Center.X, -(item.Object.Height / 2) + 105 + p);
            item.attachment.SetDepthOffset((int) p);
            item.UpdatePosition();
            return true;
        }

        /// <summary>
        /// Refuses only items of one type that are taller than 140. Every other item passes.
        /// </summary>
        public static bool Sm_rollers_place_test(DHObject item, DHObject  bag) {
            if (item.IsType(ResourceStrings.DecryptResourceString(5042)) && item.Height > 140) {
                return false;
            }   
            return true;
        }

        public static bool Sm_rollers_place(ObjectView item, ObjectView bag) {
            // A refused tall item is still nudged 2 up in Y before false is returned.
            if (item.Object.IsType(ResourceStrings.DecryptResourceString(5042)) && item.Object.Height > 140) {
                item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Center.Y + 2);
                return false;
            }
            // Zeroing Vector_x stops the item's sideways motion once it rests on the rollers.
            item.Object.Vector_x = 0;
            bag.Hold(item, ResourceStrings.DecryptResourceString(31360));
            item.Object.Position_state = "";
            item.UpdateImage();
            item.PlayDropSound();
            // The item's Y becomes minus half its height. For example, height 60 gives -30. Unlike
            // the conveyer, no UpdatePosition follows.
            item.Object.Center = new CCPoint(item.Object.Center.X, -item.Object.Height / 2);
            return true;
        }

        public static bool Sm_conveyer_place_test(DHObject item, DHObject bag) {
            if (item.IsType(ResourceStrings.DecryptResourceString(5042))) {
                if (item.Height > 140) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Follows Sm_rollers_place, with the same rejection nudge, but logs the slot name and adds
        /// a random offset.
        /// </summary>
        public static bool Sm_conveyer_place(ObjectView item, ObjectView bag) {
            if (item.Object.IsType(ResourceStrings.DecryptResourceString(5042)) && item.Object.Height > 140) {
                item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Center.Y + 2);
                return false;
            }
            System.Console.WriteLine(ResourceStrings.DecryptResourceString(31378));
            item.Object.Vector_x = 0;
            bag.Hold(item, ResourceStrings.DecryptResourceString(31378));
            item.Object.Position_state = "";
            item.UpdateImage();
            item.PlayDropSound();
            // A remainder of 0 to 19 (for a non-negative draw) shifts the item's Y and sets its
            // depth offset to the same value.
            float p = Randomness.AppUtilities.NextRandomNumber() % 20;
            item.Object.Center = new CCPoint(item.Object.Center.X, -item.Object.Height / 2 + p);
            item.UpdatePosition();
            item.attachment.SetDepthOffset((int) p);
            return true;
        }

        /// <summary>
        /// Accepts either of two item types, unless the bag is held by a holder of the blocking
        /// type also used in Cs_put_in_bag.
        /// </summary>
        public static bool Fs_put_in_bag_test(DHObject item, DHObject bag) {
            if (item.IsType(ResourceStrings.DecryptResourceString(13506)) || item.IsType(ResourceStrings.DecryptResourceString(28060))) {
                if (bag.Held && bag.Held_by.IsType(ResourceStrings.DecryptResourceString(16396))) {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>The full shopping bag on the person's arm lifts a little, then settles back.</summary>
        private sealed class BagHolder
        {
            public ObjectView Bag;

            /// <summary>
            /// Shifts the bag's view 20 down in Y from its current position without changing the
            /// model's Center.
            /// </summary>
            internal void MoveTargetAboveAnchor()
            {
                Bag.ApplyPosition(new CCPoint(Bag.GetPositionValue().X, Bag.GetPositionValue().Y - 20f));
            }

            /// <summary>
            /// Reapplies the model's Center and resets the transform, undoing the lift and any
            /// scale.
            /// </summary>
            internal void CenterTarget()
            {
                Bag.ApplyPosition(Bag.Object.Center);
                Bag.ResetTransform();
            }
        }

        /// <summary>The person puts the full bag down in the room.</summary>
        private sealed class ItemHolder
        {
            public BagHolder Helper;
            public ObjectView Target;

            /// <summary>
            /// Completion callback for the handover. It does nothing if the bag or the target has
            /// already left a room view.
            /// </summary>
            internal void UpdateTargetDrop(bool f)
            {
                if (Helper.Bag.RoomView == null)
                    return;
                if (Target.RoomView == null)
                    return;
                Helper.Bag.SetUserInteractionEnabled(true);
                // The bag's position is converted from its superview into room coordinates before
                // Drop, so it keeps its place on screen.
                Helper.Bag.ApplyPosition(Helper.Bag.RoomView.ConvertPointFromView(Helper.Bag.GetPositionValue(), Helper.Bag.GetSuperview()));
                Target.Drop(Helper.Bag);
                Game.RoomLayer.Instance.QueueObject(Target.Object);
                Game.RoomLayer.Instance.MarkNeedsDisplay();
                // Places the bag using the target's Z as the minimum depth.
                Helper.Bag.Object.PlaceAtMinz(Helper.Bag.GetPositionValue(), Target.Object.Z);
                // After the bag is dropped, a 0.1-second animation returns it to its model Center.
                Nodes.UiView.Animate(0.1, Helper.CenterTarget);
                Helper.Bag.RoomView.PlaySound(ResourceStrings.DecryptResourceString(34548), false);
            }
        }

        /// <summary>The fruit goes to the top of the juicer, then floats back up to its place.</summary>
        private sealed class JuicerState
        {
            public ObjectView Fruit;
            public ObjectView Container;
            /// <summary>
            /// The point in the fruit superview's coordinates, computed by Fs_put_in_juicer before
            /// the animation starts.
            /// </summary>
            public CCPoint Position;

            internal void MoveToPosition()
            {
                Fruit.ApplyPosition(Position);
            }

            /// <summary>
            /// Clears the Animating flag set before the move, and UpdatePosition re-derives the
            /// view's place from the model.
            /// </summary>
            internal void FloatTargetUp(bool f)
            {
                Fruit.Animating = false;
                Fruit.UpdatePosition();
            }
        }

        /// <summary>The till screen blinks off and on when an item is scanned.</summary>
        private sealed class ScanState
        {
            public ObjectView Target;

            internal void FadeTargetOut()
            {
                Target.SetOpacityValue(0f);
            }

            /// <summary>
            /// Completion of the fade-out. It chains a second 0.2-second animation back to full
            /// opacity.
            /// </summary>
            internal void StartScanAnimation(bool f)
            {
                Nodes.UiView.Animate(0.2, FadeTargetIn);
            }

            internal void FadeTargetIn()
            {
                Target.SetOpacityValue(1f);
            }
        }
    }
}
