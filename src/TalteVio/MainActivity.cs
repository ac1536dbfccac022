/*
 * Declares the app's entry activity. All of its behaviour is inherited from the base main
 * activity, except that it also hands permission request results to the permissions plugin.
 */
using Android.App;
using Android.Content.PM;

namespace TalteVio
{
    /// <summary>
    /// Handling the listed configuration changes itself means rotation and keyboard changes do not
    /// recreate this single instance.
    /// </summary>
    [Activity(Label = "BriroVia School", MainLauncher = true, Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher", Theme = "@style/Theme.Splash", AlwaysRetainTaskState = true, LaunchMode = LaunchMode.SingleInstance, ScreenOrientation = ScreenOrientation.SensorLandscape, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.ScreenSize)]
    internal class MainActivity : global::App.Main.MainActivity
    {
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // The plugin is notified before the base handler runs.
            global::Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
