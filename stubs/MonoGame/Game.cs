// Stand-in for MonoGame's Android build: Microsoft.Xna.Framework: Game.Activity, AndroidGameActivity,
// PlayerIndex, Color.
namespace Microsoft.Xna.Framework
{
    public partial class Game
    {
        // The game's activity (Android only): the AndroidGameActivity that was created last.
        public static AndroidGameActivity Activity { get; internal set; }

        // The game is deactivated (false) and activated again (true) with its activity's pause and resume.
        internal static event System.Action<bool> ActiveChanged;

        internal static void SetActive(bool active)
        {
            ActiveChanged?.Invoke(active);
        }
    }

    // The base of a MonoGame app's activity on Android. Creating it makes it Game.Activity.
    public class AndroidGameActivity : Android.App.Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            Game.Activity = this;
            base.OnCreate(savedInstanceState);
        }

        protected override void OnPause()
        {
            base.OnPause();
            Game.SetActive(false);
        }

        protected override void OnResume()
        {
            base.OnResume();
            Game.SetActive(true);
        }
    }

    public enum PlayerIndex
    {
        One = 0
    }

    // A 32-bit RGBA colour, laid out as a SurfaceFormat.Color pixel (bytes R, G, B, A), so Texture2D.GetData<Color>
    // reads a texture's pixels.
    public struct Color
    {
        private uint packedValue;

        public byte A
        {
            get { return (byte)(packedValue >> 24); }
            set { packedValue = (packedValue & 0x00FFFFFFu) | ((uint)value << 24); }
        }
    }
}
