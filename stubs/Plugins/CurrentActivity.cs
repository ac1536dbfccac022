// Stand-in for Plugin.CurrentActivity: CrossCurrentActivity.Current (Init, the activity last created or resumed).
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        private static readonly CurrentActivityImplementation current = new CurrentActivityImplementation();

        public static ICurrentActivity Current
        {
            get { return current; }
        }

        // After Init the plugin follows the app's activities as each one is created or resumed.
        internal static void ActivityChanged(Activity activity)
        {
            if (current.Initialized)
            {
                current.Activity = activity;
            }
        }

        private sealed class CurrentActivityImplementation : ICurrentActivity
        {
            internal bool Initialized { get; private set; }

            public Activity Activity { get; set; }

            public void Init(Activity activity, Bundle bundle)
            {
                Initialized = true;
                Activity = activity;
            }
        }
    }
}
