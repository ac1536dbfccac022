/*
 * Drives a touch-drag of an object view through a room with a single state machine keyed on the
 * touch phase. Before the phase switch, it checks whether the bottom of the dragged frame overlaps
 * any top-level room object of one type; the result, held in Flag, changes how vertical movement
 * is limited. Began records where the object was grabbed. Moved shifts the view by the touch
 * delta, derives its vertical scale and depth from its height, and keeps it inside allowed bands.
 * Ended or Cancelled may snap it back, estimate a horizontal speed, hand it to a neighbouring room
 * tile or scroll the layer.
 */
using System;
using System.Collections.Generic;
using GameData;
using CocosSharp;
using Collections2;
using ExtensionMethods;
using Game.Rooms;
using GameItems;
using Input.Touch;
using Localization;
using Music;
using Nodes;
using Notifications;
using Phase = TouchPhase.TouchPhase;

namespace BriroVia
{
    partial class CustomDrags
    {
        /// <summary>
        /// Returns false only when the touched view has no room view; every other path returns
        /// true.
        /// </summary>
        public static bool DragTouch(TouchTracker touch)
        {
            // The DragState carries the view so that the Ended branch can animate it through
            // drag.UpdatePosition.
            DragState drag = new DragState();
            // The direct cast throws InvalidCastException if the touch target is not an
            // ObjectView.
            drag.View = (ObjectView)touch.TargetNode;
            ObjectView target = drag.View;
            if (target.RoomView == null)
            {
                return false;
            }
            ObjectViewLayer layer = (ObjectViewLayer)target.RoomView.GetSuperview();
            bool Flag = false;

            // A strip 50 units tall covering the last 50 units of the frame's height, at full
            // frame width; for a frame with minY 100 and height 300, the strip spans 350 to 400.
            CGRect bottom = CGRect.Make(CGRect.GetMinX(target.GetFrameRect()), CGRect.GetMinY(target.GetFrameRect()) + target.GetFrameRect().Size.Height - 50f, target.GetFrameRect().Size.Width, 50f);
            // Flag becomes true when any of these objects' rects intersects the strip; duplicates
            // or many hits give the same result.
            List<DHObject> list = target.Object.Room.FindTopLevelObjectsOfType(ResourceStrings.DecryptResourceString(34022));
            foreach (DHObject current in list)
            {
                if (CGRect.IntersectsRect(current.Rect, bottom))
                {
                    Flag = true;
                }
            }

            switch (touch.State())
            {
                case Phase.Began:

                    // The horizontal touch position in room-view space is passed to ValueValue
                    // under the same key that Moved refreshes.
                    target.Object.StartMoving();
                    target.Object.ValueValue(ResourceStrings.DecryptResourceString(25588), touch.GetLocalTouchPoint(target.RoomView).X);
                    // The offset is the grab point's distance from the view's horizontal centre,
                    // so grabbing 30 units right of centre gives 30.
                    float offset = touch.GetLocalTouchPoint(target).X - target.GetFrameRect().Size.Width / 2f;
                    // A negative ScaleX means the view is mirrored, so the offset is flipped to
                    // stay in the object's own orientation.
                    if (target.ScaleX < 0f)
                    {
                        offset = -offset;
                    }
                    target.Object.ValueValue(ResourceStrings.DecryptResourceString(34034), offset);
                    return true;

                case Phase.Moved:

                    // Moves that arrive after the object has stopped moving are swallowed without
                    // changing anything.
                    if (!target.Object.Moving)
                    {
                        return true;
                    }

                    // Flag2 and Flag3 select between two named interaction partners; at most one
                    // can be set, and the first name is checked first.
                    bool Flag2 = false;
                    bool Flag3 = false;
                    if (target.InteractingWith != null)
                    {
                        if (target.InteractingWith.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(34064)))
                        {
                            Flag2 = true;
                        }
                        else if (target.InteractingWith.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(34084)))
                        {
                            Flag3 = true;
                        }
                    }
                    CocosSharp.CCPoint position = touch.GetLocalTouchPoint(layer);
                    CocosSharp.CCPoint position2 = touch.GetPreviousLocalPoint(layer);
                    target.Object.ValueValue(ResourceStrings.DecryptResourceString(25588), touch.GetLocalTouchPoint(target.RoomView).X);
                    // The delta between the current and previous touch points in layer space moves
                    // the view, so the grab offset is kept without absolute positioning.
                    float num = position.X - position2.X;
                    float num2 = position.Y - position2.Y;
                    target.ApplyPosition(new CocosSharp.CCPoint(target.GetPositionValue().X + num, target.GetPositionValue().Y + num2));

                    if (Flag3)
                    {
                        // The scale grows with Y plus half the height and is capped at 1; a value
                        // of 500 gives (500 - 300) / 400 = 0.5.
                        target.ScaleY = (float)Math.Min((target.GetPositionValue().Y + target.Object.Height / 2f - 300f) / 400d, 1d);
                        // Y plus half the scaled height is held at or above 485, with Y pushed up
                        // to 485 minus half the scaled height.
                        if (target.GetPositionValue().Y + target.Object.Height * target.ScaleY / 2d < 485d)
                        {
                            target.ApplyPosition(new CocosSharp.CCPoint(target.GetPositionValue().X, 485f - target.Object.Height * target.ScaleY / 2f));
                        }
                    }
                    else
                    {
                        // Default scaling: Y plus half the height of 440 gives (440 - 100) / 680 =
                        // 0.5, and 780 or more gives 1.
                        target.ScaleY = (float)Math.Min((target.GetPositionValue().Y + target.Object.Height / 2f - 100f) / 680d, 1d);
                    }

                    if (Flag)
                    {
                        // Below 880, the overlap is re-tested with a strip only 5 units tall. If
                        // the object no longer rests on a matching object, the move is undone, the
                        // scale is recomputed and Flag is restored.
                        if (target.GetPositionValue().Y + target.Object.Height / 2f < 880f)
                        {
                            Flag = false;
                            bottom = CGRect.Make(CGRect.GetMinX(target.GetFrameRect()), CGRect.GetMinY(target.GetFrameRect()) + target.GetFrameRect().Size.Height - 5f, target.GetFrameRect().Size.Width, 5f);
                            foreach (DHObject current in list)
                            {
                                if (CGRect.IntersectsRect(current.Rect, bottom))
                                {
                                    Flag = true;
                                }
                            }
                            if (!Flag)
                            {
                                target.ApplyPosition(new CocosSharp.CCPoint(target.GetPositionValue().X - num, target.GetPositionValue().Y - num2));
                                target.ScaleY = (float)Math.Min((target.GetPositionValue().Y + target.Object.Height / 2f - 100f) / 680d, 1d);
                                Flag = true;
                            }
                        }
                    }

                    // This flag is cleared on each move and set again further down only when a
                    // move is pushed back.
                    target.Object.BoolValue(ResourceStrings.DecryptResourceString(34102), false);

                    if (Flag2)
                    {
                        // Once the view is shrunk below full scale near the Flag2 partner, its
                        // horizontal speed and grab offset are zeroed and it is pinned to the
                        // touch's X.
                        if (target.ScaleY < 1f)
                        {
                            target.Object.Vector_x = 0f;
                            target.Object.ValueValue(ResourceStrings.DecryptResourceString(34034), 0d);
                            target.ApplyPosition(new CocosSharp.CCPoint(touch.GetLocalTouchPoint(target.RoomView).X, target.GetPositionValue().Y));
                        }
                    }
                    else if (Flag3)
                    {
                        if (target.ScaleY < 1f)
                        {
                            target.Object.Vector_x = 0f;
                            target.Object.ValueValue(ResourceStrings.DecryptResourceString(34034), 0d);
                        }
                    }
                    else if (Flag)
                    {
                        target.Object.ValueValue(ResourceStrings.DecryptResourceString(8220), target.ScaleY);
                    }
                    else
                    {
                        // Outside the Flag cases, Y plus half the height is kept between 820 and
                        // 880. Above 880 it is clamped down.
                        if (target.GetPositionValue().Y + target.Object.Height / 2f > 880f)
                        {
                            target.ApplyPosition(new CocosSharp.CCPoint(target.GetPositionValue().X, 880f - target.Object.Height / 2f));
                        }
                        if (target.GetPositionValue().Y + target.Object.Height / 2f < 820f)
                        {
                            // Below 820 at full scale it is lifted back to 820. When shrunk, the
                            // horizontal move is undone, and so is the vertical move if it went
                            // downward, and the flag is set.
                            if (target.ScaleY == 1f)
                            {
                                target.ApplyPosition(new CocosSharp.CCPoint(target.GetPositionValue().X, 820f - target.Object.Height / 2f));
                            }
                            else
                            {
                                if (num2 < 0f)
                                {
                                    target.ApplyPosition(new CocosSharp.CCPoint(target.GetPositionValue().X - num, target.GetPositionValue().Y - num2));
                                }
                                else
                                {
                                    target.ApplyPosition(new CocosSharp.CCPoint(target.GetPositionValue().X - num, target.GetPositionValue().Y));
                                }
                                target.Object.BoolValue(ResourceStrings.DecryptResourceString(34102), true);
                            }
                        }
                        target.ScaleY = (float)Math.Min((target.GetPositionValue().Y + target.Object.Height / 2f - 100f) / 680d, 1d);
                        target.Object.ValueValue(ResourceStrings.DecryptResourceString(8220), target.ScaleY);
                    }

                    // Depth is derived from the object's Center.Y plus half its scaled height,
                    // before Center is updated from the view on the next lines, then multiplied by
                    // 200 for the attachment.
                    target.Object.Z = (int)(target.Object.Center.Y + target.Object.Height * target.ScaleY / 2d);
                    target.attachment.SetDepth((int)(200f * target.Object.Z));
                    target.Object.Center = target.GetPositionValue();
                    // ScaleX mirrors ScaleY, negated when the object's flag under key 13322 is
                    // set, so the flip survives every rescale.
                    if (target.Object.Bool(ResourceStrings.DecryptResourceString(13322)))
                    {
                        target.ScaleX = -Math.Abs(target.ScaleY);
                    }
                    else
                    {
                        target.ScaleX = Math.Abs(target.ScaleY);
                    }
                    return true;

                case Phase.Ended:
                case Phase.Cancelled:

                    // Flag4 reflects only the same partner name as Flag3 in Moved.
                    bool Flag4 = false;
                    if (target.InteractingWith != null)
                    {
                        if (target.InteractingWith.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(34084)))
                        {
                            Flag4 = true;
                        }
                    }
                    Room2 nextRoom = null;
                    target.Object.StopMoving();

                    if (Flag4)
                    {
                        target.Object.ValueValue(ResourceStrings.DecryptResourceString(8220), target.ScaleY);
                    }
                    else if (target.GetPositionValue().Y + target.Object.Height / 2f < 820f || target.GetPositionValue().Y + target.Object.Height / 2f > 880f)
                    {
                        ObjectView entrance = target.RoomView.FindObjectView(ResourceStrings.DecryptResourceString(34114));
                        // An entrance interaction that reports success ends handling here, before
                        // any room transfer or scroll.
                        if (entrance != null && CGRect.ContainsPoint(entrance.GetFrameRect(), target.GetPositionValue()) && Interactions.Entrance(target, entrance))
                        {
                            return true;
                        }
                        if (!Flag)
                        {
                            if (target.Object.Bool(ResourceStrings.DecryptResourceString(13322)))
                            {
                                target.ScaleX = -Math.Abs(target.ScaleX);
                            }
                            // Without a supporting object beneath, the view animates back over 0.3
                            // seconds, and the scale value under key 8220 is reset to 1.
                            UiView.Animate(0.3, drag.UpdatePosition);
                            target.Object.ValueValue(ResourceStrings.DecryptResourceString(8220), 1d);
                        }
                    }

                    ValueFactory value = target.Object.ObjectValue(ResourceStrings.DecryptResourceString(14820));
                    float sum = 0f;
                    // With more than five recorded entries, the first five give four successive
                    // differences, and their average becomes Vector_x; entries 50, 40, 30, 20 and
                    // 10 give 40 / 4 = 10.
                    if (value is ObjectList && ((ObjectList)value).Count > 5)
                    {
                        ObjectList values = (ObjectList)value;
                        for (int i = 1; i < 5; i++)
                        {
                            sum += values[i - 1].IntValue() - values[i].IntValue();
                        }
                        target.Object.Vector_x = sum / 4f;
                    }

                    // The edge margin scales half the object's width by Vector_x / 50; a width of
                    // 100 and a Vector_x of 10 give 50 * 0.2 = 10.
                    float edge = target.Object.Width / 2f * (target.Object.Vector_x / 50f);
                    EventRelay.GetSharedInstance();

                    // Passing the right edge minus the margin looks up the tile at +1, 0; the left
                    // check looks up -1, 0 and also needs ScaleY above 0.9.
                    if (target.GetPositionValue().X > target.Object.Room.GetWidth() - edge)
                    {
                        nextRoom = ResourceCache.GetDefault().GetTileAt(target.Object.Room, 1, 0);
                        if (nextRoom != null)
                        {
                            target.Object.Center = new CocosSharp.CCPoint(target.Object.Center.X - target.Object.Room.GetWidth() - 7f * target.Object.Vector_x, target.Object.Center.Y);
                            target.Object.Center = new CocosSharp.CCPoint(target.Object.Center.X + 7f * target.Object.Vector_x, target.Object.Center.Y);
                        }
                    }
                    else if (target.GetPositionValue().X < -edge && target.ScaleY > 0.9)
                    {
                        nextRoom = ResourceCache.GetDefault().GetTileAt(target.Object.Room, -1, 0);
                        if (nextRoom != null)
                        {
                            // The new Center re-bases X by the left room's width, shifted by 7
                            // times Vector_x.
                            target.Object.Center = new CocosSharp.CCPoint(nextRoom.GetWidth() + target.Object.Center.X - 7f * target.Object.Vector_x, target.Object.Center.Y);
                        }
                    }

                    if (nextRoom != null)
                    {
                        // The effect key equals the object's name for one named object; every
                        // other object uses a common effect.
                        if (target.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(12708)))
                        {
                            target.RoomView.PlayEffect(ResourceStrings.DecryptResourceString(12708));
                        }
                        else
                        {
                            target.RoomView.PlayEffect(ResourceStrings.DecryptResourceString(15522));
                        }
                        // After the transfer, the view is moved off to -1000 and detached from
                        // this room's view hierarchy.
                        target.Object.Room.TransferHeld(target.Object, nextRoom);
                        target.ApplyPosition(new CocosSharp.CCPoint(0f, -1000f));
                        target.RemoveFromSuperview();
                        if (target.GetPositionValue().Y + target.Object.Height / 2f < 820f)
                        {
                            target.Object.Center = new CocosSharp.CCPoint(target.Object.Center.X, 820f - target.Object.Height / 2f);
                        }
                        // Only a touch flagged as local opens the next room, with the arguments 0
                        // and false.
                        if (target.MPCisLocalTouch)
                        {
                            ResourceCache.GetCurrentHandler().OpenRoom(nextRoom, 0, false);
                        }
                    }

                    // Scrolling applies only when the layer has more than one index, and each
                    // index covers 512 units. At index 1, dropping left of 512 scrolls left, and
                    // dropping right of 1024 + 512 = 1536 scrolls right.
                    if (layer.MaxIndex() > 1)
                    {
                        if (layer.CurrentIndex() > 0 && target.GetPositionValue().X < layer.CurrentIndex() * 512)
                        {
                            if (target.MPCisLocalTouch)
                            {
                                ResourceCache.GetCurrentHandler().ScrollLeft();
                            }
                        }
                        else if (layer.CurrentIndex() < layer.MaxIndex() && target.GetPositionValue().X > 1024 + layer.CurrentIndex() * 512)
                        {
                            if (target.MPCisLocalTouch)
                            {
                                ResourceCache.GetCurrentHandler().ScrollRight();
                            }
                        }
                    }
                    return true;
            }
            return true;
        }

    }
}
