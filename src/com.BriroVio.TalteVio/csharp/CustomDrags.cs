/*
 * Custom touch-drag handlers for room objects: hangers that slide along a hook rail and push each
 * other, a paper dispenser that hands out copies, and a doll that can be lifted off a knob. Each
 * public handler takes a TouchTracker and returns true when it has handled the touch itself; false
 * leaves the touch to other handling. Hanger_rail moves the dragged hanger and then calls the
 * recursive Hanger_rail_helper, which pushes neighbours along the rail and reports how far the
 * chain overshot a rail end. Handlers keep per-object state in named values such as base_y,
 * z_offset and amount.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using ExtensionMethods;
using Nodes;
using Input.Touch;
using Music;
using Collections2;
using AnimationOptions;
using Localization;

namespace BriroVia
{
    partial class CustomDrags
    {
        /// <summary>
        /// Pushes the hanger beside the one at objIdx after it moved by deltax and returns a
        /// correction that the caller adds to its own hanger, so a chain pressed against a rail end
        /// is held back as a whole.
        /// </summary>
        public static float Hanger_rail_helper(ObjectView rail, int objIdx, float deltax)
        {
            // Neighbours keep margin units apart, halved to 5 on a crowded rail: with Width 260
            // the limit is (260-60)/10 = 20, so 21 or more hooks use 5.
            int margin = 10;
            if (((ObjectList)rail.Object.GetObjectsOn("hooks")).Count > (rail.Object.Width - 60f) / 10f)
                margin = 5;

            var h = (ObjectView)rail.GetSubviewList()[objIdx];
            float delta2;
            float delta3;
            if (deltax > 0f)
            {
                // Right edge of the moved hanger in rail coordinates, used only when there is no
                // neighbour to push.
                var g = rail.ConvertPointFromView(new CCPoint(h.Object.Center.X + h.Object.Width / 2f, 0f), h.GetSuperview());
                // Whether index order matches direction depends on hanging_movable, so the
                // neighbour ahead is the next or the previous subview.
                int i = rail.Object.Bool("hanging_movable") ? objIdx + 1 : objIdx - 1;
                if (i < 0 || i >= rail.GetSubviewList().Count)
                {
                    // Last hanger: if its right edge passed the rail width, the negative
                    // difference pulls it back; otherwise no correction.
                    if (g.X >= rail.Object.Width)
                        return rail.Object.Width - g.X;
                    else
                        return 0f;
                }

                var next = (ObjectView)rail.GetSubviewList()[i];
                // Not yet within margin of the neighbour, so nothing to push.
                if (!(h.Object.Center.X + margin > next.Object.Center.X))
                    return 0f;

                // The position before this move (Center minus deltax) was clear of the neighbour,
                // so contact just began and the sound plays once rather than on every move.
                if (h.Object.Center.X - deltax + 11f < next.Object.Center.X)
                    h.RoomView.PlayNamedSound(ResourceStrings.DecryptResourceString(34190), false);

                // Overlap to push: hanger at 100, neighbour at 105, margin 10 gives 5, moving the
                // neighbour to 110.
                delta2 = h.Object.Center.X + margin - next.Object.Center.X;
                next.Object.Center = new CCPoint(next.Object.Center.X + delta2, next.Object.Center.Y);
                // Recurses so the neighbour pushes its own neighbour first; the correction it
                // returns is applied here and passed back up.
                delta3 = Hanger_rail_helper(rail, i, delta2);
                next.Object.Center = new CCPoint(next.Object.Center.X + delta3, 0f);
                next.Object.SetPositionOnRail();
                next.SetScaleXValue(next.Object.Value("z_offset"));
                next.ApplyPosition(next.Object.Center);
                return delta3;
            }
            else
            {
                // Mirror of the rightward case, using the left edge and the neighbour on the other
                // side.
                var g = rail.ConvertPointFromView(new CCPoint(h.Object.Center.X - h.Object.Width / 2f, 0f), h.GetSuperview());
                int j = rail.Object.Bool("hanging_movable") ? objIdx - 1 : objIdx + 1;
                if (j < 0 || j >= rail.GetSubviewList().Count)
                {
                    // Left edge below 0 yields a positive correction equal to the overshoot.
                    if (g.X < 0f)
                        return -g.X;
                    else
                        return 0f;
                }

                var k = (ObjectView)rail.GetSubviewList()[j];
                if (!(h.Object.Center.X - margin < k.Object.Center.X))
                    return 0f;

                if (h.Object.Center.X - deltax - margin - 1f > k.Object.Center.X)
                    h.RoomView.PlayNamedSound(ResourceStrings.DecryptResourceString(34190), false);

                // delta2 is negative here, moving the neighbour left.
                delta2 = h.Object.Center.X - margin - k.Object.Center.X;
                k.Object.Center = new CCPoint(k.Object.Center.X + delta2, k.Object.Center.Y);
                delta3 = Hanger_rail_helper(rail, j, delta2);
                k.Object.Center = new CCPoint(k.Object.Center.X + delta3, k.Object.Center.Y);
                k.Object.SetPositionOnRail();
                k.SetScaleXValue(k.Object.Value("z_offset"));
                k.ApplyPosition(k.Object.Center);
                return delta3;
            }
        }
        /// <summary>
        /// Drag handler for a hanger on a rail; returns false unless the view sits on an ObjectView
        /// with at least one hook.
        /// </summary>
        public static bool Hanger_rail(TouchTracker touch)
        {
            var state = new DragState2();
            state.View = (ObjectView)touch.TargetNode;
            ObjectView o = state.View;
            float deltax;
            int idx;
            bool valid_position;

            if (!(o.GetSuperview() is ObjectView rail))
                return false;
            if (((ObjectList)rail.Object.GetObjectsOn("hooks")).Count == 0)
                return false;

            var from = (ObjectViewLayer)o.RoomView.GetSuperview();

            if (touch.State() == TouchPhase.TouchPhase.Began)
            {
                var p = touch.GetLocalTouchPoint(from);
                // Stores the vertical offset between the finger and the hanger centre so later
                // moves can tell how far the finger drifted off the rail.
                o.Object.ValueValue("base_y", (double)(p.Y - o.Object.Center.Y));
                return true;
            }

            if (touch.State() == TouchPhase.TouchPhase.Moved)
            {
                var tj = touch.GetLocalTouchPoint(from);
                var prev = touch.GetPreviousLocalPoint(from);
                // Only the horizontal movement since the previous touch point is used; the hanger
                // stays on the rail.
                deltax = tj.X - prev.X;

                idx = o.GetSuperview().GetSubviewList().FastIndexOf(o);
                o.Object.Center = new CCPoint(o.Object.Center.X + deltax, o.GetPositionValue().Y);
                // Applies the helper's correction so a hanger cannot be pushed past a rail end
                // together with its neighbours.
                deltax = Hanger_rail_helper((ObjectView)o.GetSuperview(), idx, deltax);
                o.Object.Center = new CCPoint(o.Object.Center.X + deltax, o.GetPositionValue().Y);
                o.Object.SetPositionOnRail();
                o.SetScaleXValue(o.Object.Value("z_offset"));
                o.ApplyPosition(o.Object.Center);

                // Finger more than 40 units above or below where it grabbed the hanger counts as
                // pulling it off.
                valid_position = !(Math.Abs(tj.Y - o.Object.Value("base_y") - o.Object.Center.Y) > 40f);
                if (valid_position)
                {
                    var local = touch.GetLocalTouchPoint(o);
                    // Also off-rail if the finger is more than 40 units beyond either side of the
                    // hanger.
                    if (local.X > o.Object.Width + 40f || local.X < -40f)
                        valid_position = false;
                }

                if (!valid_position)
                {
                    // Detaches the hanger: resets rail scaling, drops it from the hooks,
                    // re-parents it to the room view and puts it above other layers so it follows
                    // the finger as a normal held object.
                    o.Object.ValueValue("z_offset", 1d);
                    o.ResetTransform();
                    o.ApplyPosition(new CCPoint(o.GetPositionValue().X, o.GetPositionValue().Y + o.Object.Height / 2f));
                    o.Object.Held_by.DropFrom(o.Object, "hooks");
                    o.Object.StartMoving();
                    o.RoomView.AddChildObjectView(o);
                    o.attachment.SetLayerOrder(200000);
                    o.attachment.SetAnchorAt(new CCPoint(0.5f, 0.5f));
                    // Places the centre 30 units below the finger, converted from the layer into
                    // the new superview's coordinates.
                    o.Object.Center = o.GetSuperview().ConvertPointFromView(new CCPoint(tj.X, tj.Y - 30f), from);
                    o.ApplyPosition(o.Object.Center);
                    UiView.AnimateInternal(0.2, 0d, EaseType.EaseOut, state.ScaleUp, null);
                    o.Object.StringValue("hanger_rail_side", null);
                    o.Object.StringValue(ResourceStrings.DecryptResourceString(11404), null);
                    o.RoomView.PlayNamedSound(ResourceStrings.DecryptResourceString(31876), true);
                }
            }

            if (touch.State() == TouchPhase.TouchPhase.Cancelled || touch.State() == TouchPhase.TouchPhase.Ended)
            {
                // Re-applies the stored centre on release or cancel.
                o.ApplyPosition(new CCPoint(o.Object.Center.X, o.Object.Center.Y));
            }
            return true;
        }
        /// <summary>
        /// Dispenses one sheet on touch-down from a dispenser's hand slot; returns false on that
        /// path and when the object is moving, not on a dispenser or not held in "hand".
        /// </summary>
        public static bool Toiletpaper(TouchTracker touch)
        {
            ObjectView o = (ObjectView)touch.TargetNode;
            int a;
            DHObject to_destroy;
            List<DHObject> l;
            if (o.Object.Moving)
                return false;

            var dispenser = o.GetSuperview() as ObjectView;
            if (dispenser == null)
                return false;
            if (!ExtensionMethods.MyExtensions.IsEqualToString(o.Object.Held_by.Name, "hand"))
                return false;

            a = (int)dispenser.Object.Value("amount");
            // An empty dispenser swallows the touch without dispensing.
            if (a == 0)
                return true;
            if (touch.State() != TouchPhase.TouchPhase.Began)
                return false;

            // Amount 1 becomes 0 and switches to state_empty; amount 11 becomes 10 and switches to
            // a different state image.
            a--;
            dispenser.Object.ValueValue("amount", (double)a);
            if (a == 0)
            {
                dispenser.Object.State = "state_empty";
                dispenser.UpdateImage();
            }
            if (a == 10)
            {
                dispenser.Object.State = ResourceStrings.DecryptResourceString(34280);
                dispenser.UpdateImage();
            }

            // A timestamped copy takes the dispensed sheet's place in the dispenser's hand, so the
            // next sheet is ready.
            to_destroy = o.Object.Copy();
            to_destroy.ObjectValue("drop_timestamp", DateTime.UtcNow);

            var destroyed = new ObjectView(to_destroy);
            dispenser.RoomView.AddChildObjectView(destroyed);
            dispenser.RoomView.GetModel().AddRoomObject(to_destroy);
            dispenser.Hold(destroyed, "hand");

            dispenser.PlaySound();

            // Caps the number of same-named objects: sorted by their date values, once there are
            // more than 7, the one at index 1 is removed, animated if it has a view, destroyed
            // directly if not.
            l = o.RoomView.GetModel().FindObjectsNamed(o.Object.Name);
            l.Sort(DateComparer.Default.CompareDateValues);
            if (l.Count <= 7)
                return false;

            var p = new ItemDropState();
            var r = l[1];
            p.View = o.RoomView.ViewOfObject(r);
            if (p.View != null)
                UiView.AnimateWithCompletion(0.5, p.ResetAndDestroy, p.DestroyView);
            else
                r.Destroy();
            return false;
        }
        /// <summary>
        /// On touch-down, lifts the doll only if the point half a frame height above its position
        /// falls inside the knob's content rect; otherwise, or with no knob, it clears its rail
        /// side and state and returns false.
        /// </summary>
        public static bool Doll_hack(TouchTracker touch)
        {
            ObjectView o;
            ObjectView knob;

            o = (ObjectView)touch.TargetNode;
            if (touch.State() == TouchPhase.TouchPhase.Began)
            {
                knob = o.RoomView.ViewNamed("knob");

                if (knob != null)
                {
                    var p = o.GetSuperview().ConvertPointBetweenViews(new CCPoint(o.GetPositionValue().X, o.GetPositionValue().Y + o.GetFrameRect().Size.Height / 2f), knob);
                    if (CGRect.ContainsPoint(knob.GetContentRect(), p))
                    {
                        o.StartMoving();
                        o.Object.Drop_position_state = "";
                        o.Object.Center = o.GetPositionValue();
                        // Raises the grabbed doll 20 units lower in Y than its view position
                        // before updating.
                        o.Object.Center = new CCPoint(o.Object.Center.X, o.Object.Center.Y - 20f);
                        o.UpdatePosition();
                        return true;
                    }
                    else
                    {
                        o.Object.StringValue("hanger_rail_side", null);
                        o.Object.State = "";
                        o.UpdateImage();
                    }
                }
                else
                {
                    o.Object.StringValue("hanger_rail_side", null);
                    o.Object.State = "";
                    o.UpdateImage();
                }
            }
            return false;
        }
    }
}
