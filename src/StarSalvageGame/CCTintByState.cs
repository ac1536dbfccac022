/*
 * Animates a UiView's skew X (value A) and skew Y (value B) toward two targets. When started, it
 * records the view's current skews for Reverse and passes the targets to a DualFloatActionState,
 * which performs the interpolation.
 */
namespace DualFloatActions {
    class DualFloatAction : CocosSharp.CCFiniteTimeAction {
        protected float TargetA;
        protected float InitialA;
        protected float TargetB;
        protected float InitialB;

        public DualFloatAction(float duration, float targetA, float targetB) : base(duration) {
            TargetA = targetA;
            TargetB = targetB;
        }

        protected override CocosSharp.CCActionState StartAction(CocosSharp.CCNode target) {
            // Like the other actions here, the direct cast throws for a target that isn't a
            // UiView.
            InitialA = ((Nodes.UiView)target).GetSkewX();
            InitialB = ((Nodes.UiView)target).GetSkewY();
            return new DualFloatActionStates.DualFloatActionState(this, target, TargetA, TargetB);
        }

        public override CocosSharp.CCFiniteTimeAction Reverse() {
            // Reverse targets the skews recorded at the last StartAction.
            return new DualFloatAction(base.Duration, InitialA, InitialB);
        }
    }

}
