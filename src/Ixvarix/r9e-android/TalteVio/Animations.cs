/*
 * Frame and setup handlers for objects in a room: a particle exhaust that trails a player view,
 * objects that move between rooms when they cross an edge, a sliding door sound, a washing machine
 * that toggles a spin and a timeline, and a wandering insect that falls once hit. Every handler
 * receives an ObjectView and keeps its state in string-keyed flags and values on the view's
 * DHObject, with the keys taken from ResourceStrings. Exhaust_init must run before Exhaust,
 * because Exhaust reads the emitter back as the first subview. Key 12152 is the running flag
 * shared by all the washing machine handlers, and Exhaust reads the same key on the player.
 */
using Audio;
using Audio2;
using GameData;
using CocosSharp;
using Game;
using Game.Rooms;
using Localization;
using Notifications;
using Randomness;
using ReverseParticles;
using System;

namespace BriroVia
{
    internal partial class Animations
    {
        public static void Exhaust_init(ObjectView view)
        {
            // The rectangle runs from -1024 to 2048 in x and from -768 to 1000 in y, so particles
            // can travel well past the room's edges.
            ParticleEmitter parEmitter = new ParticleEmitter(CGRect.Make(-1024f, -768f, 3072f, 1768f));
            view.AddSubview(parEmitter);
            // Starting the emitter and stopping it at once leaves it set up for five particles
            // with no parent view. Exhaust restarts it with the player attached while
            // ParentObjectView is still null.
            parEmitter.StartAtParticle(new CCPoint(1024f, 768f), typeof(ReverseFadeParticle), 5, 0.4f, null, null);
            parEmitter.Stop();

            // Each of the three cached objects gets one relocation check. Any that is missing or
            // already in this room is skipped inside the call.
            DHObject obj = ResourceCache.GetCachedObject(ResourceStrings.Lookup(12708));
            _find_vehicleView(obj, view);
            obj = ResourceCache.GetCachedObject(ResourceStrings.Lookup(16066));
            _find_vehicleView(obj, view);
            obj = ResourceCache.GetCachedObject(ResourceStrings.Lookup(16100));
            _find_vehicleView(obj, view);
        }

        public static void _find_vehicleView(DHObject car, ObjectView view)
        {
            EventRelay relay = EventRelay.GetSharedInstance();
            if (relay != null && relay.IsActive)
            {
                return;
            }
            if (car == null)
            {
                return;
            }
            if (car.Room == view.Object.Room)
            {
                return;
            }

            // There are two fixed room pairs, matched by index and light level. Here the object is
            // placed at (700, 300) whatever its position was, and value 8220 is set to 0.3. The
            // reverse case also requires Center.Y below 500.
            if (view.Object.Room.GetIndex() == -1 && view.Object.Room.GetLightLevel() == 4
                && car.Room.GetIndex() == 100 && car.Room.GetLightLevel() == 101)
            {
                car.Center = new CCPoint(700f, 300f);
                car.Room.TransferHeld(car, view.Object.Room);
                view.RoomView.RefreshViews();
                RoomLayer.Instance.MarkNeedsDisplay();
                car.ValueValue(ResourceStrings.Lookup(8220), 0.3);
                return;
            }

            if (view.Object.Room.GetIndex() == 100 && view.Object.Room.GetLightLevel() == 101
                && car.Center.Y < 500f
                && car.Room.GetIndex() == -1 && car.Room.GetLightLevel() == 4)
            {
                car.Center = new CCPoint(600f, 700f);
                car.Room.TransferHeld(car, view.Object.Room);
                view.RoomView.RefreshViews();
                RoomLayer.Instance.MarkNeedsDisplay();
                car.ValueValue(ResourceStrings.Lookup(8220), 1d);
                return;
            }

            // isAbove is true when Center.Y plus half the height is under 680, and it picks the
            // stricter crossing test. For example, with width 100 and room width 1024, a true
            // isAbove needs Center.X above 1124, while a false one only needs Center.X above 974.
            bool isAbove = car.Center.Y + car.Height / 2f < 680f;

            Room2 neighbor = ResourceCache.GetShared().GetTileAt(view.Object.Room, -1, 0);
            if (neighbor != null && car.Room == neighbor)
            {
                bool passedRight = isAbove
                    ? car.Center.X - car.Width / 2f > car.Room.GetWidth() + 50f
                    : car.Center.X + car.Width / 2f > car.Room.GetWidth();
                if (!passedRight)
                {
                    return;
                }
                // car.Room is the left neighbour at this point, so its width is subtracted. With a
                // width of 1024, an X of 1130 becomes 106 in this room.
                car.Center = new CCPoint(car.Center.X - car.Room.GetWidth(), car.Center.Y);
                // The object's top edge is raised to at least 820. With height 100, a Center.Y of
                // 700 becomes 770.
                if (car.Center.Y + car.Height / 2f < 820f)
                {
                    car.Center = new CCPoint(car.Center.X, 820f - car.Height / 2f);
                }
                neighbor.TransferHeld(car, view.Object.Room);
                view.RoomView.RefreshViews();
                RoomLayer.Instance.MarkNeedsDisplay();
                return;
            }

            neighbor = ResourceCache.GetShared().GetTileAt(view.Object.Room, 1, 0);
            if (neighbor == null || car.Room != neighbor)
            {
                return;
            }
            bool passedLeft = isAbove
                ? car.Center.X + car.Width / 2f < -50f
                : car.Center.X - car.Width / 2f < 0f;
            if (!passedLeft)
            {
                return;
            }
            // The shift uses this room's width. With a width of 1024, an X of -60 becomes 964.
            car.Center = new CCPoint(car.Center.X + view.Object.Room.GetWidth(), car.Center.Y);
            if (car.Center.Y + car.Height / 2f < 820f)
            {
                car.Center = new CCPoint(car.Center.X, 820f - car.Height / 2f);
            }
            neighbor.TransferHeld(car, view.Object.Room);
            view.RoomView.RefreshViews();
            RoomLayer.Instance.MarkNeedsDisplay();
        }

        public static void Exhaust(ObjectView view)
        {
            // This relies on Exhaust_init having added the emitter as the first subview.
            ParticleEmitter parEmitter = view.GetSubviewList()[0] as ParticleEmitter;
            ObjectView player = view.RoomView.FindView(ResourceStrings.Lookup(12708));
            if (player == null)
            {
                return;
            }
            if (parEmitter.ParentObjectView == null)
            {
                parEmitter.StartAtParticle(new CCPoint(1024f, 768f), typeof(ReverseFadeParticle), 5, 0.4f, null, player);
            }
            // The point (11, 186) in the player view's space is converted into emitter space each
            // frame, so the exhaust source moves with the player.
            CCPoint source = parEmitter.ConvertPointFromView(new CCPoint(11f, 186f), player);
            parEmitter.Source(source);
            if (player.Object.Bool(ResourceStrings.Lookup(12152)))
            {
                parEmitter.Start();
            }
            else
            {
                parEmitter.Stop();
            }
            // One below the player's z-order, so the exhaust draws behind the player.
            view.attachment.SetZOrder(player.attachment.GetZOrder() - 1);
        }

        public static void MPC_slidingDoor(ObjectView objectView)
        {
            DHObject obj = objectView.Object;
            // This handler only adjusts a sound that is already playing.
            if (!objectView.SoundPlaying)
            {
                return;
            }
            AudioPlayer music = objectView.PlaySound();
            // This test reads the volume left over from the previous frame, before the assignment
            // below changes it. The stop sound plays only when the left edge exactly equals one of
            // the two stored values.
            if (obj.Moving && music.Volume > 0f
                && obj.Value(ResourceStrings.Lookup(16122)) > 0f
                && obj.Vector_x == 0f)
            {
                float left = obj.Center.X - obj.Width / 2f;
                if (left == obj.Value(ResourceStrings.Lookup(11292)) || left == obj.Value(ResourceStrings.Lookup(11316)))
                {
                    AudioPlayer stopSound = objectView.RoomView.PlaySound(ResourceStrings.Lookup(16148), false);
                    stopSound.Volume = music.Volume;
                }
            }
            // Volume follows speed. A Vector_x of 3 gives volume 1, and 1.5 gives 0.5.
            music.Volume = Math.Abs(obj.Vector_x) / 3f;
            // Playback stops once |Vector_x| is below 0.15 and the object is no longer moving.
            if (music.Volume < 0.05 && !obj.Moving)
            {
                music.Stop();
            }
        }

        public static void Washing_machine_init(ObjectView view)
        {
            ObjectView laundry = view.RoomView.FindView(ResourceStrings.Lookup(16170));
            if (laundry == null)
            {
                return;
            }
            // The flag is cleared first because Washing_machine toggles it. Without clearing it,
            // Washing_machine would stop the machine instead of restarting the spin and timeline
            // for a saved running state.
            if (!laundry.Object.Bool(ResourceStrings.Lookup(12152)))
            {
                return;
            }
            laundry.Object.BoolValue(ResourceStrings.Lookup(12152), false);
            Washing_machine(view);
        }

        public static void MPC_washing_machine_mpc(ObjectView laundry)
        {
            bool isProgress = laundry.Object.Bool(ResourceStrings.Lookup(16188));
            bool isRunning = laundry.Object.Bool(ResourceStrings.Lookup(12152));
            // Trace with running true and progress false: running is set false and progress true,
            // then Washing_machine starts the machine and sets running true again. In the opposite
            // case the machine stops and both flags end false. Either way the two flags end equal
            // and the animation matches them.
            if (isRunning == isProgress)
            {
                return;
            }
            laundry.Object.BoolValue(ResourceStrings.Lookup(12152), !isRunning);
            laundry.Object.BoolValue(ResourceStrings.Lookup(16188), isRunning);
            Washing_machine(laundry);
        }

        public static void Washing_machine_mpc(ObjectView laundry)
        {
            // Bother_dog is only called while the running flag is set.
            if (laundry.Object.Bool(ResourceStrings.Lookup(12152)))
            {
                Bother_dog(laundry);
            }
        }

        public static void Washing_machine(ObjectView view)
        {
            ObjectView laundry = view.RoomView.FindView(ResourceStrings.Lookup(16170));
            if (laundry == null)
            {
                return;
            }
            // When running, the handler clears the flag and stops both the laundry's actions and
            // the room timeline. Otherwise it starts them.
            if (laundry.Object.Bool(ResourceStrings.Lookup(12152)))
            {
                laundry.Object.BoolValue(ResourceStrings.Lookup(12152), false);
                laundry.StopAllActions();
                laundry.RoomView.StopTimeline();
                return;
            }
            string action_path = ResourceStrings.Lookup(16202);
            laundry.RoomView.PlayTimeline(action_path);
            laundry.Object.BoolValue(ResourceStrings.Lookup(12152), true);
            // -90 degrees every 0.1 seconds, repeated forever, is 2.5 turns per second.
            CCRotateBy action = new CCRotateBy(0.1f, -90f);
            CCRepeatForever spawn = new CCRepeatForever(action);
            laundry.RunAction(spawn);
        }

        public static void Killbee(ObjectView objectView)
        {
            objectView.Object.BoolValue(ResourceStrings.Lookup(16244), true);
            // Insect adds 1 to Vector_y each frame while flag 16244 is set. Starting from -5, the
            // vertical speed reaches 0 after five frames and then grows.
            objectView.Object.Vector_y = -5f;
            objectView.Object.Vector_x = -5f;
            objectView.RoomView.PlaySound(ResourceStrings.Lookup(16256), false);
        }

        public static void Start_insect(ObjectView objectView)
        {
            ObjectView insect = objectView.RoomView.FindView(ResourceStrings.Lookup(16280));
            if (insect == null)
            {
                return;
            }
            // An insect that is already active is left alone, so its position is not reset.
            if (insect.Object.Bool(ResourceStrings.Lookup(16290)))
            {
                return;
            }
            insect.Object.BoolValue(ResourceStrings.Lookup(16290), true);
            insect.Object.BoolValue(ResourceStrings.Lookup(16244), false);
            insect.SetOpacityValue(1f);
            // X starts at the left edge of this object and adds a fraction (random mod 100)/100 of
            // its width. With width 200 and position 500, a random value of 37 gives 400 + 74 =
            // 474.
            insect.ApplyPosition(new CCPoint(objectView.GetPositionValue().X - objectView.Object.Width / 2f + AppUtilities.NextRandomNumber() % 100 / 100f * objectView.Object.Width, objectView.GetPositionValue().Y));
            insect.Object.Vector_x = 0f;
            insect.Object.Vector_y = 0f;
        }

        public static void Insect(ObjectView objectView)
        {
            // An inactive insect is kept invisible.
            if (!objectView.Object.Bool(ResourceStrings.Lookup(16290)))
            {
                objectView.SetOpacityValue(0f);
                return;
            }
            SoundPlayer music = objectView.BackgroundSound;
            if (music == null)
            {
                music = objectView.PlayBackgroundSound(ResourceStrings.Lookup(16306));
            }
            DHObject obj = objectView.Object;

            // These bounds are the 1024 by 768 area widened by 10 on each side. Outside them the
            // volume falls 0.02 per frame, about 50 frames from 1 to 0, and then the insect is
            // deactivated.
            if (objectView.GetPositionValue().X > 1034f
                || objectView.GetPositionValue().X < -10f
                || objectView.GetPositionValue().Y < -10f
                || objectView.GetPositionValue().Y > 778f)
            {
                if (music.GetVolume() > 0f)
                {
                    music.SetVolume(music.GetVolume() - 0.02f);
                }
                else
                {
                    music.SetVolume(0f);
                    objectView.Object.BoolValue(ResourceStrings.Lookup(16290), false);
                }
            }
            else
            {
                music.SetVolume(1f);
            }

            if (obj.Bool(ResourceStrings.Lookup(16244)))
            {
                // A hit insect is held at volume 0.02 while in bounds, because the line above
                // resets it to 1 each frame.
                if (music.GetVolume() > 0f)
                {
                    music.SetVolume(0.02f);
                }
                obj.Vector_y += 1f;
            }
            else
            {
                // Each random step lies between -0.2 and 0.198 per frame, so the speed drifts
                // instead of jumping.
                obj.Vector_y += (AppUtilities.NextRandomNumber() % 200 / 100f - 1f) / 5f;
                obj.Vector_x += (AppUtilities.NextRandomNumber() % 200 / 100f - 1f) / 5f;
            }

            // The view is mirrored so it faces its horizontal direction of travel.
            if (obj.Vector_x < 0f)
            {
                objectView.ScaleX = -1f;
            }
            else
            {
                objectView.ScaleX = 1f;
            }
            objectView.ApplyPosition(new CCPoint(objectView.GetPositionValue().X + obj.Vector_x, objectView.GetPositionValue().Y + obj.Vector_y));
        }
    }
}
