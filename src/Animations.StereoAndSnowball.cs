/*
 * Stereo and snowball behaviours for the Animations class. Stereoinit builds a cycling number
 * sprite the first time a stereo view is set up, then moves the view named by the object's
 * "MIDIFile" string under the stereo. Stereo flips the stereo's "toggle" flag, which shows and
 * runs the sprite or hides and stops it, and then lets Stereo_playmusic pick a track from
 * "MIDIFile" or reset the stage's playback. Snowball is a per-frame step that applies tilt,
 * gravity, damping and bounces while the object is in "Init" and neither moving nor held. On any
 * hit it plays a sound, emits particles, switches to "Move" and schedules its own destruction.
 */
using System;
using System.Collections.Generic;

using App.Animation;
using Audio;
using CocosSharp;
using Effects;
using ExtensionMethods;
using GameObjects;
using Music;
using Nodes;
using Randomness;
using Sprites2;
using GameData;

namespace BriroVia
{
    internal partial class Animations
	{
        public static void Stereoinit(ObjectView objectView)
        {
            // The sprite is built only while the view has no subviews, so running init again does
            // not stack a second sprite.
            if (objectView.GetSubviewList().Count == 0)
            {
                SpriteCache one = SpriteCache.Create("Numbers_1vk");
                SpriteCache two = SpriteCache.Create("Numbers_2vk");
                SpriteCache three = SpriteCache.Create("Numbers_3vk");
                SpriteCache four = SpriteCache.Create("Numbers_4vk");
                SpriteCache five = SpriteCache.Create("Numbers_5vk");
                SpriteCache zero = SpriteCache.Create("Zero");
                SpriteCache extra = SpriteCache.Create("A1");

                SequenceSprite image = new SequenceSprite(one);
                image.ApplyPosition(new CCPoint(79f, 12f));

                // Twenty-eight frames in a fixed order, with frames repeated, starting from the
                // "one" image the sprite was created with.
                List<SpriteCache> images = new List<SpriteCache>
                {
                    one, two, three, four, five, zero, extra,
                    one, three, extra, two, one, five, four,
                    one, five, extra, three, two, zero, one,
                    four, three, extra, zero, two, four, five,
                };
                image.Items(images);
                image.Offset(-1);
                // Frame duration is 60 when GetDefaultCount returns 0, and 3 otherwise.
                image.Duration(ResourceCache.GetDefaultCount() == 0 ? 60 : 3);
                image.SetUserInteractionEnabled(false);
                objectView.AddSubview(image);

                // Restores the saved state: the sprite runs if "toggle" is set, and is fully
                // transparent otherwise.
                if (objectView.Object.Bool("toggle"))
                    image.StartSequence();
                else
                    image.SetOpacityValue(0f);
            }

            objectView.SetCascade(true);

            ObjectView speaker = objectView.RoomView.FindObjectView(objectView.Object.String("MIDIFile"));
            speaker.ApplyPosition(speaker.GetSuperview().ConvertPointBetweenViews(speaker.GetPositionValue(), objectView));
            objectView.AddSubview(speaker);
            speaker.SetUserInteractionEnabled(false);
            speaker.ApplyPosition(new CCPoint(objectView.Object.Width / 2f, -20f));
        }

        public static void Stereo(ObjectView objectView)
        {
            SequenceSprite image = null;
            // If there are several sequence sprites, the last one in the subview list is used;
            // with none, nothing is toggled and no music changes.
            foreach (UiView o in objectView.GetSubviewList())
            {
                if (o is SequenceSprite)
                    image = (SequenceSprite)o;
            }

            if (image == null)
                return;

            if (!objectView.Object.BoolValue("toggle"))
            {
                objectView.Object.BoolValue("toggle", true);
                image.SetOpacityValue(1f);
                image.StartSequence();
            }
            else
            {
                objectView.Object.BoolValue("toggle", false);
                image.SetOpacityValue(0f);
                image.StopSequence();
            }

            // Runs after the flag is written, so Stereo_playmusic reads the new toggle value.
            Stereo_playmusic(objectView.Object, (ObjectViewLayer)ResourceCache.GetCurrentHandler().GetRoomView().FindSuperview());
        }

        public static void Snowball(ObjectView objectView)
        {
            DHObject o = objectView.Object;
            // After a hit the state becomes "Move", so every later call returns here and the
            // object stops simulating.
            if (o.State != "Init")
                return;
            if (o.Moving)
                return;
            if (o.Held)
                return;

            // Scales the per-step constants to the elapsed time against a 0.02 s step, e.g. a 0.04
            // s frame gives f = 2, so Math.Pow(0.99, f) applies two steps of decay.
            float f = (float)(AnimationQueue.GetDeltaTime() / 0.02);
            // pos is one step back along the velocity; collisions count only if moving there
            // clears the overlap, meaning the overlap is new.
            CCPoint pos = new CCPoint(o.Center.X - o.Vector_x, o.Center.Y - o.Vector_y);
            CCPoint prevpos = o.Center;

            // MoveToSurface acts as a probe: its resulting Y becomes the floor level, then the
            // centre is restored.
            DHObject surface = o.MoveToSurface(o.Value("SurfaceDepth"));
            float floor = o.Center.Y;
            o.Center = prevpos;

            float b = 0.8f;
            o.Vector_x = (float)(o.Vector_x * Math.Pow(0.99, f));

            bool hit = false;
            ObjectView hitView = null;

            // Halved device offset with a dead zone, e.g. 0.15 gives 0.075, which is zeroed, while
            // 0.4 gives 0.2, adding 0.2*f to Vector_x.
            double tilt = ResourceCache.GetShared().GetOffsetY();
            tilt /= 2d;
            if (tilt > 0d && tilt < 0.1)
                tilt = 0d;
            if (tilt < 0d && tilt > -0.1)
                tilt = 0d;
            o.Vector_x += (float)(tilt * f);

            foreach (ObjectView other in objectView.GetSuperview().GetSubviewList())
            {
                if (other == objectView)
                    continue;

                if (other.Object.IsType("wall") && other.IntersectsWith(objectView))
                {
                    objectView.ApplyPosition(pos);
                    bool stillIntersects = other.IntersectsWith(objectView);
                    objectView.ApplyPosition(prevpos);
                    if (!stillIntersects)
                    {
                        // Reverses horizontal speed with 0.8 restitution plus the wall's own
                        // speed; Vector_y flips only while positive, which is the direction
                        // gravity pushes.
                        o.Vector_x = -o.Vector_x * b + other.Object.Vector_x;
                        hit = true;
                        hitView = other;
                        if (o.Vector_y > 0f)
                            o.Vector_y = -o.Vector_y + other.Object.Vector_y;
                    }
                }

                if (other.Object.IsType("floor") && other.IntersectsWith(objectView))
                {
                    objectView.ApplyPosition(pos);
                    bool stillIntersects = other.IntersectsWith(objectView);
                    objectView.ApplyPosition(prevpos);
                    if (!stillIntersects)
                    {
                        hit = true;
                        hitView = other;
                        if (o.Vector_y > 0f)
                            o.Vector_y = -o.Vector_y + other.Object.Vector_y;
                    }
                }
            }

            o.Rotation += (float)(o.Vector_x * 1.45f * f);
            objectView.SetRotationValue(o.Rotation);

            // If the next step reaches the floor while falling, the ball lands on a found surface
            // or when not past the floor by more than one step. Otherwise Vector_y is damped by
            // 0.9^f. When neither landing nor resting, gravity adds 1.3^f per call.
            if (o.Center.Y + o.Vector_y >= floor && o.Vector_y > 0f)
            {
                if (surface != null || o.Center.Y + o.Vector_y < floor + o.Vector_y * 2f)
                {
                    o.Vector_x = -o.Vector_x;
                    // Landing cuts Vector_y to a fifth, and a small result is zeroed, e.g. 10 with
                    // f = 1 gives 2, which is below 3 and becomes 0.
                    o.Vector_y = o.Vector_y / 5f;
                    if (o.Vector_y < 3f * f && o.Vector_y > -3f * f)
                        o.Vector_y = 0f;
                    o.Center = new CCPoint(o.Center.X, floor + o.Vector_y);
                    hit = true;
                }
                else
                    o.Vector_y *= (float)Math.Pow(0.9, f);
            }
            else if (o.Center.Y >= floor && o.Vector_y <= 0f)
            {
                // At or below the floor and not falling, vertical speed is damped by 0.8^f. On a
                // surface the ball gets a small upward kick, snaps to the floor, and the surface's
                // Z is stored for the next MoveToSurface probe.
                o.Vector_y = o.Vector_y * (float)Math.Pow(b, f);
                if (surface != null)
                {
                    o.Vector_y = -o.Vector_y * b + 2f;
                    o.Center = new CCPoint(o.Center.X, floor);
                    o.ValueValue("SurfaceDepth", (double)surface.Z);
                }
            }
            else
                o.Vector_y += (float)Math.Pow(1.3, f);

            // Side walls apply only indoors: the right edge is the room width and the left edge is
            // x 20. Each reflects with 0.8^f damping and puts the ball one step back inside.
            bool outside = MyExtensions.BoolValue(o.Room.GetProperties().GetValue("outside"));
            if (!outside)
            {
                if (o.Center.X + o.Width / 2f >= o.Room.GetWidth())
                {
                    o.Vector_x = -o.Vector_x * (float)Math.Pow(b, f);
                    o.Center = new CCPoint((float)(o.Room.GetWidth() - o.Width / 2f + o.Vector_x * f), o.Center.Y);
                    hit = true;
                }
                if (o.Center.X < 20f)
                {
                    o.Vector_x = -o.Vector_x * (float)Math.Pow(b, f);
                    o.Center = new CCPoint((float)(20f + o.Vector_x * f), o.Center.Y);
                    hit = true;
                }
            }

            if (o.Center.Y > 750f)
            {
                o.Vector_y = -1f;
                hit = true;
            }

            // Horizontal dead zone, so speed below 0.1*f stops instead of creeping.
            if (o.Vector_x < 0.1 * f && o.Vector_x > -0.1 * f)
                o.Vector_x = 0f;

            o.Center = new CCPoint(o.Center.X + o.Vector_x * f, o.Center.Y + o.Vector_y * f);
            objectView.ApplyPosition(o.Center);
            objectView.attachment.SetDepth((int)o.Z * 200);

            if (!hit)
                return;

            AudioPlayer sound = objectView.PlaySound();
            if (sound != null)
            {
                // Volume follows speed, e.g. Vector_squared 400 gives 20/50 = 0.4; for a
                // non-negative random number, the position falls between 0.5 and 0.995.
                sound.Volume = (float)Math.Sqrt(o.Vector_squared) / 50f;
                sound.Position = 0.5f + (float)(AppUtilities.NextRandomNumber() % 100 / 200d);
            }

            ParticleEmitter pe = new ParticleEmitter(CGRect.Make(0f, 0f, 400f, 400f));
            // The burst starts at the middle of the 400x400 emitter, runs two frames, then stops
            // emitting.
            pe.StartAtParticle(new CCPoint(200f, 200f), typeof(FadeParticle), 50, 50f, (string)null, objectView);
            objectView.AddSubview(pe);
            pe.ApplyPosition(new CCPoint(0f, 0f));
            pe.Start();
            pe.JumpFrames(2);
            pe.Stop();

            o.State = "Move";
            objectView.UpdateImage();
            objectView.SetRotationValue(0f);
            objectView.SetUserInteractionEnabled(false);
            // Raises the depth 100 above the struck view so the remains draw over it.
            if (hitView != null)
                objectView.attachment.SetDepth(hitView.attachment.GetDepth() + 100);

            objectView.ScheduleOnce(objectView.Destroy, 1f);
        }

        public static void Stereo_playmusic(DHObject obj, ObjectViewLayer stage)
        {
            string file;

            // When switched off, "music" is set to "none" and the stage's active playback is
            // reset.
            if (!obj.Bool("toggle"))
            {
                obj.StringValue("music", "none");
                stage.ResetActive();
                return;
            }

            file = null;

            // Maps known MIDIFile names to tracks, e.g. "music205" gives "MLT2_Stage"; an
            // unmatched name leaves file null, which is still stored and passed to GetItem.
            if (MyExtensions.IsEqualToString(obj.StringValue("MIDIFile"), "resources.MLT1_Stage"))
                file = "MLT1_Stage";

            if (MyExtensions.IsEqualToString(obj.StringValue("MIDIFile"), "resources.CG1_Stage"))
                file = "CG1_Stage";

            if (MyExtensions.IsEqualToString(obj.StringValue("MIDIFile"), "music205"))
                file = "MLT2_Stage";

            if (MyExtensions.IsEqualToString(obj.StringValue("MIDIFile"), "MI217_Stage"))
                file = "MI217_Stage";

            obj.StringValue("music", file);
            stage.GetItem(file);
        }
	}
}
