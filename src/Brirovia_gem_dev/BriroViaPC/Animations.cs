/*
 * Drives per-object behaviours for room views: a door mat that plays a sound as objects step on
 * and off it, a gumball dispenser, stacked cones and cups that free the next item when one is
 * taken, a van that bobs while riding, and a music toggle. Each public method reads and writes
 * stored flags and values on the view's object. Several hand a small state class to the animation
 * helpers, whose prepare and completion callbacks finish the work after the animation. The van
 * effect's completion callback calls the van animation method again, so the bob repeats until a
 * stored flag stops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;
using Randomness;
using GameData;

namespace BriroVia
{
    partial class Animations
    {
        static public void Sm_magic_door_mat(ObjectView mat)
        {
            // The first flag records whether the mat is already in its triggered state, so the
            // sound plays once per change rather than on every call.
            bool init = mat.Object.Bool(ResourceStrings.DecryptResourceString(21956));
            bool busy = mat.Object.Bool(ResourceStrings.DecryptResourceString(22460));
            // A recent stamp keeps the mat busy for 3 seconds after it was last marked busy. This
            // stops the sound from flickering when an object briefly leaves the mat.
            if (!busy)
            {
                var door_data = (DateTime?)mat.Object.ObjectValue(ResourceStrings.DecryptResourceString(22438)).ToNullableValue();
                if (door_data.HasValue)
                {
                    DateTime time = DateTime.UtcNow;
                    TimeSpan last = time.Subtract(door_data.Value);
                    if (last.TotalSeconds < 3)
                        busy = true;
                }
            }
            else
            {
                // The time is only refreshed while the stored busy flag is set, and the 3-second
                // window counts from this stamp.
                mat.Object.ObjectValue(ResourceStrings.DecryptResourceString(22438), DateTime.UtcNow);
            }
            foreach (UiView obj in mat.RoomView.GetSubviewList())
            {
                // After one qualifying object is found, later views are skipped, so the loop works
                // only as a search.
                if (busy)
                    continue;
                if (obj == mat)
                    continue;
                ObjectView c = (ObjectView)obj;
                if (!c.Object.IsType(ResourceStrings.DecryptResourceString(5042)))
                    continue;
                if (CGRect.IntersectsRect(c.GetFrameRect(), mat.GetFrameRect()))
                {
                    // An object counts only when its bottom edge lies between the mat's position Y
                    // and the mat's frame bottom. For example, with the mat's position Y at 110
                    // and its frame from 100 to 120, a bottom edge at 115 counts and one at 125
                    // does not.
                    if (c.GetFrameRect().origin.Y + c.GetFrameRect().Size.Height > mat.GetPositionValue().Y)
                    {
                        if (c.GetFrameRect().origin.Y + c.GetFrameRect().Size.Height < mat.GetFrameRect().origin.Y + mat.GetFrameRect().Size.Height)
                            busy = true;
                    }
                }
            }
            // The sound is restarted only when the state changes. Going busy sets the stored flag
            // and going idle clears it, so repeated calls in the same state do nothing.
            if (busy)
            {
                if (!init)
                {
                    mat.Object.BoolValue(ResourceStrings.DecryptResourceString(21956), true);
                    if (mat.SoundPlaying)
                        mat.StopSound();
                    mat.PlaySound();
                }
            }
            else
            {
                if (init)
                {
                    if (mat.SoundPlaying)
                        mat.StopSound();
                    mat.PlaySound();
                    mat.Object.BoolValue(ResourceStrings.DecryptResourceString(21956), false);
                }
            }
        }

        static public void Ps_gumball_init(ObjectView holder)
        {
            foreach (ObjectView v in holder.GetSubviewList())
            {
                if (v == null)
                    continue;
                v.SetScaleXValue(0.5f);
            }

        }

        /// <summary>
        /// While the dispenser's sound is playing, a new press is ignored, so only one gumball is
        /// in flight at a time.
        /// </summary>
        static public void Ps_gumball_dispense(ObjectView dispenser)
        {
            DispenserState gumball = new DispenserState();
            gumball.dropper = dispenser;
            if (gumball.dropper.SoundPlaying)
            {
                return;
            }
            // Any object already held at the drop spot is remembered so the completion callback
            // can remove it once the new gumball lands.
            Collections2.ObjectList b = gumball.dropper.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(22474)) as Collections2.ObjectList;
            gumball.dropTarget = null;
            if (b.Count > 0)
            {
                gumball.dropTarget = b[0] as DHObject;
            }
            DHObject c = ((gumball.dropper.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(22500)) as Collections2.ObjectList)[0] as DHObject).Copy();
            gumball.view = new ObjectView(c);
            // The state string gets a random suffix from 0 to 5, which picks one of six gumball
            // variants.
            c.State = ResourceStrings.DecryptResourceString(22518) + (AppUtilities.NextRandomNumber() % 6).ToString();
            gumball.dropper.Hold(gumball.view, ResourceStrings.DecryptResourceString(22474));
            gumball.view.SetUserInteractionEnabled(false);
            // The view starts hidden at (32, 100) while the object's Center is set to (32, 168).
            // Prepare later reveals the view and moves it to Center, so the gumball appears and
            // travels down to the tray.
            gumball.view.ApplyPosition(new CCPoint(32, 100));
            gumball.view.attachment.SetOrder(1);
            gumball.view.SetScaleXValue(0.5f);
            gumball.view.Object.Center = new CCPoint(32, 168);
            gumball.view.SetHidden(true);
            gumball.dropper.PlaySound();
            UiView.AnimateInternal(0.85, 1.6, AnimationOptions.EaseType.EaseOut | AnimationOptions.EaseType.Autoreverse, gumball.Prepare, gumball.Run);

        }

        static public void Ic_cone_fall(ObjectView cone)
        {
            // An empty position state gives the fallen pose, moved 12 points in Y and turned 72
            // degrees. Every other state resets the rotation to 0.
            if (cone.Object.Position_state.IsEqualToString(""))
            {
                cone.ApplyPosition(new CCPoint(cone.Object.Center.X, cone.Object.Center.Y + 12));
                cone.SetRotationValue(72f);
            }
            else if (cone.Object.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(5942)))
                cone.SetRotationValue(0);
            else
                cone.SetRotationValue(0);
        }

        static public void Ic_cone(ObjectView cone)
        {
            // This only acts when the cone is held by a holder with the matching name.
            if (cone.Object.Held)
            {
                ObjectView holder = (ObjectView)cone.GetSuperview();
                if (holder.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(22534)))
                {
                    DHObject v = holder.Object;
                    Collections2.ObjectList cones = v.GetObjectsOn(ResourceStrings.DecryptResourceString(19260)) as Collections2.ObjectList;
                    // Cones that are still moving are dropped from the list, so only settled cones
                    // count when finding the neighbour.
                    foreach (DHObject c in v.GetObjectsOn(ResourceStrings.DecryptResourceString(19260)) as Collections2.ObjectList)
                    {
                        if (c.Moving)
                            cones.Remove(c);
                    }
                    bool first_visible = true;
                    if (cones.Count > 0)
                    {
                        DHObject first = cones[0] as DHObject;
                        ObjectView first_view = ((ObjectView)cone.GetSuperview()).FindObjectView(first);
                        // When the first cone is hidden it is skipped, and then at least two cones
                        // are needed instead of one.
                        if (first_view.GetHidden())
                            first_visible = false;
                    }
                    if (cones.Count < (first_visible ? 1 : 2))
                        return;
                    ObjectView prev_view = null;
                    int start = 1;
                    if (first_visible) start = 0;
                    // This walks up the stack until it reaches the taken cone and keeps the cone
                    // just before it. For the stack [A, B, C] with C taken, B is re-enabled. If
                    // the taken cone is the first one counted, nothing is found and the method
                    // returns.
                    for (int i = start; i < cones.Count; i++)
                    {
                        DHObject next = cones[i] as DHObject;
                        if (next == cone.Object)
                            break;
                        prev_view = holder.FindObjectView(next);
                    }
                    if (prev_view == null)
                        return;
                    // The freed cone gets interaction back and its state is cleared, and
                    // UpdateImage redraws it in its plain state.
                    prev_view.SetUserInteractionEnabled(true);
                    prev_view.Object.State = "";
                    prev_view.UpdateImage();
                }
            }

        }

        static public void Ic_cup(ObjectView cup)
        {
            CupState state = new CupState();
            if (!cup.Object.Held)
                return;
            state.view = (ObjectView)cup.GetSuperview();
            ObjectView pholder = state.view;
            if (!pholder.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(20406)))
                return;
            cup.Object.StartMoving();
            DHObject holder = pholder.Object;
            // The stack is rebuilt and the holder refreshed before the stack is read, so the list
            // below reflects the current holder contents.
            Ic_init_cup_stack((ObjectView)cup.GetSuperview());
            Holders.Cupholder((ObjectView)cup.GetSuperview());
            Collections2.ObjectList stack = holder.GetObjectsOn(ResourceStrings.DecryptResourceString(19284)) as Collections2.ObjectList;
            if (stack.Count < 2)
                return;
            ObjectView below = null;
            // The loop starts at index 1, so the bottom entry is never picked. It keeps the last
            // cup before the taken one, which is the cup that becomes reachable.
            for (int i = 1; i < stack.Count; i++)
            {
                DHObject next = stack[i] as DHObject;
                if (next == cup.Object)
                    break;
                below = pholder.FindObjectView(next);
            }
            if (below != null)
                below.SetUserInteractionEnabled(true);
            // The holder is pushed down 10 points and then animated back up 10 over 0.2 seconds,
            // giving a short dip.
            pholder.ApplyPosition(new CCPoint(pholder.GetPositionValue().X, pholder.GetPositionValue().Y - 10));
            UiView.Animate(0.2, state.Run);
            ((ObjectView)cup.GetSuperview()).PlaySound();
            // All cups with this name in the room are sorted by the shared sort key. Cups whose
            // stored value is above 1 are left out of the cap.
            List<DHObject> cups = cup.RoomView.GetObjectIndex().ObjectsNamed(cup.Object.Name).OrderBy<DHObject, object>(SortKeys.Shared.GetObjectValueF).ToList();
            foreach (DHObject c in cups.ToList())
            {
                if (c.Value(ResourceStrings.DecryptResourceString(13792)) > 1)
                    cups.Remove(c);
            }
            // At most 7 eligible cups are kept, and removal starts from the front of the sorted
            // list. With 9 cups, the first two are removed. A cup with a view fades out and is
            // destroyed when the fade finishes, and one without a view is destroyed at once.
            while (cups.Count > 7)
            {
                ClearViewEffect effect = new ClearViewEffect();
                DHObject c = cups[0];
                effect.view = cup.RoomView.ViewForObject(c);
                if (effect.view == null)
                    c.Destroy();
                else
                    UiView.AnimateWithCompletion(0.5, effect.Run, effect.OnComplete);
                cups.RemoveAt(0);
            }
        }

        static public void Ps_ride_van(ObjectView ride)
        {
            // With nothing on the required spot, or while the ride sound is still playing, the
            // covered user location is updated with false and nothing else happens.
            if (ride.Object.GetObjectOn(ResourceStrings.DecryptResourceString(10792)) == null)
            {
                ride.RoomView.updateCoveredUserLocation(ride.Object.String(ResourceStrings.DecryptResourceString(22560)), false);
                return;
            }
            if (ride.SoundPlaying)
            {
                ride.RoomView.updateCoveredUserLocation(ride.Object.String(ResourceStrings.DecryptResourceString(22560)), false);
                return;
            }
            // A set stop flag means the previous bob loop has ended. The van snaps back to its
            // Center and the flag is cleared before a new ride can start.
            if (ride.Object.Bool(ResourceStrings.DecryptResourceString(22572)))
            {
                ride.ApplyPosition(ride.Object.Center);
                ride.Object.BoolValue(ResourceStrings.DecryptResourceString(22572), false);
            }
            if (ride.Object.Bool(ResourceStrings.DecryptResourceString(22592)))
                return;

            // The ride flag is toggled and copied into the second flag, and the sound plays only
            // when turning on. While that second flag is set, later calls return early at the
            // check above.
            bool b = !ride.Object.Bool(ResourceStrings.DecryptResourceString(5942));
            ride.Object.BoolValue(ResourceStrings.DecryptResourceString(5942), b);
            ride.Object.BoolValue(ResourceStrings.DecryptResourceString(22592), b);
            if (b)
                ride.PlaySound();
            Ps_ride_van_anim_gem(ride);
        }

        static private void Ps_ride_van_anim_gem(ObjectView ride)
        {
            VanRideEffect effect = new VanRideEffect();
            effect.van = ride;
            // The loop stops here once the stop flag is set. If the ride flag has been cleared,
            // the stop flag is set on this pass so that the next ride call re-centres the van.
            if (effect.van.Object.Bool(ResourceStrings.DecryptResourceString(22572)))
                return;
            if (!effect.van.Object.Bool(ResourceStrings.DecryptResourceString(5942)))
            {
                effect.van.Object.BoolValue(ResourceStrings.DecryptResourceString(22572), true);
                return;
            }
            effect.van.Object.BoolValue(ResourceStrings.DecryptResourceString(22612), false);
            // Bob runs as a 1.3-second eased animation, and Run re-enters this method when it
            // finishes, which keeps the van bobbing.
            UiView.AnimateInternal(1.3, 0, AnimationOptions.EaseType.EaseOut, effect.Bob, effect.Run);
        }

        static public void Cs_togglemusic(ObjectView v)
        {
            DHObject music = ResourceCache.GetCachedObject(ResourceStrings.DecryptResourceString(22630));
            // The stored string alternates between two values, and the room's sound for that
            // object is then refreshed.
            if (music.String(ResourceStrings.DecryptResourceString(14382)).IsEqualToString(ResourceStrings.DecryptResourceString(19676)))
                music.StringValue(ResourceStrings.DecryptResourceString(14382), ResourceStrings.DecryptResourceString(22650));
            else
                music.StringValue(ResourceStrings.DecryptResourceString(14382), ResourceStrings.DecryptResourceString(19676));
            Roomsound(v.RoomView.ViewForObject(music));
        }

        private sealed class DispenserState
        {
            public ObjectView view;
            public ObjectView dropper;
            public DHObject dropTarget;

            internal void Prepare()
            {
                view.SetHidden(false);
                view.ApplyPosition(view.Object.Center);
            }

            /// <summary>
            /// When the drop finishes, the view of the item previously at the drop spot is
            /// destroyed if it still exists, and the new gumball becomes clickable.
            /// </summary>
            internal void Run(bool f)
            {
                if (dropTarget != null)
                {
                    ObjectView old = dropper.FindObjectView(dropTarget);
                    if (old != null)
                        old.Destroy();
                }
                view.SetUserInteractionEnabled(true);
            }
        }

        private sealed class CupState
        {
            public ObjectView view;

            internal void Run()
            {
                view.ApplyPosition(new CCPoint(view.GetPositionValue().X, view.GetPositionValue().Y + 10));
            }
        }

        private sealed class ClearViewEffect
        {
            public ObjectView view;

            internal void Run()
            {
                view.SetOpacityValue(0f);
            }

            internal void OnComplete(bool f)
            {
                view.Destroy();
            }
        }

        private sealed class VanRideEffect
        {
            public ObjectView van;

            internal void Bob()
            {
                // Y alternates between Center.Y and Center.Y + 8 on each call. A van above centre
                // goes back to centre, and otherwise it rises 8 points.
                float y = van.GetPositionValue().Y > van.Object.Center.Y ? van.Object.Center.Y : van.Object.Center.Y + 8f;
                van.ApplyPosition(new CCPoint(van.Object.Center.X, y));
            }

            internal void Run(bool f)
            {
                Ps_ride_van_anim_gem(van);
            }
        }

    }
}
