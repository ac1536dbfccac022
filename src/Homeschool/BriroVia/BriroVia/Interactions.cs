/*
 * Static interaction handlers decide whether one object view dropped or hovered on another takes
 * effect, and if so they change position state, scale, opacity, holding and particle effects. Each
 * returns false, usually before changing anything, when the case doesn't apply (wrong type, point
 * outside a rect, already held) and true once it has acted; the *_stop handlers undo their start
 * counterpart. The watering-can pair shares a "watered" flag on the cup's object: pouring sets it
 * so the tilt animation runs once, and stopping clears it on the object the can is interacting
 * with. Two nested action classes carry the values the animation callbacks read later.
 */
using System;
using CocosSharp;
using ExtensionMethods;

using Nodes;
using Randomness;
using Localization;

namespace BriroVia
{
    partial class Interactions
    {
        //These interactions pour the wateringcan out onto the doll/plant/whatever
        public static bool Wateringcanpour(ObjectView Object, ObjectView subject)
        {
            // The action object keeps the can, cup, emitter and spout point so the tilt and finish
            // callbacks can use them after this method has returned.
            ParticlePourAction pour = new ParticlePourAction();
            pour.Target = Object;
            pour.Cup = subject;
            // The can counts as pouring clockwise only when its position state is "start"; that
            // one flag picks both the spout offset and the sign of the tilt.
            pour.Clockwise = pour.Target.Object.Position_state.IsEqualToString("start");

            // The spout is 63 points left of the can when counter-clockwise and 28 points right
            // otherwise, both 10 points up, converted from the can's superview into cup
            // coordinates; a can at (200,300) pouring counter-clockwise gives (137,310) before
            // conversion.
            if (!pour.Clockwise)
                pour.EmitPoint = pour.Target.GetSuperview().ConvertPointBetweenViews(new CCPoint(pour.Target.GetPositionValue().X - 63, pour.Target.GetPositionValue().Y + 10), pour.Cup);
            else
                pour.EmitPoint = pour.Target.GetSuperview().ConvertPointBetweenViews(new CCPoint(pour.Target.GetPositionValue().X + 28, pour.Target.GetPositionValue().Y + 10), pour.Cup);

            // Nothing pours unless the spout point lies inside the cup's content rect.
            if (!CGRect.ContainsPoint(pour.Cup.GetContentRect(), pour.EmitPoint)) return false;

            pour.Emitter = null;
            pour.Source = pour.Cup;

            if (pour.Source == null) return false;

            // If several subviews are emitters, the last one in the list is used.
            foreach (UiView i in pour.Source.GetSubviewList())
                if (i is ParticleEmitter)
                    pour.Emitter = (ParticleEmitter)i;

            if (pour.Emitter == null) return false;

            // The flag makes the 0.3 second tilt run only on the first pour into a cup; the
            // emitter is started by FinishPour when that tilt ends.
            if (!pour.Source.Object.Bool("watered"))
            {
                UiView.AnimateInternal(0.3, 0, AnimationOptions.EaseType.EaseOut, pour.TiltByDirection, pour.FinishPour);

                pour.Source.Object.BoolValue("watered", true);
            }

            // This runs on every successful call, so the stream's source follows the spout as the
            // can moves.
            pour.Emitter.Source(pour.EmitPoint);

            return true;
        }

        public static void Wateringcanpour_stop(ObjectView Object)
        {
            ViewRefreshAction refresh = new ViewRefreshAction();
            refresh.Target = Object;
            // Stores 50 on the can's object under a resource-string key before the can eases back
            // upright.
            refresh.Target.Object.ValueValue(ResourceStrings.DecryptResourceString(29540), 50);

            UiView.AnimateInternal(0.3, 0, AnimationOptions.EaseType.EaseOut, refresh.RefreshTarget, null);

            ParticleEmitter pe = null;

            ObjectView wcint_test_obj = refresh.Target.InteractingWith;

            // Without a cup to interact with, the upright animation still runs but the flag and
            // emitter are left as they are.
            if (wcint_test_obj == null) return;

            foreach (UiView i in wcint_test_obj.GetSubviewList())
                if (i is ParticleEmitter)
                    pe = (ParticleEmitter)i;

            // The flag is cleared even when no emitter is found.
            wcint_test_obj.Object.BoolValue("watered", false); //reset the flag for the next wateringcan

            if (pe != null)
            {
                pe.Stop();
            }
        }

        //Inteactions for ambulance person and sleep crib
        public static bool Sleep_hover_crib(ObjectView Object, ObjectView subject)
        {
            // Only the paramedic person type can use the crib; anyone else is rejected before any
            // state changes.
            if (!Object.Object.PersonType.IsEqualToString("ambulance_paramedic")) return false;

            return Sleep_hover(Object, subject);
        }
        public static bool Sleep_hover(ObjectView obview, ObjectView subject)
        {
            if (obview.Object.Held) return false;

            // A held object never sleeps; its position must lie inside the subject's frame after
            // the room view converts that frame into the subject's superview.
            if (!CGRect.ContainsPoint(subject.RoomView.ConvertRectToView(subject.GetFrameRect(), subject.GetSuperview()), obview.GetPositionValue())) return false;

            // Setting the drop state as well keeps "sleeping" after release; the subviews hidden
            // here are shown again by Sleep_hover_stop.
            obview.Object.Position_state = "sleeping";
            obview.Object.Drop_position_state = "sleeping";

            foreach (UiView u in obview.GetSubviewList())
                u.SetOpacityValue(0);

            return true;
        }

        public static bool Sleep_hover_crib_stop(ObjectView Object)
        {
            return Sleep_hover_stop(Object);
        }

        public static bool Sleep_hover_stop(ObjectView obview) //Inteactions for ambulance person and sleep crib
        {
            // Sleep is undone only while the object is moving; the drop state is emptied so a
            // later drop doesn't bring back "sleeping".
            if (!obview.Object.Moving) return false;

            obview.Object.Position_state = "awake";
            obview.Object.Drop_position_state = "";

            foreach (UiView u in obview.GetSubviewList())
                u.SetOpacityValue(1);

            return true;
        }

        //Person pushing the ambulance - flips there, scales back when released
        public static bool Ambulance_hover(ObjectView obview, ObjectView subject)
        {
            if (obview.Object.Held) return false;

            // The person's position is converted into the ambulance's coordinates before testing
            // against its content rect.
            if (!CGRect.ContainsPoint(subject.GetContentRect(), subject.ConvertPointFromView(obview.GetPositionValue(), obview.GetSuperview()))) return false;

            if(obview.Object.IsType("carryable")) return false;

            DHObject subject_holder = subject.Object.Held_by;

            // The person is mirrored to face left, keeping the scale's size, unless the
            // ambulance's holder has a resource-keyed flag set.
            if (!subject_holder.Bool(ResourceStrings.DecryptResourceString(13322)))
                obview.ScaleX = -Math.Abs(obview.ScaleX);

            obview.Object.Position_state = "sleeping";
            obview.Object.Drop_position_state = "sleeping";

            foreach (UiView u in obview.GetSubviewList())
                u.SetOpacityValue(0);

            return true;
        }

        public static bool Ambulance_hover_stop(ObjectView obview)
        {
            if (obview.Object.Held) return false;

            // Scale is set to 1 outright, so any earlier horizontal scale size is not restored.
            obview.SetScaleXValue(1);

            obview.Object.Position_state = "awake";
            obview.Object.Drop_position_state = "";

            foreach (UiView u in obview.GetSubviewList())
                u.SetOpacityValue(1);

            return true;
        }

        //Interactions for doll and hospital bed
        public static bool Lie_in_ambulance(ObjectView person, ObjectView bed)
        {
            if (!CGRect.ContainsPoint(bed.GetContentRect(), bed.ConvertPointFromView(person.GetPositionValue(), person.GetSuperview()))) return false;

            if (person.Object.IsType("carryable")) return false;

            GameItems.ValueFactory objs_arr = bed.Object.GetObjectsOn("pushable");
            Collections2.ObjectList objs = objs_arr as Collections2.ObjectList;

            // The bed holds one person in its "pushable" slot; the first one found is dropped,
            // centred at x = 500 plus the random number modulo 200 with its bottom at y = 720, and
            // its subviews shown again.
            if (objs != null && objs.Count > 0) //already holding someone - move them off
            {
                DHObject den = objs[0] as DHObject;

                ObjectView d = bed.FindObjectView(den);
                bed.Drop(d);
                den.Center = new CCPoint(500 + AppUtilities.NextRandomNumber() % 200, 720 - den.Height / 2);
                d.ApplyPosition(den.Center);

                foreach (UiView u in d.GetSubviewList())
                    u.SetOpacityValue(1);
            }

            bed.Hold(person,"pushable");
            person.Object.Position_state = "lying_on_ambulance";
            person.Object.Drop_position_state = "";

            // A paramedic's state is replaced by "lying_down_xray" before the image update; for a
            // 60 by 100 person the centre is (18,55), other people get (-2,70).
            if (person.Object.PersonType.IsEqualToString("ambulance_paramedic"))
            {
                person.Object.Position_state = "lying_down_xray";
                person.UpdateImage();
                person.Object.Center = new CCPoint(person.Object.Width / 2 - 12, 105 - person.Object.Height / 2);
            }
            else
            {
                person.UpdateImage();
                person.Object.Center = new CCPoint(person.Object.Width / 2 - 32, 120 - person.Object.Height / 2);
            }

            person.ApplyPosition(person.Object.Center);

            person.SetScaleXValue(1);

            foreach (UiView u in person.GetSubviewList())
                u.SetOpacityValue(0);

            // Layer 10 is set on the person's attachment after holding and positioning.
            person.attachment.SetLayer(10);

            return true;
        }

        //Interactions for return umbrella to holder
        public static bool Return_umbrella(ObjectView umbrella, ObjectView holder)
        {
            if (!umbrella.Object.IsType("umbrella")) return false;

            // The umbrella is taken back only when its Y position is not greater than the
            // holder's.
            if (umbrella.GetPositionValue().Y > holder.GetPositionValue().Y) return false;

            holder.Hold(umbrella,"returned");

            return true;
        }
        public static bool Lie_on_xray_bed(ObjectView person, ObjectView subject)
        {
            if (person.Object.IsType("carryable")) return false;

            // Here the person's position is tested against the subject's frame without conversion.
            if (!CGRect.ContainsPoint(subject.GetFrameRect(), person.GetPositionValue())) return false;

            // The bed that holds the person is looked up by a resource-keyed name in the room, not
            // taken from the subject.
            ObjectView bed = subject.RoomView.FindView(ResourceStrings.DecryptResourceString(25840));

            GameItems.ValueFactory objs_arr = bed.Object.GetObjectsOn("pushable");
            Collections2.ObjectList objs = objs_arr as Collections2.ObjectList;

            if (objs != null && objs.Count > 0) //already holding someone - move them off
            {
                DHObject den = objs[0] as DHObject;

                ObjectView d = bed.FindObjectView(den);
                bed.Drop(d);
                den.Center = new CCPoint(500 + AppUtilities.NextRandomNumber() % 200, 720 - den.Height / 2);
                d.ApplyPosition(den.Center);
                foreach (UiView i in d.GetSubviewList())
                    i.SetOpacityValue(1);
            }

            bed.Hold(person,"pushable");
            person.Object.Drop_position_state = "";

            if (person.Object.PersonType.IsEqualToString("ambulance_paramedic"))
            {
                person.Object.Position_state = "lying_down_xray";
                person.UpdateImage();
                // With bed height 200 and a 60 by 100 paramedic the centre is (110,125); another
                // person of that size gets (52,150).
                person.Object.Center = new CCPoint(person.Object.Width / 2 + 80, bed.Object.Height - person.Object.Height / 2 - 25);
            }
            else
            {
                person.Object.Position_state = "lying_on_ambulance";
                person.UpdateImage();
                person.Object.Center = new CCPoint(person.Object.Width / 2 + 22, bed.Object.Height - person.Object.Height / 2);
            }

            // Any running move animation is stopped before the final position is applied.
            person.StopMoveAnimation();
            person.ApplyPosition(person.Object.Center);

            foreach (UiView u in person.GetSubviewList())
                u.SetOpacityValue(0);

            person.attachment.SetLayer(10);

            return true;
        }

        //Sleep interactions

        public static bool No_sleep_test(DHObject Object, DHObject subject)
        {
            // Only objects not in the "sleeping" state pass this test.
            if (Object.Position_state.IsEqualToString("sleeping")) return false;

            return true;
        }
        public static bool No_sleep(ObjectView Object, ObjectView subject)
        {
            // Always succeeds, with no changes to either view.
            return true;
        }

        public static bool Sleep_only_test(DHObject Object, DHObject subject)
        {
            // Passes only for clock-type objects whose position state is not empty.
            if (!Object.IsType("clock"))
                return false;
            if (!Object.Position_state.IsEqualToString(""))
                return true;
            return false;
        }
        public static bool Sleep_only(ObjectView Object, ObjectView subject)
        {
            return Sleep(Object, subject);
        }

        /// <summary>The watering can tips towards the side it pours on; the water comes out at the spout.</summary>
        private sealed class ParticlePourAction
        {
            /// <summary>
            /// Target is the can, Cup the receiving view, Source is set to the cup, and Emitter is
            /// taken from the cup's subviews.
            /// </summary>
            public ObjectView Target;
            public ObjectView Cup;
            public ObjectView Source;
            public ParticleEmitter Emitter;
            public CCPoint EmitPoint;
            public bool Clockwise;

            internal void TiltByDirection()
            {
                // Tilts to +45 when clockwise and -45 otherwise; the 0.3 second animation eases
                // into this rotation.
                Target.SetRotationValue(Clockwise ? 45f : -45f);
            }

            internal void FinishPour(bool f)
            {
                // Runs when the tilt animation completes, starting the emitter found by
                // Wateringcanpour.
                Emitter.Start();
            }
        }

        /// <summary>The watering can stands up again.</summary>
        private sealed class ViewRefreshAction
        {
            public ObjectView Target;

            internal void RefreshTarget()
            {
                // Rotation returns to 0 and the image is refreshed to match the can's current
                // state.
                Target.SetRotationValue(0f);
                Target.UpdateImage();
            }
        }
    }
}
