/*
 * A timed action that changes nothing on its target. Starting it creates a state with no update
 * logic, and reversing it gives a new wait of the same length.
 */
namespace WaitActions {
    class WaitAction : CocosSharp.CCFiniteTimeAction {
        /// <summary>
        /// Leaves the duration at whatever the base parameterless constructor sets.
        /// </summary>
        public WaitAction() {

        }

        public WaitAction(float duration) : base(duration) {

        }

        protected override CocosSharp.CCActionState StartAction(CocosSharp.CCNode target) {
            return new WaitActionStates.WaitActionState(this, target);
        }

        public override CocosSharp.CCFiniteTimeAction Reverse() {
            return new WaitAction(Duration);
        }
    }

}
