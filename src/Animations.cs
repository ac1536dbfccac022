/*
 * Animates a bus object once per call, which suggests a per-frame animation step. It offsets the
 * body against its wheels by a small random bob. It keeps a short history of X positions, which
 * sets the facing direction and drives the engine sound. The body, its parts and its passengers
 * are mirrored to match that facing, and the wheel rotation is set from the X position. When the
 * object's Moving flag is false, it also applies frame-rate scaled friction and room-edge handling
 * to the horizontal velocity.
 */
using System;
using System.Collections.Generic;
using BriroVia;
using CocosSharp;
using ExtensionMethods;
using App.Animation;
using Randomness;
using Collections2;
using GameItems;
using Nodes;
using GameData;
using Audio;
using Localization;

namespace BriroVia
{
    internal partial class Animations
    {
        public static void Schoolbus(ObjectView car)
        {
            CCNode carNode = car;

            ObjectView frontWheel = (ObjectView)car.Object.TempObject(ResourceStrings.Lookup(15150));
            // If the front wheel temp object is absent, the method returns before changing
            // anything.
            if (frontWheel == null)
                return;
            ObjectView backWheel = (ObjectView)car.Object.TempObject(ResourceStrings.Lookup(15192));
            List<ObjectView> parts = new List<ObjectView>();
            parts.Add((ObjectView)car.Object.TempObject(ResourceStrings.Lookup(14806)));
            parts.Add((ObjectView)car.Object.TempObject(ResourceStrings.Lookup(14900)));
            parts.Add((ObjectView)car.Object.TempObject(ResourceStrings.Lookup(14938)));
            parts.Add((ObjectView)car.Object.TempObject(ResourceStrings.Lookup(14976)));
            parts.Add((ObjectView)car.Object.TempObject(ResourceStrings.Lookup(15470)));
            parts.Add((ObjectView)car.Object.TempObject(ResourceStrings.Lookup(15508)));

            // The body bobs up while the wheels stay on the ground.
            float bob = AppUtilities.NextRandomNumber() % 2 / 2.5f;
            // Body and wheels are placed from their Object.Center each call, so the opposite bob
            // offsets replace last frame's offsets rather than adding to them.
            car.ApplyPosition(new CCPoint(car.GetPositionValue().X, car.Object.Center.Y + bob));
            frontWheel.ApplyPosition(new CCPoint(frontWheel.GetPositionValue().X, frontWheel.Object.Center.Y - bob));
            backWheel.ApplyPosition(new CCPoint(backWheel.GetPositionValue().X, backWheel.Object.Center.Y - bob));

            // Recent positions decide the direction the bus faces.
            object trackValue = car.Object.ObjectValue(ResourceStrings.Lookup(14820));
            ObjectList track = trackValue as ObjectList;
            if (track != null)
            {
                // The newest X goes in at index 0, so the list runs from newest to oldest.
                track.Insert(0, ValueFactory.FromInt((int)car.GetPositionValue().X));
                if (track.Count > 30)
                {
                    // Trimming keeps at most 30 entries, so travelled compares the current X with
                    // the oldest kept one. For example, current 500 and oldest 250 gives 250,
                    // which is over 200 and sets the flag to false; movement within ±200 keeps the
                    // previous facing.
                    track.RemoveAt(track.Count - 1);
                    int travelled = (int)car.GetPositionValue().X - MyExtensions.IntValue(track[track.Count - 1]);
                    if (car.Object.Moving)
                    {
                        if (travelled > 200)
                            car.Object.BoolValue(ResourceStrings.Lookup(13322), false);
                        else if (travelled < -200)
                            car.Object.BoolValue(ResourceStrings.Lookup(13322), true);
                    }
                }
            }

            bool facingLeft = car.Object.Bool(ResourceStrings.Lookup(13322));
            float rotation;
            if (facingLeft)
            {
                // Facing left makes ScaleX negative, and ScaleY takes its positive magnitude.
                carNode.ScaleX = -Math.Abs(carNode.ScaleX);
                carNode.ScaleY = -carNode.ScaleX;
                // Dividing by scale means a larger bus turns its wheels less per pixel. For
                // example, X 900 at scale 1 gives 180 facing right and -180 facing left.
                rotation = -(int)(car.GetPositionValue().X / carNode.ScaleY) % 360;
                backWheel.SetRotationValue(rotation);
                frontWheel.SetRotationValue(rotation);
            }
            else
            {
                carNode.ScaleX = Math.Abs(carNode.ScaleX);
                // ScaleY is assigned only after this line, so the rotation uses the ScaleY left
                // from the previous call.
                rotation = (int)(car.GetPositionValue().X / carNode.ScaleY) % 360;
                backWheel.SetRotationValue(rotation);
                frontWheel.SetRotationValue(rotation);
                carNode.ScaleY = carNode.ScaleX;
            }

            string partState;
            string childState;
            if (facingLeft)
            {
                partState = ResourceStrings.Lookup(13322);
                childState = ResourceStrings.Lookup(13414);
            }
            else
            {
                partState = ResourceStrings.Lookup(13334);
                childState = ResourceStrings.Lookup(13362);
            }

            foreach (ObjectView part in parts)
            {
                CCNode partNode = part;
                part.Object.StringValue(ResourceStrings.Lookup(10792), partState);
                // Parts are flipped only horizontally; ScaleY stays positive.
                partNode.ScaleX = facingLeft ? -Math.Abs(partNode.ScaleX) : Math.Abs(partNode.ScaleX);
                partNode.ScaleY = Math.Abs(partNode.ScaleX);
                if (part.GetSubviewList().Count > 0)
                {
                    ObjectView child = (ObjectView)(object)part.GetSubviewList()[0];
                    child.Object.Position_state = childState;
                    child.UpdateImage();
                }
            }

            // The stored flag mirrors the current facing, so Schoolbus_init runs only on a change
            // of direction, not every call.
            if (car.Object.Bool(ResourceStrings.Lookup(15394)) != facingLeft)
            {
                car.Object.BoolValue(ResourceStrings.Lookup(15394), facingLeft);
                Schoolbus_init(car);
            }

            foreach (UiView node in car.CollectDescendants())
            {
                if (node.GetSubviewList().Count <= 0)
                    continue;
                // Only descendants whose first subview is an ObjectView of the looked-up type are
                // treated as passengers.
                ObjectView passenger = (object)node.GetSubviewList()[0] as ObjectView;
                if (passenger == null)
                    continue;
                if (!passenger.Object.IsType(ResourceStrings.Lookup(10768)))
                    continue;
                passenger.Object.Vector_x = facingLeft ? -0.1f : 0.1f;
                passenger.ApplyPosition(passenger.Object.Center);
                // When facing left, passengers are shifted 44 units right of their center.
                if (facingLeft)
                    passenger.ApplyPosition(new CCPoint(passenger.Object.Center.X + 44f, passenger.Object.Center.Y));
            }

            // Engine sound follows the recent speed.
            float drift = 0f;
            if (track != null && track.Count > 5)
            {
                // The differences telescope to track[0] minus track[4]. For example, entries 120,
                // 110, 100, 90, 80 give a drift of 40.
                for (int i = 1; i < 5; i++)
                    drift += MyExtensions.IntValue(track[i - 1]) - MyExtensions.IntValue(track[i]);
            }

            AudioPlayer engineSound = car.RoomView.GetSound(ResourceStrings.Lookup(12708), true);
            float pitch = car.Object.Value(ResourceStrings.Lookup(15352));
            engineSound.SetLooping(true);
            // A drift of 40 gives a target of 1.8. The stored pitch then moves toward it by 0.01
            // per call, with a ±0.01 dead band so it doesn't oscillate.
            float targetPitch = Math.Abs(drift) / 50f + 1f;
            if (pitch < targetPitch - 0.01)
                pitch += 0.01f;
            else if (pitch > targetPitch + 0.01)
                pitch -= 0.01f;
            car.Object.ValueValue(ResourceStrings.Lookup(15352), (double)pitch);

            // Volume follows pitch minus 0.5 and can rise by only 0.05 per call, but it drops at
            // once, then is clamped to 0..1. For example, pitch 1.8 with current volume 0.2 gives
            // 0.25.
            float volume = pitch - 0.5f;
            if (volume > engineSound.Volume)
                volume = engineSound.Volume + 0.05f;
            volume = Math.Min(volume, 1f);
            volume = Math.Max(volume, 0f);
            engineSound.Volume = volume;
            engineSound.Position = pitch;

            // Everything below runs only while the Moving flag is false.
            if (car.Object.Moving)
                return;

            // Z is the center Y plus half the scaled height; the z-order is 200 times its integer
            // part.
            car.Object.Z = car.Object.Center.Y + car.Object.Height * carNode.ScaleY / 2f;
            car.attachment.SetZOrder(200 * (int)car.Object.Z);

            // steps counts 0.02-second ticks in the frame, so the decay is frame-rate independent.
            // For example, delta 0.04 gives steps 2 and a factor of 0.95² = 0.9025.
            double steps = AnimationQueue.GetDeltaTime() / 0.02;
            bool bounced = false;

            if (car.Object.Center.X < 0f)
            {
                // Past the left edge, a bus with ScaleY above 0.99 and a tile at (-1, 0) may drive
                // off; its velocity is zeroed once it is beyond -500 while moving left faster than
                // 1. Otherwise, leftward motion marks a bounce and other motion is set to 6.
                if (carNode.ScaleY > 0.99 && ResourceCache.GetInstance().GetTileAt(car.Object.Room, -1, 0) != null)
                {
                    if (car.Object.Vector_x < -1d && car.GetPositionValue().X < -500f)
                        car.Object.Vector_x = 0f;
                }
                else
                {
                    if (car.Object.Vector_x < 0f)
                        bounced = true;
                    else if (car.Object.Vector_x >= 0f)
                        car.Object.Vector_x = 6f;
                }
            }

            if (car.Object.Center.X > car.Object.Room.GetWidth())
            {
                // The right edge works the same way against the room width, a tile at (1, 0), a
                // limit of 1524 and a push of -6, without the scale check.
                if (ResourceCache.GetInstance().GetTileAt(car.Object.Room, 1, 0) != null)
                {
                    if (car.Object.Vector_x > 1d && car.GetPositionValue().X > 1524f)
                        car.Object.Vector_x = 0f;
                }
                else
                {
                    if (car.Object.Vector_x > 0f)
                        bounced = true;
                    else if (car.Object.Vector_x <= 0f)
                        car.Object.Vector_x = -6f;
                }
            }

            // A bounce uses the stronger 0.8 damping per tick instead of 0.95.
            float friction = bounced ? 0.8f : 0.95f;
            car.Object.Vector_x = car.Object.Vector_x * (float)Math.Pow((double)friction, steps);
            // Snapping tiny speeds to zero lets the exponential decay actually stop.
            if (Math.Abs(car.Object.Vector_x) < 0.01)
                car.Object.Vector_x = 0f;

            car.Object.Center = new CCPoint(car.Object.Center.X + car.Object.Vector_x, car.Object.Center.Y);
            // Only X is taken from the updated center; the view's current Y, which includes the
            // bob, is kept.
            car.ApplyPosition(new CCPoint(car.Object.Center.X, car.GetPositionValue().Y));
        }
    }
}
