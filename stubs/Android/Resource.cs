// Stand-in for Mono.Android: Android.Resource (the platform's resource ids the app names).
namespace Android
{
    public sealed class Resource
    {
        private Resource()
        {
        }

        public sealed class Id
        {
            public const int Content = 16908290;

            private Id()
            {
            }
        }
    }
}
