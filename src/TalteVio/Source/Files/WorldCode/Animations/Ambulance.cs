/*
 * Runs one animation step for a vehicle view, with its state kept in the object's named values
 * between calls. It hides or shows a marker by who is in a cabin and blinks eight lights from
 * wall-clock time while a flag is set. It raises that flag and starts a looping sound when either
 * seat holds something, and it logs recent X positions to pick a facing. Facing drives mirroring,
 * wheel angle and an engine sound whose pitch and volume follow recent movement. When the object
 * is not Moving, the method also moves it by its own velocity with friction and room-edge rules.
 */
using System.Collections.Generic;
using ExtensionMethods;
using System;
using System.Linq;
using CocosSharp;
using Localization;
using GameData;

namespace BriroVia
{
    partial class Animations
    {
        public static void Ambulance(ObjectView car)
        {
            var signal = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(15734));
            var cabin = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(15686));
            // Without a cabin the method stops here, so none of the lights, sounds, facing or
            // movement below are updated on this call.
            if (cabin == null) return;
            var occupant = cabin.Object.GetObjectOn(ResourceStrings.DecryptResourceString(16066));
            // The marker is hidden when nothing is on the cabin or when the occupant's PersonType
            // equals the given string.
            signal.SetHidden(occupant == null || occupant.PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(16088)));

            var light1 = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(15860));
            var light2 = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(15876));
            var light3 = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(15892));
            var light4 = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(15908));
            var light5 = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(15924));
            var light6 = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(15940));
            var light7 = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(15956));
            var light8 = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(15972));

            if (car.Object.Bool(ResourceStrings.DecryptResourceString(15522)))
            {
                // DateTime ticks are 100-nanosecond units, so dividing by 1e7 gives seconds.
                // Because the time is absolute, every vehicle blinks in the same phase.
                var seconds = DateTime.UtcNow.Ticks / 1e+07;
                var tick = (ulong)(seconds * 20d);
                // tick counts twentieths of a second. light1 shows only on even ticks with tick %
                // 20 ≤ 10, and light2 only on even ticks with tick % 20 ≥ 10. At tick % 20 = 4
                // only light1 shows, at 5 neither shows, and at 10 both show.
                light1.SetHidden(tick % 20ul > 10ul || tick % 2ul != 0ul);
                light2.SetHidden(tick % 20ul < 10ul || tick % 2ul != 0ul);
                // The same pattern runs at 16 steps per second, and lights 4 and 8 copy lights 3
                // and 7.
                tick = (ulong)(seconds * 16d);
                light3.SetHidden(tick % 20ul > 10ul || tick % 2ul != 0ul);
                light4.SetHidden(light3.GetHidden());
                light7.SetHidden(tick % 20ul < 10ul || tick % 2ul != 0ul);
                light8.SetHidden(light7.GetHidden());
                // Lights 5 and 6 use a third rate, 25 steps per second, so the three pairs drift
                // out of phase with each other.
                tick = (ulong)(seconds * 25d);
                light5.SetHidden(tick % 20ul > 10ul || tick % 2ul != 0ul);
                light6.SetHidden(tick % 20ul < 10ul || tick % 2ul != 0ul);
                Bother_dog(car);
            }
            else
            {
                light1.SetHidden(true);
                light2.SetHidden(true);
                light3.SetHidden(true);
                light4.SetHidden(true);
                light5.SetHidden(true);
                light6.SetHidden(true);
                light7.SetHidden(true);
                light8.SetHidden(true);
            }

            var wheel1 = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(15150));
            var wheel2 = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(15192));
            var seat1 = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(14806));
            var seat2 = (ObjectView)car.Object.TempObject(ResourceStrings.DecryptResourceString(14938));
            var sirenOn = car.Object.Bool(ResourceStrings.DecryptResourceString(12152));

            // Both seats are checked with the same key, so one occupied seat is enough.
            if (seat1.Object.GetObjectOn(ResourceStrings.DecryptResourceString(10792)) != null
                || seat2.Object.GetObjectOn(ResourceStrings.DecryptResourceString(10792)) != null)
            {
                // The flags are set and the looping sound is started only on the off-to-on change,
                // not on every call.
                if (!sirenOn)
                {
                    car.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), true);
                    car.Object.BoolValue(ResourceStrings.DecryptResourceString(15522), true);
                    car.RoomView.PlaySound(ResourceStrings.DecryptResourceString(15366), true);
                }
                // For a non-negative draw, n % 2 / 2.5f gives 0 or 0.4. The car is raised by that
                // amount and the wheels are lowered by it, which makes the body jitter.
                var bounce = Randomness.AppUtilities.NextRandomNumber() % 2 / 2.5f;
                car.ApplyPosition(new CCPoint(car.GetPositionValue().X, car.Object.Center.Y + bounce));
                wheel1.ApplyPosition(new CCPoint(wheel1.GetPositionValue().X, wheel1.Object.Center.Y - bounce));
                wheel2.ApplyPosition(new CCPoint(wheel2.GetPositionValue().X, wheel2.Object.Center.Y - bounce));
            }
            else if (sirenOn)
            {
                // Emptying both seats clears the two flags; the sound started above is not stopped
                // here.
                car.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), false);
                car.Object.BoolValue(ResourceStrings.DecryptResourceString(15522), false);
            }

            var positions = car.Object.ObjectValue(ResourceStrings.DecryptResourceString(14820)) as Collections2.ObjectList;
            // The newest X goes in at index 0, so index 0 is always the current position.
            positions.Insert(0, GameItems.ValueFactory.FromInt((int)car.GetPositionValue().X));
            // The list is capped at 30 entries by dropping the oldest one. drift then compares the
            // current X with the oldest entry kept: with X at 900 and the oldest at 650, drift is
            // 250, which sets the facing flag to false.
            if (positions.Count > 30)
            {
                positions.RemoveAt(positions.Count - 1);
                var drift = (int)car.GetPositionValue().X - positions[positions.Count - 1].IntValue();
                if (car.Object.Moving)
                {
                    if (drift > 200)
                        car.Object.BoolValue(ResourceStrings.DecryptResourceString(13322), false);
                    else if (drift < -200)
                        car.Object.BoolValue(ResourceStrings.DecryptResourceString(13322), true);
                }
            }

            var facingLeft = car.Object.Bool(ResourceStrings.DecryptResourceString(13322));
            float angle;
            if (!facingLeft)
            {
                car.ScaleX = Math.Abs(car.ScaleX);
                car.ScaleY = car.ScaleX;
                // The wheel angle tracks the distance travelled. With X = 600 and a scale of 1,
                // 600 / 1.2 gives 500, and 500 % 360 gives 140. Facing left, the negation binds
                // before %, which gives −140.
                angle = (int)(car.GetPositionValue().X / 1.2 / car.ScaleY) % 360;
            }
            else
            {
                car.ScaleX = -Math.Abs(car.ScaleX);
                car.ScaleY = -car.ScaleX;
                angle = -(int)(car.GetPositionValue().X / 1.2 / car.ScaleY) % 360;
            }
            wheel2.SetRotationValue(angle);
            wheel1.SetRotationValue(angle);

            // The two state strings are chosen by facing and then applied to both seats.
            var seatState = ResourceStrings.DecryptResourceString(13334);
            var positionState = ResourceStrings.DecryptResourceString(13362);
            if (facingLeft)
            {
                seatState = ResourceStrings.DecryptResourceString(13322);
                positionState = ResourceStrings.DecryptResourceString(13414);
            }
            foreach (var seat in new List<ObjectView> { seat1, seat2 })
            {
                seat.Object.StringValue(ResourceStrings.DecryptResourceString(10792), seatState);
                // Seats are mirrored like the car. The first subview gets the matching
                // Position_state and redraws its image.
                seat.ScaleX = facingLeft ? -Math.Abs(seat.ScaleX) : Math.Abs(seat.ScaleX);
                seat.ScaleY = Math.Abs(seat.ScaleX);
                if (seat.GetSubviewList().Count > 0)
                {
                    var image = (ObjectView)seat.GetSubviewList()[0];
                    image.Object.Position_state = positionState;
                    image.UpdateImage();
                }
            }

            // The facing is stored, so Ambulance_init runs only on the call where the facing
            // changes.
            if (car.Object.Bool(ResourceStrings.DecryptResourceString(15394)) != facingLeft)
            {
                car.Object.BoolValue(ResourceStrings.DecryptResourceString(15394), facingLeft);
                Ambulance_init(car);
            }

            // The sum telescopes to positions[0] − positions[4], which is the movement over the
            // last four calls. It stays 0 until the list holds more than five entries.
            float distance = 0f;
            if (positions.Count > 5)
            {
                for (int i = 1; i < 5; i++)
                    distance += positions[i - 1].IntValue() - positions[i].IntValue();
            }

            var engine = car.RoomView.PlaySound(ResourceStrings.DecryptResourceString(15522), true);
            float pitch = car.Object.Value(ResourceStrings.DecryptResourceString(15352));
            engine.SetLooping(true);
            // The target pitch is 1 at rest and grows by 1 for every 500 units moved; a distance
            // of 250 gives 1.5. Pitch climbs by at most 0.01 per call and drops 0.01 per call when
            // it is above the target.
            var targetPitch = Math.Abs(distance) / 500f + 1f;
            if (pitch < targetPitch)
                pitch = Math.Min(targetPitch, pitch + 0.01f);
            else if (pitch > targetPitch)
                pitch -= 0.01f;

            var volume = engine.Volume;
            // While the flag is on, volume follows pitch − 0.5 but rises by no more than 0.05 per
            // call. With pitch at 1.5 and volume at 0.6, the new volume is 0.65. When the flag is
            // off, volume fades by 0.01 per call and pitch is tied to it.
            if (car.Object.Bool(ResourceStrings.DecryptResourceString(15522)))
            {
                volume = pitch - 0.5f;
                if (volume > engine.Volume)
                    volume = engine.Volume + 0.05f;
            }
            else
            {
                volume -= 0.01f;
                pitch = volume + 0.5f;
            }
            volume = Math.Min(volume, 1f);
            volume = Math.Max(volume, 0f);
            engine.Volume = volume;
            engine.Position = pitch;
            // The stored pitch is the starting point for the next call's 0.01 step.
            car.Object.ValueValue(ResourceStrings.DecryptResourceString(15352), (double)pitch);

            // Everything below, the velocity and edge handling, runs only when the object is not
            // Moving.
            if (car.Object.Moving) return;

            // Depth is taken from the bottom edge, the centre plus half the scaled height, so
            // lower vehicles draw in front.
            car.Object.Z = car.Object.Center.Y + car.Object.Height * car.ScaleY / 2f;
            car.attachment.SetZOrder(200 * (int)car.Object.Z);
            // Friction is normalised to 50 steps per second. A frame of 0.04 s gives 2 steps and a
            // factor of 0.95² = 0.9025.
            var steps = App.Animation.AnimationQueue.GetDeltaTime() / 0.02;
            var friction = 0.95f;
            var braking = false;

            if (car.Object.Center.X < 0f)
            {
                // Past the left edge with a neighbouring tile, the vehicle may keep going. It is
                // stopped only once it is beyond −500 and still moving left faster than 1.
                if (car.ScaleY > 0.99 && ResourceCache.GetInstance().GetTileAt(car.Object.Room, -1, 0) != null)
                {
                    if (car.Object.Vector_x < -1f && car.GetPositionValue().X < -500f)
                        car.Object.Vector_x = 0f;
                }
                else if (car.Object.Vector_x < 0f)
                {
                    braking = true;
                }
                else
                {
                    car.Object.Vector_x = 6f;
                }
            }

            // At the right edge with no neighbour, the vehicle brakes while heading out or is
            // pushed back at −6. With a neighbour, it is stopped past 1524.
            if (car.Object.Center.X > car.Object.Room.GetWidth())
            {
                if (ResourceCache.GetInstance().GetTileAt(car.Object.Room, 1, 0) == null)
                {
                    if (car.Object.Vector_x > 0f)
                        braking = true;
                    else
                        car.Object.Vector_x = -6f;
                }
                else if (car.Object.Vector_x > 1d && car.GetPositionValue().X > 1524f)
                {
                    car.Object.Vector_x = 0f;
                }
            }

            if (braking)
                friction = 0.8f;
            car.Object.Vector_x = car.Object.Vector_x * (float)Math.Pow(friction, steps);
            // Velocities below 0.01 snap to zero so the decay ends.
            if (Math.Abs(car.Object.Vector_x) < 0.01)
                car.Object.Vector_x = 0f;
            // Velocity is added once per call, not scaled by steps. Y is kept from the view, so
            // the bounce offset stays in place.
            car.Object.Center = new CCPoint(car.Object.Center.X + car.Object.Vector_x, car.Object.Center.Y);
            car.ApplyPosition(new CCPoint(car.Object.Center.X, car.GetPositionValue().Y));
        }
    }
}
