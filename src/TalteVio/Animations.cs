/*
 * Updates room views on each call for three kinds of effect: mirror reflections, plant growth and
 * sway, and darkness overlays driven by curtains. Mirror keeps a mirror view's child copies in
 * step with the room's movable, non-ghost objects of two types, then places each copy with a
 * horizontally flipped position chosen by the mirror's name. Grow turns the time since a stored
 * timestamp into growth of a stored scale value, saves it back and may add a timed skew. The
 * curtain methods store each curtain's closed percentage and then set overlay opacity to the
 * larger of a volume-derived value and the curtains' average closed percentage. Mirror returns at
 * once, and Grow throttles itself and skips its sway, when ResourceCache.GetDefaultCount() is
 * zero.
 */
using ExtensionMethods;
using System;
using System.Collections.Generic;
using CocosSharp;
using Localization;
using Nodes;
namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Mirror first brings the mirror's child copies in line with the room's objects, then
        /// positions each copy, then copies the source's scale, animation state and child layout.
        /// </summary>
        public static void Mirror(ObjectView mirror)
        {
            if (ResourceCache.GetDefaultCount() == 0)
            {
                return;
            }
            // list holds the room views to reflect. ignore starts as every object that needs a
            // copy, and after the next loop it holds only the objects that still lack one.
            List<ObjectView> list = new List<ObjectView>();
            List<DHObject> ignore = new List<DHObject>();
            foreach (ObjectView sprite in mirror.RoomView.GetSubviewList())
            {
                if (!sprite.Object.IsType(ResourceStrings.DecryptResourceString(5042)) && !sprite.Object.IsType(ResourceStrings.DecryptResourceString(10768)))
                {
                    continue;
                }
                if (sprite.Object.Movable && sprite.GhostOf == null)
                {
                    list.Add(sprite);
                    ignore.Add(sprite.Object);
                }
            }
            // An unchanged copy of a wanted object is kept and its object is taken out of ignore.
            // Any other child is removed, including a second copy of the same object, because its
            // object is no longer in ignore.
            foreach (ObjectView sprite2 in mirror.GetSubviewList())
            {
                if (ignore.Contains(sprite2.Object) && !sprite2.HasObjectChanged())
                {
                    ignore.Remove(sprite2.Object);
                }
                else
                {
                    sprite2.RemoveFromSuperview();
                }
            }
            // Each new copy is made non-interactive with animations off, so the mirror image only
            // follows the source.
            foreach (DHObject obj in ignore)
            {
                ObjectView objView = new ObjectView(obj, false, ResourceStrings.DecryptResourceString(12272));
                mirror.AddSubview(objView);
                objView.SetUserInteractionEnabled(false);
                objView.InteractionsDisabled = true;
                objView.AnimationsDisabled = true;
                objView.DrawRect(CGRect.Make(0f, 0f, 10f, 10f));
            }
            foreach (ObjectView objectView in list)
            {
                // The two loops above give every object in list a copy. If several children match,
                // the last one wins.
                ObjectView objectView2 = null;
                float num = 0;
                foreach (ObjectView sprite2 in mirror.GetSubviewList())
                {
                    if (sprite2.Object != objectView.Object)
                    {
                        continue;
                    }
                    objectView2 = sprite2;
                }
                if (mirror.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(12272)))
                {
                    // num is negative only when the object's top edge, Y plus half its height,
                    // rises past 600. For example, Y = 580 and height 100 give 600 - 630 = -30, so
                    // X becomes 860 - X + 60. With Y = 500, num = 50 is clamped to 0 and X is just
                    // 860 - X. Subtracting the mirror's frame origin moves Y into the mirror's
                    // local space.
                    num = 600 - (objectView.GetPositionValue().Y + objectView.GetContentRect().size.Height / 2);
                    if (num > 0)
                    {
                        num = 0;
                    }
                    objectView2.ApplyPosition(new CCPoint(860 - objectView.GetPositionValue().X - num * 2, objectView.GetPositionValue().Y - mirror.GetFrameRect().origin.Y));
                }
                else if (mirror.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(12288)))
                {
                    // This branch uses a 550 threshold and height / 2.1. Otherwise it works like
                    // the branch above, pushing the reflected X right by twice the overshoot.
                    num = 550 - (objectView.GetPositionValue().Y + objectView.GetContentRect().size.Height / 2.1f);
                    if (num > 0)
                    {
                        num = 0;
                    }
                    objectView2.ApplyPosition(new CCPoint(760 - objectView.GetPositionValue().X - num * 2, objectView.GetPositionValue().Y - mirror.GetFrameRect().origin.Y));
                }
                else if (mirror.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(12314)))
                {
                    num = 550 - (objectView.GetPositionValue().Y + objectView.GetContentRect().size.Height / 2.1f);
                    if (num > 0)
                    {
                        num = 0;
                    }
                    // Here num is added, so any overshoot moves the copy left instead of right.
                    objectView2.ApplyPosition(new CCPoint(440 - objectView.GetPositionValue().X + num * 2, objectView.GetPositionValue().Y - mirror.GetFrameRect().origin.Y));
                }
                else if (mirror.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(12344)))
                {
                    num = 550 - (objectView.GetPositionValue().Y + objectView.GetContentRect().size.Height / 2.1f);
                    if (num > 0)
                    {
                        num = 0;
                    }
                    // Same shift direction as the previous branch, mirrored about 300.
                    objectView2.ApplyPosition(new CCPoint(300 - objectView.GetPositionValue().X + num * 2, objectView.GetPositionValue().Y - mirror.GetFrameRect().origin.Y));
                }
                else
                {
                    // In the fallback branch the overshoot is divided by 1.4 before clamping. For
                    // example, Y = 600 and height 100 give -50 / 1.4 ≈ -35.7, so X = 830 - X +
                    // 71.4.
                    num = 600 - (objectView.GetPositionValue().Y + objectView.GetContentRect().size.Height / 2);
                    num /= 1.4f;
                    if (num > 0)
                    {
                        num = 0;
                    }
                    objectView2.ApplyPosition(new CCPoint(830 - objectView.GetPositionValue().X - num * 2, objectView.GetPositionValue().Y - mirror.GetFrameRect().origin.Y));
                }
                ((CCNode)objectView2).ScaleX = -0.9f * objectView.GetScaleXValue();
                ((CCNode)objectView2).ScaleY = objectView.GetScaleXValue();
                // Keeping the animation state in step stops the reflection from playing a
                // different animation than its source.
                objectView2.attachment.SetAnimationState(objectView.attachment.GetAnimationState());
                // Each child of the copy is matched by object to a child of the source, using that
                // child's ghost if it has one. The last match wins. Its position is converted from
                // its own superview into the source view's space.
                foreach (ObjectView item in objectView2.GetSubviewList())
                {
                    if (item == null)
                    {
                        continue;
                    }
                    ObjectView objectView3 = null;
                    foreach (UiView subview in objectView.GetSubviewList())
                    {
                        // Source subviews that are not ObjectView are skipped by this cast.
                        ObjectView objectView4 = subview as ObjectView;
                        if (objectView4 == null || objectView4.Object != item.Object)
                        {
                            continue;
                        }
                        objectView3 = objectView4;
                        if (objectView3.Ghost != null)
                        {
                            objectView3 = objectView3.Ghost;
                        }
                    }
                    if (objectView3 != null)
                    {
                        item.ApplyPosition(objectView.ConvertPointFromView(objectView3.GetPositionValue(), objectView3.FindSuperview()));
                        item.SetScaleXValue(objectView3.GetScaleXValue());
                    }
                }
            }
        }
        /// <summary>
        /// Grow acts only in one position state. It reads and then overwrites a timestamp stored on
        /// the object, so consecutive calls measure growth between them.
        /// </summary>
        public static void Grow(ObjectView plant)
        {
            if (!plant.Object.Position_state.Equals(ResourceStrings.DecryptResourceString(8234)))
            {
                return;
            }
            DateTime dateTime;
            DateTime value;
            object obj = plant.Object.ObjectValue(ResourceStrings.DecryptResourceString(12388));
            // When the stored value is an Items.Bread instead of a timestamp, it is replaced with
            // a timestamp 20 ms in the past, which is exactly one growth step.
            if (obj is Items.Bread)
            {
                value = DateTime.UtcNow.AddMilliseconds(-20.0);
                plant.Object.ObjectValue(ResourceStrings.DecryptResourceString(12388), new Timestamps.TimeStamp(value));
            }
            else
            {
                value = ((Timestamps.TimeStamp)obj).ToDateTime();
            }
            dateTime = DateTime.UtcNow;
            TimeSpan timeSpan;
            // With a zero default count the update runs at most once per second. Returning early
            // leaves the old timestamp in place, so the elapsed time keeps growing until an update
            // runs.
            if (ResourceCache.GetDefaultCount() == 0)
            {
                timeSpan = dateTime.Subtract(value);
                if (timeSpan.TotalMilliseconds / 1000.0 < 1.0)
                {
                    return;
                }
            }
            plant.Object.ObjectValue(ResourceStrings.DecryptResourceString(12388), new Timestamps.TimeStamp(dateTime));
            timeSpan = dateTime.Subtract(value);
            // Growth is 0.0001 per 20 ms, so one second gives 1000 / 20 × 0.0001 = 0.005. When the
            // flag below is nonzero, the rate is six times higher, 0.03 per second.
            float num = 0.0001f * (float)(timeSpan.TotalMilliseconds / 20.0);
            if (plant.Object.NumberValue(ResourceStrings.DecryptResourceString(12410)) != 0.0)
            {
                num = 0.0006f * (float)(timeSpan.TotalMilliseconds / 20.0);
            }
            // The flag is cleared right after it is read, so the higher rate applies to a single
            // update only.
            plant.Object.NumberValue(ResourceStrings.DecryptResourceString(12410), 0.0);
            float value3 = (float)plant.Object.NumberValue(ResourceStrings.DecryptResourceString(8220)) + num;
            // The scale is capped at 0.95. A negative result is reset to 0.3, not to 0.
            if (value3 > 0.95)
            {
                value3 = 0.95f;
            }
            if (value3 < 0f)
            {
                value3 = 0.3f;
            }
            plant.Object.NumberValue(ResourceStrings.DecryptResourceString(8220), (double)value3);
            plant.SetScaleXValue(value3);
            // Sway applies only when this flag is set. The anchor moves to the top centre, so the
            // skew pivots about the top edge.
            if (!plant.Object.BoolValue(ResourceStrings.DecryptResourceString(12422)))
            {
                return;
            }
            plant.attachment.ChangeAnchor(new CCPoint(0.5f, 1f));
            if (ResourceCache.GetDefaultCount() <= 0)
            {
                return;
            }
            dateTime = DateTime.UtcNow;
            // Ticks / 1e7 gives seconds. The skew swings ±0.1 rad, about ±5.73°, with a period of
            // 2π / 1.5 ≈ 4.19 s.
            float skewX = (float)Math.Cos(dateTime.Ticks / 10000000.0 * 1.5) * 0.1f;
            ((CCNode)plant).SkewX = (float)(skewX * 180f / Math.PI);
        }
        /// <summary>
        /// Moves the named room node under view. The darkness methods below also use this node as
        /// their second curtain.
        /// </summary>
        public static void Parent_curtain_init(ObjectView view)
        {
            ObjectView objectView = view.RoomView.NodeByName(ResourceStrings.DecryptResourceString(12444));
            if (objectView != null)
            {
                view.AddSubview(objectView);
            }
        }
        /// <summary>
        /// Stores the closed percentage on the object before recomputing darkness, so the stored
        /// value is current when the overlays update.
        /// </summary>
        public static void Curtain_parents(ObjectView objectView)
        {
            float value = objectView.Object.GetPercentageClosed();
            objectView.Object.NumberValue(ResourceStrings.DecryptResourceString(12474), value);
            Curtain_parents_darkness(objectView);
        }
        /// <summary>
        /// Updates two overlay nodes only when the first overlay and both curtains exist. Both
        /// overlays receive the same opacity.
        /// </summary>
        public static void Curtain_parents_darkness(ObjectView objectView)
        {
            ObjectView objectView2 = objectView.RoomView.NodeByName(ResourceStrings.DecryptResourceString(12510));
            if (objectView2 == null)
            {
                return;
            }
            ObjectView objectView3 = objectView.RoomView.NodeByName(ResourceStrings.DecryptResourceString(12530));
            ObjectView objectView4 = objectView.RoomView.NodeByName(ResourceStrings.DecryptResourceString(12444));
            float? left = (objectView3 != null) ? new float?(objectView3.Object.GetPercentageClosed()) : null;
            float? right = (objectView4 != null) ? new float?(objectView4.Object.GetPercentageClosed()) : null;
            if (!left.HasValue || !right.HasValue)
            {
                return;
            }
            // The average closed amount of the two curtains. For example, 0.2 and 0.6 give 0.4.
            double currentOpen = (left.Value + right.Value) / 2d;
            // Opacity is the larger of volume / 1.2 and the average. For example, a volume of 0.6
            // gives 0.5, which beats 0.4, so 0.5 is applied.
            float value = ResourceCache.GetGlobalVolume() / 1.2f;
            ObjectView objectView5 = objectView.RoomView.NodeByName(ResourceStrings.DecryptResourceString(12558));
            if (value > currentOpen)
            {
                objectView2.SetOpacityValue(value);
                objectView5.SetOpacityValue(value);
            }
            else
            {
                objectView2.SetOpacityValue((float)currentOpen);
                objectView5.SetOpacityValue((float)currentOpen);
            }
        }
        public static void Curtain(ObjectView objectView)
        {
            float value = objectView.Object.GetPercentageClosed();
            objectView.Object.NumberValue(ResourceStrings.DecryptResourceString(12474), value);
            CurtainDarkness(objectView);
        }
        /// <summary>
        /// Needs the overlay and the second curtain. If the first curtain is missing, the second
        /// curtain's value is used alone.
        /// </summary>
        public static void CurtainDarkness(ObjectView objectView)
        {
            ObjectView objectView2 = objectView.RoomView.NodeByName(ResourceStrings.DecryptResourceString(12510));
            ObjectView objectView3 = objectView.RoomView.NodeByName(ResourceStrings.DecryptResourceString(12530));
            ObjectView objectView4 = objectView.RoomView.NodeByName(ResourceStrings.DecryptResourceString(12444));
            if (objectView2 == null || objectView4 == null)
            {
                return;
            }
            float num;
            if (objectView3 == null)
            {
                num = objectView4.Object.GetPercentageClosed();
            }
            else
            {
                num = (float)(objectView3.Object.GetPercentageClosed() + objectView4.Object.GetPercentageClosed()) / 2f;
            }
            float num2 = ResourceCache.GetGlobalVolume() / 1.2f;
            // The curtain value is divided by 1.4 before the comparison, so curtains alone can
            // reach at most about 0.714. For example, 0.7 and 0.7 give 0.5, and a volume of 0.48
            // gives 0.4, so 0.5 is applied.
            num /= 1.4f;
            if (num2 > num)
            {
                objectView2.SetOpacityValue(num2);
            }
            else
            {
                objectView2.SetOpacityValue(num);
            }
        }
    }
}
