/*
 * Gameplay hooks that run when objects in a room are taken, seated, restocked or used as a
 * microphone, each driven by an ObjectView and its model object. Most hooks read or write
 * string-keyed flags, values and states on the model so that repeat calls do nothing or move on to
 * the next stage. The two take hooks share one rule: find the last stacked item below the taken
 * one and let the player grab it next. The lollipop hooks keep a dispenser stocked with random
 * copies and cap the room's draggables. The announcement hooks share microphone state through the
 * model and the ResourceCache singleton.
 */
using System;
using System.Linq;
using CocosSharp;
using App.Animation;
using GameData;
using Collections2;
using ExtensionMethods;
using Nodes;
using Randomness;
using Scheduling;

namespace BriroVia
{
    internal partial class Animations
    {
        /// <summary>
        /// Only acts on a held tray whose parent is named ".Finished_Stack", and enables the
        /// stacked item just below the taken tray.
        /// </summary>
        public static void Take_plate(ObjectView tray)
        {
            if (!tray.Object.Held)
            {
                return;
            }

            ObjectView holder = tray.GetSuperview() as ObjectView;

            if (MyExtensions.IsEqualToString(holder.Object.Name, ".Finished_Stack"))
            {
                DHObject container = holder.Object;
                // A copy is filtered so the live list being walked is not changed; items still
                // moving are left out.
                var stack = ((ObjectList)container.GetObjectsOn(".Draggable")).Copy();

                foreach (DHObject p in (ObjectList)container.GetObjectsOn(".Draggable"))
                {
                    if (p.Moving)
                    {
                        stack.Remove(p);
                    }
                }

                // A hidden first entry is skipped, so two entries are then needed before anything
                // can be unlocked.
                bool allow_first_item = true;

                if (stack.Count > 0)
                {

                    DHObject top_object = stack[0] as DHObject;
                    ObjectView top_view = (tray.GetSuperview() as ObjectView).FindObjectView(top_object);

                    if (top_view.GetHidden())
                    {
                        allow_first_item = false;
                    }

                }

                if (stack.Count < (allow_first_item ? 1 : 2))
                {
                    return;
                }

                ObjectView current = null;
                // Remembers the view of the last entry met before the taken tray, then ends the
                // loop by jumping i to Count. For [A, B, tray, C] with A visible, current ends as
                // B's view; if the tray is the first entry checked, current stays null and nothing
                // is enabled.
                for (int i = allow_first_item ? 0 : 1; i < stack.Count; i++)
                {

                    DHObject check = stack[i] as DHObject;

                    if (check != tray.Object)
                    {
                        current = holder.FindObjectView(check);
                    }
                    else
                    {
                        i = stack.Count;
                    }

                }

                if (current != null)
                {
                    current.SetUserInteractionEnabled(true);
                }

            }

        }

        /// <summary>
        /// Same unlock rule as Take_plate, for a held cup on ".Checkout_Tray", which also resets
        /// the cup's rotation, plays the tray's sound and queues the cup's animator.
        /// </summary>
        public static void Take_cup(ObjectView cup)
        {

            if (!cup.Object.Held)
            {
                return;
            }

            ObjectView holder = cup.GetSuperview() as ObjectView;

            if (MyExtensions.IsEqualToString(holder.Object.Name, ".Checkout_Tray"))
            {

                cup.SetRotationValue(0f);
                (cup.GetSuperview() as ObjectView).PlaySound();

                DHObject container = holder.Object;
                var stack = ((ObjectList)container.GetObjectsOn(".Draggable")).Copy();
                
                foreach (DHObject p in (ObjectList)container.GetObjectsOn(".Draggable"))
                {
                    if (p.Moving)
                    {
                        stack.Remove(p);
                    }
                }

                bool allow_first_item = true;

                if (stack.Count > 0)
                {

                    DHObject top_object = stack[0] as DHObject;
                    ObjectView top_view = (cup.GetSuperview() as ObjectView).FindObjectView(top_object);

                    if (top_view.GetHidden())
                    {
                        allow_first_item = false;
                    }

                }

                if (stack.Count < (allow_first_item ? 1 : 2))
                {
                    return;
                }

                ObjectView current = null;
                for (int i = allow_first_item ? 0 : 1; i < stack.Count; i++)
                {

                    DHObject check = stack[i] as DHObject;

                    if (check != cup.Object)
                    {
                        current = holder.FindObjectView(check);
                    }
                    else
                    {
                        i = stack.Count;
                    }

                }

                if (current != null)
                {
                    current.SetUserInteractionEnabled(true);
                }

                // Queued only after the item below has been unlocked and only on the checkout tray
                // path.
                AnimationQueue.GetInstance().Enqueue(cup, cup.Object.Animator_method);

            }

        }

        /// <summary>
        /// Picks which checkout tray and item to set up, trying plate tray and cup, then apple tray
        /// and sundae, then soup tray and soup.
        /// </summary>
        public static void Setup_finished_tray(ObjectView holder)
        {

            ObjectView last_tray = holder.RoomView.GetViewByName("Checkout_Plate_Tray");
            ObjectView item = holder.RoomView.GetViewByName("Checkout_Cup");

            // Either default view being absent stops setup before any tray is swapped.
            if (last_tray == null)
            {
                return;
            }

            if (item == null)
            {
                return;
            }

            if (last_tray.Object.Held)
            {
                last_tray = holder.RoomView.GetViewByName("Checkout_Apple_Tray");
                item = holder.RoomView.GetViewByName("Checkout_Sundae");

                // When the apple tray exists and is free, the cone is also placed on it, and the
                // sundae is placed below with it; otherwise the soup pair is used.
                if (last_tray != null && !last_tray.Object.Held)
                {
                    Interactions.Hold_on_tray(holder.RoomView.GetViewByName("Checkout_Cone"), last_tray);
                }
                else
                {
                    last_tray = holder.RoomView.GetViewByName("Checkout_Soup_Tray");
                    item = holder.RoomView.GetViewByName("Checkout_Soup");
                }

            }

            // The item is placed on the tray before the tray itself is put on the holder.
            Interactions.Hold_on_tray(item, last_tray);
            Interactions.Hold_tray(last_tray, holder);

        }

        /// <summary>
        /// Hides and disables every template item on the dispenser, then tops its ".Held" children
        /// up to eight random copies.
        /// </summary>
        public static void Init_lollipops(ObjectView view)
        {
            var draggables = view.Object.GetObjectsOn(".Draggable") as ObjectList;

            // Returning on an empty list also keeps the modulo below from dividing by zero.
            if (draggables.Count == 0)
            {
                return;
            }

            for (int i = 0; i < draggables.Count; i++)
            {

                ObjectView original = view.FindObjectView(draggables[i] as DHObject);
                original.SetHidden(true);
                original.SetUserInteractionEnabled(false);

            }

            var held = view.Object.GetObjectsOn(".Held") as ObjectList;

            // With three already held, five copies are made.
            for (int i = held.Count; i < 8; i++)
            {

                DHObject d = draggables[AppUtilities.NextRandomNumber() % draggables.Count] as DHObject;
                DHObject copy = d.Copy();
                ObjectView option = new ObjectView(copy);

                view.Hold(option, ".Held");
                // Copies sit at half the width plus (random % 20) − 10 and 20 below the origin; a
                // random value of 37 gives 17 − 10 = +7.
                option.Object.Center = new CCPoint(view.Object.Width / 2f + AppUtilities.NextRandomNumber() % 20 - 10f,
                    -20f);
                option.ApplyPosition(option.Object.Center);
                copy.Position_state = "Centered";
                option.UpdateImage();

            }

        }

        /// <summary>
        /// Runs only for a held item whose parent is typed ".Held": starts it moving, loads its
        /// sound and restocks the dispenser before trimming the room.
        /// </summary>
        public static void Take_lollipop(ObjectView item)
        {

            if (!item.Object.Held)
            {
                return;
            }

            if (!(item.GetSuperview() as ObjectView).Object.IsType(".Held"))
            {
                return;
            }

            item.Object.StartMoving();
            item.RoomView.GetOrLoadSound(item.Object.String(".Sound"), false);
            Init_lollipops(item.GetSuperview() as ObjectView);

            // Ordering by Held puts items not held (false) first, so those are removed before held
            // ones.
            var draggables = item.RoomView.Model.ObjectsOfType(".Draggable").OrderBy(o => o.Held).ToList();

            // Keeps at most 15 draggables; with 18 in the room, the first three in the order are
            // removed.
            while (draggables.Count > 15)
            {

                DHObject oldest = draggables[0];
                HideAndRemove remover = new HideAndRemove();
                remover.TargetView = item.RoomView.FindViewForObject(oldest);

                // An object with no view is destroyed at once; one with a view fades out over 0.5
                // seconds first.
                if (remover.TargetView == null)
                {
                    oldest.Destroy();
                }
                else
                {
                    UiView.RunTween(0.5, remover.Run, remover.OnComplete);
                }

                draggables.RemoveAt(0);

            }

        }

        /// <summary>
        /// Puts the item inside the wall view named by its ".Outer_Wall" string, once; the
        /// ".Opened" flag blocks later calls.
        /// </summary>
        public static void Start_in_locker(ObjectView thing)
        {

            ObjectView outer = thing.RoomView.GetViewByName(thing.Object.String(".Outer_Wall"));

            if (outer == null)
            {
                return;
            }

            if (!thing.Object.Bool(".Opened"))
            {
                outer.Hold(thing, ".Shut_Locker");
                thing.Object.BoolValue(".Opened", true);
            }

        }

        /// <summary>
        /// Seats the named person in two passes: the first sets ".Open_Doorway" and calls this
        /// again after 0.1 seconds, the second seats them.
        /// </summary>
        public static void Sit_person(ObjectView seat)
        {

            ObjectView person = seat.RoomView?.GetViewByName(seat.Object.String(".Object"));

            if (person == null)
            {
                return;
            }

            if (!person.Object.Bool(".Open_Doorway"))
            {

                person.Object.BoolValue(".Open_Doorway", true);

                new DelayedInvoker<ObjectView>(Animations.Sit_person, seat, .1f);
                return;

            }

            // ".Shut_Doorway" marks a person already seated, so later calls leave them in place.
            if (person.Object.Bool(".Shut_Doorway"))
            {
                return;
            }

            person.Sit(seat);
            person.Object.BoolValue(".Shut_Doorway", true);

        }

        /// <summary>
        /// Starts recording only while the cache is inactive, saving its elapsed time as the base
        /// level and setting the mic to its record state.
        /// </summary>
        public static void Record_announcement(ObjectView mic)
        {

            var chars = ResourceCache.GetInstance();

            if (chars.GetIsActive())
            {
                return;
            }

            mic.Object.ValueValue(".Chopped_Time", chars.GetElapsedTime());
            
            mic.Object.ObjectValue(".Last_Chopped_Time", DateTime.UtcNow);
            // This second write replaces the first, so the stored time is half a second ahead of
            // now.
            mic.Object.ObjectValue(".Last_Chopped_Time", DateTime.UtcNow.AddSeconds(0.5));

            mic.Object.State = ".Mic_Record";
            mic.UpdateImage();

        }

        /// <summary>
        /// Called repeatedly; an empty state means the mic is idle and a playing sound postpones
        /// all checks.
        /// </summary>
        public static void Make_announcement(ObjectView mic)
        {

            if (mic.Object.State.Length == 0)
            {
                return;
            }

            if (mic.SoundPlaying)
            {
                return;
            }

            var chars = ResourceCache.GetInstance();
            
            // The local copy keeps the value read before the lowering just below, so this call's
            // checks use the older base level.
            float chopped_time = mic.Object.Value(".Chopped_Time");
            int max_length = 0;

            if (chars.GetRotation() < chopped_time)
            {
                mic.Object.ValueValue(".Chopped_Time", chars.GetRotation());
            }

            if (chars.GetIsActive())
            {

                if (chars.GetRotation() > mic.Object.Value(".Peak_Level"))
                {
                    mic.Object.ValueValue(".Peak_Level", chars.GetRotation());
                }

                // For example, priority 4 and 10 buffers give a limit of 40 frames.
                max_length = chars.GetPriority() * chars.GetBufferCount();

                // Plays when frames pass the limit while elapsed time is under twice the base
                // level, or when frames pass six times the limit in any case (241 with a limit of
                // 40).
                if ((chars.GetFrameCount() > max_length && chars.GetElapsedTime() < chopped_time * 2f) || chars.GetFrameCount() > max_length * 6)
                {

                    Play_announcement(mic.Object);

                    mic.Object.State = "";
                    mic.UpdateImage();
                    mic.RoomView.GetOrLoadSound("Mic_Off", false);

                }

                return;

            }

            if (mic.Object.ObjectValue(".Last_Chopped_Time").Unwrap() == null)
            {

                mic.Object.State = "";
                mic.UpdateImage();

                return;

            }

            // Because the stored time is half a second ahead, TotalSeconds exceeds zero only once
            // more than 0.5 seconds have passed since recording.
            if (chars.GetRotation() > chopped_time * 5f)
            {

                TimeSpan since_start = DateTime.UtcNow.Subtract((DateTime)mic.Object.ObjectValue(".Last_Chopped_Time").Unwrap());

                if (since_start.TotalSeconds > 0)
                {

                    mic.Object.ValueValue(".Peak_Level", 0);
                    mic.Object.State = ".Mic_Stop";
                    mic.UpdateImage();

                    ResourceCache.ResetCache();

                }

                return;

            }

            // With no loud input, the mic switches off once more than 4 seconds pass beyond the
            // stored time, that is 4.5 seconds after recording.
            TimeSpan delta = DateTime.UtcNow.Subtract((DateTime)mic.Object.ObjectValue(".Last_Chopped_Time").Unwrap());

            if (delta.TotalSeconds > 4)
            {

                mic.Object.State = "";
                mic.UpdateImage();

                mic.RoomView.GetOrLoadSound("Mic_Off", false);

            }

        }

        /// <summary>
        /// Tween callbacks for fading out one view: the start hides it and marks its object
        /// destroyed, the finish destroys the view.
        /// </summary>
        private sealed class HideAndRemove
        {

            public ObjectView TargetView;

            internal void Run()
            {
                TargetView.SetOpacityValue(0f);
                TargetView.Object.Destroyed = true;
            }

            /// <summary>
            /// The view is destroyed whatever the finished flag says.
            /// </summary>
            internal void OnComplete(bool finished)
            {
                TargetView.Destroy();
            }

        }

    }

}
