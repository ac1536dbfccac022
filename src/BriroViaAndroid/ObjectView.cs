/*
 * Sizes this object view's frame to a touch point along one fixed side, tests overlap between two
 * views, tracks the current interaction, tears down the view's resources and collects child views
 * for interaction. The overlap test starts from a rectangle check in room coordinates. For
 * transparent objects that have images, it refines that check by hit-testing sample points of the
 * smaller view's frame against the larger view. A change of interaction first runs the previous
 * action's end method, found by reflection, and then stores the new action and registers favorites
 * with the room view.
 */
using System;
using System.Linq;
using System.Reflection;
using CocosSharp;
using Box2D.Dynamics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Nodes;
using Bags;
using Interactive;
using Audio;
using Audio2;
using Localization;

namespace BriroVia
{
    partial class ObjectView : UiView
    {
        /// <summary>
        /// Example: rect 100..300 (width 200), sideWidth 60, unflipped. A touch at 50 gives
        /// leftSide 20, which is raised to 100, so the width is 200. A touch at 290 gives leftSide
        /// 260, which is lowered to 240, so the width is 60.
        /// </summary>
        public void SetFixedSideFrame(CCPoint location)
        {
            var sideWidth = (float)Object.NumberValue(DexValue.Key.SideFixed);
            // A zero side value falls back to a width of 60.
            if (sideWidth == 0) sideWidth = 60f;

            var flipped = Object.StringValue(DexValue.Key.FlipDirection).IsEqualToString(DexValue.Value.FlipDirection.Horizontal);

            // Unflipped frames keep the rect's right edge and move the left edge. Flipped frames
            // keep the left edge and move the right edge.
            if (!flipped)
            {
                var leftSide = location.X - 30;
                if (leftSide < CGRect.GetMinX(this.Object.Rect)) leftSide = CGRect.GetMinX(this.Object.Rect);
                if (leftSide > CGRect.GetMaxX(this.Object.Rect) - sideWidth) leftSide = CGRect.GetMaxX(this.Object.Rect) - sideWidth;
                SetFrameRect(CGRect.Make(leftSide, CGRect.GetMinY(GetFrameRect()), Object.Width - (leftSide - CGRect.GetMinX(this.Object.Rect)), this.Object.Height));
                return;
            }

            // The right edge sits 30 past the touch and is clamped so the frame stays inside the
            // rect and is at least sideWidth wide.
            var rightSide = location.X + 30;
            if (rightSide > CGRect.GetMaxX(this.Object.Rect)) rightSide = CGRect.GetMaxX(this.Object.Rect);
            if (rightSide < CGRect.GetMinX(this.Object.Rect) + sideWidth) rightSide = CGRect.GetMinX(this.Object.Rect) + sideWidth;
            SetFrameRect(CGRect.Make(CGRect.GetMinX(this.Object.Rect), CGRect.GetMinY(GetFrameRect()), Object.Width - (CGRect.GetMaxX(this.Object.Rect) - rightSide), this.Object.Height));
        }

        public bool IntersectsWith(ObjectView other)
        {
            if (other == null)
                return false;

            var p1 = this;
            var p2 = other;

            // Swaps so that p1 has the larger content area and p2's frame is sampled against it.
            // Equal areas keep the original order.
            if ((CGRect.GetWidth(p1.GetContentRect()) * CGRect.GetHeight(p1.GetContentRect())) < CGRect.GetWidth(p2.GetContentRect()) * CGRect.GetHeight(p2.GetContentRect()))
            {
                var t = p1;
                p1 = p2;
                p2 = t;
            }

            // The smaller view's room view is the shared coordinate space, so without it or a
            // superview the result is false.
            var roomView = p2.RoomView;
            if (roomView == null)
                return false;
            if (p2.FindSuperview() == null)
                return false;
            if (p1.FindSuperview() == null)
                return false;

            var r2 = p2.FindSuperview().ConvertRectBetweenViews(p2.GetFrameRect(), roomView);
            var r1 = p1.FindSuperview().ConvertRectBetweenViews(p1.GetFrameRect(), roomView);

            // Only plain rectangle overlap is used unless at least one object has transparency,
            // neither has the ignore flag, and both have a current image.
            if (!p1.Object.BoolValue("transparency") && !p2.Object.BoolValue("transparency"))
                return CGRect.IntersectsRect(r2, r1);

            var ignoreKey = ResourceStrings.DecryptResourceString(41810);
            if (p1.Object.BoolValue(ignoreKey) || p2.Object.BoolValue(ignoreKey))
                return CGRect.IntersectsRect(r2, r1);

            if (p1.CurrentImage == null || p2.CurrentImage == null)
                return CGRect.IntersectsRect(r2, r1);

            if (!CGRect.IntersectsRect(r2, r1))
                return false;

            // From here r2 is in p1's own coordinates, not the room's, so that p1.HitTestPoint can
            // sample it.
            r2 = roomView.ConvertRectBetweenViews(r2, p1);

            CCPoint p;

            // Nine points are tried: the corners, the center and the edge midpoints. An overlap
            // that covers none of them counts as no intersection.
            p = new CCPoint(CGRect.GetMinX(r2), CGRect.GetMinY(r2));
            if (p1.HitTestPoint(p) != null) return true;

            p = new CCPoint(CGRect.GetMidX(r2), CGRect.GetMidY(r2));
            if (p1.HitTestPoint(p) != null) return true;

            p = new CCPoint(CGRect.GetMinX(r2), CGRect.GetMaxY(r2));
            if (p1.HitTestPoint(p) != null) return true;

            p = new CCPoint(CGRect.GetMaxX(r2), CGRect.GetMinY(r2));
            if (p1.HitTestPoint(p) != null) return true;

            p = new CCPoint(CGRect.GetMaxX(r2), CGRect.GetMaxY(r2));
            if (p1.HitTestPoint(p) != null) return true;

            p = new CCPoint(CGRect.GetMidX(r2), CGRect.GetMinY(r2));
            if (p1.HitTestPoint(p) != null) return true;

            p = new CCPoint(CGRect.GetMidX(r2), CGRect.GetMaxY(r2));
            if (p1.HitTestPoint(p) != null) return true;

            p = new CCPoint(CGRect.GetMinX(r2), CGRect.GetMidY(r2));
            if (p1.HitTestPoint(p) != null) return true;

            p = new CCPoint(CGRect.GetMaxX(r2), CGRect.GetMidY(r2));
            if (p1.HitTestPoint(p) != null) return true;

            return false;
        }

        public void InteractingWithInteraction(ObjectView subject, ProfileRecord action)
        {
            // The end method only runs when the subject changes. A new action on the same subject
            // skips it.
            if (subject != _interactingWith && InteractingWithAction != null)
            {
                if (RoomView != null)
                    RoomView.UnregisterSelected(this);

                var actionName = InteractingWithAction.GetIdentifier() + Resources.InteractingWithPostfix;
                // The method name is the identifier plus the postfix, with its first letter
                // upper-cased. A name that no static method on Interactions matches is skipped.
                var method = typeof(Interactions).GetMethod(actionName.Substring(0, 1).ToUpper() + actionName.Substring(1));
                if (method != null)
                {
                    method.Invoke(null, new object[] { this });
                }
            }

            // Stored unconditionally, so passing null clears the interaction.
            InteractingWithAction = action;
            _interactingWith = subject;

            if (action != null && action.GetIsFavorite())
            {
                if (RoomView != null)
                    RoomView.RegisterSelected(this);
            }
        }

        ~ObjectView()
        {
            // The finalizer only marks the view disposed and touches no managed objects.
            Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls do nothing.
            if (disposed) return;

            if (!disposing)
            {
                disposed = true;
                return;
            }
            base.Dispose(disposing);
            UnscheduleAll();

            foreach(var node in GetSubviewList())
            {
                node.Dispose();
                if (node is ParticleEmitter)
                {
                    ((ParticleEmitter)node).Freeze();
                }
            }

            if(this.B2Body != null)
            {
                // User data is cleared before the body is destroyed, so the body no longer refers
                // to this view.
                B2Body.UserData = null;
                B2Body.World.DestroyBody(B2Body);
            }

            if(sound != null)
                sound.Dispose();
            if(finishingSound != null)
                finishingSound.Dispose();

            if (this.BackgroundSound != null)
                BackgroundSound.Stop();
            if (this.BackgroundSound != null)
                BackgroundSound.Release();

            if(Ghost != null)
            {
                // Breaks the ghost's link back to this view.
                Ghost.GhostOf = null;
            }
            TransparencyData = null;
            sound = null;
            finishingSound = null;
            BackgroundSound = null;
            disposed = true;
        }

        /// <summary>
        /// Returns an empty list for hidden objects or ones flagged hidden_subview. Otherwise each
        /// eligible child's descendants are added before the child itself. Children that are
        /// hidden, have interactions disabled or have a ghost are skipped along with their whole
        /// subtree.
        /// </summary>
        public CCRawList<ObjectView> GetSubViewsForInteractions()
        {
            var views = new CCRawList<ObjectView>(false);
            if (Object.Hidden) return views;
            if (Object.BoolValue("hidden_subview")) return views;
            foreach (var child in GetSubviewList().OfType<ObjectView>())
            {
                if (child.GetHidden() || child.InteractionsDisabled || child.Ghost != null)
                    continue;

                if (!Object.BoolValue("hidden_subview"))
                    views.AddRange(child.GetSubViewsForInteractions());

                views.Add(child);
            }
            return views;
        }
    }
}
