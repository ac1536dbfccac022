/*
 * Per-object animation callbacks, each taking an ObjectView and working on its view and on the
 * named objects, flags and values its room holds. Swing steps a damped pendulum from values stored
 * on the object, and plays a sound at each turn. Shower turns the "kran" and "init" emitters on or
 * off together and mirrors this in the "kran" object's "Status". Wet and Steam_init read that same
 * "Status", so those effects follow the tap's state.
 */
using CocosSharp;
using Box2D.XNA;
using System;
using ExtensionMethods;
using App.Animation;
using Nodes;
using Randomness;
using GrowingParticles;

namespace BriroVia
{
    partial class Animations
    {
        public static void Swing(ObjectView objectView)
        {
            var ball = objectView.FindObjectView(objectView.Object.GetObjectOn("hukVue"));
            if (ball != null && !ball.Object.Moving)
            {
                // Views taller than 200 get draw order 1 and smaller ones 400000, and only while
                // the attached object is still.
                if (ball.GetFrameRect().Size.Height > 200)
                    ball.attachment.SetDrawOrder(1);
                else
                    ball.attachment.SetDrawOrder(400000);
            }

            // Converts frame time into whole 0.02-second steps, e.g. 0.033 s gives 1.65, rounded
            // to 2, which scales both updates below.
            double dt = Math.Round(AnimationQueue.GetDeltaTime() / 0.02);

            DHObject data = objectView.Object;
            if (data.Moving)
                return;

            double g = 9.8;
            double r = 5000;
            double T = 0.004;
            double ang = data.Value("kRotation");
            double vit = data.Value("Ugol");
            double prevAcc = data.Value("kAcceleration");

            // Damping is turned off near rest, so a tiny swing keeps going instead of dying out.
            if (Math.Abs(ang) < 0.01)
                T = 0;
            // A random nudge is applied to an almost still pendulum when the number modulo 10 is
            // above 6.
            if (Math.Abs(vit) < 0.002 && AppUtilities.NextRandomNumber() % 10 > 6)
                vit -= 0.0004;

            // The offset is clamped to [-1, 1], so its arctangent tilts the rest angle by at most
            // about 0.785 rad (45 degrees).
            double k1 = ResourceCache.GetShared().GetOffsetY();
            if (k1 > 1)
                k1 = 1;
            if (k1 < -1)
                k1 = -1;
            double k = Math.Atan(k1);

            // Pendulum equation with gravity term g/r and velocity damping T; velocity is updated
            // first and the new velocity moves the angle.
            double acc = -(g / r * Math.Sin(ang + k)) - T * vit;
            vit += acc * dt;
            ang += vit * dt;
            data.ValueValue("kRotation", ang);
            data.ValueValue("Ugol", vit);
            data.ValueValue("kAcceleration", acc);

            // The bottom-centre anchor, with the position at the centre's Y less half the height,
            // makes the view rotate around that point.
            objectView.attachment.SetAnchorPoint(new CCPoint(0.5f, 0f));
            objectView.SetRotationValue((float)(ang * 180.0 / Math.PI));
            objectView.ApplyPosition(new CCPoint(data.Center.X, data.Center.Y - CGRect.GetHeight(data.Rect) / 2f));

            // A sign change in acceleration marks a turn; louder sound at higher speed, e.g. vit
            // 0.05 gives volume 0.5.
            if ((prevAcc < 0 && acc >= 0) || (prevAcc > 0 && acc <= 0))
            {
                var soundEntity = objectView.PlaySound();
                soundEntity.Volume = (float)(Math.Abs(vit) * 10);
            }
        }

        public static void Shower(ObjectView view)
        {
            ParticleEmitter emitter = null;
            ParticleEmitter initEmitter = null;
            ObjectView tap = view.RoomView.FindObjectView("kran");
            ObjectView init = view.RoomView.FindObjectView("init");
            if (tap == null)
                return;
            // If several emitters are children, the last one found is used.
            foreach (UiView child in tap.GetSubviewList())
            {
                if (child is ParticleEmitter)
                    emitter = (ParticleEmitter)child;
            }
            foreach (UiView child in init.GetSubviewList())
            {
                if (child is ParticleEmitter)
                    initEmitter = (ParticleEmitter)child;
            }
            if (emitter.Stopped())
            {
                tap.Object.BoolValue("Status", true);
                emitter.Start();
                initEmitter.Start();
                view.RoomView.SetFlag("showerFlag", false);
            }
            else
            {
                emitter.Stop();
                initEmitter.Stop();
                tap.Object.BoolValue("Status", false);
            }
        }

        public static void Wet(ObjectView shower)
        {
            if (!shower.Object.Bool("Status"))
                return;
            // Only movable views that overlap the shower and have a lower Z are affected.
            foreach (ObjectView view in shower.RoomView.GetSubviewList())
            {
                if (view != shower && view.Object.Movable && CGRect.IntersectsRect(view.GetFrameRect(), shower.GetFrameRect()) && view.Object.Z < shower.Object.Z)
                {
                    foreach (UiView child in view.CollectDescendants())
                    {
                        ObjectView drop = child as ObjectView;
                        if (drop == null)
                            continue;
                        // Every ObjectView descendant gets "aliveTime" reset to 100.
                        drop.Object.ValueValue("aliveTime", 100);
                        if (MyExtensions.IsEqualToString(drop.Object.Name, "wet"))
                        {
                            drop.Object.BoolValue("Status", false);
                            drop.Object.GetObjectOn("water").BoolValue("Status", false);
                        }
                        if (drop.Object.IsType("drop"))
                            Bother_dog(drop);
                    }
                }
            }
        }

        public static void Scare_fish(ObjectView objectView)
        {
            ObjectView fish = objectView.RoomView.FindObjectView("romashka");
            // Only an unscared object is set to 400, so repeated calls don't restart a running
            // scare.
            if (fish.Object.Value("isScared") == 0)
                fish.Object.ValueValue("isScared", 400);
        }

        public static void Steam_init(ObjectView view)
        {
            ParticleEmitter emitter = new ParticleEmitter(CGRect.Make(-1024, -768, 2048, 1768));
            view.AddSubview(emitter);
            // 25 particles when the default count is above 1, otherwise 15.
            if (ResourceCache.GetDefaultCount() > 1)
                emitter.StartAtParticle(new CCPoint(1024, 768), typeof(GrowingParticle), 25, 0.01f);
            else
                emitter.StartAtParticle(new CCPoint(1024, 768), typeof(GrowingParticle), 15, 0.01f);
            var tap = view.RoomView.GetRoom().FindObject("kran");
            if (tap != null && tap.Bool("Status"))
                emitter.Start();
        }
    }
}
