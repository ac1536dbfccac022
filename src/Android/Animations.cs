/*
 * Holds per-frame and setup callbacks for room objects: a scale readout that eases toward the
 * weight resting on it, particle smoke around a beaker, a general smoke emitter, and an ATM
 * counter that hands over a copied card. Each callback takes an ObjectView and keeps its state in
 * the object's named values (Value/ValueValue) and temp objects (TempObject). Setup must run
 * before the matching update: Ps_atm_init stores the label and counter that UpdateAtm reads.
 * Beaker_smoke reads two ParticleEmitter subviews at indexes 0 and 1, which Beaker_create_emitter
 * adds in that order.
 */
using System;
using CocosSharp;
using ExtensionMethods;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Sums an estimated weight for every descendant ObjectView except the scale itself, then
        /// moves the stored reading part of the way toward that sum and updates the labels and the
        /// scale's vertical offset.
        /// </summary>
        public static void Fs_scales(ObjectView scales)
        {
            float displayed = 0;
            foreach (var o in scales.CollectDescendants())
            {
                if ((object)o == scales || !(o is ObjectView))
                    continue;

                ObjectView view = o as ObjectView;
                // Items that are moving, or whose holder is moving, are skipped, so only settled
                // items add weight.
                if (view.Object.Moving || view.Object.Held_by.Moving)
                    continue;

                float value = view.Object.Value("kg");
                // With no "kg" value, weight comes from area: a 100 by 50 object gives 5000 / 5000
                // = 1.
                if (value == 0)
                    value = (view.Object.Width * view.Object.Height) / 5000f;
                // A liquid is scaled by its fill percentage: 2 kg at 40 gives 0.8.
                if (view.Object.IsType("liquid"))
                    value = value * view.Object.Value("percentage") / 100;

                // A state such as "empty2" reads the single digit after "empty" and removes that
                // many quarters: 2 gives value × (4 − 2) / 4, which is half. Level 4 is treated as
                // 3.5, so an eighth of the weight remains instead of zero.
                if (view.Object.State.Length > 5 && view.Object.State.Substring(0, 5).IsEqualToString("empty"))
                {
                    float empty = Convert.ToInt16(view.Object.State.Substring(5, 1));
                    if (empty == 4)
                        empty = 3.5f;
                    value *= (4 - empty) / 4;
                }

                displayed += value;
            }

            float a = scales.Object.Value("displayed");
            // Each call closes 1/20 of the gap, so a reading of 0 facing a total of 10 becomes
            // 0.5, then 0.975, and so on.
            a += (displayed - a) / 20;

            // The smoothed reading is stored so that the next call continues from it.
            scales.Object.ValueValue("displayed", a);

            ScalingLabel label = scales.Object.TempObject("label") as ScalingLabel;
            // If a label is missing, the method returns before the later label and the position
            // update.
            if (label == null)
                return;

            label.SetText(a.ToString("#.##"));

            label = scales.Object.TempObject("label2") as ScalingLabel;
            if (label == null)
                return;

            // The second label shows the same reading multiplied by "label_multiplier".
            label.SetText((a * scales.Object.Value("label_multiplier")).ToString("#.##"));

            // The cap applies only to the position offset; both labels already received the
            // uncapped reading.
            if (a > 7)
                a = 7;

            scales.ApplyPosition(new CCPoint(scales.Object.Center.X, scales.Object.Center.Y + a));
        }

        /// <summary>
        /// Uses the cached "beaker_smoke" object if one exists. Otherwise it builds one from a
        /// property bag in the beaker's room. In both cases it adds the object to that room.
        /// </summary>
        public static void Beaker_smoke_init(ObjectView view)
        {
            DHObject beaker_smoke = ResourceCache.GetCachedObject("beaker_smoke");
            if (beaker_smoke == null)
            {
                Dictionaries.PropertyBag config = new Dictionaries.PropertyBag();
                config.SetObjectForKey("beaker_smoke", "name");
                config.SetObjectForKey("beaker_smoke", "id");
                config.SetObjectForKey("Beaker_smoke_ani", "animation");
                config.SetObjectForKey("on", "state");
                config.SetValueForKey(GameItems.ValueFactory.FromLong(0L), "x");
                config.SetValueForKey(GameItems.ValueFactory.FromLong(0L), "y");
                config.SetValueForKey(GameItems.ValueFactory.FromLong(1L), "w");
                config.SetValueForKey(GameItems.ValueFactory.FromLong(1L), "h");
                config.SetValueForKey(GameItems.ValueFactory.FromLong(999L), "z");
                config.SetValueForKey(GameItems.ValueFactory.FromLong(1L), "action");

                beaker_smoke = new DHObject(config, view.Object.Room);
            }

            view.Object.Room.AddObject(beaker_smoke);

            // Calls JumpToLastFrame on the room view after the object has been added.
            view.RoomView.JumpToLastFrame();
        }

        /// <summary>
        /// Adds two emitters covering the same large rectangle: a trail emitter at index 0 and a
        /// singleton emitter at index 1. When ResourceCache.GetDefaultCount() exceeds 1, each uses
        /// the first set of start arguments.
        /// </summary>
        public static void Beaker_create_emitter(ObjectView view)
        {
            ParticleEmitter emitter = new ParticleEmitter(CGRect.Make(-500, -500, 2048, 1536));
            view.AddSubview(emitter);

            if (ResourceCache.GetDefaultCount() > 1)
            {
                emitter.StartAtParticle(new CCPoint(1024, 768), typeof(TrailParticles.TrailFadeParticle), 55, 0.1f, null);
            }
            else
            {
                emitter.StartAtParticle(new CCPoint(1024, 768), typeof(TrailParticles.TrailFadeParticle), 25, 0.08f, null);
            }

            // The emitter is stopped right after setup; Beaker_smoke starts and stops it later.
            emitter.Stop();

            emitter = new ParticleEmitter(CGRect.Make(-500, -500, 2048, 1536));
            view.AddSubview(emitter);

            if (ResourceCache.GetDefaultCount() > 1)
            {
                emitter.StartAtParticle(new CCPoint(1024, 768), typeof(SingletonParticles.SingletonFadeParticle), 55, 0.1f, null);
            }
            else
            {
                emitter.StartAtParticle(new CCPoint(1024, 768), typeof(SingletonParticles.SingletonFadeParticle), 25, 0f, null);
            }

            emitter.Stop();
        }

        /// <summary>
        /// Runs each frame and drives the two emitters from flags on the cached "beaker" object. It
        /// returns at once if no such object is cached.
        /// </summary>
        public static void Beaker_smoke(ObjectView view)
        {
            DHObject beaker2 = ResourceCache.GetCachedObject("beaker");
            if (beaker2 == null)
                return;

            ParticleEmitter emitter = view.GetSubviewList()[0] as ParticleEmitter;
            ParticleEmitter emitter2 = view.GetSubviewList()[1] as ParticleEmitter;

            // Once the beaker is in another room, both emitters stop. The view is destroyed only
            // after neither emitter has live particles left, so existing smoke is allowed to
            // finish first.
            if (view.Object.Room != beaker2.Room)
            {
                emitter.Stop();
                emitter2.Stop();

                if (emitter.attachment.GetParticles().Count != 0)
                    return;
                if (emitter2.attachment.GetParticles().Count != 0)
                    return;

                view.Destroy();
                return;
            }

            // Emitter 0 follows the "baking" flag; emitter 1 follows "in_air".
            if (beaker2.Bool("baking"))
                emitter.Start();
            else
                emitter.Stop();

            ObjectView beaker = view.RoomView.FindObjectView("beaker");

            // The beaker's position is converted from its superview's coordinates into the
            // emitter's coordinates, so the smoke source tracks the beaker.
            CCPoint source = emitter.ConvertPointFromView(beaker.GetPositionValue(), beaker.GetSuperview());
            emitter.Source(source);

            if (beaker2.Bool("in_air"))
                emitter2.Start();
            else
                emitter2.Stop();

            source = emitter2.ConvertPointFromView(beaker.GetPositionValue(), beaker.GetSuperview());
            emitter2.Source(source);
        }

        public static void Smoke_init(ObjectView view)
        {
            // Creates one emitter and starts it straight away. When GetDefaultCount() exceeds 1,
            // it also advances the emitter by 500 frames.
            ParticleEmitter emitter = new ParticleEmitter(CGRect.Make(-1024, -768, 2048, 1768));
            view.AddSubview(emitter);

            emitter.StartAtParticle(new CCPoint(1024, 768), typeof(FadingParticles.FadingParticle), 55, 0.04f, null);

            emitter.Start();

            if (ResourceCache.GetDefaultCount() > 1)
                emitter.JumpFrames(500);
        }

        /// <summary>
        /// Builds the ATM's text label, resets the "value" counter to 0 and stores the label under
        /// "label" for UpdateAtm to use.
        /// </summary>
        public static void Ps_atm_init(ObjectView atm)
        {
            ScalingLabel label = new ScalingLabel(CGRect.Make(28, 65, 30, 12));
            label.SetWordWrap(false);
            label.SetFont(FontSpecs.FontSpec.Create("font.ttf", 11));
            label.SetTextColor(Display2.Colors.Gray());
            label.SetBorderColor(Display2.Colors.Transparent());
            label.SetTextAlignment(CCTextAlignment.Center);
            label.SetText("245 €");
            atm.AddSubview(label);

            atm.Object.ValueValue("value", 0);
            atm.Object.TempObject("label", label);
        }

        public static void UpdateAtm(ObjectView atm)
        {
            AtmAnimationState state = new AtmAnimationState();
            // While the ATM sound is playing, the call does nothing.
            if (atm.SoundPlaying)
                return;

            int value = (int)atm.Object.Value("value");
            state.Player = atm.Object.TempObject("label") as ScalingLabel;
            if (state.Player == null)
                return;

            // Starting from 0, calls one to five raise the counter to 1–5 and show "1Q" through
            // "VIS". The sixth call sees 5, clears the label, resets the counter and plays the
            // sound.
            if (value >= 5)
            {
                state.Player.SetText("");
                atm.Object.ValueValue("value", 0);
                atm.PlaySound();
                atm.RoomView.SetBool("atm_busy", false);

                // Copies the first object held under "get_atm_card", wraps the copy in a new view
                // and adds it to the room so it can be held in the "wallet" slot.
                var holding = atm.Object.Holding.ObjectsForKey("get_atm_card") as Collections2.ObjectList;
                state.Frame = ((DHObject)holding[0]).Copy();
                state.Target = new ObjectView(state.Frame);
                atm.RoomView.AddObjectView(state.Target);

                state.Target.ApplyPosition(new CCPoint(140, 400));

                atm.Hold(state.Target, "wallet");

                state.Frame.Position_state = "holding";
                state.Target.UpdateImage();
                state.Frame.Center = new CCPoint(90, 64);
                state.Target.StopMoveAnimation();
                state.Target.ApplyPosition(state.Frame.Center);
                state.Target.SetUserInteractionEnabled(false);

                // The state object carries the copied frame and its view to the CenterTarget and
                // PlayOnFinish callbacks.
                Nodes.UiView.AnimateInternal(1, 2.1, AnimationOptions.EaseType.CurveLinear | AnimationOptions.EaseType.AllowUserInteraction, state.CenterTarget, state.PlayOnFinish);
            }
            else
            {
                value++;
                atm.Object.ValueValue("value", value);
                // "atm_busy" is cleared on both branches, after each step and after the card is
                // handed over.
                atm.RoomView.SetBool("atm_busy", false);

                if (value == 1)
                    state.Player.SetText("1Q");
                else if (value == 2)
                    state.Player.SetText("2Q");
                else if (value == 3)
                    state.Player.SetText("3Q");
                else if (value == 4)
                    state.Player.SetText("4Q");
                else if (value == 5)
                    state.Player.SetText("VIS");
            }
        }
    }
}
