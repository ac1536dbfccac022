/*
 * Interpolates skew X and skew Y together on each update. The two axes share the same time value
 * but use independent start and target values. The start skews are read from the view when the
 * state is created.
 */
namespace DualFloatActionStates {
    class DualFloatActionState : CocosSharp.CCFiniteTimeActionState {
        protected float TargetA;
        protected float InitialA;
        protected float TargetB;
        protected float InitialB;
        readonly Nodes.UiView view;

        public DualFloatActionState(DualFloatActions.DualFloatAction action, CocosSharp.CCNode target, float targetA, float targetB) : base(action, target) {
            view = target as Nodes.UiView;

            if (view == null) {
                throw new System.InvalidOperationException(Localization.ResourceStrings.DecryptResourceString(9270));
            }

            InitialA = view.GetSkewX();
            InitialB = view.GetSkewY();
            TargetA = targetA;
            TargetB = targetB;
        }

        public override void Update(float time) {
            // For example, an initial skew of 10, a target of 30 and a time of 0.5 give 10 + 20 ×
            // 0.5 = 20.
            view.SetSkewX(InitialA + ((TargetA - InitialA) * time));
            view.SetSkewY(InitialB + ((TargetB - InitialB) * time));
        }
    }

}
