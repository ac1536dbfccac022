/*
 * Relays a launch request and then closes: each time the activity is created or resumed, it sets
 * an Ok result carrying a Uri from a resource string, extracts cached assets and reads the
 * "targetApp" extra. Split on '/', that path either becomes a new intent with a scheme-style
 * action and a rebuilt "targetApp" extra, or names a package whose launch intent is started, after
 * which the activity finishes.
 */
namespace App.Launcher
{
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Localization;
    using Microsoft.AppCenter.Analytics;
    using Randomness;
    using System;
    using U23y4wQVsxHPwCQ23jo;
    using GameData;

    [Activity(Label = "@string/app_name", 
        Theme = "@style/AppTheme.NoActionBar",
        AlwaysRetainTaskState = true,
        HardwareAccelerated = true,
        LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask,
        ScreenOrientation = ScreenOrientation.Landscape)]
    internal class LauncherActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            PlatformInitializer.Initialize(this);

            base.OnCreate(savedInstanceState);

            ResourceCache.CurrentActivity = this;

            ReturnTargetApp();
        }
        protected override void OnResume()
        {
            AppUtilities.InitializeLogging("--------------  Su OnResume   --------------");

            base.OnResume();

            ReturnTargetApp();
        }

        private void ReturnTargetApp()
        {
            string myURL;
            string[] urlData;
            string packageName;
            string extraThatWasClicked;
            Intent intent;

            packageName = PackageName;

            AppUtilities.InitializeLogging("******* Step 1 ******* " + packageName);

            var resultIntent = new Intent();
            resultIntent.SetData(Android.Net.Uri.Parse(ResourceStrings.DecryptResourceString(35348)));

            // The result is set first, whichever branch follows.
            SetResult(Result.Ok, resultIntent);

            try
            {
                var info = PackageManager.GetPackageInfo(PackageName, 0);
                myURL = info.VersionName;
            }
            catch (PackageManager.NameNotFoundException e)
            {
                e.PrintStackTrace();
                myURL = "1";
            }

            ResourceCache.ExtractAssets();

            var currentIntent = Intent;

            AppUtilities.InitializeLogging(currentIntent.GetStringExtra("targetApp"));

            // For "a/b/c/d" the parts are a, b, c and d; index 0 is never read.
            urlData = currentIntent.GetStringExtra("targetApp").Split('/');

            if (urlData.Length > 2)
            {
                intent = new Intent(urlData[1] + "://");

                extraThatWasClicked = ResourceStrings.DecryptResourceString(7394);
                for (int x = 2; x < urlData.Length; x++)
                {
                    extraThatWasClicked = extraThatWasClicked + "/" + urlData[x];
                }

                intent.PutExtra("targetApp", extraThatWasClicked);

                AppUtilities.InitializeLogging("******* Step 2 ******* " + urlData[1]);

                StartActivity(intent);
            }
            else
            {
                // With two or fewer parts, the last one is taken as a package name, so "x/com.pkg"
                // launches com.pkg. Nothing starts if it has no launch intent. A trailing slash,
                // as in "x/pkg/", makes three parts and takes the branch above.
                Analytics.TrackEvent(ResourceStrings.DecryptResourceString(35450) + urlData[urlData.Length - 1]);

                AppUtilities.InitializeLogging("****---Step 2---****: " + urlData[urlData.Length - 1]);

                var launchIntent = PackageManager.GetLaunchIntentForPackage(urlData[urlData.Length - 1]);

                if (launchIntent != null)
                    StartActivity(launchIntent);
            }

            Finish();
        }
    }
}
