/*
 * Scales a node to a target ScaleX and ScaleY over a duration. The action only holds the end
 * scales, with private setters so they are fixed at construction. Starting it creates a
 * ScaleActionState, which reads them through the public getters and does the interpolation.
 */
namespace ScaleActions {
    class ScaleAction : CocosSharp.CCFiniteTimeAction {
        private float scaleX;
        private float scaleY;
        
        public float GetScaleX() {
            return scaleX;
        }
        
        private void SetScaleX(float value) {
            scaleX = value;
        }
        
        public float GetScaleY() {
            return scaleY;
        }
        
        private void SetScaleY(float value) {
            scaleY = value;
        }

        /// <summary>
        /// A single scale value is used for both axes.
        /// </summary>
        public ScaleAction(float duration, float scale) : this(duration, scale, scale) {
        }

        public ScaleAction(float duration, float scaleX, float scaleY) : base(duration) {
            SetScaleX(scaleX);
            SetScaleY(scaleY);
        }

        /// <summary>
        /// Reversing is not supported, so this action cannot be used where a reverse is required.
        /// </summary>
        public override CocosSharp.CCFiniteTimeAction Reverse() {
            throw new System.NotSupportedException();
        }

        protected override CocosSharp.CCActionState StartAction(CocosSharp.CCNode target) {
            return new ScaleActionStates.ScaleActionState(this, target);
        }
    }

}
