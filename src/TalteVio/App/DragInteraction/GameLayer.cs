/*
 * Handles the drag-and-drop side of the game layer. Ended touches and fabricated end events for
 * moving objects both go to UpdateFrame. BeginSelection tears the room display down, and
 * EndSelection rebuilds it from the room saved in PlayerData. A pool of twenty fading highlight
 * sprites in Backdrop marks where object views sit, matched to the views through weak references
 * in WeakCache: PlaceAt fills it, and RemoveFromCache and ClearCache empty it. The remaining
 * helpers set the visibility of the navigation buttons and lay out the two rows of slots.
 */
using System;
using App.Animation;
using Bags;
using GameData;
using CocosSharp;
using Game;
using Game.Rooms;
using GameItems;
using GameObjects;
using Input.Touch;
using Input3;
using Localization;
using Music;
using Nodes;
using BriroVia;
using Randomness;
using Sprites2;
using SlotViews;

namespace App.DragInteraction
{
    internal partial class GameLayer
    {
        /// <summary>A touch on an object ends: where it is dropped.</summary>
        public void ObjectTouchesEnded(TouchEvent touchEvent) => RaiseSelection(touchEvent);

        /// <summary>
        /// ObjectTouchesEnded routes here, and the event goes unchanged to UpdateFrame, the same
        /// sink that ApplyMoves feeds its fabricated end touches into.
        /// </summary>
        public void RaiseSelection(TouchEvent touchEvent)
        {
            UpdateFrame(touchEvent);
        }

        /// <summary>
        /// Ends drags still in progress under the playfield. Each local, moving object view has its
        /// touches removed and gets an Ended touch aimed at the real object, so UpdateFrame drops
        /// it as if the finger had lifted.
        /// </summary>
        public void ApplyMoves(PlayfieldLayer playfield)
        {
            if (playfield == null)
                return;

            foreach (UiView view in playfield.CollectDescendants())
            {
                ObjectView touched = (object)view as ObjectView;

                if (touched == null)
                    continue;

                // A held object is skipped unless this view is a ghost standing in for it; for a
                // ghost, the original view in GhostOf is the one moved and dropped.
                if (touched.Object.held && touched.GhostOf == null)
                    continue;

                ObjectView target = touched.GhostOf != null ? touched.GhostOf : touched;

                if (!target.Object.Moving)
                    continue;

                // Views whose touch is not marked local are left alone.
                if (!touched.MPCisLocalTouch)
                    continue;

                // Existing touches are cleared first, so no stale touch for the view remains when
                // the Ended event is processed.
                view.RemoveTouchesForView();

                TouchTracker tracker = new TouchTracker();
                tracker.TargetNode = target;
                tracker.SetPhase(TouchPhase.TouchPhase.Ended);
                UpdateFrame(new TouchEvent(new ValueFactory[] { tracker }));
            }
        }

        /// <summary>The house is left for a linked app: stop it as for a new selection.</summary>
        public void StopForLinkedApp() => BeginSelection();

        /// <summary>
        /// Enters selection mode only once; while IsSelecting is set, a further call does nothing.
        /// It clears preferences, the sound view, the backdrop views and the banner's room, and
        /// pauses the animation queue until EndSelection resumes it.
        /// </summary>
        public void BeginSelection()
        {
            if (IsSelecting)
                return;

            IsSelecting = true;
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(11478));
            ResetPreferences();
            Sound = null;
            Backdrop2.ClearViews();
            Banner.SetRoom(null);
            AnimationQueue.GetInstance().Pause();
            Backdrop2.ResetActive();
        }

        public void EndSelection()
        {
            if (!IsSelecting)
                return;

            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(11518));
            ResourceCache.GetInstance();

            // The room is taken out and PlayerData is cleared before ShowObject, so ShowObject
            // starts with no current room. The later log reports whatever PlayerData holds
            // afterwards.
            Room2 room = PlayerData;
            PlayerData = null;
            ShowObject(room, AppUtilities.GetIntSetting(ResourceStrings.DecryptResourceString(6680)), true);
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(11554) + PlayerData?.ToString());

            // The flag is cleared only after the room is shown, so a BeginSelection call made
            // during ShowObject still returns early.
            IsSelecting = false;
            AnimationQueue.GetInstance().Resume();
        }

        private bool IsReady()
        {
            return true;
        }

        /// <summary>
        /// True when Backdrop2 already has a view for this room.
        /// </summary>
        public bool Contains(Room2 room)
        {
            return Backdrop2.FindViewFor(room) != null;
        }

        private void ClearPending()
        {
        }

        /// <summary>
        /// Moves the highlight sprite for an object view to point, converted from Sound's
        /// coordinates into Canvas's. A null view or a destroyed object gets no highlight.
        /// </summary>
        public void PlaceAt(ObjectView objectView, CCPoint point)
        {
            FadeInHelper helper = new FadeInHelper();

            if (objectView == null)
                return;

            if (objectView.Object.Destroyed)
                return;

            // On first use, builds twenty transparent sprites in Backdrop, tagged with layer
            // indexes 0 to 19; each index is also the sprite's WeakCache slot. Weak references
            // keep the cache from holding object views alive.
            if (WeakCache == null)
            {
                WeakCache = new CCRawList<WeakReference>(20, false);
                SpriteCache item = SpriteCache.Create(ResourceStrings.DecryptResourceString(11590));

                for (int layer = 0; layer < 20; layer++)
                {
                    WeakCache[layer] = null;

                    SequenceSprite sprite = new SequenceSprite(CGRect.Make(0f, 0f, item.GetSize().Width, item.GetSize().Height));
                    sprite.ApplyItem(item);
                    Backdrop.AddSubview(sprite);
                    sprite.SetLayerIndex(layer);
                    sprite.SetOpacityValue(0f);
                }
            }

            helper.Sprite = null;

            int slot = 0;

            // Finds the sprite already assigned to this view by checking the cache entry at each
            // sprite's layer index.
            foreach (UiView view in Backdrop.GetSubviewList())
            {
                if (WeakCache[view.GetLayerIndex()]?.Target == objectView)
                {
                    slot = view.GetLayerIndex();
                    helper.Sprite = view;
                }
            }

            // A slot of 0 here means no sprite matched. The loop then claims an entry whose
            // reference is empty or whose target is gone, picks the sprite with that layer index
            // and fades it in over 0.2 seconds. A highlight that is already placed only moves,
            // with no new fade.
            if (slot == 0)
            {
                for (int index = 0; index < 20 && slot == 0; index++)
                {
                    if (WeakCache[index]?.Target == null)
                    {
                        slot = index;
                        WeakCache[slot] = new WeakReference(objectView);
                    }

                    foreach (UiView view in Backdrop.GetSubviewList())
                    {
                        if (view.GetLayerIndex() == slot)
                            helper.Sprite = view;
                    }
                }

                UiView.Animate(0.2, new Action(helper.FadeIn));
            }

            helper.Sprite.ApplyPosition(Canvas.ConvertPointFromView(point, Sound));
        }

        /// <summary>A destroyed object's view loses its highlight.</summary>
        public void ClearDisplayLink(ObjectView objectView) => RemoveFromCache(objectView);

        /// <summary>
        /// Finds the sprite tied to this view the same way PlaceAt does, fades it out over 0.4
        /// seconds and frees its slot for reuse. Returns at once if no highlight was ever created.
        /// </summary>
        public void RemoveFromCache(ObjectView objectView)
        {
            FadeOutHelper helper = new FadeOutHelper();

            if (objectView == null)
                return;

            if (WeakCache == null)
                return;

            helper.Sprite = null;

            int slot = 0;

            foreach (UiView view in Backdrop.GetSubviewList())
            {
                if (WeakCache[view.GetLayerIndex()]?.Target == objectView)
                {
                    slot = view.GetLayerIndex();
                    helper.Sprite = view;
                }
            }

            UiView.Animate(0.4, new Action(helper.FadeOut));
            WeakCache[slot] = null;
        }

        /// <summary>
        /// Fades every Backdrop sprite to transparent over 0.4 seconds and frees all slots;
        /// WeakCache must already exist, which PlaceAt ensures.
        /// </summary>
        public void ClearCache()
        {
            UiView.Animate(0.4, new Action(ResetAllNodes));

            for (int index = 0; index < WeakCache.Count; index++)
            {
                WeakCache[index] = null;
            }
        }

        /// <summary>
        /// ShowTitle and HideTitle differ only in the resource they load into Background with
        /// default alignment.
        /// </summary>
        public void ShowTitle()
        {
            SpriteCache title = SpriteCache.Create(ResourceStrings.DecryptResourceString(11614));
            Background.ConfigureSprite(title, AlignmentMode.Default);
        }

        public void HideTitle()
        {
            SpriteCache title = SpriteCache.Create(ResourceStrings.DecryptResourceString(11654));
            Background.ConfigureSprite(title, AlignmentMode.Default);
        }

        /// <summary>
        /// Runs the same teardown as BeginSelection, without setting IsSelecting or pausing
        /// animations, then shows the waiting animation, logging between steps.
        /// </summary>
        public void HandleBack()
        {
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(11710));
            Sound = null;
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(11716));
            Backdrop2.ClearViews();
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(11722));
            Banner.SetRoom(null);
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(11728));
            Backdrop2.ResetActive();
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(11734));
            Animator.ShowWaiting();
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(11740));
        }

        /// <summary>
        /// The left button is shown and accepts touches when a tile exists one step left of
        /// PlayerData or Backdrop2 is past its first view. The centre button is always enabled
        /// here.
        /// </summary>
        private void UpdateArrows()
        {
            if (ResourceCache.GetInstance().GetTileAt(PlayerData, -1, 0) != null || Backdrop2.CurrentIndex() > 0)
            {
                LeftButton.SetOpacityValue(1f);
                LeftButton.WriteUserInteractionEnabled(true);
            }
            else
            {
                LeftButton.SetOpacityValue(0f);
                LeftButton.WriteUserInteractionEnabled(false);
            }

            CenterButton.WriteUserInteractionEnabled(true);
            CenterButton.SetOpacityValue(1f);
        }

        private void UpdateScroll()
        {
            // 1 + MaxIndex / 2 uses integer division, so with MaxIndex 4 it checks three tiles to
            // the right. Either such a tile or views still ahead in Backdrop2 makes the centre
            // button visible; the left button is always enabled here.
            if (ResourceCache.GetInstance().GetTileAt(PlayerData, 1 + Backdrop2.MaxIndex() / 2, 0) != null || Backdrop2.CurrentIndex() < Backdrop2.MaxIndex())
            {
                CenterButton.SetOpacityValue(1f);
                CenterButton.WriteUserInteractionEnabled(true);
            }
            else
            {
                CenterButton.SetOpacityValue(0f);
                CenterButton.WriteUserInteractionEnabled(false);
            }

            LeftButton.WriteUserInteractionEnabled(true);
            LeftButton.SetOpacityValue(1f);
        }

        /// <summary>
        /// Lays out the primary and secondary slots in two rows with columns 75 apart, each slot
        /// scaled to 90 percent width. GetIsMuted swaps which row sits at 0 and which at 67.5: when
        /// not muted, the third primary slot lands at (150, 67.5) and the third secondary slot at
        /// (150, 0).
        /// </summary>
        private void LayoutColumns()
        {
            int column = 0;

            foreach (SequenceState slot in PrimarySlots)
            {
                slot.SetUserInteractionEnabled(true);
                slot.SetOpacityValue(1f);
                slot.ApplyPosition(new CCPoint(column * 75f, ResourceCache.GetIsMuted() ? 0f : 67.5f));
                slot.SetScaleXValue(0.9f);
                column++;
            }

            column = 0;

            foreach (SequenceState slot in SecondarySlots)
            {
                slot.SetUserInteractionEnabled(true);
                slot.SetOpacityValue(1f);
                slot.ApplyPosition(new CCPoint(column * 75f, ResourceCache.GetIsMuted() ? 67.5f : 0f));
                slot.SetScaleXValue(0.9f);
                column++;
            }
        }

        /// <summary>
        /// Serves as ClearCache's animation body, so the opacity fades rather than jumping.
        /// </summary>
        private void ResetAllNodes()
        {
            foreach (UiView view in Backdrop.GetSubviewList())
            {
                view.SetOpacityValue(0f);
            }
        }

        private sealed partial class CaptureContext
        {
            /// <summary>
            /// Holds a room together with a GameLayer.
            /// </summary>
            public Room2 Handle;
            public GameLayer Owner;
        }
    }
}
