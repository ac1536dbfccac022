// Stand-in for Mono.Android: Android.Runtime (ResourceIdManager, GeneratedEnumAttribute).
using System;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        private static bool updated;

        // Xamarin.Android calls the UpdateIdValues of the designer class that the app names with
        // [assembly: ResourceDesigner]; this app names none, so there is nothing to call, once.
        public static void UpdateIdValues()
        {
            updated = true;
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
