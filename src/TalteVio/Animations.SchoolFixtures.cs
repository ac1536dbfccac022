/*
 * Scripted behaviours for school-room objects: each public static method takes the ObjectView it
 * acts on, finds sibling views by name through its RoomView, and changes their visibility,
 * opacity, rotation, position or sound. The *_init methods set up subviews, anchors and hidden
 * views, while the others react to later use of the object. School_bell and Photocopier put the
 * views they need into small private state classes, whose methods serve as the animation step and
 * completion callbacks for UiView.AnimateInternal. The clock hands read the local time once per
 * call, and the stack initialisers fill a holder with copies of its first held object.
 */
using System;
using System.Collections.Generic;

using Android.Util;

using CocosSharp;

using AnimationOptions;
using Audio;
using GameData;
using Collections2;
using ExtensionMethods;
using Music;
using Nodes;
using Notifications;
using Randomness;

namespace BriroVia
{
    partial class Animations
    {
        public static void Lightswitch(ObjectView objectView)
        {
            // The glow's "Present" flag is flipped first, so the bulb check below sees the new
            // state.
            var glow = objectView.RoomView.FindObjectView("light_room_glow");
            glow.Object.BoolValue("Present", !glow.Object.Bool("Present"));

            var light = objectView.RoomView.FindObjectView("Light_room_bulb");
            if (light == null)
                return;

            // The bulb is reset to opaque, then made transparent only while the glow is present,
            // so the two views never show together.
            light.SetOpacityValue(1f);

            if (glow.Object.Bool("Present"))
                light.SetOpacityValue(0f);
        }

        public static void Play_piano(ObjectView piano)
        {
            // Piano sounds
            var keys = new List<string>() { "PianoKeyA", "PianoKeyB", "PianoKeyCd", "PianoKeyE", "PianoKeyG" };
            // A random number modulo the five key names picks one sound, which plays once rather
            // than looping, at reduced volume.
            var player = piano.RoomView.PlayRoomSound(keys[AppUtilities.NextRandomNumber() % keys.Count], false);
            player.Volume = 0.35f;
        }

        public static void Auditorium_togglemusic(ObjectView v)
        {
            // The shared Audio_Player object holds the music setting for the room, read and
            // written through its "Enabled" string.
            DHObject o = ResourceCache.GetCachedObject("Audio_Player");

            // Toggle the music option.
            if (o.String("Enabled").IsEqualToString("No"))
            {
                // Only the "No" value switches music on; any other value, including one that is
                // neither "Yes" nor "No", is set to "No".
                o.StringValue("Enabled", "Yes");
                ((ObjectViewLayer)v.RoomView.GetSuperview()).GetOrCreateItem("Yes", false);
            }
            else
                o.StringValue("Enabled", "No");

            // The room sound is refreshed from the object after the toggle, so it follows the new
            // "Enabled" value.
            Roomsound(v.RoomView.AudioForObject(o));
        }

        public static void School_bell_init(ObjectView bell)
        {
            var clang = bell.RoomView.FindObjectView("School_Bell_Clang_left");
            // The clang view becomes a child of the bell, so it moves with the bell and
            // School_bell can rotate it separately.
            bell.AddSubview(clang);

            clang.attachment.SetAnchorPoint(new CCPoint(0, 0));
            clang.ApplyPosition(new CCPoint(42, 8));

            // The anchor sits near the bell's bottom centre, so rotating it by School_bell swings
            // it about that point.
            bell.attachment.SetAnchorPoint(new CCPoint(0.5f, 0.05f));
        }

        public static void School_bell(ObjectView bell)
        {
            var flash = new FlashPair();
            flash.secondView = bell;

            // While the bell's sound is still playing, a new ring is ignored, so the swing and the
            // sound cannot overlap.
            if (bell.SoundPlaying)
                return;

            bell.PlaySound();

            Bother_dog(bell);

            flash.firstView = bell.RoomView.FindObjectView("School_Bell_Clang_left");

            // Over 0.04 the bell tilts to 12 and the clang to -12, and the completion callback
            // returns both to 0.
            UiView.AnimateInternal(0.04, 0d, EaseType.Linear, flash.Flash, flash.OnFinished);
        }

        public static void Photocopier_init(ObjectView view)
        {
            // The worksheet view stays hidden until Photocopier shows it.
            var worksheets = view.RoomView.FindObjectView("Photocopier_WorkSheets");
            worksheets.SetHidden(true);
            var originalx = view.Object.GetObjectsOn("Photocopier_Original") as ObjectList;

            if (originalx == null)
                return;

            if (originalx.Count == 0)
                return;

            var pc = view.FindObjectView((DHObject)originalx[0]);
            if (pc == null)
            {
                AppUtilities.InitializeLogging("Photocopier original has no view");
                return;
            }

            pc.SetHidden(true);
            // Besides being hidden, the original's centre is moved to (-1000, -1000), far outside
            // the visible area.
            pc.Object.Center = new CCPoint(-1000, -1000);
        }

        public static void Photocopier(ObjectView view)
        {
            var state = new PhotocopierState();
            state.view = view.RoomView.FindObjectView("Photocopier_WorkSheets");

            if (view.SoundPlaying)
                return;

            view.PlaySound();
            // The worksheets are placed and unhidden but fully transparent, so state.Show can fade
            // them in; this happens even when there is no original to copy.
            state.view.ApplyPosition(new CCPoint(765, 350));
            state.view.SetHidden(false);
            state.view.SetOpacityValue(0f);

            var originalx = view.Object.GetObjectsOn("Photocopier_Original") as ObjectList;
            if (originalx == null || originalx.Count == 0)
                return;
            var o = originalx[0] as DHObject;
            // The copy gets its own view held in the "Photocopier_Copy" slot, hidden until
            // state.Show.
            state.frame = o.Copy();
            state.label = new ObjectView(state.frame);
            state.label.SetHidden(true);
            view.Hold(state.label, "Photocopier_Copy");

            // The copy is first drawn at (70, 30); its centre is then changed to (124, 18) without
            // applying it, and state.Nudge applies that stored centre later, so the copy slides
            // from one point to the other.
            state.frame.Center = new CCPoint(70, 30);
            state.label.ApplyPosition(state.frame.Center);
            state.frame.Position_state = "offToRight";
            state.label.UpdateImage();

            state.frame.Center = new CCPoint(124, 18);
            // Touch stays off until the second animation completes and state.Play enables it
            // again.
            state.label.SetUserInteractionEnabled(false);
            // The copy starts narrowed to 0.88 and is stretched back to full width by state.Nudge.
            state.label.SetScaleXValue(0.88f);

            // The first animation fades in the worksheets and reveals the copy; the second, with
            // the longer 2.7 value, moves and widens it.
            UiView.AnimateInternal(0.2, 0.3, EaseType.EaseOutQuad, state.Show, SortKeys.Shared.OnFinishedHHandler);
            UiView.AnimateInternal(2.7, 0.3, EaseType.EaseOutQuad, state.Nudge, state.Play);
        }

        public static void Clock_init(ObjectView clock)
        {
            // Clock hour_hand
            var v = clock.RoomView.GetObjectView("Clock_hour_hand");
            // The hour hand is optional, but the minute and second hands are used without a null
            // check.
            if (v != null)
            {
                clock.AddSubview(v);
                v.initialiseAnimators();
            }

            // Clock minute_hand
            v = clock.RoomView.GetObjectView("Clock_minute_hand");

            clock.AddSubview(v);
            v.initialiseAnimators();

            // Clock second_hand
            v = clock.RoomView.GetObjectView("Clock_second_hand");
            clock.AddSubview(v);
            v.initialiseAnimators();
        }

        public static void Hour_hand(ObjectView hand)
        {
            hand.attachment.SetAnchorPoint(new CCPoint(0.5f, 0.9f));
            // Each hand is placed at the centre of its parent clock's content rect, so it turns
            // about the clock face.
            hand.ApplyPosition(new CCPoint(hand.GetSuperview().GetContentRect().Size.Width / 2, hand.GetSuperview().GetContentRect().Size.Height / 2));
            // 30 degrees per hour plus a share for the minutes: at 3:30 the rotation is 30 × (3 +
            // 0.5) = 105; hour 15 gives 3 through the modulo.
            hand.SetRotationValue(30 * ((DateTime.UtcNow.ToLocalTime().Hour % 12) + ((float)DateTime.UtcNow.ToLocalTime().Minute / 60)));
        }

        public static void Minute_hand(ObjectView hand)
        {
            hand.attachment.SetAnchorPoint(new CCPoint(0.5f, 0.9f));
            hand.ApplyPosition(new CCPoint(hand.GetSuperview().GetContentRect().Size.Width / 2, hand.GetSuperview().GetContentRect().Size.Height / 2));
            // 6 degrees per minute, so 15 minutes gives 90.
            hand.SetRotationValue(6 * DateTime.UtcNow.ToLocalTime().Minute);
        }

        public static void Second_hand(ObjectView hand)
        {
            // The anchor is lower than on the other hands, at 0.7 rather than 0.9 of the height.
            hand.attachment.SetAnchorPoint(new CCPoint(0.5f, 0.7f));
            hand.ApplyPosition(new CCPoint(hand.GetSuperview().GetContentRect().Size.Width / 2, hand.GetSuperview().GetContentRect().Size.Height / 2));
            // 6 degrees per second, so 45 seconds gives 270.
            hand.SetRotationValue(6 * DateTime.UtcNow.ToLocalTime().Second);
        }

        public static void Init_tray_stack(ObjectView view)
        {
            EventRelay.GetSharedInstance();
            var v = view.Object.GetObjectsOn("Tray") as ObjectList;

            // The first held tray is the template; its own view is hidden and made untouchable,
            // and copies of it fill the stack.
            var original = v[0] as DHObject;

            var tray = view.FindObjectView(original);
            tray.SetHidden(true);
            tray.SetUserInteractionEnabled(false);

            // A "stack" value of 0 falls back to 10.
            var num = (int)view.Object.Value("stack");
            if (num == 0)
                num = 10;

            var count = v.Count;

            // Copies are added while count is at most num: with one tray held and num 10, ten
            // copies are added, one for each count from 1 to 10.
            while (count <= num)
            {
                var d = original.Copy();
                var vv = new ObjectView(d);
                view.Hold(vv, "Tray");

                count++;
            }
        }

        public static void Init_saucer_stack(ObjectView view)
        {
            EventRelay.GetSharedInstance();
            var v = view.Object.GetObjectsOn("Saucer") as ObjectList;

            var original = v[0] as DHObject;

            var saucer = view.FindObjectView(original);
            saucer.SetHidden(true);
            saucer.SetUserInteractionEnabled(false);

            var num = (int)view.Object.Value("stack");
            // Same pattern as the tray stack, but a "stack" of 0 gives 20.
            if (num == 0)
                num = 20;
            var count = v.Count;

            while (count <= num)
            {
                var d = original.Copy();
                var vv = new ObjectView(d);
                view.Hold(vv, "Saucer");

                count++;
            }
        }

        public static void Init_plate_stack(ObjectView view)
        {
            EventRelay.GetSharedInstance();
            var v = view.Object.GetObjectsOn("Plate") as ObjectList;

            var original = v[0] as DHObject;

            var plate = view.FindObjectView(original);
            plate.SetHidden(true);
            plate.SetUserInteractionEnabled(false);

            var num = (int)view.Object.Value("stack");
            // Same pattern as the tray stack, with a fallback of 10.
            if (num == 0)
                num = 10;
            var count = v.Count;

            while (count <= num)
            {
                var d = original.Copy();
                var vv = new ObjectView(d);
                view.Hold(vv, "Plate");

                count++;
            }
        }

        public static void Init_cup_stack(ObjectView view)
        {
            EventRelay.GetSharedInstance();
            var v = view.Object.GetObjectsOn("Cup") as ObjectList;

            var original = v[0] as DHObject;

            var cup = view.FindObjectView(original);
            cup.SetHidden(true);
            cup.SetUserInteractionEnabled(false);

            // Cups ignore any "stack" value and stop at a fixed count of 20, so only copies up to
            // 20 are added.
            var count = v.Count;

            while (count < 20)
            {
                var d = original.Copy();
                var vv = new ObjectView(d);

                view.Hold(vv, "Cup");
                // Each cup copy gets the "offtotheleft" position state before its image is drawn.
                vv.Object.Position_state = "offtotheleft";
                vv.UpdateImage();

                count++;
            }
        }

        /// <summary>
        /// Holds the bell and its clang for the bell animation: Flash tilts them in opposite
        /// directions and OnFinished puts both back upright.
        /// </summary>
        private sealed class FlashPair
        {
            public ObjectView firstView;
            public ObjectView secondView;

            internal void Flash()
            {
                secondView.SetRotationValue(12f);
                firstView.SetRotationValue(-12f);
            }

            internal void OnFinished(bool f)
            {
                secondView.SetRotationValue(0f);
                firstView.SetRotationValue(0f);
            }
        }

        /// <summary>
        /// Holds the worksheet view, the copied object and its view so the two photocopier
        /// animations and the final callback can share them; frame.Center holds the target point
        /// that Nudge applies.
        /// </summary>
        private sealed class PhotocopierState
        {
            public ObjectView view;
            public DHObject frame;
            public ObjectView label;

            internal void Show()
            {
                view.SetOpacityValue(1f);
                label.SetHidden(false);
            }

            internal void Nudge()
            {
                label.ApplyPosition(frame.Center);
                label.SetScaleXValue(1f);
            }

            internal void Play(bool f)
            {
                // Only after the whole sequence can the copy be touched.
                label.SetUserInteractionEnabled(true);
            }
        }
    }
}
