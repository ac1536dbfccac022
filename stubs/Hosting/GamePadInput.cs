// Stand-in support: the Back key as MonoGame's Android build reports it (GamePad Back of player one). The host sets
// Back to true while it holds the device's Back key and to false when it lets go; GamePad.GetState reads it.
namespace Stubs.Hosting
{
    public static class GamePadInput
    {
        private static volatile bool back;

        public static bool Back
        {
            get { return back; }
            set { back = value; }
        }
    }
}
