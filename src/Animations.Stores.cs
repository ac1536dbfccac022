/*
 * Static handlers for objects in a stores scene. A straw routine gives a held straw a random
 * state, re-enables one neighbouring straw and trims same-named room objects to seven. A tilling
 * routine shifts a patch's stored center by saved deltas and animates the patch to it. Two
 * lighting routines nudge the global volume by 0.01 per call and set overlay opacity from it or
 * from flickering tubes. The tube state sits on the "Store" object as the bool "b" and the
 * parallel lists "ls" (countdowns) and "ns" (phases); Flourescentswitch seeds these and
 * Flourescent advances them on each call.
 */
using System;
using System.Linq;
using CocosSharp;
using Localization;
using Randomness;
using ExtensionMethods;
using GameItems;
using GameData;
using Nodes;
using AnimationOptions;
using Collections2;

namespace BriroVia
{
    partial class Animations
    {
        public static void Ic_straw(ObjectView straw)
        {
            // Only a straw that is currently held is handled; any other straw returns at once.
            if (!straw.Object.Held) return;

            var parent = (ObjectView)straw.GetSuperview();
            if (!parent.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(22220))) return;

            straw.Object.StartMoving();
            var holder = parent.Object;

            // For a non-negative random number, r is 0 to 3. A value of 0 keeps the current State,
            // so each of the three states comes up about one time in four.
            var r = AppUtilities.NextRandomNumber() % 4;
            if (r == 1) {
                straw.Object.State = ResourceStrings.DecryptResourceString(17064);
            }
            else if (r == 2) {
                straw.Object.State = ResourceStrings.DecryptResourceString(17052);
            }
            else if (r == 3) {
                straw.Object.State = ResourceStrings.DecryptResourceString(17038);
            }

            Ic_init_straws((ObjectView)straw.GetSuperview());

            var straws = holder.GetObjectsOn(ResourceStrings.DecryptResourceString(19306)) as ObjectList;
            if (straws.Count < 2) return;

            ObjectView objv = null;
            // The scan starts at index 1 and stops on the straw itself, so objv ends as the view
            // of the item just before it. With [a, b, c, straw], c's view is enabled. A straw at
            // index 1 enables nothing; a straw not found from index 1 on leaves objv as the last
            // item's view.
            for (int j = 1; j < straws.Count; j++) {
                DHObject o = straws[j] as DHObject;
                if (o == straw.Object) {
                    break;
                }
                objv = parent.FindObjectView(o);
            }

            if (objv != null) objv.SetUserInteractionEnabled(true);

            var os = straw.RoomView.GetRoom().ObjectsNamed(straw.Object.Name).OrderBy<DHObject, object>(SortKeys.Shared.GetObjectValueE).ToList();

            // Keeps at most seven like-named objects and removes the lowest in sort order first,
            // so ten objects lose three. Objects with a view fade out over 0.5 seconds; those
            // without one are destroyed at once.
            while (os.Count > 7) {
                var effect = new ClearViewEffect();
                DHObject o = os[0];
                effect.view = straw.RoomView.ViewFor(o);
                if (effect.view != null) {
                    UiView.AnimateWithCompletion(0.5, effect.Run, effect.OnComplete);
                }
                else {
                    o.Destroy();
                }
                os.RemoveAt(0);
            }
        }

        public static void Ps_init_till_reverse(ObjectView till)
        {
            Animations.Ps_init_till(till);
            Animations.Reverse(till);
        }

        
        public static void Ps_init_till(ObjectView till)
        {
            // Clears the busy flag (the decrypted key) that Ps_till checks, so the next till call
            // can animate.
            till.Object.BoolValue(ResourceStrings.DecryptResourceString(5942), false);
        }

        public static void Ps_till(ObjectView till)
        {
            var tt = new CenterViewEffect{
                target = till
            };

            // find the tilled patch;

            string s = tt.target.Object.String("tilled");
            // The patch view's name comes from the "tilled" string, with "PsSoilTilled" used when
            // none is stored.
            if (s == default(string)) {
                s = "PsSoilTilled";
            }

            tt.view = tt.target.RoomView.FindView(s);
            if (tt.view == null) return;

            // A set busy flag means a till animation is still running, so repeated calls during it
            // are ignored.
            if (tt.target.Object.Bool(ResourceStrings.DecryptResourceString(5942))) return;

            // "reversed" flips on each accepted call, and the first call (stored false) goes the
            // forward way. The busy flag is set before animating and cleared by either completion
            // handler of the effect.
            bool reversed = !tt.target.Object.Bool("reversed");

            tt.target.Object.BoolValue("reversed", reversed);

            tt.target.Object.BoolValue(ResourceStrings.DecryptResourceString(5942), true);

            if (reversed){
                // Only the model center moves here; the view reaches it when Center applies it
                // during the animation. A center of (100, 50) with deltas (10, -5) becomes (110,
                // 45), and the next call subtracts back to (100, 50).
                tt.view.Object.Center = new CCPoint(tt.view.Object.Center.X + tt.target.Object.Value("tillDeltaX"), tt.view.Object.Center.Y + tt.target.Object.Value("tillDeltaY"));

                tt.target.RoomView.PlayEffect(ResourceStrings.DecryptResourceString(22314), false);

                UiView.AnimateInternal(1.0, 0, EaseType.EaseInOut, tt.Center, tt.OnComplete);
            } else {
                tt.view.Object.Center = new CCPoint(tt.view.Object.Center.X - tt.target.Object.Value("tillDeltaX"), tt.view.Object.Center.Y - tt.target.Object.Value("tillDeltaY"));

                tt.target.RoomView.PlayEffect(ResourceStrings.DecryptResourceString(22336), false);

                UiView.AnimateInternal(0.6, 0, EaseType.EaseInOut, tt.Recenter, tt.Run);
            }
        }

        public static void Storesdaynight(ObjectView darkness)
        {
            var parent_objv = darkness.RoomView.FindView("Store");
            float v = ResourceCache.GetGlobalVolume();
            if (!ResourceCache.GetIsMuted()) {
                // Each call moves volume 0.01 toward 1 when unmuted or toward 0 when muted,
                // clamped, so a full fade takes 100 calls.
                v += 0.01f;
                if (v > 1f) {
                    v = 1f;
                }
            }
            else {
                v -= 0.01f;
                if (v < 0f) {
                    v = 0f;
                }
            }

            ResourceCache.SetGlobalVolume(v);

            // With the store lights on, the darkness is hidden. Otherwise opacity runs from 0.75
            // at volume 0 to 1 at volume 1; v = 0.6 gives 0.9.
            if (parent_objv.Object.Bool("b")) {
                darkness.SetOpacityValue(0f);
            }
            else {
                darkness.SetOpacityValue(1f - (1f - v) / 4f);
            }
        }

        public static void Flourescentswitch(ObjectView objectView)
        {
            var parent_objv = objectView.RoomView.FindView("Store");

            parent_objv.Object.BoolValue("b", !parent_objv.Object.Bool("b"));

            if (parent_objv.Object.Bool("b"))
            {
                // Turning the lights on gives six tubes a countdown of 0 to 44 calls each and
                // phase 3.
                var ls = new ObjectList(1);
                var ns = new ObjectList(1);

                parent_objv.Object.ObjectValue("ns", ns);
                parent_objv.Object.ObjectValue("ls", ls);

                for (int n = 0; n < 6; n++) {
                    ls.Add(ValueFactory.Box(AppUtilities.NextRandomNumber() % 45));
                    ns.Add(ValueFactory.Box(3L));
                }
            }
        }

        public static void Flourescent(ObjectView objectView)
        {
            ResourceCache.GetCurrent();

            float v = ResourceCache.GetGlobalVolume();
            if (ResourceCache.GetIsMuted())
            {
                v -= 0.01f;
                if (v < 0f)
                {
                    v = 0f;
                }
            }
            else
            {
                v += 0.01f;
                if (v > 1f)
                {
                    v = 1f;
                }
            }

            ResourceCache.SetGlobalVolume(v);

            var t = objectView.RoomView.FindView("store_flourescent_distant_lights");
            if (t == null) return;

            // The distant-lights view starts at X scale 1, so on the first call it is stretched
            // fourfold and placed at (1024, 384).
            if (t.GetScaleXValue() == 1f)
            {
                t.SetScaleXValue(4f);
                t.ApplyPosition(new CCPoint(1024, 384));
            }

            // With the lights off, this uses the same volume-based darkness formula as
            // Storesdaynight.
            if (!objectView.Object.Bool("b"))
            {
                t.SetOpacityValue(1f - (1f - v) / 4f);
                return;
            }

            int lit = 0;
            var ls = objectView.Object.ObjectValue("ls") as ObjectList;
            var ns = objectView.Object.ObjectValue("ns") as ObjectList;

            if (ls == null)
            {
                t.SetOpacityValue(0f);
                return;
            }

            // Per tube, phase 3 counts down, then drops to 2 with a sound and a 5 to 14 countdown.
            // It then drops to 1 with a 25 to 69 countdown, and finally to 0 with a sound. Lit
            // points are tallied from the phase before this call's tick, so a tube reaching 0
            // counts from the next call.
            for (int n = 0; n < ls.Count; n++)
            {
                int m = ns[n].IntValue();

                if (m == 0)
                {
                    lit += 2;
                }

                if (m == 2)
                {
                    lit++;
                }

                if (m <= 0)
                {
                    continue;
                }

                int r = ls[n].IntValue();
                r--;

                if (r < 0)
                {
                    m--;

                    if (m == 2)
                    {
                        r = 5 + AppUtilities.NextRandomNumber() % 10;
                        t.PlaySound();
                    }
                    else if (m == 1)
                    {
                        r = AppUtilities.NextRandomNumber() % 45 + 25;
                    }
                    else if (m == 0)
                    {
                        t.PlaySound();
                    }

                    ns[n] = ValueFactory.Box(m);
                }

                ls[n] = ValueFactory.Box(r);
            }

            // Opacity falls as tubes light, since each tube gives up to 2 points. With six tubes,
            // all in phase 0 gives 12/12 and opacity 0; three in phase 0 gives 6/12 and opacity
            // 0.5.
            t.SetOpacityValue(1f - lit / (ls.Count * 2f));

            // Once fully lit, the lists are cleared, so later calls take the null-list path and
            // keep opacity at 0.
            if (t.GetOpacityValue() == 0f)
            {
                objectView.Object.ObjectValue("ls", null);
                objectView.Object.ObjectValue("ns", null);
            }
        }

        public static void Sm_touch_door(ObjectView door)
        {
            var alive = door.RoomView.FindView("sm_alive_1").Object;
            // Touching the door stores the current UTC time as "last_notification" on the
            // sm_alive_1 object.
            alive.ObjectValue("last_notification", DateTime.UtcNow);
        }

        public static void Sm_magic_door_mat_init(ObjectView mat)
        {
            mat.Object.BoolValue("is_running", false);
        }

        /// <summary>
        /// Carries the till (target) and the patch (view) into animation callbacks. Center and
        /// Recenter move the view to its model center, and OnComplete and Run both clear the till's
        /// busy flag.
        /// </summary>
        private sealed class CenterViewEffect
        {
            public ObjectView target;
            public ObjectView view;

            internal void Center()
            {
                view.ApplyPosition(view.Object.Center);
            }

            internal void Recenter()
            {
                view.ApplyPosition(view.Object.Center);
            }

            internal void OnComplete(bool f)
            {
                target.Object.BoolValue(ResourceStrings.DecryptResourceString(5942), false);
            }

            internal void Run(bool f)
            {
                target.Object.BoolValue(ResourceStrings.DecryptResourceString(5942), false);
            }
        }
    }
}
