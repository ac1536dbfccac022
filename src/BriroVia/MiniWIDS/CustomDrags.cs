/*
 * Touch-drag handlers for playfield objects. Each takes a TouchTracker, branches on the touch
 * state and returns true in every path. Wheel keeps its rotation state between events in the
 * object's named values. Carrot and Pick_flower build a fresh state object on each event and work
 * from the object's values and the view's current position. Those two share the same pull-down
 * logic and differ in threshold, sound, release behaviour and follow-up cleanup.
 */
using Audio;
using Audio2;
using Bags;
using GameData;
using CocosSharp;
using Input.Touch;
using Localization;
using Microsoft.AppCenter.Crashes;
using Nodes;
using Plugin.Permissions;
using Randomness;
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using Xamarin.Essentials;
using TouchState = TouchPhase.TouchPhase;

namespace BriroVia
{
    //the drag events of the app
    internal partial class CustomDrags
    {
        //what happens when the wheel is touched
        public static bool Wheel(TouchTracker touch)
        {
            // The target node is cast without a check, so each handler assumes the touched node is
            // an ObjectView.
            ObjectView objectView = (ObjectView)touch.TargetNode;

            DHObject value = objectView.Object;

            PlayfieldLayer roomView = objectView.RoomView;

            SoundPlayer sound = objectView.BackgroundSound;

            // The wheel sound is started on first contact if the view has none, and its volume is
            // set to zero on every event.
            if (sound == null)
            {
                sound = objectView.PlayBackgroundSound("#AUDIO_wheel4");
            }
            sound.SetVolume(0f);

            if (touch.State() == TouchState.TOUCH_BEGIN)
            {
                value.ValueValue("initial_degree", 0.0);

                CCPoint ccpoint = objectView.GetPositionValue();
                CCPoint ccpoint2 = touch.GetLocalTouchPoint(roomView);
                double num = (double)ccpoint2.X - (double)ccpoint.X;
                double num2 = (double)ccpoint2.Y - (double)ccpoint.Y;
                // A zero vertical offset is nudged to 1E-05 so the division below cannot divide by
                // zero, and the angle then comes out near plus or minus pi/2.
                if (num2 == 0.0)
                {
                    num2 = 1E-05;
                }
                // The angle is measured from straight up and negated. A touch 10 units right of
                // centre (dx=10, dy=0) gives -atan(1e6) ≈ -pi/2, and straight above gives 0. A
                // touch below (dy<0) gets pi added, so straight below gives pi, which keeps
                // results between -pi/2 and 3pi/2.
                double num3 = -Math.Atan(num / num2);
                if (num2 < 0.0)
                {
                    num3 += 3.141592653589793;
                }
                value.ValueValue("initial_angle", num3);
                return true;
            }

            if (touch.State() == TouchState.TOUCH_MOVING)
            {
                CCPoint ccpoint = objectView.GetPositionValue();
                CCPoint ccpoint2 = touch.GetLocalTouchPoint(roomView);
                double num = (double)ccpoint2.X - (double)ccpoint.X;
                double num2 = (double)ccpoint2.Y - (double)ccpoint.Y;
                if (num2 == 0.0)
                {
                    num2 = 1E-05;
                }
                double num3 = -Math.Atan(num / num2);
                if (num2 < 0.0)
                {
                    num3 += 3.141592653589793;
                }
                // The step since the previous event is added unclamped to "degree". Then
                // initial_angle is moved forward so the next event measures only its own step.
                double num4 = num3 - value.Value("initial_angle");
                value.ValueValue("degree", value.Value("degree") + num4);
                value.ValueValue("initial_angle", num3);

                // Only the stored copy of the step is clamped to ±0.3 radians. A step of 0.5 is
                // stored as 0.3, while degree still grew by 0.5.
                float limit = 0.3f;
                if (num4 > limit)
                {
                    num4 = limit;
                }
                if (num4 < -limit)
                {
                    num4 = -limit;
                }
                value.ValueValue(ResourceStrings.DecryptResourceString(14510), num4);
                // degree holds radians and is converted for the view rotation, so pi becomes 180.
                objectView.SetRotationValue((float)(value.Value("degree") * 180.0 / 3.1415926535897931));
                return true;
            }

            if (touch.State() == TouchState.TOUCH_END || touch.State() == TouchState.TOUCH_CANCEL)
            {
                // On release the last clamped step is copied into initial_degree, which the next
                // begin resets to zero.
                value.ValueValue("initial_degree", value.Value(ResourceStrings.DecryptResourceString(14510)));
            }
            return true;
        }


        public static bool Carrot(TouchTracker touch)
        {
            // A new CarrotState is built on each event, so nothing in it survives between touches;
            // lasting data lives on the object and its view.
            CarrotState carrot = new CarrotState();

            carrot.View = (ObjectView)touch.TargetNode;

            PlayfieldLayer roomView = carrot.View.RoomView;

            if (touch.State() == TouchState.TOUCH_BEGIN)
            {
                // The carrot sound is only loaded on touch when screen_level is at least 0.6.
                if (carrot.View.Object.Value("screen_level") >= 0.6)
                    carrot.View.RoomView.GetOrLoadSound("carrots", true);

                return true;
            }

            if (touch.State() == TouchState.TOUCH_MOVING)
            {
                carrot.Origin = touch.GetLocalTouchPoint(roomView);

                CCPoint ccpoint = touch.GetPreviousLocalPoint(roomView);

                // The vertical step is a tenth of the finger's Y movement. A positive step is
                // ignored, so the carrot can only be moved toward smaller Y.
                float num = (carrot.Origin.Y - ccpoint.Y) / 10f;

                if (num > 0)
                    return true;

                // Below screen_level 0.6 the step is zeroed, so the carrot only jitters sideways.
                if (carrot.View.Object.Value("screen_level") < 0.6)
                    num = 0;

                // X is reset to the object's centre plus NextRandomNumber() % 4 - 2, a shake of -2
                // to 1 for a non-negative number. Y accumulates the step, so a 20-unit drag lowers
                // it by 2.
                carrot.View.ApplyPosition(new CCPoint(carrot.View.Object.Center.X + AppUtilities.NextRandomNumber() % 4 - 2, carrot.View.GetPositionValue().Y + num));

                // Once the view sits more than 40 units below posY plus half the object's height,
                // the carrot counts as pulled. It is raised above other nodes, animated, stripped
                // of image and name, and deactivated. A reset copy is also made at screen_level
                // 0.3, stamped with the current UTC time.
                if (carrot.View.Object.Value("posY") + carrot.View.Object.Height / 2f - carrot.View.GetPositionValue().Y > 40f)
                {
                    carrot.View.Object.StartMoving();

                    carrot.View.attachment.SetZOrder(200000);

                    UiView.AnimateInternal(0.2, 0.0, AnimationOptions.EaseType.BackEaseOut, carrot.UpdatePosition, null);

                    carrot.View.Object.StringValue("a_image", null);
                    carrot.View.Object.StringValue("name", null);

                    AudioPlayer carrotSound = carrot.View.RoomView.GetOrLoadSound("carrots", true);
                    // The sound lookup may yield null, so it is checked before stopping.
                    if (carrotSound != null)
                        carrotSound.Stop();

                    carrot.View.RoomView.GetOrLoadSound("pic-30", true);

                    carrot.View.Object.BoolValue("active", false);

                    DHObject dhObject = carrot.View.Object.Copy();
                    dhObject.Reset();

                    dhObject.ValueValue("screen_level", 0.3);
                    dhObject.ObjectValue("touch_time", DateTime.UtcNow);

                    carrot.View.RoomView.MarkLayoutDirty();
                }

                return true;
            }

            if (touch.State() == TouchState.TOUCH_END || touch.State() == TouchState.TOUCH_CANCEL)
            {
                // Releasing stops the carrot sound but leaves the view where it was dragged.
                AudioPlayer sound = carrot.View.RoomView.GetOrLoadSound("carrots", true);
                if (sound != null)
                    sound.Stop();
            }

            return true;
        }

        //Pick up the flower 
        public static bool Pick_flower(TouchTracker touch)
        {
            // As with Carrot, this state object is new on each event.
            PickFlowerState flower = new PickFlowerState();

            flower.View = (ObjectView)touch.TargetNode;

            PlayfieldLayer roomView = flower.View.RoomView;

            if (touch.State() == TouchState.TOUCH_BEGIN)
                return true;

            if (touch.State() == TouchState.TOUCH_MOVING)
            {
                flower.Origin = touch.GetLocalTouchPoint(roomView);

                CCPoint ccpoint = touch.GetPreviousLocalPoint(roomView);

                float num = (flower.Origin.Y - ccpoint.Y) / 10f;

                if (num > 0)
                    return true;

                if (flower.View.Object.Value("screen_level") < 0.6)
                    num = 0;

                flower.View.ApplyPosition(new CCPoint(flower.View.Object.Center.X + AppUtilities.NextRandomNumber() % 4 - 2, flower.View.GetPositionValue().Y + num));

                // Same pull test as Carrot with a smaller 15-unit threshold; the attachment's
                // anchor is centred before the animation runs.
                if (flower.View.Object.Value("posY") + flower.View.Object.Height / 2f - flower.View.GetPositionValue().Y > 15f)
                {
                    flower.View.Object.StartMoving();

                    flower.View.attachment.SetZOrder(200000);

                    flower.View.attachment.SetAnchorPoint(new CCPoint(0.5f, 0.5f));

                    UiView.AnimateInternal(0.2, 0.0, AnimationOptions.EaseType.BackEaseOut, flower.MoveLabelDown, null);

                    flower.View.Object.StringValue("a_image", null);
                    flower.View.Object.StringValue("name", null);

                    flower.View.RoomView.GetOrLoadSound("pic-30", true);

                    DHObject dhObject = flower.View.Object.Copy();
                    dhObject.Reset();

                    dhObject.ValueValue("screen_level", 0.3);
                    dhObject.ObjectValue("touch_time", DateTime.UtcNow);

                    flower.View.RoomView.MarkNeedsDisplay();

                    // After each pick, the items of the #T_objects resource are sorted with
                    // DateComparer. Beyond 20 items, the one at index 1 is removed: tweened out if
                    // it has a view, destroyed directly otherwise.
                    List<object> item = new List<object>((IEnumerable<object>)(ResourceCache.Current().FindByName("#T_objects").GetItems() as object[]));
                    item.Sort(DateComparer.Default.CompareObjects);

                    if (item.Count > 20)
                    {
                        DestroyHandler handler = new DestroyHandler();

                        DHObject obj = (DHObject)item[1];

                        handler.View = flower.View.RoomView.FindViewForObject(obj);

                        if (handler.View != null)
                            UiView.RunTween(0.5, handler.ResetAndDestroyObject, handler.DestroyView);
                        else
                            obj.Destroy();
                    }
                }

                return true;
            }

            if (touch.State() == TouchState.TOUCH_END || touch.State() == TouchState.TOUCH_CANCEL)
            {
                // Unlike Carrot, release snaps the flower view back to its object's centre.
                flower.View.ApplyPosition(new CCPoint(flower.View.Object.Center.X, flower.View.Object.Center.Y));
            }

            return true;
        }
    }
}
