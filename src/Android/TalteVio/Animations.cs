/*
 * Drives a two-floor lift through shared state on a cached controller object, which each handler
 * looks up from the view's "liftControllerObj" string. Call_lift and Lift_change_floor set
 * "setMove", clear the flag keyed by resource string 21438 and store a "MoveToFloor" target. They
 * then schedule Lift_move, which toggles "floor" between 0 and 1, carries movable objects inside
 * the car into the other floor's room and schedules Lift_open_door. Lift_doors, Lift_signal and
 * Lift_signal_down only read this state and redraw doors and arrows each time they are called.
 */
using App.Animation;
using GameData;
using CocosSharp;
using ExtensionMethods;
using Game;
using Game.Rooms;
using Localization;
using Notifications;
using Scheduling;
using System;
using System.Collections.Generic;


namespace BriroVia
{
    partial class Animations
    {
        /* 
         * Анимации для объектов
         * 
         */
        public static void Call_lift(ObjectView cv)
        {
            var liftController = ResourceCache.GetCachedObject(cv.Object.String("liftControllerObj"));
            // The flag keyed by 5942 is set by Lift_move and cleared by Lift_open_door, so calls
            // made during a trip are ignored.
            if (liftController.Bool(ResourceStrings.DecryptResourceString(5942)))
                return;

            var floor = (int)liftController.Value("floor");
            if (floor != cv.Object.Value("floor"))
            {
                // A trip is already queued; returning here stops a second Lift_move from being
                // scheduled.
                if (liftController.Bool("setMove"))
                    return;
                liftController.BoolValue("setMove", true);
                liftController.BoolValue(ResourceStrings.DecryptResourceString(21438), false);
                // A caller on floor 0 gets the 21598 target and any other floor gets 21610;
                // Lift_signal_down shows only for 21598.
                if (cv.Object.Value("floor") != 0)
                    liftController.StringValue("MoveToFloor", ResourceStrings.DecryptResourceString(21610));
                else
                    liftController.StringValue("MoveToFloor", ResourceStrings.DecryptResourceString(21598));
                // Lift_move checks "setMove" again when it runs, so clearing it in the other
                // branch before then cancels the trip.
                new DelayedInvoker<DHObject>(Lift_move, liftController, 2);
            }
            else
            {
                // The lift is here, so any pending trip is cancelled and the target is cleared.
                liftController.BoolValue("setMove", false);
                liftController.StringValue("MoveToFloor", "");
                liftController.BoolValue(ResourceStrings.DecryptResourceString(5942), false);
                // The sound and area animation play only when the doors change state, so repeated
                // calls while they are open stay silent.
                if (!liftController.Bool(ResourceStrings.DecryptResourceString(21438)))
                {
                    cv.RoomView.setAreaAnimation(ResourceStrings.DecryptResourceString(21568), false);
                    var flor = cv.RoomView.getObjectView("Lift_1_1");
                    flor.StopSound();
                    flor.PlaySound();
                }
                liftController.BoolValue(ResourceStrings.DecryptResourceString(21438), true);
            }
        }
        /// <summary>
        /// Called repeatedly to ease the two door parts toward open or closed. Each call moves them
        /// a fraction of the remaining distance, scaled by frame time.
        /// </summary>
        public static void Lift_doors(ObjectView v)
        {
            var lift_controller = ResourceCache.GetCachedObject(v.Object.String("liftControllerObj"));
            bool close = lift_controller.Bool(ResourceStrings.DecryptResourceString(21438));
            var sound = v.RoomView.getObjectView("Lift_1_1");

            // The flag describes the lift's own floor. A door on the other floor keeps its
            // false-flag position, with floor 0 taken as the room at the floor-0 coordinates and 1
            // as any other.
            if (close)
            {
                var liftFloor = (int)lift_controller.Value("floor");
                var floor0Room = ResourceCache.GetInstance().FindContainerByCoords(
                    (int)lift_controller.Value(ResourceStrings.DecryptResourceString(21458)),
                    (int)lift_controller.Value(ResourceStrings.DecryptResourceString(21476)));
                var currentFloor = v.RoomView.GetRoom() != floor0Room ? 1 : 0;
                if (liftFloor != currentFloor)
                    close = false;
            }

            var d = v.RoomView.getObjectView(ResourceStrings.DecryptResourceString(21372));
            float end;
            if (close)
                end = -d.Object.Width / 2;
            else
                end = d.Object.Width / 2;

            var xd = d.Object.Center.X;
            // Each step covers 1/80 of the remaining distance. It is quadrupled once under one
            // unit so the end is reached sooner. Example: width 100, X 0, close gives end -50,
            // delta -0.625, then -2.5.
            var delta = (end - xd) / 80;
            if (Math.Abs(delta) < 1)
                delta = delta * 4;
            // The Lift_1_1 cascade is on while the door still moves or the flag is set.
            sound.SetCascade(delta != 0 | close);

            // Normalises the step so a frame delta of 0.02 moves exactly one step; longer frames
            // move proportionally further.
            var time = (float)AnimationQueue.GetDeltaTime() / 0.02f;
            xd = xd + delta * time;
            d.Object.Center = new CCPoint(xd, d.Object.Center.Y);
            d.ApplyPosition(d.Object.Center);

            var s = d.RoomView.getObjectView(ResourceStrings.DecryptResourceString(21404));
            float endS;
            // The second part's target is offset by the first part's width, not its own Center.
            if (close)
                endS = d.Object.Width + 1.5f * s.Object.Width;
            else
                endS = d.Object.Width + s.Object.Width / 2;

            var s2 = s.Object.Center.X;
            delta = (endS - s2) / 80;
            if (Math.Abs(delta) < 1)
                delta = delta * 4;

            // Same time scaling as the first part, read again from the queue.
            time = (float)AnimationQueue.GetDeltaTime() / 0.02f;
            s2 = s2 + delta * time;
            s.Object.Center = new CCPoint(s2, s.Object.Center.Y);
            s.ApplyPosition(s.Object.Center);
        }
        /// <summary>
        /// In-car button: sends the lift away from the button's floor. A button on floor 1 gets the
        /// 21598 target, otherwise 21610. It then schedules Lift_move with a delay of 4.
        /// </summary>
        public static void Lift_change_floor(ObjectView button)
        {
            var liftController = ResourceCache.GetCachedObject(button.Object.String("liftControllerObj"));
            if (liftController.Bool("setMove"))
                return;

            liftController.BoolValue("setMove", true);
            liftController.BoolValue(ResourceStrings.DecryptResourceString(21438), false);
            if (button.Object.Value("floor") == 1)
                liftController.StringValue("MoveToFloor", ResourceStrings.DecryptResourceString(21598));
            else
                liftController.StringValue("MoveToFloor", ResourceStrings.DecryptResourceString(21610));

            // Whether the touch was local is stored on the controller for later readers.
            liftController.BoolValue("MPCisLocalTouch", button.MPCisLocalTouch);
            new DelayedInvoker<DHObject>(Lift_move, liftController, 4);
            var flor = button.RoomView.getObjectView("Lift_1_1");
            flor.StopSound();
            flor.PlaySound();

        }
        /// <summary>
        /// Runs after the delay. It swaps floors, moves passengers and the current view, then
        /// schedules the door opening.
        /// </summary>
        public static void Lift_move(DHObject liftController)
        {
            // "setMove" was cleared by Call_lift arriving on the same floor, so the trip is
            // dropped.
            if (!liftController.Bool("setMove"))
                return;

            liftController.BoolValue(ResourceStrings.DecryptResourceString(5942), true);
            var cache = ResourceCache.GetInstance();
            var floor0Room = cache.FindContainerByCoords(
                (int)liftController.Value(ResourceStrings.DecryptResourceString(21458)),
                (int)liftController.Value(ResourceStrings.DecryptResourceString(21476)));
            var floor1Room = cache.FindContainerByCoords(
                (int)liftController.Value(ResourceStrings.DecryptResourceString(21642)),
                (int)liftController.Value(ResourceStrings.DecryptResourceString(21660)));

            var newFloor = (int)liftController.Value("floor");
            var start = newFloor != 0 ? floor1Room : floor0Room;
            // Assumes "floor" is 0 or 1. Example: 0 gives start floor0Room, new floor 1, end
            // floor1Room.
            newFloor = 1 - newFloor;
            liftController.ValueValue("floor", newFloor);
            var end = newFloor == 0 ? floor0Room : floor1Room;

            var Room = liftController.Room.FindObjectByName("Lift_1_3");

            // The car area is the X span of Lift_1_3; objects with Z at or below its top edge,
            // Center.Y + Height/2, count as inside.
            var minX = Room.Center.X - Room.Width / 2;
            var maxX = Room.Center.X + Room.Width / 2;
            var minY = Room.Center.Y + Room.Height / 2;

            // Iterates a copy because TransferHeld removes objects from start.Objects during the
            // loop.
            foreach (var hiddenObj in new List<DHObject>(start.Objects))
            {
                if (hiddenObj.Movable)
                    if (hiddenObj.Z <= minY)
                        if (hiddenObj.Center.X >= minX)
                            if (hiddenObj.Center.X <= maxX)
                            {
                                start.TransferHeld(hiddenObj, end);
                            }
            }

            // A viewer on the destination floor sees the arrivals after a refresh.
            if (ResourceCache.GetCurrentHandler().GetRoomView().GetRoom() == end)
            {
                ResourceCache.GetCurrentHandler().GetRoomView().RefreshRoom();
                RoomLayer.Instance.MarkNeedsDisplay();
            }
            // A viewer on the departure floor rides along, so the displayed room switches to the
            // destination.
            if (ResourceCache.GetCurrentHandler().GetRoomView().GetRoom() == start)
            {
                EventRelay.GetSharedInstance();
                ResourceCache.GetCurrentHandler().ShowRoom(end, 0, false);
            }

            // Cleared before the door delay so a new call or button press can queue the next trip.
            liftController.BoolValue("setMove", false);
            new DelayedInvoker<DHObject>(Lift_open_door, liftController, 2);
        }

        /// <summary>
        /// Ends a trip by setting the 21438 flag, clearing the target and the 5942 in-transit flag,
        /// then playing the door sound in the current view if Lift_1_1 exists there.
        /// </summary>
        public static void Lift_open_door(DHObject liftController)
        {
            liftController.BoolValue(ResourceStrings.DecryptResourceString(21438), true);
            liftController.StringValue("MoveToFloor", "");
            liftController.BoolValue(ResourceStrings.DecryptResourceString(5942), false);
            ResourceCache.GetCurrentHandler().GetRoomView().setAreaAnimation(ResourceStrings.DecryptResourceString(21568), false);

            var openSound = ResourceCache.GetCurrentHandler().GetRoomView().getObjectView("Lift_1_1");
            if (openSound != null)
            { 
                openSound.StopSound();
                openSound.PlaySound();
            }
        }
        /// <summary>
        /// Shown only while the 21438 flag is false and the target is 21598. It blinks, visible for
        /// milliseconds 0–400 of each second.
        /// </summary>
        public static void Lift_signal_down(ObjectView arrow)
        {
            var liftController = ResourceCache.GetCachedObject(arrow.Object.String("liftControllerObj"));
            if (liftController.Bool(ResourceStrings.DecryptResourceString(21438)) ||
                !liftController.String("MoveToFloor").IsEqualToString(ResourceStrings.DecryptResourceString(21598)))
            {
                arrow.SetHidden(true);
                return;
            }

            DateTime time = DateTime.UtcNow;
            if (time.Millisecond > 400)
                arrow.SetHidden(true);
            else
                arrow.SetHidden(false);
        }
        /// <summary>
        /// The floor-0 arrow hides for target 21610 and the floor-1 arrow for 21598.
        /// </summary>
        public static void Lift_signal(ObjectView arrow)
        {
            var liftController = ResourceCache.GetCachedObject(arrow.Object.String("liftControllerObj"));
            if (liftController.Bool(ResourceStrings.DecryptResourceString(21438)) ||
                liftController.String("MoveToFloor") == null)
            {
                arrow.SetHidden(true);
                return;
            }
            if (liftController.String("MoveToFloor").IsEqualToString(ResourceStrings.DecryptResourceString(21610))
                && arrow.Object.Value("floor") == 0)
            {
                arrow.SetHidden(true);
                return;
            }
            if (liftController.String("MoveToFloor").IsEqualToString(ResourceStrings.DecryptResourceString(21598))
                && arrow.Object.Value("floor") == 1)
            {
                arrow.SetHidden(true);
                return;
            }

            DateTime time = DateTime.UtcNow;
            // Opposite phase to Lift_signal_down, visible from millisecond 401 to 999, so the two
            // arrows alternate.
            if (time.Millisecond <= 400)
                arrow.SetHidden(true);
            else
                arrow.SetHidden(false);
        }


    }
}
