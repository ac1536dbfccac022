/*
 * Handles what happens when one object view is dropped on or moved against another. Most handlers
 * return true to accept the interaction and false to refuse it, and two of them have a matching
 * test method that takes the underlying DHObjects instead of the views. When a handler needs a
 * step after a delay, it puts the target view in a small nested state class and schedules one of
 * that class's methods. Salt and Salt_stop share the shaker's "salt" value: Salt writes the
 * shaker's vertical motion into it, and Salt_stop clears it.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;

namespace BriroVia
{
    partial class Interactions
    {
        /// <summary>
        /// The mixer holds the bowl in its "bowl_mixer" slot, and the drop is always accepted.
        /// </summary>
        public static bool Mixer_bowl_hold(ObjectView bowl, ObjectView mixer)
        {
            mixer.Hold(bowl, "bowl_mixer");
            bowl.PlayDropSound();
            return true;
        }

        public static bool Salt(ObjectView food, ObjectView shaker)
        {
            SaltState state = new SaltState();
            state.Target = shaker;
            // A shaker already interacting with a different object is refused. The same food
            // passes, so repeated calls during one shake keep working.
            if (state.Target.InteractingWith != null && (object) state.Target.InteractingWith != (object) food)
            {
                return false;
            }
            // A shaker held by anything other than a Person is refused. A shaker held by nobody
            // passes.
            if (state.Target.Object.Held && !state.Target.Object.Held_by.IsType("Person"))
            {
                return false;
            }
            // "salt" still holds the previous call's Vector_y here, so the sound plays when the
            // shaker turns downward. For example, a stored 5 followed by a Vector_y of -3 plays
            // it.
            if (state.Target.Object.Vector_y < 0)
            {
                if (state.Target.Object.Value("salt") > 0)
                {
                    state.Target.PlaySound();
                }
            }
            // After 0.3 s, ShiftTargetByOffset adds this value to the shaker's Y position, reading
            // it at that moment. A Vector_y of -3 moves the shaker 3 down.
            state.Target.Object.ValueValue("salt", (double) state.Target.Object.Vector_y);

            UiView.ScheduleOnce(0.3, state.ShiftTargetByOffset);
            return true;
        }

        /// <summary>
        /// Clearing "salt" to zero means the next downward Salt call plays no sound, because 0 is
        /// not above zero.
        /// </summary>
        public static void Salt_stop(ObjectView shaker)
        {
            SaltStopState state = new SaltStopState();
            state.Target = shaker;

            UiView.ScheduleOnce(0.3, state.ZeroTargetValue);
        }

        public static bool Put_in_pot(ObjectView food, ObjectView pot)
        {
            PotState state = new PotState();
            state.Target = food;
            // Only tissues or the type named by resource string 30114 go in. Any other food is
            // refused and left unchanged.
            if (state.Target.Object.IsType("Tissues")
                || state.Target.Object.Name.IsEqualToString("Tissue")
                || state.Target.Object.IsType(ResourceStrings.DecryptResourceString(30114)))
            {
                pot.PlaySound();
                pot.Hold(state.Target, "SkilletContents");
                // This sets only the model's center: x is 18, and y is a quarter of the food's
                // height below the pot's top. A pot of height 40 and food of height 20 give y =
                // 35.
                state.Target.Object.Center = new CCPoint(18f, pot.Object.Height - state.Target.Object.Height / 4f);

                // Over 0.3 s with ease-out, the view moves to that center and shrinks to half
                // width, and its image is refreshed when the animation finishes.
                UiView.Schedule(0.3, 0d, AnimationOptions.EaseType.EaseOut, state.CenterAndScaleTarget, state.HandleAnimationFinished);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The splash sound plays, but the interaction is still refused.
        /// </summary>
        public static bool Garden_splash(ObjectView v1, ObjectView v2)
        {
            v1.RoomView.PlaySound("splashstop", false);
            return false;
        }

        public static bool Bread_in_toaster(ObjectView bread, ObjectView toaster)
        {
            // The bread's top-left corner is converted into toaster coordinates. If it sits above
            // the toaster's midline, the bread is not far enough in and is refused.
            bool flag = bread.ConvertPointBetweenViews(new CCPoint(0f, bread.Object.Height), toaster).Y > toaster.Object.Height / 2f;
            if (flag)
            {
                return false;
            }
            // Both slots are full.
            if (toaster.Object.GetObjectsOn("BreadSlot").Count > 0 && toaster.Object.GetObjectsOn("BagelSlot").Count > 0)
            {
                return false;
            }
            string slot;
            float num2;
            CCPoint cCPoint;
            // BreadSlot fills first. A second item goes to BagelSlot, with its own offset and a
            // lower draw depth (-30 instead of -10).
            if (toaster.Object.GetObjectsOn("BreadSlot").Count > 0)
            {
                slot = "BagelSlot";
                cCPoint = new CCPoint(32f, 5f);
                num2 = -30f;
            }
            else
            {
                slot = "BreadSlot";
                cCPoint = new CCPoint(26f, 7f);
                num2 = -10f;
            }
            toaster.Hold(bread, slot);
            if (!(toaster.Object.ObjectValue("Type") is Items.Bread))
            {
                // For a toaster whose "Type" is not Items.Bread, the item sits 13 higher.
                // BreadSlot then uses (26, 20).
                cCPoint = new CCPoint(cCPoint.X, cCPoint.Y + 13f);
            }
            // The view and the model both get the same point, so they agree.
            bread.ApplyPosition(cCPoint);
            bread.Object.Center = cCPoint;
            bread.attachment.RaiseLower((int) num2);
            bread.SetUserInteractionEnabled(true);
            return true;
        }

        /// <summary>
        /// Anything is accepted with a drop sound, and a book is also turned to stand upright.
        /// </summary>
        public static bool Bookshelf(ObjectView Object, ObjectView subject)
        {
            Object.PlayDropSound();
            if (Object.Object.IsType("Book"))
            {
                Object.Object.Position_state = "Standing";
                Object.UpdateImage();
            }
            return true;
        }

        public static bool Bookshelf_test(DHObject Object, DHObject subject)
        {
            return true;
        }

        public static bool Return_pencil_test(DHObject Object, DHObject subject)
        {
            if (Object.IsType("Pencil"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The pencil stands up at the box's position, one Z step behind it. Its draw order is Z ×
        /// 200, so Z 3 gives 600.
        /// </summary>
        public static bool Return_pencil(ObjectView pencil, ObjectView box)
        {
            pencil.Object.Position_state = "Standing";
            pencil.UpdateImage();
            pencil.Object.Center = new CCPoint(box.GetPositionValue().X, box.GetPositionValue().Y);
            pencil.Object.Z = box.Object.Z - 1f;
            pencil.attachment.RaiseLower((int) (pencil.Object.Z * 200f));
            // A pencil wider than 50 is scaled to 50 wide. A width of 80 gives a scale of 0.625.
            if (pencil.Object.Width > 50f)
            {
                float a = 50f / pencil.Object.Width;
                pencil.SetScaleXValue(a);
            }
            // The pencil is destroyed 0.25 s later, after the sound has started.
            box.PlaySound();
            ((CCNode) pencil).ScheduleOnce(pencil.Destroy, 0.25f);
            return true;
        }

        public static bool Blow_nose(ObjectView person, ObjectView tissue)
        {
            // A tissue moving faster than 80 is refused, as is a person who already has an object
            // on the slot named by resource string 13804.
            if (tissue.Object.MovingSpeed() > 80)
            {
                return false;
            }
            if (person.Object.GetObjectOn(ResourceStrings.DecryptResourceString(13804)) != null)
            {
                return false;
            }
            int noseY = (int) person.Object.Value(ResourceStrings.DecryptResourceString(28372));
            // When the person's value for this resource string is 0, the nose is placed at y 65.
            if (noseY == 0)
            {
                noseY = 65;
            }
            // The nose is a 2×2 box centred horizontally. The tissue's frame is converted from its
            // superview into the person's coordinates, and the two must overlap.
            CGRect noseRect = CGRect.Make(person.Object.Width / 2f - 1f, noseY, 2f, 2f);
            CGRect tissueRect = tissue.GetSuperview().ConvertRectBetweenViews(tissue.GetFrameRect(), person);
            if (!CGRect.IntersectsRect(tissueRect, noseRect))
            {
                return false;
            }
            // The sound starts only when it is not already playing, so holding the tissue to the
            // nose does not restart it. The call still returns true.
            if (!tissue.SoundPlaying)
            {
                tissue.PlaySound();
                tissue.Object.State = ResourceStrings.DecryptResourceString(30170);
                tissue.UpdateImage();
            }
            return true;
        }

        public static bool Perspective_drag(ObjectView person, ObjectView v)
        {
            if (!person.Object.IsType("Person") && !person.Object.IsType(ResourceStrings.DecryptResourceString(10768)))
            {
                return false;
            }
            // The model's center is moved to the view's position only while MoveToSurface finds a
            // surface, and it is restored afterwards.
            DHObject dragged = person.Object;
            CCPoint cCPoint = dragged.Center;
            dragged.Center = person.GetPositionValue();
            DHObject dHObject = dragged.MoveToSurface();
            float num2 = dragged.Center.Y;
            float num7 = dragged.Value(ResourceStrings.DecryptResourceString(13456));
            // With no surface, a nonzero value above the current center Y becomes Z.
            if (dHObject == null && num7 != 0f && num7 > num2)
            {
                dragged.Z = num7;
            }
            dragged.Center = cCPoint;
            float num6 = 1f;
            if (dHObject != null && dHObject.Value("floor space") != 0f)
            {
                int num3 = person.RoomView.GetFloorY(person.GetPositionValue());
                if (num3 != 0 && dragged.Z < num3)
                {
                    dragged.Z = num3 + 1;
                }
                float num4 = dHObject.Value("floor space");
                float num = dHObject.Value(ResourceStrings.DecryptResourceString(13570));
                float num5 = dHObject.Center.Y - dHObject.Height / 2f;
                // Scale is interpolated from "floor space" at the surface bottom to the value
                // named by resource string 13570 at its top. For example, floor space 1, that
                // value 0.5, bottom 100, height 200 and Z 200 give 1 + 100/200 × (0.5 − 1) = 0.75.
                num6 = num4 + (dragged.Z - num5) / dHObject.Height * (num - num4);
                dragged.Z = person.GetPositionValue().Y + person.Object.Height * num6 / 2f;
                // Z is recomputed from the view's Y plus half of the scaled height. If that falls
                // below the floor, it is clamped to floor + 1 and the scale is recomputed from the
                // clamped Z.
                if (num3 != 0 && dragged.Z < num3)
                {
                    dragged.Z = num3 + 1;
                    num6 = num4 + (dragged.Z - num5) / dHObject.Height * (num - num4);
                }
                person.attachment.RaiseLower((int) (dragged.Z * 200f));
            }
            else
            {
                // With no surface that has floor space, the object is drawn in front of
                // everything, and its scale stays at 1.
                person.attachment.RaiseLower(400000);
            }
            person.SetScaleXValue(num6);
            dragged.ValueValue("size number", (double) num6);
            // The handler always returns false, even after moving and rescaling the object.
            return false;
        }

        public static bool Coffee_pot_dock(ObjectView phone, ObjectView dock)
        {
            // The first argument goes into the dock's "dock" slot and plays its own drop sound.
            dock.Hold(phone, "dock");
            phone.PlayDropSound();
            return true;
        }

        public static bool Dock_phone(ObjectView phone, ObjectView dock)
        {
            // The first argument goes into the dock's "contact" slot, and the dock plays its own
            // sound.
            dock.Hold(phone, "contact");
            dock.PlaySound();
            return true;
        }

        /// <summary>The shaker jolts by the way it was last shaken.</summary>
        private sealed class SaltState
        {
            public ObjectView Target;

            internal void ShiftTargetByOffset()
            {
                // The offset is read when the callback runs, not when it was scheduled.
                Target.ApplyPosition(new CCPoint(Target.GetPositionValue().X, Target.GetPositionValue().Y + Target.Object.Value("salt")));
            }
        }

        /// <summary>The shaker, put away, forgets how it was shaken.</summary>
        private sealed class SaltStopState
        {
            public ObjectView Target;

            internal void ZeroTargetValue()
            {
                Target.Object.ValueValue("salt", 0d);
            }
        }

        /// <summary>What is put in the pot sinks to its place there, smaller.</summary>
        private sealed class PotState
        {
            public ObjectView Target;

            internal void CenterAndScaleTarget()
            {
                // This applies the center that Put_in_pot set on the model before scheduling.
                Target.ApplyPosition(Target.Object.Center);
                Target.SetScaleXValue(0.5f);
            }

            internal void HandleAnimationFinished(bool f)
            {
                // The flag is ignored, and the image is refreshed in either case.
                Target.UpdateImage();
            }
        }
    }
}
