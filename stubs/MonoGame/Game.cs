// Stand-in for MonoGame's Android build: Microsoft.Xna.Framework: Game.Activity, AndroidGameActivity,
// PlayerIndex, Color.
namespace Microsoft.Xna.Framework
{
    public partial class Game
    {
        // The game's activity (Android only): the AndroidGameActivity that was created last.
        public static AndroidGameActivity Activity { get; internal set; }
    }

    // The base of a MonoGame app's activity on Android. Creating it makes it Game.Activity.
    public class AndroidGameActivity : Android.App.Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            Game.Activity = this;
            base.OnCreate(savedInstanceState);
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
