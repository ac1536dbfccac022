/*
 * Runs behaviours for objects in a room view: producing a printed copy from a machine, pulsing the
 * opacity of two lights, picking the nearest matching movable object for a pet, and resetting
 * state on every object of one type. Each method finds its collaborators by key through the room
 * view or the resource cache. Results are written back as string, bool, number or timestamp values
 * on the objects. Take_xray passes an AnimationContext3 to UiView.AnimateInternal, whose callbacks
 * continue the sequence. The light methods change opacity a small step per call, so they only
 * animate when called repeatedly.
 */
using System;
using System.Linq;
using BriroVia;
using ExtensionMethods;
using CocosSharp;
using Localization;
using Randomness;
using GameObjects;
using Nodes;
using AnimationOptions;
using Collections2;
using Timestamps;
using GameData;

namespace BriroVia
{
    partial class Animations
    {
        public static void Take_xray(ObjectView view)
        {
            var context = new AnimationContext3();
            context.RoomTarget = view;
            ObjectView machine = context.RoomTarget.RoomView.GetViewControllerByKey(ResourceStrings.DecryptResourceString(25840));
            // Nothing on the machine means nothing to print; the same list is fetched again below
            // for the occupant check.
            if (((ObjectList)machine.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(25332))).Count == 0)
                return;
            ObjectView printer = context.RoomTarget.RoomView.GetViewControllerByKey(ResourceStrings.DecryptResourceString(23800));
            // A sound still playing on the printer blocks a second run, so overlapping triggers
            // yield one copy.
            if (printer.SoundPlaying)
                return;
            var humans = machine.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(25332)) as ObjectList;
            // Only a single occupant with a matching PersonType cancels the print; two or more
            // occupants always proceed.
            if (humans != null && humans.Count == 1)
            {
                var human = humans[0] as DHObject;
                if (human.PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(16088)))
                    return;
            }
            context.RoomTarget.RoomView.SetBool(ResourceStrings.DecryptResourceString(26114), false);
            printer.PlaySound();
            // The printer's first subview serves as a template whose object is copied for the new
            // printout.
            var template = printer.GetSubviewList()[0] as ObjectView;
            DHObject copy = template.Object.Copy();
            context.Target = new ObjectView(copy);
            printer.AddSubview(context.Target);
            context.Target.ApplyPosition(new CCPoint(20f, 10f));
            ObjectView patient = context.Target.RoomView.GetViewControllerByKey(ResourceStrings.DecryptResourceString(25814));
            ObjectView source = context.Target.RoomView.GetViewControllerByKey(ResourceStrings.DecryptResourceString(26136));
            string photo = source.Object.String(ResourceStrings.DecryptResourceString(25766));
            photo = photo.Replace(ResourceStrings.DecryptResourceString(26162), ResourceStrings.DecryptResourceString(26188));
            context.Target.Object.StringValue(ResourceStrings.DecryptResourceString(23716), photo);
            SpriteCache sprite = SpriteCache.Create(photo);
            float height = sprite.GetSize().Height;
            float width = sprite.GetSize().Width;
            // Maps the patient's centre to a sprite offset. With Center.Y 390 the X factor is 1,
            // giving -(width - targetWidth) + width/2; with Center.Y 425 it is 0, giving width/2.
            // Center.X 320 gives height/2 and Center.X 590 gives -(height - targetHeight) +
            // height/2. Values outside these ranges extrapolate, as nothing clamps them.
            CCPoint coords = new CCPoint((1f - (patient.Object.Center.Y - 390f) / 35f) * -(width - context.Target.Object.Width) + width / 2f, (patient.Object.Center.X - 320f) / 270f * -(height - context.Target.Object.Height) + height / 2f);
            context.Target.Object.ValueValue(ResourceStrings.DecryptResourceString(23784), (double)coords.X);
            context.Target.Object.ValueValue(ResourceStrings.DecryptResourceString(23792), (double)coords.Y);
            context.Target.SetUserInteractionEnabled(false);
            context.Target.SetHidden(true);
            // A 0.1 second linear call to context.ScaleRoomTarget, with no completion callback.
            UiView.AnimateInternal(0.1, 0d, EaseType.Linear, context.ScaleRoomTarget, null);
            printer.Hold(context.Target, ResourceStrings.DecryptResourceString(25364));
            context.Target.Object.Position_state = ResourceStrings.DecryptResourceString(23800);
            context.Target.ApplyPosition(new CCPoint(20f, 10f));
            // The copy was hidden above; ShowTargetOnFinish is the completion callback of this
            // four second movement.
            UiView.AnimateInternal(4d, 3.5, EaseType.Linear, context.MoveTargetOut, context.ShowTargetOnFinish);
        }

        /// <summary>
        /// The bool holds the fade direction: each call steps opacity by 0.02 until it reaches 1 or
        /// 0, then flips. A full sweep takes about 50 calls. Nothing happens while the printer
        /// holds nothing.
        /// </summary>
        public static void Xray_printer_light(ObjectView view)
        {
            ObjectView printer = view.RoomView.GetViewControllerByKey(ResourceStrings.DecryptResourceString(23800));
            if (((ObjectList)printer.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(25364))).Count == 0)
                return;
            if (view.Object.Bool(ResourceStrings.DecryptResourceString(26208)))
            {
                view.SetOpacityValue(view.GetOpacityValue() + 0.02f);
                if (view.GetOpacityValue() >= 1d)
                    view.Object.BoolValue(ResourceStrings.DecryptResourceString(26208), false);
            }
            else
            {
                view.SetOpacityValue(view.GetOpacityValue() - 0.02f);
                if (view.GetOpacityValue() <= 0d)
                    view.Object.BoolValue(ResourceStrings.DecryptResourceString(26208), true);
            }
        }

        public static void Xray_door_light(ObjectView light)
        {
            DHObject machine = ResourceCache.GetCachedObject(ResourceStrings.DecryptResourceString(25840));
            if (machine.GetObjectOn(ResourceStrings.DecryptResourceString(25332)) == null)
            {
                light.SetHidden(true);
                return;
            }
            light.SetHidden(false);
            // Milliseconds within the current minute, 0 to 59999. Modulo 1600 gives 800 ms fading
            // down, then about 800 ms fading up. Because 60000 / 1600 = 37.5, the phase jumps at
            // each minute boundary.
            int num = DateTime.UtcNow.Millisecond + DateTime.UtcNow.Second * 1000;
            if (num % 1600 <= 800)
            {
                light.SetOpacityValue(light.GetOpacityValue() - 0.02f);
            }
            else
            {
                light.SetOpacityValue(light.GetOpacityValue() + 0.02f);
            }
            // Clamps opacity to 0..1, since the stepping above can overshoot either end.
            if (light.GetOpacityValue() > 1d)
            {
                light.SetOpacityValue(1f);
            }
            else if (light.GetOpacityValue() < 0f)
            {
                light.SetOpacityValue(0f);
            }
        }

        /// <summary>
        /// Returns the closest candidate by squared distance over X position and Z. The value 1e14
        /// is the starting distance before any match. Candidates must be movable and visible, and
        /// must match the type or contain it in their tags string. Objects with the checked bool
        /// set are skipped.
        /// </summary>
        static ObjectView FindFoodFor(string type, ObjectView pet)
        {
            ObjectView result = null;
            float num = 1e14f;
            foreach (UiView node in pet.RoomView.CollectDescendants())
            {
                var objectView = node as ObjectView;
                if (objectView == null)
                    continue;
                DHObject food = objectView.Object;
                if (!food.Movable || food.Hidden)
                    continue;
                if (!food.IsType(type))
                {
                    string tags = food.String(ResourceStrings.DecryptResourceString(26224));
                    // This is a substring test, so any tags string containing the type text counts
                    // as a match.
                    if (tags == null || !tags.Contains(type))
                        continue;
                }
                if (food.Bool(ResourceStrings.DecryptResourceString(17394)))
                    continue;
                float dx = objectView.GetPositionValue().X - pet.GetPositionValue().X;
                float dz = objectView.Object.Z - pet.Object.Z;
                float distance = dx * dx + dz * dz;
                if (result == null || distance < num)
                {
                    result = objectView;
                    num = distance;
                }
            }
            float hunger = pet.Object.GetHunger();
            // Below hunger 60, a match further than squared distance 1000 (about 31.6 units) is
            // dropped. At 60 or above, any distance is accepted.
            if (hunger < 60f)
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(26236) + num.ToString());
                if (num > 1000f)
                    result = null;
            }
            return result;
        }

        public static void Bother_dog(ObjectView obj)
        {
            foreach (DHObject allObject in obj.Object.Room.GetObjectsByType(ResourceStrings.DecryptResourceString(14770)))
            {
                // Objects that are moving, or whose state contains the excluded text, skip the
                // state change but still get the two values set at the end of the loop.
                if (!allObject.Moving && !allObject.Position_state.Contains(ResourceStrings.DecryptResourceString(26266)))
                {
                    if (allObject.Position_state.Contains(ResourceStrings.DecryptResourceString(13778)))
                    {
                        // This branch sets both string fields to the same text the state already
                        // contained.
                        allObject.Position_state = ResourceStrings.DecryptResourceString(13362);
                        allObject.StringValue(ResourceStrings.DecryptResourceString(26278), ResourceStrings.DecryptResourceString(13778));
                        allObject.StringValue(ResourceStrings.DecryptResourceString(26300), ResourceStrings.DecryptResourceString(13778));
                    }
                    else if (!allObject.Position_state.Contains(ResourceStrings.DecryptResourceString(26318)))
                    {
                        allObject.Position_state = ResourceStrings.DecryptResourceString(13362);
                        allObject.ObjectValue(ResourceStrings.DecryptResourceString(26336), new TimeStamp(DateTime.UtcNow));
                        allObject.StringValue(ResourceStrings.DecryptResourceString(26278), ResourceStrings.DecryptResourceString(26358));
                        // Unlike the branch above, this one also stamps the current time and
                        // clears the second string field.
                        allObject.StringValue(ResourceStrings.DecryptResourceString(26300), "");
                    }
                }
                // Schedules 7 + (random % 5) seconds ahead. That is 7 to 11 seconds when the
                // random number is non-negative.
                allObject.ObjectValue(ResourceStrings.DecryptResourceString(26370), new TimeStamp(DateTime.UtcNow.AddSeconds((double)(7 + AppUtilities.NextRandomNumber() % 5))));
                allObject.ValueValue(ResourceStrings.DecryptResourceString(26400), 100.0);
            }
        }
    }
}
