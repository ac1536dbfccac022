/*
 * Interpolates a node's ScaleX and ScaleY from the values it had when the state was created to the
 * action's end scales. When the target is a UiView, the state registers itself as that view's
 * active scale action. Code holding that reference can later call ExtendScaleTo to redirect the
 * same running animation instead of starting a new one.
 */
namespace ScaleActionStates {
    class ScaleActionState : CocosSharp.CCFiniteTimeActionState {
        protected float DeltaScaleX;
        protected float DeltaScaleY;
        protected float EndScaleX;
        protected float EndScaleY;
        protected float StartScaleX;
        protected float StartScaleY;

        public ScaleActionState(ScaleActions.ScaleAction action, CocosSharp.CCNode target) : base(action, target) {
            StartScaleX = target.ScaleX;
            StartScaleY = target.ScaleY;
            EndScaleX = action.GetScaleX();
            EndScaleY = action.GetScaleY();

            // Deltas are computed once here, so Update only needs a multiply and an add.
            DeltaScaleX = EndScaleX - StartScaleX;
            DeltaScaleY = EndScaleY - StartScaleY;

            // Exposes this state on the view so a later scale request can extend it.
            if (target is Nodes.UiView) {
                ((Nodes.UiView)target).ActiveScaleAction = this;
            }
        }

        public override void Update(float time) {
            if (Target != null) {
                // Linear in time. For example, a start of 1, an end of 3 and a time of 0.5 give 1
                // + 2 × 0.5 = 2.
                Target.ScaleX = StartScaleX + DeltaScaleX * time;
                Target.ScaleY = StartScaleY + DeltaScaleY * time;
            }
        }

        /// <summary>
        /// Retargets the running scale. The deltas are recomputed from the original start, not from
        /// the current scale.
        /// </summary>
        public void ExtendScaleTo(float extraDuration, float scaleX, float scaleY) {
            if (Target != null) {
                // The duration grows only when the remaining time is shorter than extraDuration.
                // For example, with a duration of 1, an elapsed time of 0.8 and an extra of 0.5,
                // the remaining 0.2 is less than 0.5, so the duration becomes 1.5. With an elapsed
                // time of 0.2, the remaining 0.8 is enough and the duration stays 1.
                if ((Duration - base.Elapsed) < extraDuration) {
                    Duration += extraDuration;
                }

                EndScaleX = scaleX;
                DeltaScaleX = EndScaleX - StartScaleX;

                EndScaleY = scaleY;
                DeltaScaleY = EndScaleY - StartScaleY;
            }
        }
    }

}
