// Stand-in for Mono.Android: namespaces that Activity.cs imports without using a type from them (Android.Webkit,
// Android.Text); each needs one type for the import to resolve.
namespace Android.Webkit
{
    internal static class Placeholder
    {
    }
}

namespace Android.Text
{
    internal static class Placeholder
    {
    }
}
