/*
 * Registers an activity with no display, kept out of recents and history, that other components
 * start through the setup intent action; everything it does comes from the inherited launcher
 * activity.
 */
using Android.App;

namespace BriroViaSetup
{
    [IntentFilter(new string[] { "com.brirovia.school.SETUP_PROVIDER_ACTIVITY" }, Categories = new string[] { "android.intent.category.DEFAULT" })]
    [Activity(Label = "My BriroVia Setup", MainLauncher = false, Name = "com.brirovia.school.SetupProviderActivity",
            Icon = "@mipmap/ic_launcher",
            Theme = "@android:style/Theme.NoDisplay",
            AlwaysRetainTaskState = true,
            ExcludeFromRecents = true,
            NoHistory = true)]
    internal class SetupProviderActivity : global::App.Launcher.LauncherActivity { }
}
