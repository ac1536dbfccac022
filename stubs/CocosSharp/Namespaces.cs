// Stand-in for CocosSharp 1.6: the CocosDenshion and CocosControls namespaces, which the project only imports.
namespace CocosDenshion
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace CocosControls
{
    internal static class NamespacePlaceholder
    {
    }
}
