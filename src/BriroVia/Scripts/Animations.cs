/*
 * Static routines that adjust object views in a room. They keep a stack of fork copies topped up,
 * tip a fork over and stand it back up, and pin a fork to a spatula. They also refill and trim a
 * canteen basket, set a tray's image from where it sits across the screen, and turn touch back on
 * for a tray next to the one just taken. Each routine changes fields on the view's Object (State,
 * Position_state, Center) and then applies them with ApplyPosition, SetRotationValue or
 * UpdateImage. Canteen_refresh_basket calls Canteen_init_basket, and Fork_fall and Take_fork both
 * finish by calling Holders.Fork.
 */
using System;
using CocosSharp;
using System.Collections.Generic;
using System.Linq;
using ExtensionMethods;

namespace BriroVia
{
    partial class Animations
    {
        // Auxiliary Methods ==========================================================
        public static void Init_fork_stack(ObjectView view)
        {
            var objectsOn =
                view.Object.GetObjectsOn(Localization.ResourceStrings.DecryptResourceString(20084)) as Collections2.ObjectList;
            // Expects at least one object already held at this point, and uses the first one as
            // the template. Hiding it and turning off its touch leaves only its copies visible and
            // usable.
            var obj = objectsOn[0] as DHObject;
            ObjectView fork = view.FindObjectView(obj);
            fork.SetHidden(true);
            fork.SetUserInteractionEnabled(false);

            // Tops the hold point up to ten objects. With three already held, seven copies are
            // added; with ten or more, none are.
            for (var i = objectsOn.Count; i < 10; i++)
            {
                var obj_ = obj.Copy();

                var fork_ = new ObjectView(obj_);
                view.Hold(fork_, Localization.ResourceStrings.DecryptResourceString(20084));
            }
        }

        public static void Fork_fall(ObjectView fork)
        {
            // A fork that is moving, or is held by a holder of the matched type or name, is left
            // as it is.
            if (fork.Object.Moving)
                return;

            if (fork.Object.Held)
            {
                if (fork.Object.Held_by.IsType(Localization.ResourceStrings.DecryptResourceString(5042)))
                    return;
                if (fork.Object.Held_by.Name.IsEqualToString(Localization.ResourceStrings.DecryptResourceString(20106)))
                    return;
            }

            // A non-empty Position_state stands the fork upright with an empty State and returns.
            // The fork only falls when Position_state is empty.
            if (!fork.Object.Position_state.IsEqualToString(""))
            {
                fork.Object.State = "";
                fork.SetRotationValue(0.0f);
                return;
            }

            // A fork with a non-empty State that is already turned to -90 has fallen, so repeat
            // calls return here instead of raising it again.
            if (!fork.Object.State.IsEqualToString("") && fork.GetRotationValue() == -90.0f)
                return;

            // Raises the center by half the height before turning the fork. For example, center
            // (100, 40) with height 30 gives (100, 55).
            fork.ApplyPosition(new CCPoint(
                fork.Object.Center.X,
                fork.Object.Center.Y + fork.Object.Height / 2f));

            fork.Object.State = Localization.ResourceStrings.DecryptResourceString(20132);
            fork.UpdateImage();
            fork.SetRotationValue(-90.0f);

            Holders.Fork(fork);
        }

        public static void Spatula(ObjectView spatula)
        {
            // Only the first subview is treated as the fork, so a spatula with no subviews has
            // nothing to place.
            if (spatula.GetSubviewList().Count == 0)
                return;

            var fork = spatula.GetSubviewList()[0] as ObjectView;
            float x, y;
            // Whether Position_state is empty decides which pair of the spatula's stored values
            // gives the fork's position.
            if (spatula.Object.Position_state.Equals(""))
            {
                x = spatula.Object.Value(Localization.ResourceStrings.DecryptResourceString(20148));
                y = spatula.Object.Value(Localization.ResourceStrings.DecryptResourceString(20170));
            }
            else
            {
                x = spatula.Object.Value(Localization.ResourceStrings.DecryptResourceString(13348));
                y = spatula.Object.Value(Localization.ResourceStrings.DecryptResourceString(20192));
            }

            // When the fork is already at that point, it is not moved again.
            if (x == fork.GetPositionValue().X && y == fork.GetPositionValue().Y)
                return;

            fork.Object.Center = new CCPoint(x, y);
            fork.ApplyPosition(fork.Object.Center);
        }

        public static void Take_fork(ObjectView fork)
        {
            // Undoes Fork_fall's rotation and State, and refreshes the image before handing the
            // fork to Holders.Fork.
            fork.SetRotationValue(0.0f);
            fork.Object.State = "";
            fork.UpdateImage();
            Holders.Fork(fork);

            if (!fork.Object.Held)
                return;
            // A held fork is expected to sit inside an ObjectView.
            var holder = fork.GetSuperview() as ObjectView;
            if (!holder.Object.Name.IsEqualToString(Localization.ResourceStrings.DecryptResourceString(20106)))
                return;

            // Only for a holder with the matched name: centers the attachment's anchor and sets a
            // named room flag to false.
            fork.attachment.SetAnchorPoint(new CCPoint(0.5f, 0.5f));
            fork.RoomView.SetBool(Localization.ResourceStrings.DecryptResourceString(20206), false);
        }


        public static void Canteen_refresh_basket(ObjectView item)
        {
            if (!item.Object.Held)
                return;

            var holder = item.GetSuperview() as ObjectView;
            if (!holder.Object.IsType(Localization.ResourceStrings.DecryptResourceString(16396)))
                return;

            item.Object.StartMoving();

            // The item's own string value names the room flag that is set to false.
            var objectView = item.Object.String(Localization.ResourceStrings.DecryptResourceString(20234));
            item.RoomView.SetBool(objectView, false);
            // Refilling first means the new copies are included in the name query below.
            Canteen_init_basket(holder);

            // Collects every room object with this item's name, ordered by
            // SortKeys.Shared.GetObjectValueC, so the objects at the front are removed first.
            var basket = item.RoomView.GetRoom().ObjectsNamed(item.Object.Name)
                .OrderBy<DHObject, object>(SortKeys.Shared.GetObjectValueC)
                .ToList();

            // For the matched type, objects that still hold something on that point are taken out
            // of the list, so the trim below never touches them.
            if (item.Object.IsType(Localization.ResourceStrings.DecryptResourceString(19110)))
            {
                foreach (var b in new List<DHObject>(basket))
                {
                    if (((Collections2.ObjectList)b.Holding.GetObjectsOn(Localization.ResourceStrings.DecryptResourceString(19110))).Count > 0)
                    {
                        basket.Remove(b);
                    }
                }
            }

            // Trims down to five by removing from the front. Eight entries means three are
            // removed. Each one fades out through ClearViewEffect if it has a view, and is
            // destroyed directly if not.
            while (basket.Count > 5)
            {
                var toDestroy = basket[0];

                var animation = new ClearViewEffect();
                animation.view = item.RoomView.FindObjectView(toDestroy);

                if (animation.view != null)
                    Nodes.UiView.AnimateWithCompletion(0.5, animation.Run, animation.OnComplete);
                else
                    toDestroy.Destroy();

                basket.RemoveAt(0);
            }
        }

        public static void Canteen_init_basket(ObjectView view)
        {
            var stack =
                view.Object.GetObjectsOn(Localization.ResourceStrings.DecryptResourceString(20262)) as Collections2.ObjectList;

            // Returning on an empty stack also avoids the modulo by zero below.
            if (stack.Count == 0)
                return;

            // The stacked objects are templates: they are hidden and made untouchable.
            for (var i = 0; i < stack.Count; i++)
            {
                var obj = stack[i] as DHObject;
                var b = view.FindObjectView(obj);
                b.SetHidden(true);
                b.SetUserInteractionEnabled(false);
            }

            var basket =
                view.Object.GetObjectsOn(Localization.ResourceStrings.DecryptResourceString(16396)) as Collections2.ObjectList;

            // Adds copies of randomly picked templates until the basket holds eight. For a
            // non-negative random number, x is the holder's mid-width plus an offset from -25 to
            // 24, and y is -20.
            for (var n = basket.Count; n < 8; n++)
            {
                var obj =
                    stack[Randomness.AppUtilities.NextRandomNumber() % stack.Count] as DHObject;
                var plate = obj.Copy();

                var item = new ObjectView(plate);
                view.Hold(item, Localization.ResourceStrings.DecryptResourceString(16396));

                item.Object.Center = new CCPoint(
                    view.Object.Width / 2f + Randomness.AppUtilities.NextRandomNumber() % 50 - 25f,
                    -20f);
                item.ApplyPosition(item.Object.Center);

                plate.Position_state = Localization.ResourceStrings.DecryptResourceString(19322);
                item.UpdateImage();
            }
        }

        public static void Tray_perspective(ObjectView tray)
        {

            // The tray's State is recalculated when it is free and still, or held by one of the
            // two named holders.
            var _a = tray.Object.Held && tray.Object.Held_by.Name.IsEqualToString(Localization.ResourceStrings.DecryptResourceString(20288));

            if ((!tray.Object.Held && !tray.Object.Moving) || _a
                || (tray.Object.IsHeld && tray.Object.held_by.Name.IsEqualToString(Localization.ResourceStrings.DecryptResourceString(20318))))
            {
                var _x = tray.GetSuperview().ConvertPointBetweenViews(tray.GetPositionValue()
                                                                      , tray.RoomView).X;

                // The tray's x in room coordinates, as a fraction of room width, picks one of five
                // bands of 0.2 each. For example, x=300 in a 1000-wide room gives 0.3, the second
                // band; 0.4 up to 0.6 leaves State empty.
                var _c = _x / tray.RoomView.GetFrameRect().Size.Width;
                if (_c < 0.2)
                    tray.Object.State = Localization.ResourceStrings.DecryptResourceString(20344);
                else if (_c < 0.4)
                    tray.Object.State = Localization.ResourceStrings.DecryptResourceString(13322);
                else if (_c < 0.6)
                    tray.Object.State = "";
                else if (_c < 0.8)
                    tray.Object.State = Localization.ResourceStrings.DecryptResourceString(13334);
                else
                    tray.Object.State = Localization.ResourceStrings.DecryptResourceString(20360);
            }
            else if (tray.Object.Moving)
                tray.Object.State = "";
            else
                return;

            tray.UpdateImage();
        }

        public static void Take_tray(ObjectView tray)
        {
            if (!tray.Object.Held)
                return;
            if (!tray.Object.Held_by.Name.IsEqualToString(Localization.ResourceStrings.DecryptResourceString(20318)))
                return;

            var _position = tray.GetSuperview() as ObjectView;

            // Works on a copy of the trays on this point, with moving trays removed.
            var _t = (_position.Object.GetObjectsOn(Localization.ResourceStrings.DecryptResourceString(19950))
                as Collections2.ObjectList).Copy();

            foreach (DHObject mv_tray in _position.Object.GetObjectsOn(Localization.ResourceStrings.DecryptResourceString(19950))
                as Collections2.ObjectList)
                if (mv_tray.Moving)
                    _t.Remove(mv_tray);

            var isVisible = true;
            // If the first remaining tray's view is hidden, that tray is skipped, so two entries
            // are needed instead of one.
            if (_t.Count > 0)
            {
                var top = _t[0] as DHObject;
                if (_position.FindObjectView(top).GetHidden())
                    isVisible = false;
            }

            if (_t.Count < (isVisible ? 1 : 2))
                return;

            ObjectView otv = null;
            // Walks from the first visible tray until it reaches the taken tray. otv ends as the
            // tray just before it and gets touch turned on. If the taken tray comes first, nothing
            // is changed.
            for (var i = isVisible ? 0 : 1; i < _t.Count; i++)
            {
                var view = _t[i] as DHObject;
                if (view == tray.Object)
                    break;
                otv = _position.FindObjectView(view);
            }

            if (otv != null)
                otv.SetUserInteractionEnabled(true);
        }
    }
}
