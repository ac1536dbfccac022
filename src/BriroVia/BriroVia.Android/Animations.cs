/*
 * Animation callbacks for room objects in a hospital scene: a coffee vending sequence, IV bag tilt
 * and fill level, a blinking drip indicator, a bed whose state follows what is placed on it, and
 * an ECG display with a beep toggle. Each method takes an ObjectView and reads or writes flags and
 * values on its backing object. Iv_bag_drip raises the bag's stored "liquid_height" value, which
 * Iv_drip_drop reads to choose its state, and Iv_bag_drip moves the first subview that Iv_bag_init
 * adds.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using GameObjects;
using Localization;
using Models;
using Nodes;
using Randomness;
using Sprites2;
namespace BriroVia {
    partial class Animations {
        /// <summary>
        /// Runs at most once per vend: it returns early while "purchase_allowed" is already set or
        /// while something already sits on "vending_machine". Otherwise it sets the flag, copies a
        /// template object into a new view held by the machine, places it below the machine, and
        /// starts a 0.25 s ease-in animation that hands off to CoffeeState.StartSequence.
        /// </summary>
        public static void Vend_coffee(ObjectView view) {
            var state = new CoffeeState();
            state.PuffTarget = view.RoomView.tryGetSecond("vending_machine_budget");
            if (state.PuffTarget.Object.Bool("purchase_allowed")) {
                return;
            }
            if (state.PuffTarget.Object.GetObjectsOn("vending_machine").Count > 0) {
                return;
            }
            state.PuffTarget.Object.BoolValue("purchase_allowed", true);
            state.Emitter = null;
            // Takes the last ParticleEmitter among the machine's subviews, since later matches
            // overwrite earlier ones.
            foreach (var emitter in state.PuffTarget.GetSubviewList()) {
                if (emitter is ParticleEmitter) {
                    state.Emitter = emitter as ParticleEmitter;
                }
            }
            state.Emitter.Max_particles = 10;
            var coinImg = state.PuffTarget.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(24780))[0] as DHObject;
            state.Frame = coinImg.Copy();
            state.Target = new ObjectView(state.Frame);
            state.PuffTarget.Object.HoldOn(state.Frame, "vending_machine");
            state.PuffTarget.AddSubview(state.Target);
            // The model center is set to the machine's middle while the view starts below its
            // bottom edge (y = -height), so AlignTargetToFrame has a distance to animate over.
            state.Frame.Center = new CCPoint(state.PuffTarget.Object.Width / 2f, state.PuffTarget.Object.Height / 2f);
            state.Target.ApplyPosition(new CCPoint(state.PuffTarget.Object.Width / 2f, -state.Frame.Height));
            state.Target.attachment.SetPriority(100);
            state.Target.SetUserInteractionEnabled(false);
            view.RoomView.setHidden("vend_coffee", false);
            UiView.AnimateInternal(0.25, 0.15, AnimationOptions.EaseType.CurveEaseIn, state.AlignTargetToFrame, state.StartSequence);
        }
        public static void Iv_bag_init(ObjectView bag) {
            // Adds the liquid sprite as the bag's first subview; Iv_bag_drip depends on that index
            // to find and move it.
            var objects = SpriteCache.Create(bag.Object.String("flowing_objects"));
            var liquid = new SequenceSprite(objects);
            bag.AddSubview(liquid); 
            liquid.ApplyPosition(new CCPoint(bag.Object.Width / 2f, bag.Object.Value("liquid_height") + bag.Object.Height / 2f));
        }
        /// <summary>
        /// Moves the liquid only while the bag is held and its holder's "current_target" names a
        /// view that has something on "bp_patient_right_arm"; any missing link returns with no
        /// change.
        /// </summary>
        public static void Iv_bag_drip(ObjectView bag)
        {
            var height = 0.0f;
            if (bag.Object.Held_by.Held) {
                var objString = bag.Object.Held_by.Held_by.String("current_target");
                ObjectView target;
                if (objString != null) {
                    target = bag.RoomView.tryGetSecond(objString);
                } else {
                    return;
                }
                if (target == null) {
                    return;
                }
                if (target.Object.GetObjectOn("bp_patient_right_arm") == null) {
                    return;
                }
                height = bag.Object.Value("liquid_height");
                // Each call adds 0.005 while the level is below 30, so the stored level stops just
                // past 30.
                if (height < 30) {
                    height = height + 0.005f;
                    bag.Object.ValueValue("liquid_height", height);
                }
            } else {
                return;
            }
            // Snaps to quarter steps so the sprite moves in visible increments, e.g. 12.37 →
            // floor(49.48) = 49 → 12.25.
            height = (float)Math.Floor(height * 4) / 4;
            var line = bag.GetSubviewList()[0];
            line.ApplyPosition(new CCPoint(line.GetPositionValue().X, height + bag.Object.Height / 2f));
        }
        public static void Iv_drip_drop(ObjectView drop)
        {
            drop.SetHidden(true);
            // Millisecond clock within the current minute, shifted by "flow_speed", so drops with
            // different speeds blink out of phase.
            int time = DateTime.UtcNow.Second * 1000 + DateTime.UtcNow.Millisecond + (int)drop.Object.Value("flow_speed");
            var objString = drop.Object.String("current_target");
            ObjectView target;
            if (objString != null) {
                target = drop.RoomView.tryGetSecond(objString);
            } else {
                return;
            }
            if (target == null) {
                return;
            }
            if (target.Object.GetObjectOn("bp_patient_right_arm") == null) {
                return;
            }
            var patientString = drop.Object.String(ResourceStrings.DecryptResourceString(24906));
            if (patientString == null) {
                return;
            }
            var patient = drop.RoomView.tryGetSecond(patientString);
            if (patient == null) {
                return;
            }
            // Looks up "patient_vein_point" twice, first on the patient and then on the object
            // found there; either being absent leaves bp null.
            var arm = patient.Object.GetObjectOn("patient_vein_point");
            DHObject second;
            if (arm != null) {
                second = arm.GetObjectOn("patient_vein_point");
            } else {
                second = null;
            }
            DHObject bp = second;
            // A null bp or a level above 25 selects the alternate state, which is dim for the
            // first 350 ms of each second. Otherwise the drop is bright only while time % 2000 is
            // at most 250, e.g. 1240 gives 0.2 and 120 gives 1.0.
            if (bp == null || bp.Value("liquid_height") > 25) {
                drop.Object.State = ResourceStrings.DecryptResourceString(24942);
                drop.SetOpacityValue(time % 1000 < 350 ? 0.2f : 1.0f);
            } else {
                drop.Object.State = "";
                drop.SetOpacityValue(time % 2000 > 250 ? 0.2f : 1.0f);
            }
            drop.UpdateImage();
            drop.SetHidden(false);
        }
        public static void Iv_bag(ObjectView bag) {
            // With no position state, the bag tilts toward the room's middle: left-half bags get
            // negative skew and +20 rotation, right-half bags the mirror.
            if (bag.Object.Position_state == null || bag.Object.Position_state.IsEqualToString("")) {
                if (bag.Object.Center.X < bag.Object.Room.getWidth() / 2f) {
                    bag.SkewX = -0.425f;
                    bag.ScaleY = 0.6f;
                    bag.SetRotationValue(20);
                } else {
                    bag.SkewX = 0.425f;
                    bag.ScaleY = 0.6f;
                    bag.SetRotationValue(-20);
                }
            } else if (bag.Object.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(5942))) {
                bag.SetRotationValue(0);
                bag.SkewX = 0;
                bag.SetScaleXValue(1.2f);
            } else {
                bag.SetRotationValue(0);
                bag.SkewX = 0;
                bag.SetScaleXValue(1);
            }
            // The tilted branch sets ScaleY to 0.6, so it always lands here and ends at 0.8 × 0.9.
            if (bag.ScaleY < 0.7) {
                bag.ScaleY = 0.8f;
                bag.ScaleX = 0.9f;
            }
            // Skew is stored as a factor above and scaled by object width here, e.g. 0.425 × 40 ×
            // 1.9 = 32.3 for a width of 40.
            bag.SkewX = bag.SkewX * bag.Object.Width * 1.9f;
        }
        public static void Hospital_bed_init(ObjectView bed) {
            bed.SetCascade(true);
        }
        /// <summary>
        /// State follows only whether anything rests on "bp_patient_right_arm"; UpdateImage must
        /// follow so the new state is drawn.
        /// </summary>
        public static void Hospital_bed(ObjectView bed) {
            if (bed.Object.GetObjectsOn("bp_patient_right_arm").Count > 0) {
                bed.Object.State = "bloody";
            } else {
                bed.Object.State = "";
            }
            bed.UpdateImage();
        }
        public static void Ecg_init(ObjectView view) {
            if (ResourceCache.GetDefaultCount() > 0) {
                var arr = new float[250];
                // The array is stored before it is filled; the loop writes into the same array, so
                // the stored one ends up holding 10 in every slot.
                view.Object.TempObject("ecgViewPoints", arr);
                for (int counter = 0; counter < 250; counter++) {
                    arr[counter] = 10;
                }
            }
            // Random starting animation time, so several ECG views do not run in step.
            view.Object.ValueValue("ecg_anim_time", AppUtilities.NextRandomNumber() % 1000);
            // Reuses a previously stored graph when there is one, so calling init again does not
            // create a second layer.
            var graph = view.Object.ObjectValue("ecg_graph") as SketchLayer;
            if (graph == null) {
                graph = new SketchLayer(62, 50, false);
                graph.SetVisible(true);
                graph.SetPenColorFromBytes(Display2.Colors.GetLineColor());
                view.Object.ObjectValue("ecg_graph", graph);
            }
            var node = new UiView(CGRect.Make(0, 0, 62, 50));
            view.AddSubview(node);
            node.SetScaleXValue(0.52f);
            node.SetOpacityValue(0.75f);
            node.ApplyPosition(new CCPoint(37, 17));
            node.SetRotationValue(-1);
            view.AnchorPoint = view.AnchorPoint;
            node.attachment.GetNode().BlendFunc = new CCBlendFunc(1, 769);
        }
        public static void Ecg_toggle(ObjectView view) {
            // Flips the beeping flag on each call and always unhides the named element, even when
            // beeping turns off.
            view.Object.BoolValue("ecg_beeping", !view.Object.Bool("ecg_beeping"));
            view.RoomView.setHidden(ResourceStrings.DecryptResourceString(19494), false);
        }
    }
}
