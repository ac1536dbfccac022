/*
 * Performs the per-frame opacity interpolation for FloatToAction. It takes its own start value
 * from the view at creation and writes the blended value back through SetOpacityValue on each
 * update.
 */
namespace FloatToActionStates {
    class FloatToActionState : CocosSharp.CCFiniteTimeActionState {
        readonly float endValue;
        readonly float startValue;
        readonly Nodes.UiView view;

        public FloatToActionState(FloatToActions.FloatToAction action, CocosSharp.CCNode target, float endValue) : base(action, target) {
            view = target as Nodes.UiView;

            if (view == null) {
                // A target that isn't a UiView is rejected here, before any field is used.
                throw new System.InvalidOperationException(Localization.ResourceStrings.DecryptResourceString(9270));
            }

            startValue = view.GetOpacityValue();
            this.endValue = endValue;
        }

        public override void Update(float time) {
            // For example, a start of 0, an end of 1 and a time of 0.25 set the opacity to 0.25.
            view.SetOpacityValue(startValue + ((endValue - startValue) * time));
        }
    }

}
