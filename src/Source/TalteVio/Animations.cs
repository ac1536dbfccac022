/*
 * Animation handlers for room objects: one plays a sound and animates a copy of an object out of a
 * view, one blinks a view's image while its sound plays, one wobbles an item and drops a copy into
 * a tray, and others size particle streams to whatever object sits under them. The handlers share
 * state only through values stored on each view's Object under resource-string keys: boolean
 * flags, numbers and temporary object references. The init handlers store the references and
 * starting values that the later per-call handlers read. One boolean key is used throughout as a
 * busy marker, set when a sequence starts, cleared when it ends, and checked so that repeated
 * triggers are ignored.
 */
using CocosSharp;
using Localization;
using Nodes;
using Randomness;
using TrailingParticles;

namespace BriroVia
{
    partial class Animations
    {
        public static void Printer(ObjectView view)
        {
            CenterAndRevealAnimation copy = new CenterAndRevealAnimation();
            copy.RevealTarget = view.RoomView.GetObjectView(ResourceStrings.DecryptResourceString(24348));
            // While the reveal target's sound is still playing, the call does nothing, so a
            // repeated trigger creates no second copy.
            if (copy.RevealTarget.SoundPlaying) return;
            copy.RevealTarget.PlaySound();

            // Requires at least one object at this slot; only the first one is copied.
            DHObject paper = ((Collections2.ObjectList)view.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(19768)))[0] as DHObject;
            copy.Frame = paper.Copy();
            copy.Target = new ObjectView(copy.Frame);
            copy.Target.SetHidden(true);
            view.AddSubview(copy.Target);
            copy.Target.ApplyPosition(new CocosSharp.CCPoint(15, 40));
            view.Hold(copy.Target, ResourceStrings.DecryptResourceString(19860));

            // The view is placed at (20,30), and then the model's Center is changed to (5,-9)
            // without being applied, so the view and its frame disagree until something applies
            // the frame.
            copy.Frame.Center = new CocosSharp.CCPoint(20, 30);
            copy.Target.ApplyPosition(copy.Frame.Center);
            copy.Frame.Position_state = ResourceStrings.DecryptResourceString(23800);
            copy.Target.UpdateImage();
            copy.Frame.Center = new CocosSharp.CCPoint(5, -9);

            copy.Target.SetUserInteractionEnabled(false);
            copy.Target.SetHidden(false);
            // Both animations use the same duration and delay, so they run in parallel on the same
            // state object.
            UiView.AnimateInternal(3.4, 3, AnimationOptions.EaseType.CurveLinear, copy.SnapToFrame, copy.ShowTarget);
            UiView.AnimateInternal(3.4, 3, AnimationOptions.EaseType.CurveLinear, copy.SnapTargetToFrame, copy.ShowAndReveal);
        }

        public static void Printer_light(ObjectView printer)
        {
            printer.Object.State = "blue";
            if (printer.SoundPlaying)
            {
                // Counts tenths of a second. For example, at 12.73 s f is 127, and 127 % 10 is 7,
                // which is greater than 5, so the alternate state is shown. At 12.40 s the
                // remainder is 4, so the state stays "blue". Each second therefore shows about
                // four tenths alternate and six tenths blue.
                int f = (int)((System.DateTime.UtcNow.Second + (System.DateTime.UtcNow.Millisecond / 1000f)) * 10f);
                if (f % 10 > 5)
                {
                    printer.Object.State = ResourceStrings.DecryptResourceString(12152);
                }
            }
            printer.UpdateImage();
        }

        public static void Vend(ObjectView view)
        {
            // The busy flag must be clear on both this view and its stored machine, so a vend that
            // is already running blocks new ones.
            if (view.Object.Bool(ResourceStrings.DecryptResourceString(24378))) return;

            ObjectView machine = view.Object.TempObject(ResourceStrings.DecryptResourceString(24390)) as ObjectView;
            if (machine == null) return;
            if (machine.Object.Bool(ResourceStrings.DecryptResourceString(24378))) return;

            view.RoomView.SoundPlay(ResourceStrings.DecryptResourceString(24408), false);
            // Resets the progress value that Vend_anim advances from 1.1.
            view.Object.ValueValue(ResourceStrings.DecryptResourceString(24436), 1.1);
            machine.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), true);
            view.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), true);
        }

        public static void Vend_init(ObjectView view)
        {
            // Each subview overwrites the same temp slot, so the last subview becomes the item
            // that Vend_anim moves.
            foreach (ObjectView item in view.GetSubviewList())
            {
                view.Object.TempObject(ResourceStrings.DecryptResourceString(24446), item);
                item.SetScaleXValue(0.8f);
            }
            view.Object.ValueValue(ResourceStrings.DecryptResourceString(24436), 1.1);
            view.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), true);
            // Runs with the flag set so that exactly one step executes: scale gains 0.0006 and
            // progress goes from 1.1 to 1.15, which is below the limit, so the drop branch is not
            // reached before the machine reference is stored.
            Vend_anim(view);
            view.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), false);

            ObjectView machine = view.RoomView.GetObjectView(ResourceStrings.DecryptResourceString(24464));
            view.Object.TempObject(ResourceStrings.DecryptResourceString(24390), machine);
            machine.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), false);
        }

        public static void Vend_anim(ObjectView view)
        {
            RoomBoolSetter setter = new RoomBoolSetter();
            setter.Target = view;
            // Each call while the flag is set performs one wobble step.
            if (!setter.Target.Object.Bool(ResourceStrings.DecryptResourceString(24378))) return;

            float shift = setter.Target.Object.Value(ResourceStrings.DecryptResourceString(24436));
            ObjectView item = setter.Target.Object.TempObject(ResourceStrings.DecryptResourceString(24446)) as ObjectView;
            if (item == null) return;

            // The item stretches horizontally a little on every step and gets a new random tilt,
            // the remainder of a random number by 4 minus 2.
            item.SetScaleXValue(item.GetScaleXValue() + 0.0006f);
            item.SetRotationValue(AppUtilities.NextRandomNumber() % 4 - 2f);
            shift += 0.05f;
            setter.Target.Object.ValueValue(ResourceStrings.DecryptResourceString(24436), (double)shift);
            // Progress starts at 1.1 and adds 0.05 per call, so about 124 calls pass before it
            // exceeds 7.283185307179586 and the drop begins.
            if (!(shift > 7.283185307179586)) return;

            CupAnimState drop = new CupAnimState();
            ObjectView machine = setter.Target.Object.TempObject(ResourceStrings.DecryptResourceString(24390)) as ObjectView;
            machine.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), false);
            setter.Target.Object.ValueValue(ResourceStrings.DecryptResourceString(24436), 1.1);
            // The recursive call still sees the flag set, so it runs one more wobble step
            // (progress becomes 1.15) before the flag is cleared on the next line.
            Vend_anim(setter.Target);
            setter.Target.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), false);

            // Restores the item's horizontal scale from a value stored on its object, undoing the
            // stretch.
            item.SetScaleXValue(item.Object.Value(ResourceStrings.DecryptResourceString(8220)));
            drop.Frame = item.Object.Copy();
            drop.Target = new ObjectView(drop.Frame);
            ObjectView tray = setter.Target.RoomView.GetObjectView(ResourceStrings.DecryptResourceString(24498));
            tray.AddSubview(drop.Target);
            // Converts the item's position from its superview's coordinates into the tray's
            // coordinates, so the copy starts exactly where the item appears.
            drop.Target.ApplyPosition(tray.ConvertPointFromView(item.GetPositionValue(), item.GetSuperview()));
            tray.Object.HoldOn(drop.Frame, ResourceStrings.DecryptResourceString(24524));
            drop.Target.UpdateImage();

            // The landing point is near the tray's bottom edge, adjusted by half the copy's width,
            // with small random offsets in x and y.
            drop.Frame.Center = new CocosSharp.CCPoint(drop.Target.GetPositionValue().X + AppUtilities.NextRandomNumber() % 10, tray.Object.Height - drop.Frame.Width / 2f + AppUtilities.NextRandomNumber() % 10 - 8f);
            // The duration is the vertical distance divided by 600, so the fall speed is constant.
            // For example, a 300-unit drop takes 0.5 s.
            UiView.AnimateInternal((drop.Frame.Center.Y - drop.Target.GetPositionValue().Y) / 600d, 0, AnimationOptions.EaseType.CurveEaseIn, drop.AlignToFrame, setter.ClearRoomFlag);
        }

        public static void Coffee_vend_stream(ObjectView view)
        {
            // Without a subview there is no emitter to adjust.
            if (view.GetSubviewList().Count == 0)
            {
                return;
            }
            // The machine view is looked up once by a name prefix plus this object's string
            // property, then cached in a temp slot.
            ObjectView machine = view.Object.TempObject(ResourceStrings.DecryptResourceString(24548)) as ObjectView;
            if (machine == null)
            {
                machine = view.RoomView.GetObjectView(ResourceStrings.DecryptResourceString(24578) + view.Object.String(ResourceStrings.DecryptResourceString(24610)));
                view.Object.TempObject(ResourceStrings.DecryptResourceString(24548), machine);
            }
            ParticleEmitter emitter = view.GetSubviewList()[0] as ParticleEmitter;

            DHObject cup = machine.Object.GetObjectOn(ResourceStrings.DecryptResourceString(24626));
            // When the object on the machine is of this container type, the object on top of it is
            // used instead.
            if (cup != null && cup.IsType(ResourceStrings.DecryptResourceString(24652)))
            {
                cup = cup.GetObjectOn(ResourceStrings.DecryptResourceString(24668));
            }
            // With nothing under the stream, the emitter spans a 40-unit-tall rect centered at y
            // 20.
            if (cup == null)
            {
                emitter.SetContentRect(CGRect.Make(0, 0, view.Object.Width, 40));
                emitter.ApplyPosition(new CocosSharp.CCPoint(view.Object.Width / 2f, 20));
                return;
            }

            int height = 13;
            int offset = 15;
            if (cup.IsType(ResourceStrings.DecryptResourceString(24688)))
            {
                height = 12;
                offset = 15;
            }
            else if (cup.IsType(ResourceStrings.DecryptResourceString(24710)))
            {
                height = 26;
                offset = 5;
            }
            // This type check is separate from the chain above, so it overrides the height and
            // offset those branches chose.
            if (cup.IsType(ResourceStrings.DecryptResourceString(24732)))
            {
                view.attachment.SetZOrder(200);
                height = 43;
                offset = 0;
            }
            else
            {
                // The cast applies to Z before the multiplication, so a fractional Z is truncated
                // first. For example, Z 1.7 gives 200.
                view.attachment.SetZOrder((int)view.Object.Z * 200);
            }

            // Filling is only driven while the emitter runs with more than one particle allowed.
            if (!emitter.Stopped() && emitter.Max_particles > 1)
            {
                Ic_slurpee_fillFrom(machine.FindObjectView(cup), view);
            }
            if (ExtensionMethods.MyExtensions.IsEqualToString(view.RoomView.GetScene().GetName(), ResourceStrings.DecryptResourceString(5530)))
            {
                height -= 4;
            }
            emitter.SetContentRect(CGRect.Make(0, 0, view.Object.Width, height));
            // For example, with the defaults (height 13, offset 15) the rect is 13 units tall and
            // centered at y 21.5.
            emitter.ApplyPosition(new CocosSharp.CCPoint(view.Object.Width / 2f, height / 2f + offset));
            if (view.Object.Bool(ResourceStrings.DecryptResourceString(24378)))
            {
                cup.State = ResourceStrings.DecryptResourceString(17138);
            }
        }

        public static void Coffee_vend_foodprep_init(ObjectView view)
        {
            ParticleEmitter emitter = new ParticleEmitter(CGRect.Make(0, 0, view.Object.Width, 50));
            view.AddSubview(emitter);
            emitter.StartAtParticle(new CocosSharp.CCPoint(view.Object.Width / 2 - 5, 4), typeof(TrailingParticle), 10, 1, null);
            emitter.attachment.SetZOrder(82000);
            ObjectView cupView = view.RoomView.GetObjectView(ResourceStrings.DecryptResourceString(24754) + view.Object.String(ResourceStrings.DecryptResourceString(24610)));
            cupView.Object.Bool(ResourceStrings.DecryptResourceString(24378), false);
        }

        public static void Vend_coffee_foodprep(ObjectView view)
        {
            FoodprepState prep = new FoodprepState();
            prep.Target = view.RoomView.GetObjectView(string.Concat(ResourceStrings.DecryptResourceString(24754), view.Object.String(ResourceStrings.DecryptResourceString(24610))));
            // The busy flag on the target view ignores a repeated trigger until it is cleared.
            if (prep.Target.Object.Bool(ResourceStrings.DecryptResourceString(24378))) return;
            prep.Target.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), true);
            prep.Emitter = null;
            // If there are several emitters, the last one found is used. If there is none, Emitter
            // stays null and the next line throws.
            foreach (UiView child in prep.Target.GetSubviewList())
            {
                if (child is ParticleEmitter)
                {
                    prep.Emitter = (ParticleEmitter)child;
                }
            }
            prep.Emitter.Max_particles = 10;
            view.PlaySound();
            ((CocosSharp.CCNode)prep.Emitter).ScaleX = .5f;
            UiView.AnimateInternal(1.4, 0, AnimationOptions.EaseType.CurveEaseIn, prep.SetEmitterScaleHalf, prep.StartSmokeSequence);
        }

        public static void Coffee_vend_init(ObjectView view)
        {
            view.SetCascade(true);
            DHObject cup = ((Collections2.ObjectList)view.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(24780)))[0] as DHObject;
            ObjectView cupView = view.FindObjectView(cup);
            cupView.SetHidden(true);
            // The emitter rect starts 5 units below the origin and is 26 units tall. Its x scale
            // is then halved.
            ParticleEmitter emitter = new ParticleEmitter(CGRect.Make(0, -5, view.Object.Width, 26));
            view.AddSubview(emitter);
            emitter.StartAtParticle(new CocosSharp.CCPoint(view.Object.Width / 2 - 5, 0), typeof(TrailingParticle), 10, 1, null);
            emitter.SetScaleXValue(0.5f);
            emitter.attachment.SetZOrder(200);
        }
    }
}
