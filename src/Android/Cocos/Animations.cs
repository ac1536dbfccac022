/*
 * Static handlers that keep stacks of copyable items topped up, trim surplus copies, and switch
 * stage backdrops in an object view tree. Each Init or Ic_init method treats the first object held
 * at a named slot as a hidden template and clones it until the slot reaches a target count.
 * Take_pencil and Take_syringe refill the pencil box through Init_pencil_box after a pick, then
 * fade out surplus same-named objects in sort-key order. Change_backdrop advances a stored stage
 * number and passes a BackdropChangeState to animation callbacks, which swing the lever and use
 * the same placement rule as Init_stage_backdrop to show the matching backdrop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using Nodes;
using Notifications;

namespace BriroVia
{
    internal partial class Animations
    {
        public static void Take_pencil(ObjectView pencil)
        {
            // Runs only when the pencil is held and its parent is an ObjectView named
            // "pencil_tip"; any other parent returns before anything changes.
            if (pencil.Object.Held)
            {
                var box = pencil.GetSuperview() as ObjectView;

                if (box == null)
                {
                    return;
                }

                if (!box.Object.Name.IsEqualToString("pencil_tip"))
                {
                    return;
                }

                pencil.Object.StartMoving();
                pencil.Object.ObjectValue("LastStuffDone", DateTime.UtcNow);
                // Refilling before trimming puts a fresh template copy into the box in place of
                // the pencil that was just taken.
                Init_pencil_box(pencil.GetSuperview() as ObjectView);

                // Every object in the room with the same name, in ascending order of
                // SortKeys.Shared.GetObjectValueA, so the removal loop always takes index 0 first.
                List<DHObject> syringes = pencil.RoomView.GetRoom().FindObjects(pencil.Object.Name).OrderBy<DHObject, object>(SortKeys.Shared.GetObjectValueA).ToList();

                // Trims down to ten: with 13 matches, the loop removes the first three in sort
                // order and stops when the list reaches 10.
                while (syringes.Count > 10)
                {
                    var effect = new DestroyOnFinish();
                    DHObject syringe = syringes[0];
                    effect.view = pencil.RoomView.FindObjectView(syringe);

                    // An object with no view is destroyed at once; otherwise the view fades over
                    // 0.5 seconds and is destroyed in the completion callback.
                    if (effect.view == null)
                    {
                        syringe.Destroy();
                    }
                    else
                    {
                        UiView.AnimateWithCompletion(0.5, effect.Finish, effect.OnComplete);
                    }

                    // Only the local list shrinks, and that is what ends the loop; the room is not
                    // queried again.
                    syringes.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Same flow as Take_pencil, but ordered by GetObjectValueB, capped at seven, and without a
        /// LastStuffDone stamp.
        /// </summary>
        public static void Take_syringe(ObjectView pencil)
        {
            if (pencil.Object.Held)
            {
                var box = pencil.GetSuperview() as ObjectView;
                if (!box.Object.Name.IsEqualToString("pencil_tip"))
                {
                    return;
                }

                pencil.Object.StartMoving();
                Init_pencil_box(pencil.GetSuperview() as ObjectView);

                List<DHObject> syringes = pencil.RoomView.GetRoom().FindObjects(pencil.Object.Name).OrderBy<DHObject, object>(SortKeys.Shared.GetObjectValueB).ToList();

                // Keeps seven: with 9 matches, the two lowest in sort order are faded or
                // destroyed.
                while (syringes.Count > 7)
                {
                    var effect = new HideAndDestroy();
                    DHObject syringe = syringes[0];
                    effect.view = pencil.RoomView.FindObjectView(syringe);

                    if (effect.view == null)
                    {
                        syringe.Destroy();
                    }
                    else
                    {
                        UiView.AnimateWithCompletion(0.5, effect.Execute, effect.OnComplete);
                    }

                    syringes.RemoveAt(0);
                }
            }
        }

        public static void Ic_init_cone_stack(ObjectView view)
        {
            var f = EventRelay.GetSharedInstance();
            var items = view.Object.GetObjectsOn("cone stack.top") as Collections2.ObjectList;
            // The first held object serves as the template; it is hidden and made non-interactive
            // but still counts toward the total.
            DHObject firstItem = items[0] as DHObject;

            var view2 = view.FindObjectView(firstItem);
            view2.SetHidden(true);
            view2.SetUserInteractionEnabled(false);

            // Adds copies until five objects sit on the slot, template included; with 2 present, i
            // runs 2, 3, 4 and three copies are added.
            for (int i = items.Count; i < 5; i++)
            {
                DHObject newItem = firstItem.Copy();
                var itemView = new ObjectView(newItem);
                view.Hold(itemView, "cone stack.top");
            }
        }

        public static void Ic_init_cup_stack(ObjectView view)
        {
            var f = EventRelay.GetSharedInstance();
            var items = view.Object.GetObjectsOn("cup stack.top") as Collections2.ObjectList;
            DHObject firstItem = items[0] as DHObject;

            var d = view.FindObjectView(firstItem);
            d.SetHidden(true);
            d.SetUserInteractionEnabled(false);

            // Only objects that are not moving count, so items being dragged off the stack get
            // replaced.
            int n = 0;
            foreach (DHObject p in items)
            {
                if (!p.Moving)
                {
                    n++;
                }
            }

            // Example: 4 items with 1 moving gives n = 3, so seven copies are added, leaving ten
            // resting items plus the moving one.
            for (int r = n; r < 10; r++)
            {
                DHObject s = firstItem.Copy();
                // Each copy gets the current UTC time under LastStuffDone when it is created.
                s.ObjectValue(Consts.LastStuffDone, DateTime.UtcNow);

                var e = new ObjectView(s);
                view.Hold(e, "cup stack.top");
            }
        }

        public static void Ic_init_straws(ObjectView view)
        {
            var f = EventRelay.GetSharedInstance();
            var items = view.Object.GetObjectsOn("straw stack.straws") as Collections2.ObjectList;
            DHObject firstItem = items[0] as DHObject;

            var d = view.FindObjectView(firstItem);
            d.SetHidden(true);
            d.SetUserInteractionEnabled(false);

            for (int r = items.Count; r < 10; r++)
            {
                DHObject s = firstItem.Copy();
                var e = new ObjectView(s);
                view.Hold(e, "straw stack.straws");
                // Copies are placed at the centre of the stack object's size and marked Holding
                // before their image is refreshed.
                e.ApplyPosition(new CCPoint(view.Object.Width / 2f, view.Object.Height / 2f));
                s.Position_state = ObjectPositionState.Holding;
                e.UpdateImage();
            }
        }

        public static void Init_pencil_box(ObjectView view)
        {
            var a = EventRelay.GetSharedInstance();
            var s = view.Object.GetObjectsOn("pencil_tip") as Collections2.ObjectList;
            DHObject firstItem = s[0] as DHObject;

            var d = view.FindObjectView(firstItem);
            d.SetHidden(true);
            d.SetUserInteractionEnabled(false);

            // Tops the box up to twenty objects, the hidden template included; with 20 or more
            // already present nothing is added.
            for (int r = s.Count; r < 20; r++)
            {
                DHObject e = firstItem.Copy();

                var f = new ObjectView(e);
                view.Hold(f, "pencil_tip");
                f.Object.ObjectValue(Consts.LastStuffDone, DateTime.UtcNow);
                // Center is set on the object as well as applied to the view so the stored centre
                // and the drawn position agree.
                f.Object.Center = new CCPoint(view.Object.Width / 2f, view.Object.Height / 2f);
                f.ApplyPosition(f.Object.Center);
                e.Position_state = ObjectPositionState.Holding;
                f.UpdateImage();
            }
        }

        public static void Init_stage_backdrop(ObjectView view)
        {
            // Places up to four backdrops in order; a missing one returns at once, so the later
            // ones are not touched.
            var bg = view.RoomView.FindObjectView(ConstsDog.stage_1_backdrop);
            if (bg == null)
            {
                return;
            }

            view.AddSubview(bg);
            view.SetCascade(true);
            // x puts the right edge at the content width: content width 800 and frame width 300
            // give x = 650. y = -100 parks the backdrop.
            bg.ApplyPosition(new CCPoint(view.GetContentRect().Size.Width - bg.GetFrameRect().Size.Width / 2f, -100));
            // Only the backdrop whose index equals StageNumber is lifted, to y = content max Y
            // minus half its height; max Y 600 and height 400 give y = 400.
            if (view.Object.Value(Consts.StageNumber) == 1)
            {
                bg.ApplyPosition(new CCPoint(bg.GetPositionValue().X, CGRect.GetMaxY(view.GetContentRect()) - bg.Object.Height / 2f));
            }

            bg = view.RoomView.FindObjectView(ConstsDog.stage_2_backdrop);
            if (bg == null)
            {
                return;
            }

            view.AddSubview(bg);
            bg.ApplyPosition(new CCPoint(view.GetContentRect().Size.Width - bg.GetFrameRect().Size.Width / 2f, -100));
            if (view.Object.Value(Consts.StageNumber) == 2)
            {
                bg.ApplyPosition(new CCPoint(bg.GetPositionValue().X, CGRect.GetMaxY(view.GetContentRect()) - bg.Object.Height / 2f));
            }

            bg = view.RoomView.FindObjectView(ConstsDog.stage_3_backdrop);
            if (bg == null)
            {
                return;
            }

            view.AddSubview(bg);
            bg.ApplyPosition(new CCPoint(view.GetContentRect().Size.Width - bg.GetFrameRect().Size.Width / 2f, -100));
            if (view.Object.Value(Consts.StageNumber) == 3)
            {
                bg.ApplyPosition(new CCPoint(bg.GetPositionValue().X, CGRect.GetMaxY(view.GetContentRect()) - bg.Object.Height / 2f));
            }

            bg = view.RoomView.FindObjectView(ConstsDog.stage_4_backdrop);
            if (bg == null)
            {
                return;
            }

            view.AddSubview(bg);
            bg.ApplyPosition(new CCPoint(view.GetContentRect().Size.Width - bg.GetFrameRect().Size.Width / 2f, -100));
            if (view.Object.Value(Consts.StageNumber) == 4)
            {
                bg.ApplyPosition(new CCPoint(bg.GetPositionValue().X, CGRect.GetMaxY(view.GetContentRect()) - bg.Object.Height / 2f));
            }
        }

        public static void Change_backdrop(ObjectView lever)
        {
            var state = new BackdropChangeState();
            state.mainView = lever;
            state.anchorView = state.mainView.RoomView.FindObjectView(Consts.StageNumber) as ObjectView;

            var time = DateTime.UtcNow;
            var lastPlayDate = state.mainView.Object.ObjectValue("last_play").Unwrap() as DateTime?;

            // Debounce: a pull less than two seconds after the stored "last_play" time is ignored;
            // with no stored time the pull goes ahead.
            if (lastPlayDate.HasValue)
            {
                var difference = time.Subtract(lastPlayDate.Value);

                if (difference.TotalSeconds < 2)
                {
                    return;
                }
            }

            state.mainView.Object.ObjectValue("last_play", time);
            // The anchor moves to the top-left, and the position moves to the object's top-left
            // corner (centre minus half width, plus half height), so the rotation pivots on that
            // corner.
            state.mainView.attachment.SetAnchorPoint(new CCPoint(0, 1));
            state.mainView.ApplyPosition(new CCPoint(state.mainView.Object.Center.X - state.mainView.Object.Width / 2f, state.mainView.Object.Center.Y + state.mainView.Object.Height / 2f));

            // Rotates to 30 over 0.5 seconds; the Start completion then rotates back to 0 over
            // another 0.5 seconds.
            UiView.AnimateInternal(0.5, 0, AnimationOptions.EaseType.EaseInOut, state.Animate, state.Start);
            state.mainView.PlaySound();
            state.anchorView.PlaySound();

            // mode keeps the previous stage and phase advances 1→2→3→4→0; at 0 no backdrop
            // matches, so Update parks all four at y = -100.
            state.phase = (int)state.anchorView.Object.Value(Consts.StageNumber);
            state.mode = state.phase;
            state.phase = (state.phase + 1) % 5;
            state.anchorView.Object.ValueValue(Consts.StageNumber, (double)state.phase);

            state.firstTarget = state.anchorView.RoomView.FindObjectView(ConstsDog.stage_1_backdrop) as ObjectView;
            state.secondTarget = state.anchorView.RoomView.FindObjectView(ConstsDog.stage_2_backdrop) as ObjectView;
            state.thirdTarget = state.anchorView.RoomView.FindObjectView(ConstsDog.stage_3_backdrop) as ObjectView;
            state.fourthTarget = state.anchorView.RoomView.FindObjectView(ConstsDog.stage_4_backdrop) as ObjectView;

            // Over 1.9 seconds, Update moves the backdrop for the new stage up and the others
            // down.
            UiView.Animate(1.9, state.Update);
        }

        public static void Lightswitch_init(ObjectView objectView)
        {
            var lightswitchLightLevel = objectView.RoomView.FindObjectView(Consts.Light_level) as ObjectView;

            // If no light-level view is found, nothing changes.
            if (lightswitchLightLevel != null)
            {
                // A switch that is on sets the light-level view's opacity to 0; a switch that is
                // off sets it to 1.
                if (objectView.Object.Bool("lightswitch_is_turned_on"))
                { 
                    lightswitchLightLevel.SetOpacityValue(0);
                }
                else
                {
                    lightswitchLightLevel.SetOpacityValue(1);
                }
            }
        }

        /// <summary>
        /// Animation pair used by Take_pencil: Finish runs inside the animation block, so the
        /// opacity change fades and the object is marked destroyed; OnComplete destroys the view
        /// whatever the finished flag says.
        /// </summary>
        private sealed class DestroyOnFinish
        {
            public ObjectView view;

            internal void Finish()
            {
                view.SetOpacityValue(0f);
                view.Object.Destroyed = true;
            }

            internal void OnComplete(bool finished)
            {
                view.Destroy();
            }
        }

        /// <summary>
        /// The same fade-then-destroy pair, used by Take_syringe.
        /// </summary>
        private sealed class HideAndDestroy
        {
            public ObjectView view;

            internal void Execute()
            {
                view.SetOpacityValue(0f);
                view.Object.Destroyed = true;
            }

            internal void OnComplete(bool finished)
            {
                view.Destroy();
            }
        }

        /// <summary>
        /// Carries the lever, the stage-number view and the four backdrop views across the chained
        /// animation callbacks set up by Change_backdrop.
        /// </summary>
        private sealed class BackdropChangeState
        {
            public ObjectView mainView;
            public ObjectView anchorView;
            /// <summary>
            /// The new stage number, compared directly with 1 to 4 in Place.
            /// </summary>
            public double phase;
            public double mode;
            public ObjectView firstTarget;
            public ObjectView secondTarget;
            public ObjectView thirdTarget;
            public ObjectView fourthTarget;

            internal void Animate()
            {
                mainView.SetRotationValue(30f);
            }

            internal void Start(bool finished)
            {
                // The second half of the lever swing starts only after the first animation
                // completes, with no completion of its own.
                UiView.AnimateInternal(0.5, 0, AnimationOptions.EaseType.EaseInOut, Release, null);
            }

            internal void Release()
            {
                mainView.SetRotationValue(0f);
            }

            internal void Update()
            {
                Place(firstTarget, 1);
                Place(secondTarget, 2);
                Place(thirdTarget, 3);
                Place(fourthTarget, 4);
            }

            /// <summary>
            /// A missing backdrop is skipped; the one matching phase rises to the top of the anchor
            /// view's content rect, and the others go to y = -100, each keeping its x.
            /// </summary>
            private void Place(ObjectView target, int stage)
            {
                if (target == null)
                {
                    return;
                }

                if (phase == stage)
                {
                    target.ApplyPosition(new CCPoint(target.GetPositionValue().X, CGRect.GetMaxY(anchorView.GetContentRect()) - target.Object.Height / 2f));
                }
                else
                {
                    target.ApplyPosition(new CCPoint(target.GetPositionValue().X, -100));
                }
            }
        }
    }
}
