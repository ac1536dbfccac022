/*
 * Hosts the CocosSharp game in a landscape, full-screen activity. OnCreate sets display flags and
 * culture, and on the first creation in the process it moves the previous log into Log.txt. It
 * then starts App Center crash and analytics reporting and creates a single static CCApplication,
 * whose AppDelegate gets a back action. OnCreate, OnResume and the visibility-change callback all
 * hide the system bars through ApplyImmersiveMode and HideSystemBars. Results from other
 * activities and new intents are passed on to AppDelegate and ResourceCache.
 */
namespace App.Main
{
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Android.Views;
    using CocosSharp;
    using GameScreens;
    using Localization;
    using Microsoft.AppCenter;
    using Microsoft.AppCenter.Analytics;
    using Microsoft.AppCenter.Crashes;
    using Microsoft.Xna.Framework;
    using Plugin.CurrentActivity;
    using Randomness;
    using Sx5g8ryKRQBOFXbx6FH;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using GameData;

    [Activity(
        Label = "TalteVio",
        AlwaysRetainTaskState = true,
        HardwareAccelerated = true,
        Icon = "@drawable/icon",
        LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask,
        MainLauncher = true,
        ScreenOrientation = ScreenOrientation.Landscape,
        ConfigurationChanges =
            global::Android.Content.PM.ConfigChanges.KeyboardHidden |
            global::Android.Content.PM.ConfigChanges.Orientation |
            global::Android.Content.PM.ConfigChanges.ScreenSize)]

    internal class MainActivity : AndroidGameActivity, View.IOnSystemUiVisibilityChangeListener
    {
        #region Fields

        /// <summary>
        /// This is static, so the game outlives a recreated activity. OnCreate builds and starts
        /// the game only while this is null, and OnGameBackRequested reaches the AppDelegate
        /// through it.
        /// </summary>
        private static CCApplication application;

        #endregion Fields
        #region Methods
        protected override void OnResume()
        {
            Analytics.TrackEvent("##############  Bled OnResume   ##############");

            // Threads with no culture of their own format numbers and dates as en-US, not by the
            // device locale.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");

            // This is reapplied on each resume, not only in OnCreate, so returning to the activity
            // hides the bars again.
            ApplyImmersiveMode(this);
            Window.DecorView.SetOnSystemUiVisibilityChangeListener(this);

            base.OnResume();
        }
        public static void ApplyImmersiveMode(Activity activity)
        {
            var decorView = activity.Window.DecorView;

            var visibility = (int)decorView.SystemUiVisibility;

            // Devices that report the feature named by this resource string keep their system
            // bars, and HideSystemBars makes the same check.
            if (!activity.PackageManager.HasSystemFeature(ResourceStrings.DecryptResourceString(34748)))
            {
                visibility |= (int)SystemUiFlags.LowProfile;

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                {
                    visibility |= (int)SystemUiFlags.Fullscreen;
                    visibility |= (int)SystemUiFlags.HideNavigation;
                    visibility |= (int)SystemUiFlags.Immersive;
                    visibility |= (int)SystemUiFlags.ImmersiveSticky;
                }
            }

            decorView.SystemUiVisibility = (StatusBarVisibility)visibility;

            // On API 19 through 27, HideSystemBars then overwrites the whole value with three
            // flags, which drops LowProfile and Immersive. From Android P on, the value built
            // above stays.
            HideSystemBars(activity);
        }
        private static void HideSystemBars(Activity activity)
        {
            if (activity.PackageManager.HasSystemFeature(ResourceStrings.DecryptResourceString(34748)))
            {
                return;
            }

            // From Android P on, nothing is changed here; OnCreate sets fullscreen window flags
            // for those versions instead.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat && Build.VERSION.SdkInt < BuildVersionCodes.P)
            {
                activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(
                    SystemUiFlags.ImmersiveSticky |
                    SystemUiFlags.Fullscreen |
                    SystemUiFlags.HideNavigation);
            }
        }
        protected override void OnActivityResult(Int32 request, Android.App.Result result, Intent data)
        {
            AppUtilities.InitializeLogging("******");
            AppUtilities.InitializeLogging(request.ToString());
            AppUtilities.InitializeLogging(result.ToString());
            if (data != null)
            {
                AppUtilities.InitializeLogging(data.DataString);
            }
            base.OnActivityResult(request, result, data);

            // This is called for every result, whatever the request code or result, including when
            // data is null.
            AppDelegate.OnSetupAnswered();
        }
        protected override void OnNewIntent(Intent intent)
        {
            AppUtilities.InitializeLogging("$$$$$$$$$$$$$$$$$$ ");
            // Android does not replace an activity's Intent on its own. The new one, delivered
            // here because of SingleTask, is therefore assigned to ResourceCache.CurrentActivity,
            // which OnCreate sets to this activity.
            ResourceCache.CurrentActivity.Intent = intent;
        }

        #endregion Methods
        #region Methods

        /// <summary>
        /// This is the back action registered with the AppDelegate in OnCreate. While the main
        /// screen is not interactive, it only shows the waiting indicator. Otherwise it sends the
        /// task to the background and tells the delegate, without finishing the activity.
        /// </summary>
        private void OnGameBackRequested()
        {
            MainScreen screen = ((AppDelegate)application.ApplicationDelegate).GameController.GetLayout();

            if (!screen.GetIsInteractive())
            {
                screen.ShowWaiting();
                return;
            }

            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(7788));

            Game.Activity.MoveTaskToBack(true);

            ((AppDelegate)application.ApplicationDelegate).ApplicationDidEnterBackground(application);
        }

        #endregion Methods
        #region Methods

        /// <summary>
        /// Runs when the system changes bar visibility, for example after a swipe shows the bars,
        /// and hides them again on API 19 through 27.
        /// </summary>
        public void OnSystemUiVisibilityChange(StatusBarVisibility visibility)
        {
            HideSystemBars(this);
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // These cutout and window flags are for Android P and later, where the immersive flags
            // below are not applied.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
            {
                this.Window.Attributes.LayoutInDisplayCutoutMode = LayoutInDisplayCutoutMode.ShortEdges;
                this.Window.AddFlags(WindowManagerFlags.TranslucentStatus);
                this.Window.AddFlags(WindowManagerFlags.Fullscreen);

                // do not let the device sleep when playing the game
                this.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            }

            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");

            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            // A non-null value means some activity in this process, LauncherActivity or an earlier
            // instance of this one, already set it, so only the stack trace is logged.
            if (ResourceCache.CurrentActivity != null)
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(34872) + Environment.StackTrace);
            }
            else
            {
                try
                {
                    String logDirectory = CacheDir.AbsolutePath + "/";
                    // Deleting first lets File.Move succeed, since it fails when the target
                    // exists. Any exception, such as a missing source file, is swallowed and
                    // startup goes on.
                    File.Delete(logDirectory + "Log.txt");
                    File.Move(logDirectory + ResourceStrings.DecryptResourceString(4792), logDirectory + "Log.txt");
                }
                catch (Exception)
                {
                }
            }

            // This is set only after the check above, so that check sees the value from before
            // this activity.
            ResourceCache.CurrentActivity = this;
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(34900));

            base.OnCreate(savedInstanceState);

            AppCenter.Start("APP_CENTER_SECRET", typeof(Analytics), typeof(Crashes));

            // Each crash report gets Log.txt, the file moved into place above, as its attachment.
            Crashes.GetErrorAttachments = GetErrorAttachments;

            Crashes.SentErrorReport += (sender, e) =>
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(43028));
                Analytics.TrackEvent(ResourceStrings.DecryptResourceString(43066));
            };
            Crashes.FailedToSendErrorReport += (sender, e) =>
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(43098));
                Analytics.TrackEvent(ResourceStrings.DecryptResourceString(43156) + e.ToString());
            };

            Analytics.TrackEvent(ResourceStrings.DecryptResourceString(35030));

            var decorView = Window.DecorView;
            var visibility = (int)decorView.SystemUiVisibility;

            // These are the same flags as in ApplyImmersiveMode, except that here the immersive
            // bits are limited to API 19 through 27.
            if (!PackageManager.HasSystemFeature(ResourceStrings.DecryptResourceString(34748)))
            {
                visibility |= (int)SystemUiFlags.LowProfile;

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat && Build.VERSION.SdkInt < BuildVersionCodes.P)
                {
                    visibility |= (int)SystemUiFlags.Fullscreen;
                    visibility |= (int)SystemUiFlags.HideNavigation;
                    visibility |= (int)SystemUiFlags.Immersive;
                    visibility |= (int)SystemUiFlags.ImmersiveSticky;
                }
            }

            decorView.SystemUiVisibility = (StatusBarVisibility)visibility;

            // On a recreated activity the static game already exists, so it is neither rebuilt nor
            // attached with SetContentView; only an event is logged.
            if (application == null)
            {
                application = new CCApplication();
                application.ApplicationDelegate = new AppDelegate();

                ((AppDelegate)application.ApplicationDelegate).SetBackAction(OnGameBackRequested);

                SetContentView(application.AndroidContentView);

                application.StartGame();
            }
            else
            {
                Analytics.TrackEvent(ResourceStrings.DecryptResourceString(35056));
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(35056));
            }

            Window.DecorView.SetOnSystemUiVisibilityChangeListener(this);
            HideSystemBars(this);
        }

        #endregion Methods
        #region Methods

        /// <summary>
        /// Reads the whole Log.txt from the cache directory into one text attachment. If reading
        /// fails, the attachment holds the exception message instead, so a report carries one
        /// Log.txt either way.
        /// </summary>
        private IEnumerable<ErrorAttachmentLog> GetErrorAttachments(ErrorReport report)
        {
            try
            {
                String logDirectory = CacheDir.AbsolutePath + "/";
                String logText = File.ReadAllText(logDirectory + "Log.txt");

                Analytics.TrackEvent("M7oxluI7qd");

                return new[] { ErrorAttachmentLog.AttachmentWithText(
                            logText,
                            "Log.txt") };
            }
            catch(Exception e)
            {
                Analytics.TrackEvent("6ZkbvyHh1e");

                return new[] { ErrorAttachmentLog.AttachmentWithText(
                            "Error wtf: " + e.Message,
                            "Log.txt") };
            }
        }

        #endregion Methods
    }
}
