/*
 * Scrolls an inner content view by touch drags, damps drags past an edge, and after release coasts
 * with decaying velocity before easing back inside the bounds. TouchesMoved stores each move's
 * delta as velocity and scrolls at once. TouchesEnded schedules UpdateInertia, which decays that
 * velocity every tick and feeds it to ScrollBy in coasting mode. Subviews added from outside go
 * into the content view, so moving it scrolls them all. The velocity fields and isTouching are
 * shared between the touch handlers and the scheduled callback.
 */
using System;

using BriroVia;
using Nodes;
using Input.Touch;
using Input3;

namespace BouncingScroll
{
    class BouncingScrollView : UiView
    {
        private float velocityX;
        public CocosSharp.CCSize GetContentSize()
        {
            return contentView.GetFrameRect().Size;
        }
        public void SetContentSize(CocosSharp.CCSize a)
        {
            // Keeps the current origin and replaces only the size.
            contentView.SetFrameRect(new CGRect(contentView.GetFrameRect().origin.X, contentView.GetFrameRect().origin.Y, a.Width, a.Height));
        }

        private float velocityY;
        private bool isTouching;
        private UiView contentView;

        public BouncingScrollView() : this(new CGRect(0, 0, 0, 0)) { }
        public BouncingScrollView(CGRect a) : base(a)
        {
            contentView = new UiView();
            // Calls the base method because the override below would add the content view to
            // itself.
            base.AddSubview(contentView);
        }

        public override void AddSubview(UiView view)
        {
            contentView.AddSubview(view);
        }

        public CocosSharp.CCRawList<UiView> GetSubviews()
        {
            return contentView.GetSubviewList();
        }

        public override void TouchesMoved(TouchEvent touch)
        {
            TouchTracker tracker = touch.GetAnyTouch() as TouchTracker;
            var p0 = tracker.GetLocalTouchPoint(this);
            var p1 = tracker.GetPreviousLocalPoint(this);
            // Delta between the current and previous touch in this view's coordinates; the last
            // move event before release sets the coasting speed.
            float c = p0.X - p1.X, d = p0.Y - p1.Y;
            velocityX = c;
            velocityY = d;
            isTouching = true;
            ScrollBy(c, d, true);
        }
        public bool TryScrollBy(float a, float b)
        {
            bool changed;

            // Scrolls, checks whether the position changed, then restores the saved position, so
            // the caller learns whether a move is possible without one happening.
            CocosSharp.CCPoint before = contentView.GetPositionValue();
            ScrollBy(a, b, true);
            changed = !before.Equals(contentView.GetPositionValue());
            contentView.ApplyPosition(before);
            return changed;
        }

        void ScrollBy(float a, float b, bool inTouch)
        {
            // Content no larger than the view on an axis cannot scroll on that axis.
            if (contentView.GetFrameRect().size.Width <= GetFrameRect().size.Width)
            {
                a = 0;
            }

            if (contentView.GetFrameRect().size.Height <= GetFrameRect().size.Height)
            {
                b = 0;
            }

            // A positive origin means the content has been pulled past its leading edge. While
            // touching, further outward drags move a quarter as far, so 8 becomes 2. When
            // coasting, a step below 1 becomes a pull back by a tenth of the overshoot (origin 30
            // gives -3), and a larger step halves the velocity.
            if (contentView.GetFrameRect().origin.X > 0)
            {
                if (inTouch)
                {
                    if (a > 0)
                    {
                        a /= 4;
                    }
                }
                else if (a < 1)
                {
                    velocityX = 0;
                    a = -contentView.GetFrameRect().origin.X / 10;
                }
                else
                {
                    velocityX *= 0.5f;
                }
            }

            if (contentView.GetFrameRect().origin.Y > 0)
            {
                if (inTouch)
                {
                    if (b > 0)
                    {
                        b /= 4;
                    }
                }
                else if (b < 1)
                {
                    velocityY = 0;
                    b = -contentView.GetFrameRect().origin.Y / 10;
                }
                else
                {
                    velocityY *= 0.5f;
                }
            }

            // Trailing-edge case: the content's far edge sits inside the view. Example: origin
            // -250, width 500, view 300 gives overshoot -50, so coasting pulls back by 5.
            if (contentView.GetFrameRect().size.Width > GetFrameRect().size.Width
                && contentView.GetFrameRect().origin.X + contentView.GetFrameRect().size.Width < GetFrameRect().size.Width)
            {
                if (inTouch)
                {
                    if (a < 0)
                    {
                        a /= 4;
                    }
                }
                else if (a > -1)
                {
                    velocityX = 0;
                    a = -(contentView.GetFrameRect().origin.X + contentView.GetFrameRect().size.Width - GetFrameRect().size.Width) / 10;
                }
                else
                {
                    velocityX *= 0.5f;
                }
            }

            if (contentView.GetFrameRect().size.Height > GetFrameRect().size.Height
                && contentView.GetFrameRect().origin.Y + contentView.GetFrameRect().size.Height < GetFrameRect().size.Height)
            {
                if (inTouch)
                {
                    if (b < 0)
                    {
                        b /= 4;
                    }
                }
                else if (b > -1)
                {
                    velocityY = 0;
                    b = -(contentView.GetFrameRect().origin.Y + contentView.GetFrameRect().size.Height - GetFrameRect().size.Height) / 10;
                }
                else
                {
                    velocityY *= 0.5f;
                }
            }

            // The position is rounded to whole units, so a step under half a unit can leave it
            // unchanged.
            contentView.ApplyPosition(new CocosSharp.CCPoint((float)Math.Round(contentView.GetPositionValue().X + a), (float)Math.Round(contentView.GetPositionValue().Y + b)));

        }

        void UpdateInertia(float dt)
        {
            // Decays by 4% per tick regardless of dt, so 10 becomes 9.6.
            velocityX *= 0.96f;
            velocityY *= 0.96f;
            if (!isTouching)
            {
                ScrollBy(velocityX, velocityY, false);
            }
        }

        public override void TouchesEnded(TouchEvent touch)
        {
            base.TouchesEnded(touch);
            // Coasting starts only once a touch ends.
            Schedule(UpdateInertia);
            isTouching = false;
        }

        public void ResetVelocity()
        {
            // Stops coasting motion, but the scheduled callback keeps calling ScrollBy.
            velocityX = velocityY = 0;
        }
    }
}
