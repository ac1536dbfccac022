/*
 * Per-frame and setup routines drive animated scene objects: a spinning globe, a darkening
 * classroom, a set of blinds, and particle effects for a fish tank, a shower and a drip. The globe
 * routines keep position and speed in the object's named values, wrap the position within a third
 * of the Base view's width and set the spin sound's volume from speed. Classroom darkness takes
 * its opacity from the heights of two other views in the same room, and Init_blinds moves one of
 * those views into the blinds view and adds eleven copies that Blinds then spaces out. The
 * particle routines attach a ParticleEmitter subview and choose particle settings by whether
 * ResourceCache.GetDefaultCount() is zero.
 */
using System;
using System.Linq;
using CocosSharp;
using App.Animation;
using App.Drops;
using App.Shrink;
using DustParticles;
using Localization;
using Nodes;

namespace BriroVia
{
    internal partial class Animations
    {
        public static void MPC_globe(ObjectView objectView)
        {
            var containres = objectView.GetSubviewList();
            // Fewer than three subviews is taken to mean the globe is not built yet, so Globe_init
            // runs before the stored position is applied.
            if (containres.Count < 3)
            {
                Globe_init(objectView);
            }

            var obj = objectView.Object;
            float displacement = obj.Value("position_x");
            ObjectView objview = (ObjectView)obj.TempObject("Base");
            // Wraps the offset into one third of the Base object's width, and C# % keeps the sign:
            // with width 300, a displacement of 250 becomes 50 and -250 becomes -50.
            displacement %= objview.Object.Width / 3f;
            objview.ApplyPosition(new CCPoint(displacement, objview.GetPositionValue().Y));
            var sound = objectView.BackgroundSound;
            if (sound == null)
            {
                sound = objectView.PlayBackgroundSound("Sounds/globe_spin.mp3");
            }
            float speed = obj.Value("speed_displacement");
            // Volume grows linearly with absolute speed, so a speed of 5 or -5 gives 0.5.
            sound.SetVolume((float)Math.Abs(speed) / 10f);
        }

        public static void Globe(ObjectView objectView)
        {
            // Measures frame time in steps of 0.02 s so the decay below does not depend on frame
            // rate. A 0.04 s frame gives delta 2.
            var delta = AnimationQueue.GetDeltaTime() / 0.02;
            var obj = objectView.Object;
            float displacement = obj.Value("position_x");
            ObjectView objview = (ObjectView)obj.TempObject("Base");
            float speedDisplacement = obj.Value("speed_displacement");

            // Speed loses 5% per 0.02 s step. With delta 2, a speed of 10 becomes 10 × 0.9025 =
            // 9.025.
            speedDisplacement *= (float)Math.Pow(0.95, delta);

            // Inside ±0.01 the globe counts as stopped. If a spin sound exists, it is muted and
            // the method returns before storing the speed or moving. Without a sound, speed snaps
            // to zero and the update goes on.
            if (speedDisplacement > -0.01 && speedDisplacement < 0.01)
            {
                var idleSound = objectView.BackgroundSound;
                if (idleSound != null)
                {
                    idleSound.SetVolume(0f);
                    return;
                }
                speedDisplacement = 0f;
            }

            // The decayed speed is stored so the next frame continues from it.
            obj.ValueValue("speed_displacement", speedDisplacement);

            displacement += speedDisplacement;
            // Same signed wrap as in MPC_globe, after adding this frame's speed.
            displacement %= objview.Object.Width / 3f;
            objview.ApplyPosition(new CCPoint(displacement, objview.GetPositionValue().Y));
            obj.ValueValue("position_x", displacement);

            var sound = objectView.BackgroundSound;
            if (sound == null)
                sound = objectView.PlayBackgroundSound("Sounds/globe_spin.mp3");

            sound.SetVolume((float)Math.Abs(speedDisplacement) / 10f);
        }

        public static void MPC_classroom_darkness(ObjectView objectView)
        {
            Do_light_source(objectView);
        }

        public static void Classroom_darkness(ObjectView view)
        {
            int offset = 20;

            ObjectView obj = view.RoomView.FindView("VoidBlack");
            if (obj == null)
                return;
            ObjectView wall = view.RoomView.FindView("StartCloseUp_fakewall");
            if (wall == null)
                return;
            // Each view's Y minus 20 is divided by its superview's content height minus 20. For
            // example, Y 120 in a 220-high superview gives 100/200 = 0.5. The two fractions are
            // then averaged into the opacity.
            float value = (obj.GetPositionValue().Y - offset) / (obj.GetSuperview().GetContentRect().Size.Height - offset);
            value = (value + (wall.GetPositionValue().Y - offset) / (wall.GetSuperview().GetContentRect().Size.Height - offset)) / 2;
            // Opacity is written only when it changes.
            if (value != view.GetOpacityValue())
            {
                view.SetOpacityValue(value);
            }
            Do_light_source(view);
        }

        public static void Init_blinds(ObjectView view)
        {
            var down = false;
            var id = "VoidBlack";
            var left = 20;
            // A name matching this resource string marks the lower blinds, which use the fake wall
            // view instead and are mirrored horizontally.
            if (ExtensionMethods.MyExtensions.IsEqualToString(view.Object.Name, ResourceStrings.DecryptResourceString(14618)))
            {
                down = true;
                id = "StartCloseUp_fakewall";
            }

            var blindsobj = view.RoomView.FindView(id);
            // If the source view is missing or already held, only the layout pass runs and no
            // copies are added.
            if (blindsobj == null || blindsobj.Object.IsHeld)
            {
                Blinds(view);
                return;
            }

            // The view is reparented only when it is not already inside an ObjectView, so repeated
            // calls do not move it again.
            if (!(blindsobj.GetSuperview() is ObjectView))
            {
                view.Object.HoldOn(blindsobj.Object, "UpperBlind");
                view.AddSubview(blindsobj);

                if (blindsobj.Object.Center.X != view.GetContentRect().Size.Width / 2f)
                {
                    // The vertical start comes from a named value, and zero falls back to 20.
                    int top = (int)view.Object.Value(ResourceStrings.DecryptResourceString(14660));
                    if (top == 0)
                        top = left;
                    blindsobj.Object.Center = new CCPoint(view.GetContentRect().Size.Width / 2f, top);
                }
                blindsobj.ApplyPosition(blindsobj.Object.Center);

                if (down)
                    blindsobj.ScaleX = -1;
            }
            // Index 0 marks this view as the one Blinds uses as the reference. The copies get
            // index 2 until Blinds renumbers them.
            blindsobj.attachment.SetIndex(0);

            // Eleven copies of the source object, each held under "UpperBlind" and added as
            // subviews.
            for (int i = 0; i < 11; i++)
            {
                var blinds = new ObjectView(blindsobj.Object.Copy());
                view.Object.HoldOn(blinds.Object, "UpperBlind");
                view.AddSubview(blinds);

                if (down)
                    blinds.ScaleX = -1;

                blinds.attachment.SetIndex(2);
            }

            Blinds(view);
        }



        public static void Blinds(ObjectView blinds)
        {
            ObjectView down = null;
            // Counts the subviews other than the reference one. This is the divisor for spacing
            // them.
            var count = (uint)blinds.GetSubviewList().Count - 1;

            foreach (var blind in blinds.GetSubviewList())
            {
                ObjectView view = (ObjectView)blind;
                if (view.attachment.GetIndex() == 0)
                    down = view;
            }

            if (down == null)
                return;
            // Vertical scale goes from 0.5 to 1 as the reference blind's Y goes from 0 to the
            // blinds object's height. A Y at half height gives 0.75.
            float scaleX = (down.GetPositionValue().Y / blinds.Object.Height) / 2 + 0.5f;
            uint left = 0;
            foreach (var item in blinds.GetSubviewList())
            {
                ObjectView p = (ObjectView)item;
                if (p == down)
                {
                    p.ApplyPosition(new CCPoint(blinds.GetContentRect().Size.Width / 2, p.GetPositionValue().Y));
                    // Center is copied from the applied position so the object keeps the layout.
                    p.Object.Center = p.GetPositionValue();
                }
                else
                {
                    // The other blinds are spread evenly from 0 up to the reference Y. With 11
                    // others and Y 220, they sit at 0, 20, 40 … 200, and their indices run 100, 99
                    // … 90.
                    p.ApplyPosition(new CCPoint(blinds.GetContentRect().Size.Width / 2, down.GetPositionValue().Y / (float)count * left));
                    p.Object.Center = p.GetPositionValue();
                    p.attachment.SetIndex(100 - (int)left);
                    left++;
                }
                p.ScaleY = scaleX;
            }
        }

        public static void TankFish(UiView view)
        {
            // An existing subview means the emitter was already added, so repeat calls do nothing.
            if (view.GetSubviewList().Count > 0)
            {
                return;
            }
            ParticleEmitter p = new ParticleEmitter(CGRect.Make(0, 0, 110, 50));

            view.AddSubview(p);

            // A zero default count gives 4 particles instead of 7.
            if (ResourceCache.GetDefaultCount() == 0)
            {
                p.StartAtParticle(new CCPoint(0, 15), typeof(DustParticle), 4, 10, null, (ObjectView)view);
            }
            else
            {
                p.StartAtParticle(new CCPoint(0, 15), typeof(DustParticle), 7, 10, null, (ObjectView)view);
            }

            p.Start();

            // Skips the new emitter ahead 50 frames right after starting it.
            p.JumpFrames(50);
        }

        public static void TankBubbles(UiView view)
        {
            // Bubbles are skipped entirely when the default count is zero.
            if (ResourceCache.GetDefaultCount() == 0)
            {
                return;
            }

            if(view.GetSubviewList().Count > 0)
            {
                return;
            }

            ParticleEmitter p = new ParticleEmitter(CGRect.Make(0, 0, 140, 100));

            view.AddSubview(p);
           
            p.StartAtParticle(new CCPoint(0, 75), typeof(ShrinkingParticle), 40, 1, null);

            p.Start();

            p.JumpFrames(50);
        }

        public static void Showerinit(ObjectView view)
        {
            ObjectView shower = view;
            ParticleEmitter p = null;

            // Reuses the first ParticleEmitter subview, if one exists.
            foreach(var item in shower.GetSubviewList())
            {
                if (item is ParticleEmitter)
                {
                    p = (ParticleEmitter)item;
                    break;
                }
            }

            // When "idle" is false, any existing emitter is stopped and no new one is created.
            if(shower.Object.Bool("idle") == false)
            {
                if(p != null)
                    p.Stop();
                return;
            }

            if(p == null)
            {
                // The emitter rectangle starts left of and below the shower's origin, so droplets
                // can fall outside its bounds.
                p = new ParticleEmitter(CGRect.Make(-90, -166, 250, 260));
                shower.AddSubview(p);
            }
            // Uses 10 particles with 0.5 when the default count is zero, and 60 with 3 otherwise.
            if (ResourceCache.GetDefaultCount() == 0)
            {
                p.StartAtParticle(new CCPoint(10, 10), typeof(ParticleView), 10, 0.5f, "particle_droplet");
            }
            else
            {
                p.StartAtParticle(new CCPoint(10, 10), typeof(ParticleView), 60, 3f, "particle_droplet");
            }

            p.Start();
        }



        /// <summary>
        /// Оживление операции "Drip"
        /// </summary>
        public static void Drip(ObjectView view)
        {
            ParticleEmitter p = null;
            foreach(var item in view.GetSubviewList())
            {
                if (item is ParticleEmitter)
                {
                    p = (ParticleEmitter)item;
                    break;
                }
            }
            // A new emitter covers the object's full width and height. An existing one is
            // restarted with the same settings.
            if (p == null)
            {
                p = new ParticleEmitter(CGRect.Make(0, 0, view.Object.Width, view.Object.Height));
                view.AddSubview(p);
                p.StartAtParticle(new CCPoint(0, 0), typeof(DropParticle), 10, 0.1f, null, view);
            }
            else
            {
                p.StartAtParticle(new CCPoint(0, 0), typeof(DropParticle), 10, 0.1f, null, view);
            }

            p.Start();
        }

    }
}
