/*
 * Per-frame and on-tap behaviours for interactive room objects, each a static method that takes an
 * ObjectView and works on its Object's stored values, state string, image and sounds. Some
 * handlers change a related object fetched by name through the RoomView and then call a sibling
 * handler, such as Tv, Lightswitch_back, Bother_dog or Boysroommusic. SlidingDoor and Fireplace
 * keep data between calls in the object's keyed values. The sliding door keeps its previous speed
 * and position there, and the fireplace keeps a frame index and a countdown.
 */
using System;
using Android.Graphics;
using CocosSharp;
using System.Timers;
using App.Animation;
using Audio;
using GameData;
using ExtensionMethods;
using Localization;
using Music;
using Randomness;

namespace BriroVia
{
    internal partial class Animations
    {
        // Sliding door animation .
        public static void SlidingDoor(ObjectView objectView)
        {
            var obj = objectView.Object;
            AudioPlayer sound1;

            // Play sound.
            if (objectView.SoundPlaying)
            {
                sound1 = objectView.PlaySound();
                // A bump sound is fetched when the door was moving at the previous call but has
                // now stopped, with its left edge exactly on one of the two limits.
                if (obj.Moving
                    && sound1.Volume > 0f
                    && obj.Value(ResourceStrings.DecryptResourceString(16122)) > 0f
                    && obj.Vector_x == 0f)
                {
                    float doorLeft = obj.Center.X - obj.Width / 2f;
                    if (doorLeft == obj.Value(ResourceStrings.DecryptResourceString(11292))
                        || doorLeft == obj.Value(ResourceStrings.DecryptResourceString(11316)))
                    {
                        AudioPlayer bumpSound = objectView.RoomView.GetOrLoadSound(ResourceStrings.DecryptResourceString(16148), false);
                        bumpSound.Volume = sound1.Volume;
                    }
                }

                // Volume follows speed: a velocity of 1.5 gives 0.5, and a speed of 3 or more
                // gives 1 or more.
                sound1.Volume = Math.Abs(obj.Vector_x) / 3f;

                // Below 0.05, which means a speed under 0.15, the sound stops unless the object is
                // still flagged Moving.
                if (sound1.Volume < 0.05 && !obj.Moving)
                    sound1.Stop();
            }
            else if (obj.Moving && obj.Center.X != obj.Value(ResourceStrings.DecryptResourceString(17654)))
            {
                objectView.PlaySound();
            }

            obj.ValueValue(ResourceStrings.DecryptResourceString(16122), (double)Math.Abs(obj.Vector_x));
            obj.ValueValue(ResourceStrings.DecryptResourceString(17654), (double)obj.Center.X);

            // While Moving is set, damping, bouncing and repositioning are skipped. Only the sound
            // and the stored values update.
            if (obj.Moving)
                return;

            // Update the velocity of the door depending on how many seconds passed
            // since the last update() call.
            double timePassed = AnimationQueue.GetDeltaTime() / 0.02;
            // Damping is scaled to frame time: 0.95 per 0.02 s step. A delta of 0.04 s gives 0.95²
            // ≈ 0.9025 of the previous velocity.
            obj.Vector_x = obj.Vector_x * (float)Math.Pow(0.95, timePassed);

            // Tiny residual speeds are snapped to zero so the door settles instead of drifting
            // forever.
            if (Math.Abs(obj.Vector_x) < 0.01)
                obj.Vector_x = 0f;

            // Check if the door collide with doorway.
            bool collide = false;
            // The value under 11292 acts as the upper limit and the one under 11316 as the lower
            // limit for the door's left edge. Past either one, the door is clamped to it and
            // bounces back at 70% speed.
            if (obj.Center.X - obj.Width / 2f > obj.Value(ResourceStrings.DecryptResourceString(11292)))
            {
                obj.Vector_x = -obj.Vector_x * 0.7f;
                obj.Center = new CCPoint(obj.Value(ResourceStrings.DecryptResourceString(11292)) + obj.Width / 2f, obj.Center.Y);
                collide = true;
            }
            else if (obj.Center.X - obj.Width / 2f < obj.Value(ResourceStrings.DecryptResourceString(11316)))
            {
                obj.Vector_x = -obj.Vector_x * 0.7f;
                obj.Center = new CCPoint(obj.Value(ResourceStrings.DecryptResourceString(11316)) + obj.Width / 2f, obj.Center.Y);
                collide = true;
            }

            if (collide)
            {
                objectView.RoomView.GetOrLoadSound(ResourceStrings.DecryptResourceString(16148), false);
                // After a bounce, slow doors stop dead. A velocity of 4 becomes −2.8, which is
                // under 3, so it is zeroed.
                if (Math.Abs(obj.Vector_x) < 3f)
                    obj.Vector_x = 0f;
            }

            obj.Center = new CCPoint(obj.Center.X + obj.Vector_x, obj.Center.Y);
            objectView.ApplyPosition(obj.Center);
            // Draw order follows depth: a Z of 0.5 gives z-order 100.
            objectView.attachment.SetZOrder((int)(obj.Z * 200f));
        }
        // hatholder animation
        public static void Hat_holder(ObjectView objectView)
        {
            if (objectView.GetSubviewList().Count == 0)
                return;

            foreach (ObjectView hat in objectView.GetSubviewList())
            {
                // Hats flagged Moving are left alone. Every other hat snaps to the bottom centre
                // of the holder's shrunk rectangle.
                if (hat.Object.Moving)
                    continue;

                CGRect frame = objectView.Object.GetRectForFetcher(ResourceStrings.DecryptResourceString(17670), false).Shrink_beginner();

                hat.Object.Center = new CCPoint(CGRect.GetMidX(frame), CGRect.GetMinY(frame));
                hat.ApplyPosition(hat.Object.Center);
                hat.Object.Position_state = "";
                hat.UpdateImage();
            }
        }
        // Bed_light animation
        public static void Bed_light(ObjectView objectView)
        {
            var objectView_bedlight = objectView.RoomView.CreateNewObject(ResourceStrings.DecryptResourceString(12510));

            // Flips the lamp's on flag, then derives its state string from the new value: 16924
            // when on, empty when off.
            objectView_bedlight.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), !objectView_bedlight.Object.Bool(ResourceStrings.DecryptResourceString(12152)));

            if (objectView_bedlight.Object.Bool(ResourceStrings.DecryptResourceString(12152)))
            {
                objectView_bedlight.Object.State = ResourceStrings.DecryptResourceString(16924);
            }
            else
            {
                objectView_bedlight.Object.State = "";
            }
            objectView_bedlight.UpdateImage();
        }
        // Alarm blink animation
        public static void Alarm_blink(ObjectView view)
        {
            CCSprite overlaysprite = view.Overlaysprite;
            // Millisecond/100 runs from 0 to 9, so the overlay shows for the first 500 ms of each
            // second. At 730 ms the result is 7, so it is hidden.
            int t = (int)(((double)DateTime.UtcNow.Millisecond) / 100);
            if (t < 5)
            {
                overlaysprite.Visible = true;
            }
            else
            {
                overlaysprite.Visible = false;
            }
        }
        // Alarm toggle animation
        public static void Alarm_toggle(ObjectView view)
        {

            // Three cases: with no background sound, one is started; if it is playing, it stops;
            // if it is paused, it resumes.
            if (view.BackgroundSound == null)
                view.PlayBackgroundSound(ResourceStrings.DecryptResourceString(17682));
            else if (view.BackgroundSound.IsPlaying())
                view.BackgroundSound.Stop();
            else
                view.BackgroundSound.Play();
            Bother_dog(view);
        }
        // Hospital clock animation when activated
        public static void Hospital_alarm_toggle(ObjectView view)
        {
            // Turning the sound off returns early, so Bother_dog is only called when the sound
            // starts.
            if (view.SoundPlaying)
            {
                view.StopSound();
                return;
            }

            view.PlaySound();
            Bother_dog(view);
        }
        // Blanket init(floor) animation
        public static void Blanket_init(ObjectView view)
        {
            ObjectView blanket = view.RoomView.CreateNewObject(ResourceStrings.DecryptResourceString(15734));
            if (blanket == null)
                return;
            view.AddSubview(blanket);
            // Places the blanket flush with the right edge and centred vertically. A content width
            // of 300 and a blanket width of 80 give x = 260.
            blanket.ApplyPosition(new CCPoint(view.GetContentRect().Size.Width - blanket.GetFrameRect().Size.Width / 2f, view.GetContentRect().Size.Height / 2f));
        }
        // Shaver animation
        public static void Shaver(ObjectView shaver)
        {
            // The sound only plays while the shaver is Moving. It is stopped as soon as Moving
            // clears.
            if (shaver.BackgroundSound != null && shaver.BackgroundSound.IsPlaying())
            {
                if (!shaver.Object.Moving)
                    shaver.BackgroundSound.Stop();
                return;
            }

            if (shaver.Object.Moving)
                shaver.PlayBackgroundSound(ResourceStrings.DecryptResourceString(17714)).Volume = 1f;
        }
        // Fireplace animation
        public static void Fireplace(ObjectView fire)
        {
            if (fire.Object.Bool(ResourceStrings.DecryptResourceString(12152)))
            {
                // If the default cache count is zero, the lit fire does nothing this frame.
                if (ResourceCache.GetDefaultCount() == 0)
                    return;

                fire.PlayBackgroundSound(ResourceStrings.DecryptResourceString(17748));
                fire.BackgroundSound.Volume = 0.47f;
                fire.SetHidden(false);

                // The countdown holds a frame for several calls. After it is set to 5, it drops
                // 5→4→3→2→1→0 over five calls, and the sixth call picks a new frame.
                if (fire.Object.Value(ResourceStrings.DecryptResourceString(17490)) >= 1f)
                {
                    fire.Object.ValueValue(ResourceStrings.DecryptResourceString(17490), (double)(fire.Object.Value(ResourceStrings.DecryptResourceString(17490)) - 1f));
                    return;
                }

                int previous_index = (int)fire.Object.Value(ResourceStrings.DecryptResourceString(13020));
                // Draws again until the index differs from the last one, so the flame never
                // repeats a frame twice in a row.
                int fire_index = AppUtilities.NextRandomNumber() % 4;
                while (fire_index == previous_index)
                {
                    fire_index = AppUtilities.NextRandomNumber() % 4;
                }

                fire.Object.ValueValue(ResourceStrings.DecryptResourceString(13020), (double)fire_index);
                fire.Object.ValueValue(ResourceStrings.DecryptResourceString(17490), 5d);
                fire.Object.State = fire_index.ToString();
                fire.UpdateImage();
            }
            else
            {
                fire.Object.State = "";
                fire.UpdateImage();
                fire.StopBackgroundSound();
            }
        }
        // Fireplace toggle animation
        public static void Toggle_fireplace(ObjectView fireView)
        {
            // Toggles both the fire and the room light, then syncs the switch through
            // Lightswitch_back.
            fireView.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), !fireView.Object.Bool(ResourceStrings.DecryptResourceString(12152)));

            ObjectView lightObject = fireView.RoomView.CreateNewObject(ResourceStrings.DecryptResourceString(12510));
            lightObject.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), !lightObject.Object.Bool(ResourceStrings.DecryptResourceString(12152)));

            ObjectView lightswitchObject = fireView.RoomView.CreateNewObject(ResourceStrings.DecryptResourceString(17778));
            Lightswitch_back(lightswitchObject);
        }
        // TV switch animation
        public static void Tv_switch(ObjectView s)
        {
            ObjectView tv = s.RoomView.CreateNewObject(ResourceStrings.DecryptResourceString(17790));
            // Toggles the video first, so Tv runs against the new playback state.
            tv.ToggleVideo();
            Tv(tv);
        }

        // lightswitch animation
        public static void Lightswitch_parents(ObjectView objectView)
        {
            ObjectView lightObject = objectView.RoomView.CreateNewObject(ResourceStrings.DecryptResourceString(12510));
            lightObject.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), !lightObject.Object.Bool(ResourceStrings.DecryptResourceString(12152)));

            // The switch's state string mirrors the light. It is set to 12152 when the light is on
            // and left empty when it is off.
            if (lightObject.Object.Bool(ResourceStrings.DecryptResourceString(12152)))
            {
                lightObject.Object.State = ResourceStrings.DecryptResourceString(16924);
                objectView.Object.State = ResourceStrings.DecryptResourceString(12152);
            }
            else
            {
                lightObject.Object.State = "";
                objectView.Object.State = "";
            }

            objectView.UpdateImage();
            lightObject.UpdateImage();

            ObjectView otherSwitch;
            // The two switches are paired: each one updates the other to the same state, so they
            // always show the same thing.
            if (objectView.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(17778)))
            {
                otherSwitch = objectView.RoomView.CreateNewObject(ResourceStrings.DecryptResourceString(17798));
            }
            else
            {
                otherSwitch = objectView.RoomView.CreateNewObject(ResourceStrings.DecryptResourceString(17778));
            }
            otherSwitch.Object.State = objectView.Object.State;
            otherSwitch.UpdateImage();
        }
        // change music animation
        public static void Changemusic(ObjectView v)
        {
            int state;
            state = (int)v.Object.Value(ResourceStrings.DecryptResourceString(17812));
            // Cycles 0→1→2→3→0. The new value must be stored before Boysroommusic runs, because
            // that method reads it back.
            state = (state + 1) % 4;
            v.Object.ValueValue(ResourceStrings.DecryptResourceString(17812), (double)state);
            Boysroommusic(v);
            v.Object.State = state.ToString();
        }
        // Boys room music animation
        public static void Boysroommusic(ObjectView v)
        {
            string music_name = "";
            int state;
            state = (int)v.Object.Value(ResourceStrings.DecryptResourceString(17812));
            // States 1 to 3 each pick a track. Any other value, including 0, falls back to the
            // default track.
            if (state == 1)
            {
                music_name = ResourceStrings.DecryptResourceString(17826);
            }
            else if (state == 2)
            {
                music_name = ResourceStrings.DecryptResourceString(17854);
            }
            else if (state == 3)
            {
                music_name = ResourceStrings.DecryptResourceString(17884);
            }
            else
            {
                music_name = ResourceStrings.DecryptResourceString(16898);
            }
            DHObject music = ResourceCache.GetCachedObject(ResourceStrings.DecryptResourceString(14338));
            ((ObjectViewLayer)v.RoomView.GetSuperview()).ResetActive();
            Ps_stores_background(music_name, music, (ObjectViewLayer)v.RoomView.GetSuperview());
        }
    }
}
