/*
 * Static per-object animation handlers, each taking an ObjectView and driving its model through
 * named values ("progress", "done_time", "fire", "origopacity") and then refreshing images,
 * sounds, subviews or particle emitters. Toasting is split across calls: Toast and MPC_toast
 * advance or show browning per call, and Poptoaster later reads "done_time" and clears it. The
 * barbecue handlers share emitters through subview lists: Bbqinit and Bbq_smoke_init create them,
 * and Bbq finds them again to toggle fire and smoke together with the "fire" flag. Waterfall
 * flickers a state frame using a countdown kept in the object's values.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using Microsoft.Xna.Framework;
using Nodes;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Pops toast out of a toaster only when something sits in its "toast" or "toast_overlay"
        /// slot and "done_time" is set. Views whose toast finished more than 2.5 s ago are rebuilt
        /// from copies and get two smoke puffs. Both slots are then given fixed target centres and
        /// handed to a short fly-in animation.
        /// </summary>
        public static void Poptoaster(ObjectView toaster)
        {
            var animator = new FlyInAnimator();

            var toast = toaster.Object.GetObjectOn("toast");
            var overlay = toaster.Object.GetObjectOn("toast_overlay");
            if (toast == null && overlay == null)
            {
                return;
            }

            if (toaster.Object.ObjectValue("done_time").GetUnderlying() == null)
            {
                return;
            }

            animator.LeftView = toaster.FindObjectView(toast);
            animator.RightView = toaster.FindObjectView(overlay);

            animator.CenterBounds = toaster.Object.GetObjectOn("pop_anim_container");
            animator.CenterView = toaster.FindObjectView(animator.CenterBounds);

            var donetime =
                toaster.Object.ObjectValue("done_time").GetUnderlying() as DateTime?;

            var timenow = DateTime.UtcNow;

            // Age is measured against UtcNow, e.g. done_time 3 s ago gives 3.0 > 2.5 and takes the
            // copy branch, while 1 s ago skips it.
            var diff = timenow.Subtract(donetime.Value);

            if (diff.TotalSeconds > 2.5)
            {
                if (animator.LeftView != null)
                {
                    // The copy is held under the same key, so the model now points at the new
                    // object; the old view is destroyed only after its opacity is carried over.
                    var toast_copy = toaster.Object.GetObjectOn("toast").Copy();
                    toast_copy.Position_state = animator.LeftView.Object.Position_state;
                    toast_copy.State = animator.LeftView.Object.State;
                    toaster.Object.HoldOn(toast_copy, "toast");
                    toast_copy.Center = animator.LeftView.Object.Center;

                    var toast_view = new ObjectView(toast_copy);
                    toast_view.ApplyPosition(toast_view.Object.Center);
                    toaster.AddSubview(toast_view);
                    toast_view.attachment.SetOpacity(animator.LeftView.attachment.GetOpacity());
                    animator.LeftView.Destroy();
                    animator.LeftView = toast_view;
                }

                if (animator.RightView != null)
                {
                    var overlay_copy = toaster.Object.GetObjectOn("toast_overlay").Copy();
                    overlay_copy.Position_state = animator.RightView.Object.Position_state;
                    overlay_copy.State = animator.RightView.Object.State;
                    toaster.Object.HoldOn(overlay_copy, "toast_overlay");
                    overlay_copy.Center = animator.RightView.Object.Center;

                    var overlay_view = new ObjectView(overlay_copy);
                    overlay_view.ApplyPosition(overlay_view.Object.Center);
                    toaster.AddSubview(overlay_view);
                    overlay_view.attachment.SetOpacity(animator.RightView.attachment.GetOpacity());
                    animator.RightView.Destroy();
                    animator.RightView = overlay_view;
                }

                // Two puffs are made, each with its vertical vector halved.
                var view = CreateSmokePuff(toaster);
                view.Vector_y /= 2;

                view = CreateSmokePuff(toaster);
                view.Vector_y /= 2;
            }

            if (animator.LeftView != null)
            {
                // Fixed target centres for toast and overlay; TiltAndPlace and StartFlyIn run as
                // the 0.12 s linear animation's step and completion.
                animator.LeftView.Object.Center = new CCPoint(26, 7);
            }

            if (animator.RightView != null)
            {
                animator.RightView.Object.Center = new CCPoint(32, 5);
            }

            // Moves the pop container 13 units lower on Y before the animation starts.
            animator.CenterBounds.Center = new CCPoint(animator.CenterBounds.Center.X,
                animator.CenterBounds.Center.Y - 13);

            UiView.AnimateInternal(0.12, 0, AnimationOptions.EaseType.Linear, animator.TiltAndPlace,
                animator.StartFlyIn);

            toaster.Object.ObjectValue("done_time", (object) null);

            if (animator.LeftView != null)
            {
                animator.LeftView.SetUserInteractionEnabled(true);
            }

            if (animator.RightView != null)
            {
                animator.RightView.SetUserInteractionEnabled(true);
            }

            // Clearing state and the "toast_progress" flag resets the toaster image and room flag
            // once the toast has left.
            toaster.Object.State = "";
            toaster.UpdateImage();
            toaster.RoomView.SetFlag("toast_progress", false);

            Bother_dog(toaster);
        }

        /// <summary>
        /// The packet gets position state "0_small" when the current room is named "fridge" or when
        /// its holder is of type "fridge". The image is refreshed on every path.
        /// </summary>
        public static void Bread_packet(ObjectView packet)
        {
            if (packet.RoomView.GetRoom().GetName().IsEqualToString("fridge"))
            {
                packet.Object.Position_state = "0_small";
            }

            if (packet.Object.Held_by == null ||
                !packet.Object.Held_by.IsType("fridge"))
            {
                packet.UpdateImage();
                return;
            }

            packet.Object.Position_state = "0_small";
            packet.UpdateImage();
        }

        /// <summary>
        /// Runs each tick. Cook always runs first. Below progress 50 the overlay is hidden, and
        /// progress rises by 1 per call only when "type" is 300. From 50 on, progress stops rising
        /// and the overlay fades in instead.
        /// </summary>
        public static void Toast(ObjectView bread)
        {
            Cook(bread);

            //PROGRESS HOW BROWN YOUR BREAD GETS
            var prog = bread.Object.Value("progress");
            var overlay = bread.Overlaysprite;

            if (prog >= 50)
            {
                var wasHidden = !overlay.Visible;
                overlay.Visible = true;

                // Only on the call that first reveals the overlay: "burnt" is reset, opacity
                // restarts at 0 and the done sound is set.
                if (wasHidden)
                {
                    bread.Object.BoolValue("burnt", false);
                    overlay.Opacity = 0;
                    bread.ChangeSound("toast_done");
                }

                // Opacity rises by 2 per call and stops at 254, e.g. 0, 2, …, 252, 254, which
                // takes 127 calls.
                if (overlay.Opacity < 254)
                {
                    overlay.Opacity += 2;
                }

                return;
            }

            overlay.Visible = false;

            if (bread.Object.Value("type") != 300)
            {
                return;
            }

            bread.Object.ValueValue("progress", prog + 1);
        }

        /// <summary>
        /// Shows browning through the first subview rather than an overlay sprite. A bread with no
        /// subviews is ignored. Below 50 the subview is kept hidden at opacity 0.
        /// </summary>
        public static void MPC_toast(ObjectView bread)
        {
            var state = new MpcToastAnimationState();

            var val = bread.Object.Value("progress");
            if (bread.GetSubviewList().Count == 0)
            {
                return;
            }

            state.view = bread.GetSubviewList()[0];

            if (val < 50)
            {
                state.view.SetHidden(true);
                state.view.SetOpacityValue(0f);
                return;
            }

            var wasHidden = state.view.GetHidden();
            state.view.SetHidden(false);
            // A subview that was already visible is left alone, so the 3 s fade starts only once,
            // on the call that reveals it.
            if (!wasHidden)
            {
                return;
            }

            state.view.SetOpacityValue(0f);
            UiView.Animate(3d, state.Run);
        }

        /// <summary>
        /// Does nothing while the sound is playing or while the room's "Item" view is open.
        /// Otherwise it plays the sound and sets the item's state to "fire".
        /// </summary>
        public static void Microwave(ObjectView view)
        {
            if(view.SoundPlaying) return;
            
            var item = view.RoomView.FindView("Item");
            if (item.Object.Open)
            {
                return;
            }

            view.PlaySound();
            item.Object.State = "fire";
            item.UpdateImage();
        }

        /// <summary>
        /// Flicker countdown that does nothing when ResourceCache's default count is 0. After a new
        /// frame is picked, progress runs from 5 down to 0 over five calls. The sixth call picks
        /// again, so the frame changes every sixth call.
        /// </summary>
        public static void Waterfall(ObjectView fire)
        {
            if (GameData.ResourceCache.GetDefaultCount() == 0)
            {
                return;
            }

            if (fire.Object.Value("progress") < 1)
            {
                int previous = (int) fire.Object.Value("origopacity");

                int prog;
                // Redraws until the remainder differs from the frame stored in "origopacity", so
                // the same frame never shows twice in a row.
                do
                {
                    prog = Randomness.AppUtilities.NextRandomNumber() % 4;
                } while (prog == previous);

                fire.Object.ValueValue("origopacity", prog);

                fire.Object.ValueValue("progress", 5);

                fire.Object.State = prog.ToString();
                fire.UpdateImage();
                return;
            }

            fire.Object.ValueValue("progress", fire.Object.Value("progress") - 1);
        }

        /// <summary>
        /// Adds a large smoke emitter spanning 2048 by 1768 units from (-1024, -768). It passes 25
        /// when the default count is above 1 and 15 otherwise. Emission starts only if the
        /// "bbq_smoke" object's "fire" flag is true.
        /// </summary>
        public static void Bbq_smoke_init(ObjectView view)
        {
            var particle2 = new ParticleEmitter(CGRect.Make(-1024, -768, 2048, 1768));

            view.AddSubview(particle2);

            if (GameData.ResourceCache.GetDefaultCount() > 1)
            {
                particle2.StartAtParticle(new CCPoint(1024, 768),
                    typeof(SpreadingParticles.SpreadingParticle), 25, 0.01f, null);
            }
            else
            {
                particle2.StartAtParticle(new CCPoint(1024, 768),
                    typeof(SpreadingParticles.SpreadingParticle), 15, 0.01f, null);
            }

            var bbq = view.RoomView.GetRoom().FindObject("bbq_smoke");
            if (bbq.Bool("fire") == false)
            {
                return;
            }
            
            particle2.Start();
        }

        /// <summary>
        /// Reuses an existing ParticleEmitter subview, keeping the last one found, so repeated init
        /// adds no duplicate. A new emitter is sized to the object's width and height. Running
        /// state then follows the "fire" flag.
        /// </summary>
        public static void Bbqinit(ObjectView view)
        {
            ParticleEmitter fire = null;

            foreach (var sprite in view.GetSubviewList())
            {
                if (sprite is ParticleEmitter v)
                {
                    fire = v;
                }
            }

            if (fire == null)
            {
                fire = new ParticleEmitter(CGRect.Make(0, 0, view.Object.Width, view.Object.Height));
                view.AddSubview(fire);
                fire.StartAtParticle(new CCPoint(view.Object.Width / 2, 40),
                    typeof(StreakParticles.StreakParticle), 12, 12, "bbq");
            }

            if (view.Object.Bool("fire") == false)
            {
                fire.Stop();
                return;
            }

            fire.Start();
        }

        /// <summary>
        /// Toggles fire on each call. A stopped emitter is started along with any smoke emitter in
        /// the "bbq_smoke" view, and "fire" is set true. A running one is stopped and "fire" is set
        /// false. Smoke is optional through the null-conditional calls.
        /// </summary>
        public static void Bbq(ObjectView bbq)
        {
            ParticleEmitter fire = null;

            foreach (var sprite in bbq.GetSubviewList())
            {
                if (sprite is ParticleEmitter v)
                {
                    fire = v;
                }
            }

            var component = bbq.RoomView.FindView("bbq_smoke");
            ParticleEmitter smoke = null;

            if (component != null)
                foreach (var sprite in component.GetSubviewList())
                {
                    if (sprite is ParticleEmitter v)
                    {
                        smoke = v;
                    }
                }

            if (fire.Stopped())
            {
                bbq.Object.BoolValue("fire", true);
                fire.Start();
                smoke?.Start();
                return;
            }

            fire.Stop();
            smoke?.Stop();
            bbq.Object.BoolValue("fire", false);
        }

        /// <summary>
        /// Carries the subview into the animation block, so Run sets full opacity as the 3 s
        /// animation's target after opacity was set to 0.
        /// </summary>
        private sealed class MpcToastAnimationState
        {
            public UiView view;

            internal void Run()
            {
                view.SetOpacityValue(1f);
            }
        }
    }
}
