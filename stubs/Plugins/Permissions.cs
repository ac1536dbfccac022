// Stand-in for Plugin.Permissions: PermissionsImplementation.Current.OnRequestPermissionsResult.
using Android.Content.PM;

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        private static readonly PermissionsImplementation current = new PermissionsImplementation();

        private PermissionsImplementation()
        {
        }

        public static PermissionsImplementation Current
        {
            get { return current; }
        }

        // The plugin completes the requests it made with this request code; the app makes none through it, so
        // no request is waiting for these results.
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
