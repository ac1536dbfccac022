/*
 * Moves a UiView to an end position over a duration. StartAction records the view's position for
 * use by Reverse and passes the end point to a MoveActionState. ExtendMove lengthens the action
 * and replaces its end point. A state already created keeps the end position it was given, so the
 * new end affects only states started afterwards.
 */
namespace MoveActions {
    class MoveAction : CocosSharp.CCFiniteTimeAction {
        protected CocosSharp.CCPoint EndPosition;
        protected CocosSharp.CCPoint StartPosition;

        public MoveAction(float duration, CocosSharp.CCPoint endPosition) : base(duration) {
            EndPosition = endPosition;
        }

        protected override CocosSharp.CCActionState StartAction(CocosSharp.CCNode target) {
            StartPosition = ((Nodes.UiView)target).Position;
            return new MoveActionStates.MoveActionState(this, target, EndPosition);
        }

        public void ExtendMove(float extraDuration, CocosSharp.CCPoint endPosition) {
            // The extra time is always added, with no check against the time remaining.
            Duration += extraDuration;

            EndPosition = endPosition;
        }

        public override CocosSharp.CCFiniteTimeAction Reverse() {
            // Returns to the position recorded by the last StartAction. Before any start, this is
            // the default point.
            return new MoveAction(base.Duration, GetStartPosition());
        }

        CocosSharp.CCPoint GetStartPosition() {
            return StartPosition;
        }

        CocosSharp.CCPoint GetEndPosition() {
            return EndPosition;
        }
    }
}
