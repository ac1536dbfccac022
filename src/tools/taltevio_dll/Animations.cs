/*
 * Static behaviours for objects in a room scene: each method takes an ObjectView and changes its
 * object's state, named values, opacity, sound or subviews. Several methods move a value by a
 * small step per call, so calling them repeatedly produces a fade or ramp. Methods share data
 * through named values on the objects. Dotoaster stores a start time that Toaster reads to decide
 * when to call Poptoaster, Mixer_toggle flips the flag that Mixer reads, and Fridgedoor writes a
 * Unix timestamp under the same key that Fridgelight reads.
 */
using App.Fountain;
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;
using System;

namespace BriroVia
{
    internal partial class Animations
    {
        /// <summary>
        /// Acts only on the view whose object has the given name; any other view is redirected to
        /// that named view in the same room.
        /// </summary>
        public static void Flush(ObjectView view)
        {
            var a = view;
            if (a.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(18674)))
            {
                // While its sound is still playing the call does nothing, so repeated calls
                // neither restart the sound nor restart the emitter.
                if (a.SoundPlaying)
                {
                    return;
                }

                a.PlaySound();

                ParticleEmitter emitter = null;
                // If several ParticleEmitter subviews exist, the last one in the list is used.
                foreach (var o in a.GetSubviewList())
                {
                    if (o is ParticleEmitter emmiter)
                    {
                        emitter = emmiter;
                    }
                }

                // The first call creates an emitter the size of the object and attaches it, so
                // later calls reuse it.
                if (emitter == null)
                {
                    emitter = new ParticleEmitter(CGRect.Make(0, 0, view.Object.Width, view.Object.Height));
                    a.AddSubview(emitter);
                    emitter.StartAtParticle(new CCPoint(1, 5), typeof(FountainParticle), 15, 1f, null, view);
                }

                view.Object.ValueValue(ResourceStrings.DecryptResourceString(18674), 200);
                emitter.Start();
                return;
            }

            a = a.RoomView.GetObjectView(ResourceStrings.DecryptResourceString(18674));
            Flush(a);
        }

        public static void Oven_door(ObjectView door)
        {
            var view = door.RoomView.GetObjectView(ResourceStrings.DecryptResourceString(18688));

            // The target counts as surrounded when any other movable object with a lower Z has a
            // frame that overlaps the target's frame.
            bool isSurrounded = false;
            foreach (var o in door.RoomView.GetSubviewList())
            {
                if (ReferenceEquals(door, o))
                {
                    continue;
                }

                // The cast assumes every subview of the room is an ObjectView.
                var d = (ObjectView) o;
                if (!d.Object.Movable || !(d.Object.Z < view.Object.Z))
                {
                    continue;
                }

                if (CGRect.IntersectsRect(d.GetFrameRect(), view.GetFrameRect()))
                {
                    isSurrounded = true;
                }
            }

            if (isSurrounded)
            {
                view.Object.State = ResourceStrings.DecryptResourceString(12152);
            }
            else
            {
                view.Object.State = "";
            }

            view.UpdateImage();

            // Smoke appears only when the door is closed and the target is in the surrounded
            // state.
            if (door.Object.Open)
            {
                return;
            }

            if (!view.Object.State.IsEqualToString(ResourceStrings.DecryptResourceString(12152)))
            {
                return;
            }

            // The first puff rises at two thirds of its vertical speed; dividing the second by 1
            // leaves its speed unchanged.
            CreateSmokePuff(view).Vector_y /= 1.5f;
            CreateSmokePuff(view).Vector_y /= 1f;
        }

        public static void Microwave_door(ObjectView view)
        {
            // An open door only refreshes its image, and the sound keeps playing.
            if (view.Object.Open)
            {
                view.UpdateImage();
                return;
            }

            var a = view.RoomView.GetObjectView(ResourceStrings.DecryptResourceString(18712));
            a.StopSound();

            // Clearing the state here means the smoke and the subview updates run once per
            // matching state, not on every closed-door call.
            if (view.Object.State.IsEqualToString(ResourceStrings.DecryptResourceString(12152)))
            {
                view.Object.State = "";

                var b = view.RoomView.GetObjectView(ResourceStrings.DecryptResourceString(18734));
                CreateSmokePuff(b).Vector_y /= 2f;
                CreateSmokePuff(b).Vector_y /= 2f;
                CreateSmokePuff(b).Vector_y /= 2f;

                foreach (var o in b.GetSubviewList())
                {
                    var d = (ObjectView) o;
                    // Subviews whose flag is set switch state at once; the others store 1000 under
                    // the same key.
                    if (d.Object.Bool(ResourceStrings.DecryptResourceString(18770)))
                    {
                        d.Object.State = ResourceStrings.DecryptResourceString(17378);
                        d.UpdateImage();
                    }
                    else
                    {
                        d.Object.ValueValue(ResourceStrings.DecryptResourceString(17378), 1000);
                    }
                }
            }

            view.UpdateImage();
        }

        public static void Mixer_toggle(ObjectView mixer)
        {
            // The flag is inverted. Turning it on returns at once, and Mixer then starts ramping
            // the volume up.
            bool s = !mixer.Object.Bool(ResourceStrings.DecryptResourceString(12152));
            mixer.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), s);

            if (s)
            {
                return;
            }

            // Turning it off silences the background sound without stopping it and clears the
            // room's special state.
            mixer.BackgroundSound.SetVolume(0);
            mixer.RoomView.SetSpecialState(ResourceStrings.DecryptResourceString(18790), false);
        }

        public static void Mixer(ObjectView mixer)
        {
            bool success = mixer.Object.Bool(ResourceStrings.DecryptResourceString(12152));
            bool isFull = true;

            // The background sound is created once at volume 0 so it can fade in.
            if (mixer.BackgroundSound == null)
            {
                mixer.PlayBackgroundSound(ResourceStrings.DecryptResourceString(18812)).SetVolume(0);
            }

            // When off, every subview is hidden. When on, each subview's hidden flag is toggled,
            // and isFull stays true only if all of them were hidden before the toggle.
            foreach (var view in mixer.GetSubviewList())
            {
                if (!success)
                {
                    view.SetHidden(true);
                    continue;
                }

                if (!view.GetHidden())
                {
                    isFull = false;
                }

                view.SetHidden(!view.GetHidden());
            }

            // Example with three hidden subviews: the toggle shows all three, then the first is
            // hidden again.
            if (success && isFull)
            {
                mixer.GetSubviewList()[0].SetHidden(true);
            }

            if (!success)
            {
                return;
            }

            // The volume rises by 0.01 per call, so from 0 it takes about 100 calls to reach 1.
            // After that, every call runs Bother_dog.
            if (mixer.BackgroundSound.GetVolume() < 1)
            {
                var a = mixer.BackgroundSound;
                a.SetVolume(a.GetVolume() + 0.01f);
                return;
            }

            Bother_dog(mixer);
        }

        public static void Fridgedoor(ObjectView door)
        {
            // An open door stores 0; a closed door stores the current Unix time in seconds.
            if (door.Object.Open)
            {
                door.Object.NumberValue(ResourceStrings.DecryptResourceString(18844), 0);
                return;
            }
            door.Object.NumberValue(ResourceStrings.DecryptResourceString(18844), DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }
        
        public static void Fridgelight(ObjectView dark)
        {
            // The looked-up view is cached on the object so later calls skip the room search.
            var light = dark.Object.TempObject(ResourceStrings.DecryptResourceString(18860)) as ObjectView;

            if (light == null)
            {
                light = dark.RoomView.GetObjectView(ResourceStrings.DecryptResourceString(18872));
                dark.Object.TempObject(ResourceStrings.DecryptResourceString(18860), light);
            }

            var door = light.Object;
            var object6 = DateTimeOffset.FromUnixTimeSeconds((long) door.NumberValue(ResourceStrings.DecryptResourceString(18844)));

            // A zero timestamp fades the overlay back to fully opaque in steps of 0.01.
            if (door.NumberValue(ResourceStrings.DecryptResourceString(18844)) == 0)
            {
                if (dark.GetOpacityValue() < 1f)
                {
                    dark.SetOpacityValue(dark.GetOpacityValue() + 0.01f);
                }
                return;
            }

            var s = DateTimeOffset.UtcNow - object6;
            // For the first 20 seconds the overlay fades out by 0.03 per call.
            if (s.TotalSeconds <= 20)
            {
                if (dark.GetOpacityValue() > 0f)
                {
                    dark.SetOpacityValue(dark.GetOpacityValue() - 0.03f);
                }
                return;
            }

            // After 20 seconds it flickers. Seconds is the 0–59 component of the elapsed time, not
            // the total, so an even second brightens and an odd second dims. For example, 25 s
            // elapsed gives 25, which is odd, so the overlay dims.
            if (s.Seconds % 2 <= 0)
            {
                if (dark.GetOpacityValue() < 1f)
                {
                    dark.SetOpacityValue(dark.GetOpacityValue() + 0.1f);
                }
                return;
            }

            // The sound plays only when an odd-second dimming begins from nearly full opacity.
            if (dark.GetOpacityValue() > 0.9)
            {
                dark.PlaySound();
            }

            if (dark.GetOpacityValue() > 0f)
            {
                dark.SetOpacityValue(dark.GetOpacityValue() - 0.1f);
            }
        }

        public static void Dotoaster(ObjectView toaster)
        {
            var a = new PositionSync();

            var result = toaster.Object.ObjectValue(ResourceStrings.DecryptResourceString(18898)).Unwrap() as DateTime?;
            // A second call while toasting is in progress pops the toaster instead of starting
            // again.
            if (result.HasValue)
            {
                Poptoaster(toaster);
                return;
            }

            a.FirstBounds = toaster.Object.GetObjectOn(ResourceStrings.DecryptResourceString(18918));
            a.SecondBounds = toaster.Object.GetObjectOn(ResourceStrings.DecryptResourceString(18936));

            // Toasting needs at least one of the two slots to be occupied.
            if (a.FirstBounds == null && a.SecondBounds == null)
            {
                return;
            }

            a.FirstView = toaster.FindObjectView(a.FirstBounds);
            a.SecondView = toaster.FindObjectView(a.SecondBounds);
            a.ThirdBounds = toaster.Object.GetObjectOn(ResourceStrings.DecryptResourceString(18956));
            a.ThirdView = toaster.FindObjectView(a.ThirdBounds);

            toaster.RoomView.SetSpecialState(ResourceStrings.DecryptResourceString(18986), false);

            // The third object and any occupied slots move up 13 units, and SyncPositions animates
            // the views to the new positions over 0.25 s.
            a.ThirdBounds.Center = new CCPoint(a.ThirdBounds.Center.X, a.ThirdBounds.Center.Y + 13);
            if (a.FirstBounds != null)
                a.FirstBounds.Center = new CCPoint(a.FirstBounds.Center.X, a.FirstBounds.Center.Y + 13);
            if (a.SecondBounds != null)
                a.SecondBounds.Center = new CCPoint(a.SecondBounds.Center.X, a.SecondBounds.Center.Y + 13);

            UiView.AnimateInternal(0.25, 0, AnimationOptions.EaseType.Linear, a.SyncPositions, null);

            // The occupants cannot be interacted with until the toaster pops.
            if (a.FirstView != null)
            {
                a.FirstView.SetUserInteractionEnabled(false);
            }

            if (a.SecondView != null)
            {
                a.SecondView.SetUserInteractionEnabled(false);
            }

            // The UTC start time marks toasting as in progress; Toaster reads it.
            toaster.Object.ObjectValue(ResourceStrings.DecryptResourceString(18898), DateTime.UtcNow);
        }
        
        /// <summary>
        /// Does nothing until Dotoaster has stored a start time.
        /// </summary>
        public static void Toaster(ObjectView toaster)
        {
            var a = toaster.Object.ObjectValue(ResourceStrings.DecryptResourceString(18898)).Unwrap() as DateTime?;
            if (a == null)
                return;
            
            toaster.Object.State = ResourceStrings.DecryptResourceString(12152);
            toaster.UpdateImage();

            var b = DateTime.UtcNow;
            var c = b - a.Value;
            // Pops once more than 5 seconds have passed. For example, a start at t pops on the
            // first call after t+5, such as at t+5.2.
            if (!(c.TotalSeconds > 5)) 
                return;

            Poptoaster(toaster);
        }
    }
}
