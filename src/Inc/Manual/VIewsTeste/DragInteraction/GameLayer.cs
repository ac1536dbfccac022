/*
 * Builds the drag-interaction scene and keeps two groups of selectable slots in order. BuildScene
 * creates the 1024x768 canvas and its background layers, fits the canvas to the root view, adds
 * black border rectangles and then calls BuildButtons, which adds transparent touch sprites, the
 * slot panel and the reset button. A slot tap while no update is pending only calls
 * ScheduleRefresh. A tap while one is pending stores the slot's flags in ResourceCache and calls
 * RefreshSlots, which picks the selected slot from those flags, reorders both lists and animates
 * them.
 */
using System;
using System.Collections.Generic;

/*
    Camada de Visões FUNCIONALIDADE
*/

namespace App.DragInteraction
{
    internal partial class GameLayer
    {
        /// <summary>
        /// Uses Canvas and Banner, so it must run after BuildScene has created them; BuildScene
        /// calls it as its last step.
        /// </summary>
        private void BuildButtons()
        {

            var cui = Canvas;

            // DEVELOPMENT
            {

                // ------------------------ TV_E
                LeftButton = new TouchInput.TouchSprite();

                var tv_e = GameObjects.SpriteCache.Create("IMAGENS/Development/tv_front.png");
                LeftButton.ConfigureSprite(tv_e, ButtonAlignment.AlignmentMode.Default);
                cui.AddSubview(LeftButton);

                LeftButton.AddHandler(AdjustScroll, ButtonEvents.ButtonEventType.TouchUpInside);
                // Opacity 0 makes the sprite fully transparent while the handler attached above
                // stays in place.
                LeftButton.SetOpacityValue(0);

                // ------------------------ BACKGROUND_BOTTOM
                CenterButton = new TouchInput.TouchSprite();

                var back_bottom  = GameObjects.SpriteCache.Create("IMAGENS/Development/background.png");
                CenterButton.ConfigureSprite(back_bottom, ButtonAlignment.AlignmentMode.Default);
                cui.AddSubview(CenterButton);

                CenterButton.AddHandler(CenterSelection, ButtonEvents.ButtonEventType.TouchUpInside);
                CenterButton.SetOpacityValue(0);

                // ------------------------ BACKGROUND_TOP
                BottomButton = new TouchInput.TouchSprite();

                var back_top = GameObjects.SpriteCache.Create("IMAGENS/Development/background_top.png");
                // The top background is set up only when its texture has a positive width.
                // Otherwise BottomButton is a bare TouchSprite never added to the canvas, but the
                // code below still sets its frame, position and hidden flag.
                if (back_top.GetTextureSize().Width > 0f)
                {
                    BottomButton.ConfigureSprite(back_top, ButtonAlignment.AlignmentMode.Default);
                    cui.AddSubview(BottomButton);

                    BottomButton.AddHandler(ShowNextObject, ButtonEvents.ButtonEventType.TouchUpInside);
                    BottomButton.SetOpacityValue(0);
                }

                // ------------------------ CLOSE
                RightButton = new TouchInput.TouchSprite();

                var I_close = GameObjects.SpriteCache.Create("IMAGENS/Development/steve_02.png");
                RightButton.ConfigureSprite(I_close, ButtonAlignment.AlignmentMode.Default);
                cui.AddSubview(RightButton);

                RightButton.AddHandler(HandleRightButton, ButtonEvents.ButtonEventType.TouchUpInside);
                RightButton.SetOpacityValue(0);
                RightButton.SetLayerIndex(23);

                // ------------------------ TV_LEFT
                leftPanel = new Nodes.UiView();
                cui.AddSubview(leftPanel);
                leftPanel.ApplyPosition(new CocosSharp.CCPoint(230, 37));

                // ------------------------ TYPES OF BUTTON
                firstSlot = CreateSlot(true, false, false);
                leftPanel.AddSubview(firstSlot);

                handleBottom = CreateSlot(true, true, false);
                leftPanel.AddSubview(handleBottom);

                handleLeft = CreateSlot(true, false, true);
                leftPanel.AddSubview(handleLeft);

                fourthSlot = CreateSlot(false, false, false);
                leftPanel.AddSubview(fourthSlot);

                cornerTopLeft = CreateSlot(false, true, false);
                leftPanel.AddSubview(cornerTopLeft);

                cornerBottomRight = CreateSlot(false, false, true);
                leftPanel.AddSubview(cornerBottomRight);

                // Order in these lists matters: RefreshSlots moves the selected slot to index 0,
                // and ReorderSlots makes the other list follow that order.
                PrimarySlots = new List<SlotViews.SequenceState>() { firstSlot, handleBottom, handleLeft };
                SecondarySlots = new List<SlotViews.SequenceState>() { fourthSlot, cornerTopLeft, cornerBottomRight };

                // Runs once here so the slots match the flags already held in ResourceCache; it
                // also clears IsPendingUpdate.
                RefreshSlots();

                // ------------------------ BUILDING_LEFT
                ResetButton = new TouchInput.TouchSprite();

                var bdl = GameObjects.SpriteCache.Create("IMAGENS/Development/panel_2_front.png");
                ResetButton.ConfigureSprite(bdl, ButtonAlignment.AlignmentMode.Default);
                cui.AddSubview(ResetButton);
                ResetButton.ApplyPosition(new CocosSharp.CCPoint(160, 40));

                ResetButton.AddHandler(StopAudio, ButtonEvents.ButtonEventType.TouchUpInside);

                // Two layouts: the false branch uses roughly half the coordinates of the true one
                // (452 becomes 212, and 79x80 hit areas become 40x40). It also halves the close
                // sprite's size and halves the panel's horizontal scale.
                if (ShouldAnimate())
                {
                    LeftButton.SetFrameRect(BriroVia.CGRect.Make(-10, 260, 79, 80));
                    CenterButton.SetFrameRect(BriroVia.CGRect.Make(954, 260, 79, 80));
                    BottomButton.SetFrameRect(BriroVia.CGRect.Make(452, 0, 79, 80));
                    RightButton.SetFrameRect(BriroVia.CGRect.Make(452, 689, I_close.GetTextureSize().Width, I_close.GetTextureSize().Height));
                    ResetButton.SetFrameRect(BriroVia.CGRect.Make(0, 0, bdl.GetTextureSize().Width, bdl.GetTextureSize().Height));
                }
                else
                {
                    LeftButton.SetFrameRect(BriroVia.CGRect.Make(-5, 110, 40, 40));
                    CenterButton.SetFrameRect(BriroVia.CGRect.Make(445, 110, 40, 40));
                    BottomButton.SetFrameRect(BriroVia.CGRect.Make(212, 0, 40, 40));
                    RightButton.SetFrameRect(BriroVia.CGRect.Make(212, 280, I_close.GetTextureSize().Width / 2f, I_close.GetTextureSize().Height / 2f));

                    // Replaces the (230, 37) position set when the panel was created.
                    leftPanel.ApplyPosition(new CocosSharp.CCPoint(80, 14));
                    leftPanel.SetScaleXValue(0.5f);

                    // ajusta a escala para não quebrar
                    ResetButton.SetFrameRect(BriroVia.CGRect.Make(0, 0, bdl.GetTextureSize().Width * 0.3f, bdl.GetTextureSize().Height * 0.3f));
                }

                if (Director.GetScaleXValue() > 1f)
                {
                    GetRootView();
                    // Only the Y of this point is used, as an offset of half of 768 minus
                    // GetGravity. With a gravity of 700 it is (768 - 700) / 2 = 34, so the reset
                    // button moves by 34 and the panel by 37.
                    var scale = new CocosSharp.CCPoint(0, (768f - GameData.ResourceCache.GetGravity()) / 2f);

                    BottomButton.ApplyPosition(new CocosSharp.CCPoint(BottomButton.GetPositionValue().X, BottomButton.GetPositionValue().Y + 30));
                    RightButton.ApplyPosition(new CocosSharp.CCPoint(RightButton.GetPositionValue().X, RightButton.GetPositionValue().Y - 25));
                    ResetButton.ApplyPosition(new CocosSharp.CCPoint(ResetButton.GetPositionValue().X, ResetButton.GetPositionValue().Y + scale.Y));
                    Banner.ApplyPosition(new CocosSharp.CCPoint(Banner.GetPositionValue().X, Banner.GetPositionValue().Y - 5 + scale.Y));

                    // sobe apenas o tv
                    if (leftPanel != null)
                        leftPanel.ApplyPosition(new CocosSharp.CCPoint(leftPanel.GetPositionValue().X, leftPanel.GetPositionValue().Y + 3 + scale.Y));

                    ((CocosSharp.CCNode)Banner).AnchorPoint = new CocosSharp.CCPoint(1f, 0f);
                    // With the anchor at (1, 0) this position replaces the one set a few lines
                    // above. The horizontal scale becomes GetGravity / 768, for example 700 / 768
                    // ≈ 0.91.
                    Banner.ApplyPosition(new CocosSharp.CCPoint(1024, (768f - GameData.ResourceCache.GetGravity()) / 2f));
                    Banner.SetScaleXValue(GameData.ResourceCache.GetGravity() / 768f);
                }

                // BottomButton ends hidden in every case, after all frame and position work above.
                BottomButton.SetHidden(true);

                // Last adjustment of the close sprite, applied after any scale-dependent move: +20
                // in Y in the animated layout, +15 otherwise.
                RightButton.ApplyPosition(new CocosSharp.CCPoint(RightButton.GetPositionValue().X, RightButton.GetPositionValue().Y + (ShouldAnimate() ? 20 : 15)));

            }
        }

        /// <summary>
        /// Must run before the other members here, since it creates Canvas, Banner and the layers
        /// they use.
        /// </summary>
        public void BuildScene()
        {
            Canvas = new Nodes.UiView(BriroVia.CGRect.Make(0, 0, 1024, 768));

            var cui = Canvas;

            // SPLASH
            Backdrop2 = new Music.ObjectViewLayer(BriroVia.CGRect.Make(0, 0, 1024, 768));

            // BACKGROUND
            Banner = new Game.RoomLayer(BriroVia.CGRect.Make(0, 0, 1024, 768));
            Backdrop = new Nodes.UiView(BriroVia.CGRect.Make(0, 0, 1024, 768));
            // ResourceCache is given Banner as its renderer, so Banner is created first.
            GameData.ResourceCache.SetRenderer(Banner);

            // 
            cui.AddSubview(Backdrop2);
            cui.AddSubview(Banner);
            // Backdrop is added last of the three layers and has user interaction switched off.
            cui.AddSubview(Backdrop);
            Backdrop.SetUserInteractionEnabled(false);

            cui.AnchorPoint = new CocosSharp.CCPoint(0.5f, 0.5f);
            ((CocosSharp.CCNode)Backdrop2).AnchorPoint = new CocosSharp.CCPoint(0.5f, 0.5f);
            cui.SetScaleXValue(1f);

            var root = GetRootView();
            root.AddSubview(cui);

            {
                Randomness.AppUtilities.InitializeLogging("size: " + (root.GetFrameRect().size.Width * root.GetScaleXValue()).ToString() + " vs " + (root.GetContentRect().size.Width / 1024d).ToString());
                // Scales the 1024-wide canvas to the root's content width times the root's scale.
                // A content width of 2048 at root scale 1 gives a factor of 2.
                cui.SetScaleXValue(root.GetContentRect().size.Width * root.GetScaleXValue() / 1024f);
            }

            {
                Drawing.ColorRectangleNode leftBorder;
                // Three opaque black 1500x2500 rectangles with a very high ZOrder are placed at x
                // -512 and 512 around the canvas. The left one is mirrored with ScaleX -1.
                leftBorder = new Drawing.ColorRectangleNode(new CocosSharp.CCColor4B(0, 0, 0, 255), 1500, 2500);
                leftBorder.ScaleX = -1f;
                Canvas.AddChildNode(leftBorder);
                leftBorder.Position = new CocosSharp.CCPoint(-512, -500);
                leftBorder.ZOrder = 1000000;

                Drawing.ColorRectangleNode bottomBorder;
                bottomBorder = new Drawing.ColorRectangleNode(new CocosSharp.CCColor4B(0, 0, 0, 255), 1500, 2500);
                Canvas.AddChildNode(bottomBorder);
                bottomBorder.Position = new CocosSharp.CCPoint(512, -1000);
                bottomBorder.ZOrder = 1000000;

                Drawing.ColorRectangleNode topBorder;
                topBorder = new Drawing.ColorRectangleNode(new CocosSharp.CCColor4B(0, 0, 0, 255), 1500, 2500);
                Canvas.AddChildNode(topBorder);
                topBorder.Position = new CocosSharp.CCPoint(-512, 384);
                topBorder.ZOrder = 1000000;
            }

            if (!ShouldAnimate())
            {
                // The non-animated mode also sets PanVelocity and offsets Banner's frame by 35 in
                // y.
                PanVelocity = 0.46875;
                Banner.SetFrameRect(BriroVia.CGRect.Make(0, 35, 1024, 768));
            }

            BuildButtons();
        }

        /// <summary>
        /// Two-tap selection. Without a pending update, a tap only schedules the column layout and
        /// returns. The next tap, with IsPendingUpdate set, commits the slot.
        /// </summary>
        public void HandleSlotSelected(SlotViews.SequenceState a)
        {
            if (!IsPendingUpdate)
            {
                ScheduleRefresh();
                return;
            }

            //
            GameData.ResourceCache.SetIsRecording(a.IsComplete);
            GameData.ResourceCache.SetIsMuted(a.IsLooping);
            GameData.ResourceCache.SetIsPlaying(a.IsCancelled);

            RefreshSlots();
        }
        public void RefreshSlots()
        {
            // The animator gets the owner and selected slot now and runs AnimateItems later,
            // inside the 0.5 second animation. IsPendingUpdate is cleared, so the next tap only
            // schedules a refresh again.
            var a = new ItemAnimator();
            a.Owner = this;

            //
            IsPendingUpdate = false;

            if (GameData.ResourceCache.GetIsMuted())
            {
                // The muted flag picks the primary group. Recording wins over playing, and with
                // neither flag set the first slot is chosen.
                a.Selected = GameData.ResourceCache.GetIsRecording() ? handleBottom : GameData.ResourceCache.GetIsPlaying() ? handleLeft : firstSlot;

                // Remove then Insert keeps each slot in the list once; a slot already at index 0
                // stays there.
                PrimarySlots.Remove(a.Selected);
                PrimarySlots.Insert(0, a.Selected);

                ReorderSlots(SecondarySlots, PrimarySlots);
            }
            else
            {
                // Without muting, the secondary group is used with the same precedence:
                // cornerTopLeft, then cornerBottomRight, then fourthSlot.
                a.Selected = GameData.ResourceCache.GetIsRecording() ? cornerTopLeft : GameData.ResourceCache.GetIsPlaying() ? cornerBottomRight : fourthSlot;

                SecondarySlots.Remove(a.Selected);
                SecondarySlots.Insert(0, a.Selected);

                ReorderSlots(PrimarySlots, SecondarySlots);
            }

            Nodes.UiView.Animate(0.5, a.AnimateItems);
        }

        /// <summary>
        /// The pending flag stays set until RefreshSlots clears it.
        /// </summary>
        public void ScheduleRefresh()
        {
            IsPendingUpdate = true;

            //
            Nodes.UiView.Animate(0.5, LayoutColumns);
        }

        /// <summary>
        /// Rearranges list a to follow list b. For each slot of b in order, the first slot of a
        /// with equal IsComplete and IsCancelled is taken out and queued, then the queue is
        /// appended to a, so unmatched slots stay in front. Example: with b's pairs (F,T), (F,F),
        /// (T,F) and a's (F,F), (T,F), (F,T), a ends as (F,T), (F,F), (T,F). IsLooping is not
        /// compared.
        /// </summary>
        private void ReorderSlots(List<SlotViews.SequenceState> a, List<SlotViews.SequenceState> b)
        {
            var away = new List<SlotViews.SequenceState>(b.Count);
            for (int f = 0; f < b.Count; f++)
            {
                var p2 = b[f];
                for (int i = 0; i < a.Count; i++)
                {
                    var p = a[i];
                    if(p.IsComplete == p2.IsComplete && p.IsCancelled == p2.IsCancelled)
                    {
                        away.Add(p);
                        a.Remove(p);
                        // Pushing i past the end leaves the inner loop after the first match, so
                        // removing from a skips nothing and takes at most one slot per slot of b.
                        i = a.Count + 100;
                    }
                }
            }
            a.AddRange(away);
        }



    }


}
