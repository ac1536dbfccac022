/*
 * Holds the state of one touch and converts the touch's screen position into the coordinates of
 * any view in the same tree. That state is where the touch started, its last point, whether it is
 * dragging, its phase and the underlying CCTouch. Both conversion methods climb to the root view
 * and map the screen point into the root's parent space. They then correct x by the first
 * subview's position, flip y around the root's anchor, and finish with ConvertPointBetweenViews
 * from that first subview. As a ValueFactory it writes nothing in any output format and equals any
 * other TouchTracker.
 */
using CocosSharp;
using System.Text;
using Nodes;

namespace Input.Touch
{
    internal class TouchTracker : GameItems.ValueFactory
    {
        protected UiView parentNode;

        public UiView TargetNode;

        /// <summary>The older version's name (FakeTouch.View).</summary>
        public UiView View => TargetNode;

        private CCPoint originPoint;

        private CCPoint lastPoint;

        private bool dragging;

        private TouchPhase.TouchPhase state;

        private CCTouch touch;

        public CCPoint OriginPoint()
        {
            return originPoint;
        }

        public void SetOriginPoint(CCPoint value)
        {
            originPoint = value;
        }

        public CCPoint LastPoint()
        {
            return lastPoint;
        }

        public void SetLastPoint(CCPoint value)
        {
            lastPoint = value;
        }

        public bool IsDragging()
        {
            return dragging;
        }

        public void SetDragging(bool value)
        {
            dragging = value;
        }

        public TouchPhase.TouchPhase State()
        {
            return state;
        }

        public void SetState(TouchPhase.TouchPhase value)
        {
            state = value;
        }

        public void SetPhase(TouchPhase.TouchPhase value) => SetState(value);

        public CCTouch Touch()
        {
            return touch;
        }

        public void SetTouch(CCTouch value)
        {
            touch = value;
        }

        /// <summary>
        /// Returns (0, 0) when no touch is set, and requires the root to have at least one subview,
        /// since that list is indexed at 0.
        /// </summary>
        public CCPoint GetLocalTouchPoint(UiView view)
        {
            if (Touch() == null)
            {
                return new CCPoint(0f, 0f);
            }
            CCPoint screenPoint = Touch().LocationOnScreen;
            UiView root = FindRootView(view);
            CCPoint point = ((CCNode)root).WorldToParentspace(screenPoint);
            // For example, a first subview at x = 612 gives an offset of 100, which moves the
            // point 100 to the left.
            float offset = root.GetSubviewList()[0].GetPositionValue().X - 512f;
            // y is negated and shifted by the root's anchored height: with height 768 and anchor y
            // 0.5, a parent-space y of 100 becomes 284.
            point = new CCPoint(point.X + root.GetContentRect().size.Width * ((CCNode)root).AnchorPoint.X - offset, -point.Y + root.GetContentRect().size.Height * ((CCNode)root).AnchorPoint.Y);
            point = root.GetSubviewList()[0].ConvertPointBetweenViews(point, view);
            return point;
        }

        public CCPoint GetPreviousLocalPoint(UiView view)
        {
            // Expects a touch to be set, as it reads Touch() without the zero-point fallback of
            // GetLocalTouchPoint.
            CCPoint screenPoint = Touch().PreviousLocationOnScreen;
            UiView root = FindRootView(view);
            CCPoint point = ((CCNode)root).WorldToParentspace(screenPoint);
            float offset = root.GetSubviewList()[0].GetPositionValue().X - 512f;
            // Same transform as GetLocalTouchPoint, applied to the previous location, so the two
            // results share one space and can be subtracted.
            point = new CCPoint(point.X - offset + root.GetContentRect().size.Width * ((CCNode)root).AnchorPoint.X, -point.Y + root.GetContentRect().size.Height * ((CCNode)root).AnchorPoint.Y);
            point = root.GetSubviewList()[0].ConvertPointBetweenViews(point, view);
            return point;
        }

        private static UiView FindRootView(UiView view)
        {
            UiView root = view;
            // Climbs until FindSuperview returns null; a view with no parent is returned as its
            // own root.
            while (root.FindSuperview() != null)
            {
                root = root.FindSuperview();
            }
            return root;
        }

        /// <summary>
        /// The four serialization overrides write nothing, so a tracker adds no content to any
        /// output.
        /// </summary>
        internal override void ToXml(StringBuilder builder, int indent)
        {
        }

        internal override void ToBinary(BinaryOutput output)
        {
        }

        internal override void ToASCII(StringBuilder builder, int indent)
        {
        }

        internal override void ToASCIIGnuStep(StringBuilder builder, int indent)
        {
        }

        public override bool Equals(GameItems.ValueFactory other)
        {
            // Any two trackers compare equal regardless of their points, phase or touch.
            return other is TouchTracker;
        }
    }
}
