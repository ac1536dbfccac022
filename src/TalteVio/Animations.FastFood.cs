/*
 * Animation and setup routines for food-stand objects shown in a room view. Each takes an
 * ObjectView, reads or writes values on its object under resource-string keys, and moves, shows or
 * hides its subviews. Mall_slurpee_fill compares a stored flag with a level read from an attached
 * object, then fills from subviews that overlap it. Restock_burgers is throttled by a timestamp
 * stored on its object; once that time has passed it offers a copy to shuffled chutes through
 * Addburgertochute until one accepts. Burgerchute and Init_fries_stack treat the first held item
 * as a hidden template, top the stack up with copies of it and lay out the visible items.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;
using Notifications;
using Randomness;

namespace BriroVia
{
	internal partial class Animations
	{
        public static void Mall_slurpee_fill(ObjectView stream)
        {
            // flag is the value last stored under this key; flag3 below is the state computed now,
            // and they are compared before any filling.
            bool flag = stream.Object.Bool(ResourceStrings.DecryptResourceString(12152));
            DHObject dhobject = stream.Object.GetObjectOn(ResourceStrings.DecryptResourceString(24780));
            bool flag2;
            if (dhobject != null)
            {
                // True only when an object sits on the stream under this key and its value is
                // below 85; with no object the state is false.
                flag2 = (dhobject.Value(ResourceStrings.DecryptResourceString(13792)) < 85f);
            }
            else
            {
                flag2 = false;
            }
            bool flag3 = flag2;
            bool flag4 = flag == flag3;
            // When the stored flag and the computed state differ, the flag is written back under
            // the same key and Ic_slurpee runs before the subviews are scanned.
            if (!flag4)
            {
                stream.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), flag);
                Ic_slurpee(stream);
            }
            using (CCRawList<UiView>.Enumerator enumerator = stream.GetSubviewList().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    UiView t = enumerator.Current;
                    bool flag6 = t is ObjectView;
                    if (flag6)
                    {
                        ObjectView objectView = (ObjectView)t;
                        ObjectView objectView2 = stream;
                        // Filling happens only while the computed state is true, and only from
                        // movable subviews of the checked type.
                        if (flag3)
                        {
                            bool movable = objectView.Object.Movable;
                            if (movable)
                            {
                                bool flag8 = objectView.Object.IsType(ResourceStrings.DecryptResourceString(16966));
                                if (flag8)
                                {
                                    // The subview's frame is converted between its own superview
                                    // and the stream's superview so both rectangles share
                                    // coordinates before the intersection test; only overlapping
                                    // subviews fill.
                                    bool flag7 = !CGRect.IntersectsRect(objectView2.GetSuperview().ConvertRectToView(objectView.GetFrameRect(), objectView.GetSuperview()), objectView2.GetFrameRect());
                                    if (!flag7)
                                    {
                                        Ic_slurpee_fillFrom(objectView, objectView2);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        public static void Restock_burgers(ObjectView view)
        {
            // The timestamp stored on the object throttles restocking. With none stored, the first
            // call only schedules a restock 4 seconds ahead and returns.
            Timestamps.TimeStamp timestamp = view.Object.ObjectValue(ResourceStrings.DecryptResourceString(27686)) as Timestamps.TimeStamp;
            bool flag = timestamp == null;
            if (flag)
            {
                timestamp = new Timestamps.TimeStamp(DateTime.UtcNow.AddSeconds(4.0));
                view.Object.ObjectValue(ResourceStrings.DecryptResourceString(27686), timestamp);
                return;
            }
            // A call made before the stored time returns without doing anything.
            bool flag2 = new Timestamps.TimeStamp(DateTime.UtcNow).GetTime() < timestamp.GetTime();
            if (flag2)
            {
                return;
            }
            // Once due, the next restock is scheduled 11 seconds ahead before any chute is tried.
            // For example, a first call at t=0 stores t=4, a call at t=5 restocks and stores t=16.
            timestamp = new Timestamps.TimeStamp(DateTime.UtcNow.AddSeconds(11.0));
            view.Object.ObjectValue(ResourceStrings.DecryptResourceString(27686), timestamp);
            List<DHObject> list = view.RoomView.GetRoom().ObjectsNamed(ResourceStrings.DecryptResourceString(27586));
            uint num = (uint)list.Count;
            // Shuffling and restocking run only when more than one object carries this name. With
            // zero or one, the timestamp is still advanced but nothing is added.
            bool flag3 = num > 1U;
            if (flag3)
            {
                // Swaps each position with a random one at or after it. With 3 objects, position 0
                // draws from 0..2 and position 1 from 1..2.
                for (int num2 = 0; num2 < (long)(num - 1U); num2++)
                {
                    int range = (int)((long)num - num2);
                    int num3 = num2 + AppUtilities.NextRandomNumber() % range;
                    DHObject value = list[num2];
                    list[num2] = list[num3];
                    list[num3] = value;
                }
                using (List<DHObject>.Enumerator enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        DHObject dhobject = enumerator.Current;
                        ObjectView objectView = view.RoomView.ViewForObject(dhobject);
                        // Stops at the first chute that accepts a copy, so each due call adds at
                        // most one item.
                        bool flag5 = Addburgertochute(objectView);
                        if (flag5)
                        {
                            return;
                        }
                    }
                    return;
                }
            }
        }
        public static bool Addburgertochute(ObjectView chute)
        {
            Animations.ChuteAnimation burger = new Animations.ChuteAnimation();
            int count = ((Collections2.ObjectList)chute.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(27586))).Count;
            // A chute already holding four or more items refuses and returns false, which sends
            // Restock_burgers on to the next chute.
            bool flag3 = count > 3;
            bool result;
            if (flag3)
            {
                result = false;
            }
            else
            {
                DHObject dhobject = ((Collections2.ObjectList)chute.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(27586)))[0] as DHObject;
                chute.FindObjectView(dhobject);
                // The new item is a copy of the first held item, placed 21 to the right of the
                // chute's centre and 57 below its top edge.
                DHObject dhobject2 = dhobject.Copy();
                burger.View = new ObjectView(dhobject2);
                chute.Hold(burger.View, ResourceStrings.DecryptResourceString(27586));
                dhobject2.Center = new CCPoint(chute.Object.Width / 2f + 21f, chute.Object.Height - 57f);
                burger.View.ApplyPosition(dhobject2.Center);
                burger.View.SetScaleXValue(0.9f);
                // Starts fully transparent and fades in through Show over 0.3 seconds.
                burger.View.SetOpacityValue(0f);
                UiView.Animate(0.3, new Action(burger.Show));
                // Fewer items already held means a longer shake and a higher draw order. With
                // count 1, Offset is 3, the shake lasts 0.9 seconds and the z-order is 900.
                burger.Offset = 4 - count;
                burger.View.attachment.SetZOrder(1000 - count * 100);
                UiView.AnimateInternal(0.3 * burger.Offset, 0.0, AnimationOptions.EaseType.CurveEaseIn, new Action(burger.Shake), null);
                result = true;
            }
            return result;
        }
        public static void Burgerchute(ObjectView view)
        {
            EventRelay eventRelay = EventRelay.GetSharedInstance();
            // Nothing is done while a shared relay exists and reports that it can handle the
            // event.
            bool flag = eventRelay != null && eventRelay.CanHandle();
            if (flag)
            {
                return;
            }
            ObjectView objectView = view;
            // The chute is the view itself when its object's name matches the key; otherwise the
            // view is taken to be an item and its superview is used as the chute.
            bool flag2 = view.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(27586));
            if (!flag2)
            {
                objectView = (ObjectView)view.GetSuperview();
            }
            Collections2.ObjectList c = (Collections2.ObjectList)objectView.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(27586));
            // The first held item acts as the template: hidden, moved to (200, 0), tilted 40
            // degrees and made non-interactive, so it is never tapped or laid out with the stack.
            DHObject dhobject = (DHObject)c[0];
            ObjectView objectView2 = objectView.FindObjectView(dhobject);
            objectView2.SetHidden(true);
            objectView2.ApplyPosition(new CCPoint(200f, 0f));
            dhobject.Center = objectView2.GetPositionValue();
            objectView2.SetUserInteractionEnabled(false);
            dhobject.Rotation = 40f;
            int num2 = 0;
            using (IEnumerator<GameItems.ValueFactory> enumerator = c.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DHObject dhobject3 = (DHObject)enumerator.Current;
                    // Counts held items that are not moving; the total decides how many copies are
                    // added below.
                    if (!dhobject3.Moving)
                    {
                        num2++;
                    }
                }
            }
            // When an item was passed in, the remaining still items slide instead of being
            // rebuilt.
            bool flag3 = view != objectView;
            if (flag3)
            {
                bool flag8 = true;
                float num3 = 0f;
                using (CCRawList<UiView>.Enumerator enumerator = objectView.GetSubviewList().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Animations.BurgerAnimation cp = new Animations.BurgerAnimation();
                        cp.View = (ObjectView)enumerator.Current;
                        bool flag12 = cp.View != objectView2 && !cp.View.Object.Moving;
                        if (flag12)
                        {
                            // Slides start 0.3 seconds apart: 0, 0.3, 0.6 and so on. Only the
                            // first item slid is left interactive; every later one is disabled.
                            UiView.AnimateInternal(0.5, num3, AnimationOptions.EaseType.CurveEaseIn, new Action(cp.Slide), null);
                            cp.View.SetUserInteractionEnabled(flag8);
                            flag8 = false;
                            num3 += 0.3f;
                        }
                    }
                }
                return;
            }
            // Tops the stack up to four still items. With two counted, two copies are added at the
            // same drop point used by Addburgertochute.
            for (int i = num2; i < 4; i++)
            {
                DHObject dhobject2 = dhobject.Copy();
                ObjectView objectView4 = new ObjectView(dhobject2);
                objectView.Hold(objectView4, ResourceStrings.DecryptResourceString(27586));
                dhobject2.Center = new CCPoint(objectView.Object.Width / 2f + 21f, objectView.Object.Height - 57f);
                objectView4.ApplyPosition(dhobject2.Center);
                objectView4.SetScaleXValue(0.9f);
            }
            // Layout starts at the chute's horizontal centre, 15 below its top. Each later item
            // sits 7 right and 14 down, with z-order 1000, 900, 800, so earlier items draw on top.
            CCPoint ccpoint = new CCPoint(view.Object.Width / 2f, view.Object.Height - 15f);
            int num = 1000;
            bool flag4 = true;
            using (CCRawList<UiView>.Enumerator enumerator = view.GetSubviewList().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ObjectView objectView3 = (ObjectView)enumerator.Current;
                    bool flag5 = objectView3 == objectView2 || objectView3.Object.Moving;
                    if (!flag5)
                    {
                        // The first laid-out item keeps its interaction state; each later one is
                        // disabled, so only the front item can be taken.
                        if (flag4)
                        {
                            flag4 = false;
                        }
                        else
                        {
                            objectView3.SetUserInteractionEnabled(false);
                        }
                        objectView3.Object.Center = ccpoint;
                        objectView3.ApplyPosition(ccpoint);
                        objectView3.attachment.SetZOrder(num);
                        num -= 100;
                        ccpoint = new CCPoint(ccpoint.X + 7f, ccpoint.Y - 14f);
                        objectView3.SetScaleXValue(0.9f);
                    }
                }
            }
        }
        public static void Init_fries_stack(ObjectView view)
        {
            EventRelay eventRelay = EventRelay.GetSharedInstance();
            // Setup runs only when no shared relay exists or it cannot handle the event.
            bool flag = eventRelay != null && eventRelay.CanHandle();
            if (!flag)
            {
                Collections2.ObjectList objectList = view.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(27724)) as Collections2.ObjectList;
                // The first held item is the template: hidden, non-interactive, and skipped by the
                // layout loop because hidden views are ignored there.
                DHObject dhobject = objectList[0] as DHObject;
                ObjectView objectView = view.FindObjectView(dhobject);
                objectView.SetHidden(true);
                objectView.SetUserInteractionEnabled(false);
                int num = 0;
                using (IEnumerator<GameItems.ValueFactory> enumerator = objectList.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        DHObject dhobject3 = (DHObject)enumerator.Current;
                        if (!dhobject3.Moving)
                        {
                            num++;
                        }
                    }
                }
                // Tops the stack up to 16 still items with template copies. Each copy's position
                // state is set and its image refreshed so the new state shows.
                for (int num2 = num; num2 < 16; num2++)
                {
                    DHObject dhobject2 = dhobject.Copy();
                    ObjectView objectView2 = new ObjectView(dhobject2);
                    view.Hold(objectView2, ResourceStrings.DecryptResourceString(27724));
                    dhobject2.Position_state = ResourceStrings.DecryptResourceString(27748);
                    objectView2.UpdateImage();
                }
                CCPoint ccpoint = new CCPoint(0f, 0f);
                int num3 = 0;
                int num4 = 0;
                using (CCRawList<UiView>.Enumerator enumerator = view.GetSubviewList().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ObjectView objectView3 = (ObjectView)enumerator.Current;
                        if (!objectView3.GetHidden())
                        {
                            objectView3.ApplyPosition(ccpoint);
                            // The z-order equals the row's y value (0, 8, 16 and so on), so later
                            // rows draw above earlier ones.
                            objectView3.attachment.SetZOrder((int)ccpoint.Y);
                            ccpoint = new CCPoint(ccpoint.X + 30f, ccpoint.Y);
                            // The check sees the count before it is incremented, so a row ends on
                            // its fifth item. Items 1 to 5 sit at x 0, 30, 60, 90, 120 with y 0,
                            // and item 6 starts the next row at (-7, 8).
                            bool flag5 = num3++ > 3;
                            if (flag5)
                            {
                                num4 -= 7;
                                // Each new row starts 7 further left and 8 higher than the row
                                // before, which gives the stack a slant.
                                ccpoint = new CCPoint((float)num4, ccpoint.Y + 8f);
                                num3 = 0;
                            }
                            objectView3.SetScaleXValue(0.9f);
                        }
                    }
                }
            }
        }
        public static void Init_burgerscreens(ObjectView screen)
        {
            int num = 1;
            for (;;)
            {
                // Clears four flags whose keys are the resource string followed by 1, 2, 3 and 4.
                // The loop stops when num reaches 5.
                bool flag = num >= 5;
                if (flag)
                {
                    break;
                }
                screen.Object.BoolValue(ResourceStrings.DecryptResourceString(27764) + num.ToString(), false);
                num++;
            }
        }
    }
}
