/*
 * A state that overrides nothing, so its action only lets time pass.
 */
namespace WaitActionStates {
    class WaitActionState : CocosSharp.CCFiniteTimeActionState {
        public WaitActionState(WaitActions.WaitAction action, CocosSharp.CCNode target) : base(action, target) {
            
        }
    }

}
