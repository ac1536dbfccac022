/*
 * Animation handlers for room objects: blending a subject's stored colour toward a tint chosen
 * from another object, starting and toggling a stove's particle emitter, and revealing a cooked
 * overlay on meat. Each method keeps its state in the object's named values (Value/ValueValue,
 * Bool/BoolValue, String), so every call builds on what earlier calls stored. Stoveinit creates or
 * reuses the emitter among the stove's subviews and matches it to the "ON" flag. Stove later finds
 * that same emitter to flip it and keeps "ON" in step. The two meat methods both key off a
 * "cooked" value of 70.
 */
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;
using Particles;
using GameData;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Mixes a tint taken from actionObjectView into the colour stored on actionSubjectView,
        /// weighting the old colour by the fill level "colorL" and then raising that level by 0.35.
        /// </summary>
        public static void Ic_slurpee_fillFrom(ObjectView actionSubjectView, ObjectView actionObjectView)
        {
            var value = actionSubjectView.Object.Value("colorL");

            // Capping at 99 before mixing keeps the old colour's weight bounded; the raised level
            // is capped separately at 100 further down.
            if (value > 99)
            {
                value = 99;
            }

            // All three channels start at zero, and an all-zero triple is what later tells the
            // code that neither "mode" nor "received" chose a tint.
            float r = 0;
            float g = 0;
            float b = 0;

            string mode = actionObjectView.Object.String("mode");

            if (mode != null)
            {
                if (mode.IsEqualToString(ResourceStrings.DecryptResourceString(17010)))
                {
                    r = 1;
                    g = 0;
                    b = 1;
                }
                else if (mode.IsEqualToString(ResourceStrings.DecryptResourceString(17020)))
                {
                    r = 1;
                    g = 0;
                    b = 0.29f;
                }
                else if (mode.IsEqualToString(ResourceStrings.DecryptResourceString(17038)))
                {
                    r = 0.76f;
                    g = 1;
                    b = 0.29f;
                }
                else if (mode.IsEqualToString(ResourceStrings.DecryptResourceString(17052)))
                {
                    r = 0.29f;
                    g = 0.87f;
                    b = 1;
                }
                else if (mode.IsEqualToString(ResourceStrings.DecryptResourceString(17064)))
                {
                    r = 0.99f;
                    g = 0.92f;
                    b = 0;
                }
                else if (mode.IsEqualToString(ResourceStrings.DecryptResourceString(17080)))
                {
                    r = 0.73f;
                    g = 0.29f;
                    b = 1;
                }
                else if (mode.IsEqualToString(ResourceStrings.DecryptResourceString(17096)))
                {
                    r = 0.92f;
                    g = 0.58f;
                    b = 0.25f;
                }
                else if (mode.IsEqualToString(ResourceStrings.DecryptResourceString(17112)))
                {
                    r = 1;
                    g = 0.83f;
                    b = 0.95f;
                }
                else if (mode.IsEqualToString(ResourceStrings.DecryptResourceString(17124)))
                {
                    r = 0.7f;
                    g = 0.2f;
                    b = 0.3f;
                }
                else if (mode.IsEqualToString(ResourceStrings.DecryptResourceString(17138)))
                {
                    r = 0.6f;
                    g = 0.4f;
                    b = 0.3f;
                }
                else if (mode.IsEqualToString(ResourceStrings.DecryptResourceString(17154)))
                {
                    r = 0.89f;
                    g = 0.95f;
                    b = 1;
                }
            }

            // Checked after "mode", so a match on "received" replaces any tint that "mode" picked.
            string received = actionObjectView.Object.String("received");

            if (received != null)
            {
                if (received.IsEqualToString(ResourceStrings.DecryptResourceString(17096)))
                {
                    r = 1;
                    g = 0.8f;
                    b = 0;
                }
                else if (received.IsEqualToString(ResourceStrings.DecryptResourceString(17182)))
                {
                    r = 0.88f;
                    g = 0.76f;
                    b = 0.41f;
                }
                else if (received.IsEqualToString(ResourceStrings.DecryptResourceString(17196)))
                {
                    r = 0.88f;
                    g = 0.85f;
                    b = 0.38f;
                }
                else if (received.IsEqualToString(ResourceStrings.DecryptResourceString(17212)))
                {
                    r = 0.73f;
                    g = 0.29f;
                    b = 1;
                }
                else if (received.IsEqualToString(ResourceStrings.DecryptResourceString(17224)))
                {
                    r = 1;
                    g = 0;
                    b = 0;
                }
            }

            // Falls back to the object's name only when no tint has been chosen yet. If the name
            // matches nothing either, the tint stays black, and each stored channel is pushed
            // toward 1 below.
            if (r == 0 && g == 0 && b == 0)
            {
                string name = actionObjectView.Object.Name;

                if (name.IsEqualToString(ResourceStrings.DecryptResourceString(17240))
                    || name.IsEqualToString(ResourceStrings.DecryptResourceString(17252))
                    || name.IsEqualToString(ResourceStrings.DecryptResourceString(17276)))
                {
                    r = 0.6f;
                    g = 0.4f;
                    b = 0.3f;
                }
                else if (name.IsEqualToString(ResourceStrings.DecryptResourceString(17292)))
                {
                    r = 1;
                    g = 1;
                    b = 1;
                }
                else if (name.IsEqualToString(ResourceStrings.DecryptResourceString(17304)))
                {
                    r = 1;
                    g = 0.75f;
                    b = 0;
                }
                else if (name.IsEqualToString(ResourceStrings.DecryptResourceString(17312)))
                {
                    r = 1;
                    g = 0.5f;
                    b = 0;
                }
                else if (name.IsEqualToString(ResourceStrings.DecryptResourceString(17334)))
                {
                    r = 0.5f;
                    g = 1;
                    b = 0;
                }
            }

            // Stored channels hold one minus the tint, so a full channel of 1 adds nothing and a
            // tint channel of 0.29 adds 0.71.
            float rs = 1f - r;
            float gs = 1f - g;
            float bs = 1f - b;

            float colorR = actionSubjectView.Object.Value("colorR");
            // The green channel is read and written at 187 under the same resource-string key,
            // while red and blue use literal keys.
            float colorG = actionSubjectView.Object.Value(ResourceStrings.DecryptResourceString(14010));
            float colorB = actionSubjectView.Object.Value("colorB");

            float step = 0.35f;

            // Old colour is weighted by the level and the new channel by 0.7 over a divisor of
            // level plus 0.35. Example: level 10, colorR 0.5, rs 0.71 gives (5 + 0.497) / 10.35 ≈
            // 0.531. At level 0 the result is twice rs, here 1.42.
            colorR = (colorR * value + rs * (step * 2f)) / (value + step);
            colorG = (colorG * value + gs * (step * 2f)) / (value + step);
            colorB = (colorB * value + bs * (step * 2f)) / (value + step);

            actionSubjectView.Object.ValueValue("colorR", colorR);
            actionSubjectView.Object.ValueValue(ResourceStrings.DecryptResourceString(14010), colorG);
            actionSubjectView.Object.ValueValue("colorB", colorB);

            // The level grows by the same 0.35 used as the new colour's weight, so later calls
            // shift the colour less.
            value += step;

            if (value > 100)
            {
                value = 100;
            }

            actionSubjectView.Object.ValueValue("colorL", value);
        }
        
        /// <summary>
        /// Prepares a stove's emitter once and then sets its running state from the stored "ON"
        /// flag.
        /// </summary>
        public static void Stoveinit(ObjectView view)
        {
            ParticleEmitter p = null;
            ObjectView stoveView = view;

            // Returns before touching subviews, so no emitter is created or synced in this case.
            if (ResourceCache.GetDefaultCount() == 0)
            {
                return;
            }

            // Reuses an emitter already added as a subview; if there are several, the last one in
            // the list is kept.
            foreach (var o in stoveView.GetSubviewList())
            {
                switch (o)
                {
                    case ParticleEmitter pe:
                        p = pe;
                        break;
                }
            }

            if (p == null)
            {
                // The emitter's rectangle starts 10 units up and is 10 units shorter than the
                // object.
                p = new ParticleEmitter(CGRect.Make(0, 10, view.Object.Width, view.Object.Height - 10));

                stoveView.AddSubview(p);

                switch (ResourceCache.GetDefaultCount() == 0)
                {
                    case true:
                        p.StartAtParticle(new CCPoint(view.Object.Width / 2f, 35), typeof(RainParticle), 4, 4f, "fire"); 
                        break;
                    default:
                        // Started at the horizontal centre, 35 units up, with the "fire" particle
                        // name.
                        p.StartAtParticle(new CCPoint(view.Object.Width / 2f, 35), typeof(RainParticle), 12, 12f, "fire"); 
                        break;
                }
            }

            // Matching the emitter to the stored flag lets a stove that was on keep burning after
            // set-up runs again.
            if (stoveView.Object.Bool("ON"))
            {
                p.Start();
            }
            else
            {
                p.Stop();
            }
        }
        
        /// <summary>
        /// Toggles the stove's emitter and keeps the "ON" flag matching it, so Stoveinit can later
        /// restore the same state.
        /// </summary>
        public static void Stove(ObjectView view)
        {
            ParticleEmitter p = null;
            ObjectView stoveView = view;

            if (stoveView == null)
            {
                return;
            }

            foreach (var o in stoveView.GetSubviewList())
            {
                switch (o)
                {
                    case ParticleEmitter pe:
                        p = pe;
                        break;
                }
            }

            // A stopped emitter is switched on, marked "ON" and has the room view perform
            // "playSound:". A running one is stopped and marked off, with no sound.
            switch (p)
            {
                case var _ when p.Stopped():
                    stoveView.Object.BoolValue("ON", true);
                    p.Start();
                    view.RoomView.PerformSelector("playSound:", false);
                    break;
                default:
                    p.Stop();
                    stoveView.Object.BoolValue("ON", false);
                    break;
            }
        }

        /// <summary>
        /// Lets Cook run first, then shows or fades in the overlay sprite once "cooked" reaches 70,
        /// or else advances "cooked".
        /// </summary>
        public static void Meat_cook(ObjectView meat)
        {
            Cook(meat);

            float cooked = meat.Object.Value("cooked");
            CCSprite overlay = meat.Overlaysprite;

            if (cooked >= 70)
            {
                // The change from hidden to visible is detected so that "refill" is cleared and
                // the fade restarts from 0 only once.
                bool wasHidden = !overlay.Visible;
                overlay.Visible = true;

                if (wasHidden)
                {
                    meat.Object.BoolValue("refill", false);
                    overlay.Opacity = 0;
                }

                // Opacity rises by 2 per call, 0, 2, … 254, and stops at 254 because 254 is no
                // longer below the limit.
                if (overlay.Opacity < 254)
                {
                    overlay.Opacity += 2;
                }

                return;
            }

            // Below 70 the overlay stays hidden, and "cooked" grows by 1 per call only while the
            // resource-keyed value is exactly 300.
            overlay.Visible = false;

            if (meat.Object.Value(ResourceStrings.DecryptResourceString(13816)) != 300)
                return;

            cooked++;
            meat.Object.ValueValue("cooked", cooked);
        }
        
        /// <summary>
        /// Handles the same 70 threshold through the first subview rather than the overlay sprite.
        /// It does not change "cooked" itself.
        /// </summary>
        public static void MPC_meat_cook(ObjectView meat)
        {
            MeatCookState meatSprite = new MeatCookState();

            float cooked = meat.Object.Value("cooked");

            // Indexing at 0 requires the meat view to have at least one subview.
            meatSprite.Target = meat.GetSubviewList()[0];

            // Below 70 the target is kept hidden at zero opacity, so it is ready for the fade-in.
            if (cooked < 70)
            {
                meatSprite.Target.SetHidden(true);
                meatSprite.Target.SetOpacityValue(0);
                return;
            }

            bool hidden = meatSprite.Target.GetHidden();

            meatSprite.Target.SetHidden(false);

            // Only the first call after the target was hidden goes on, so "refill" is cleared and
            // the three-second ShowTarget animation runs once per reveal.
            if (hidden == false)
                return;

            meat.Object.BoolValue("refill", false);
            meatSprite.Target.SetOpacityValue(0);

            UiView.Animate(3d, meatSprite.ShowTarget);
        }
    }
}
