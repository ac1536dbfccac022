// Stand-in for MonoGame's Android build: Microsoft.Xna.Framework.Input: GamePad, GamePadState, GamePadButtons,
// ButtonState. On Android there is no game pad; the device's Back key is reported as player one's Back button, which
// is pressed while the host holds Back (Stubs.Hosting.GamePadInput.Back).
namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released = 0,
        Pressed = 1
    }

    public struct GamePadButtons
    {
        private readonly ButtonState back;

        internal GamePadButtons(ButtonState back)
        {
            this.back = back;
        }

        public ButtonState Back
        {
            get { return back; }
        }
    }

    public struct GamePadState
    {
        private readonly GamePadButtons buttons;

        internal GamePadState(GamePadButtons buttons)
        {
            this.buttons = buttons;
        }

        public GamePadButtons Buttons
        {
            get { return buttons; }
        }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            bool back = playerIndex == PlayerIndex.One && Stubs.Hosting.GamePadInput.Back;
            return new GamePadState(new GamePadButtons(back ? ButtonState.Pressed : ButtonState.Released));
        }
    }
}
