// Stand-in for MonoGame's Android build: shells shared by the other stand-ins (filled in by MonoGame/*.cs).
namespace Microsoft.Xna.Framework
{
    public partial class Game
    {
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public partial class GraphicsDevice
    {
    }

    public partial class Texture2D
    {
    }
}
