// Stand-in for MonoGame's Android build: the namespaces Microsoft.Xna.Framework.Media and
// Microsoft.Xna.Framework.Content, which files import but from which the project uses nothing. A namespace needs a
// type to exist.
namespace Microsoft.Xna.Framework.Media
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Microsoft.Xna.Framework.Content
{
    internal static class NamespacePlaceholder
    {
    }
}
