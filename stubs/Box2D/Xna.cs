// Stand-in for the namespace Box2D.XNA, which one file imports and nothing uses; a namespace needs a type to exist.
namespace Box2D.XNA
{
    internal static class NamespacePlaceholder
    {
    }
}
