/*
 * Animates a UiView's opacity from its current value to a fixed end value. The action stores the
 * end value. When started, it reads the view's opacity as the start, then hands the end value to a
 * state that interpolates between them.
 */
namespace FloatToActions {
    class FloatToAction : CocosSharp.CCFiniteTimeAction {
        protected float EndValue;
        protected float StartValue;
        
        public FloatToAction(float duration, float endValue) : base(duration) {
            EndValue = endValue;
        }

        protected override CocosSharp.CCActionState StartAction(CocosSharp.CCNode target) {
            // The direct cast throws for a target that isn't a UiView. StartValue stays at the
            // float default of 0 until this runs.
            StartValue = ((Nodes.UiView)target).GetOpacityValue();
            return new FloatToActionStates.FloatToActionState(this, target, EndValue);
        }

        public override CocosSharp.CCFiniteTimeAction Reverse() {
            // Reverse aims at the opacity captured by the last StartAction, so it needs a prior
            // start to mean the original value.
            return new FloatToAction(base.Duration, StartValue);
        }
    }

}
