/*
 * Performs the per-frame interpolation for MoveAction. The state registers itself on the view as
 * the active move action. Outside code can then change its start and end points while it runs, or
 * re-express the start point in another parent's coordinates through ReconcileStartPosition. Every
 * Update sets the position and requests a redraw.
 */
namespace MoveActionStates {
    class MoveActionState : CocosSharp.CCFiniteTimeActionState {
        CocosSharp.CCPoint endPosition;
        CocosSharp.CCPoint startPosition;
        readonly Nodes.UiView view;

        public MoveActionState(MoveActions.MoveAction action, CocosSharp.CCNode target, CocosSharp.CCPoint endPosition) : base(action, target) {
            view = target as Nodes.UiView;

            if (view == null) {
                throw new System.InvalidOperationException(Localization.ResourceStrings.DecryptResourceString(9270));
            }

            // The start position is read from the view at creation, separately from MoveAction's
            // own copy.
            startPosition = view.Position;
            this.endPosition = endPosition;

            // This publishes the state so its endpoints can be changed mid-animation.
            if (target is Nodes.UiView) {
                ((Nodes.UiView)target).ActiveMoveAction = this;
            }
        }

        public CocosSharp.CCPoint GetEndPosition() {
            return endPosition;
        }

        public void SetStartPosition(CocosSharp.CCPoint position) {
            startPosition = position;
        }

        public void SetEndPosition(CocosSharp.CCPoint position) {
            endPosition = position;
        }

        /// <summary>
        /// Converts the stored start point from the coordinates of the view's current superview
        /// into newParent's coordinates. Without this, a view moved to another parent would be
        /// interpolated from a point in the wrong space.
        /// </summary>
        public void ReconcileStartPosition(Nodes.UiView newParent) {
            startPosition = newParent.ConvertPointFromView(startPosition, view.FindSuperview());
        }

        public override void Update(float time) {
            // For example, a start of (0,0), an end of (100,50) and a time of 0.25 place the view
            // at (25,12.5).
            view.Position = new CocosSharp.CCPoint(startPosition.X + ((endPosition.X - startPosition.X) * time), startPosition.Y + ((endPosition.Y - startPosition.Y) * time));
            // The redraw request is needed because setting the position alone is followed here by
            // an explicit mark.
            view.MarkForRedraw();
        }
    }

}
