using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Microsoft.Xna.Framework;
using Android.Views;
using CocosSharp;
using Android.Webkit;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using 	Android.Media;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Debug = System.Diagnostics.Debug;
using Log = Android.Util.Log;
using Math = System.Math;
using Android.Text;
using System.Globalization;
using Object = Java.Lang.Object;
using Utils = Randomness.AppUtilities;
using DHHouse = GameData.ResourceCache;
using StartViewController = GameScreens.MainScreen;
using Animator = App.Animation.AnimationQueue;

namespace BriroVia
{
	[Activity(
		Label = "BriroVia School",
		Icon="@drawable/icon",
        MainLauncher = true, 
        Theme= "@style/Theme.NoTitle.Fullscreen",
		#if NMV_RELEASE
		Exported = true,
		#endif 
		ScreenOrientation = ScreenOrientation.SensorLandscape, 
		LaunchMode = Android.Content.PM.LaunchMode.SingleTask,
		WindowSoftInputMode=SoftInput.AdjustPan, 
        HardwareAccelerated =true, ConfigurationChanges=Android.Content.PM.ConfigChanges.ScreenSize)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }, 
                  Categories = new[]
    {
        Android.Content.Intent.ActionView,
        Android.Content.Intent.CategoryDefault,
        Android.Content.Intent.CategoryBrowsable},
                  DataSchemes = new[]{"https"},
                  DataHosts = new[] { "deeplink.example" }
                   )]

    public class AndroidActivity : Microsoft.Xna.Framework.AndroidGameActivity, Android.Views.View.IOnSystemUiVisibilityChangeListener {
		public static CocosSharp.CCApplication application;
		public static bool FinishedStartup = false;
        public static DateTime? ANRTime = null;
		public static DateTime LaunchTime = DateTime.Now;
		protected override void OnResume ()
		{
			Analytics.TrackEvent ("OnResume");
			Utils.Log ("OnResume");
            
            var toggle = MPCHandler.Singleton();
            if(toggle != null)
            {
		        toggle.Start();
            }
            
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
            SetImmersive(this);
            this.Window.DecorView.SetOnSystemUiVisibilityChangeListener(this);
            base.OnResume();
		}

		protected override void OnPause ()
		{
			Utils.Log ("On Pause");
            var toggle = MPCHandler.Singleton();
            if (toggle != null)
            {
                toggle.Stop();
            }
            base.OnPause ();
		}

	    public static void SetImmersive(Activity context)
	    {
	        Android.Views.View view = context.Window.DecorView;
	        int uiOptions = (int)view.SystemUiVisibility;
	        int newUiOptions = uiOptions;

	        bool isEmulator = context.PackageManager.HasSystemFeature("org.chromium.arc.device_management");
            // fullscreen unless running on an emulator
            if (!isEmulator)
	        {
	           newUiOptions |= (int)Android.Views.SystemUiFlags.LowProfile;
	           if ((int)Build.VERSION.SdkInt >= 19)
	           {
	               newUiOptions |= (int)Android.Views.SystemUiFlags.Fullscreen;
	               newUiOptions |= (int)Android.Views.SystemUiFlags.HideNavigation;
	               newUiOptions |= (int)Android.Views.SystemUiFlags.Immersive;
	               newUiOptions |= (int)Android.Views.SystemUiFlags.ImmersiveSticky;
	           }
	        }

	        view.SystemUiVisibility = (StatusBarVisibility)newUiOptions;
            HideSystemUI(context);

        }
		protected override void OnNewIntent (Intent intent)
		{
			Utils.Log ("OnNewIntent");
			DHHouse.Activity.Intent = intent;
		}



		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			FinishedStartup = false;
			LaunchTime = DateTime.Now;
			
			if ((int)Build.VERSION.SdkInt >= 28)
			{
				Window.Attributes.LayoutInDisplayCutoutMode = LayoutInDisplayCutoutMode.ShortEdges;
				Window.AddFlags(WindowManagerFlags.TranslucentStatus); 
				Window.AddFlags(WindowManagerFlags.Fullscreen); 
				Window.AddFlags(WindowManagerFlags.KeepScreenOn); 
			}
			Android.Views.View contentView = this.FindViewById (Android.Resource.Id.Content);
			EventHandler<ViewTreeObserver.PreDrawEventArgs> listener = (sender, e) =>
			{
				
				if (StartViewController.ReadyToStart==true)
				{
					e.Handled = true;
				}
				else
				{
					e.Handled = false;
				}
				
			};
			contentView.ViewTreeObserver.PreDraw += listener;
			
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
            CrossCurrentActivity.Current.Init (this, bundle);
			Xamarin.Essentials.Platform.Init(this, bundle);
			
			if (DHHouse.Activity == null)
			{
				try
				{
					string cachedir = this.CacheDir.AbsolutePath + "/";
					System.IO.File.Delete (cachedir + "lastlog.txt");
					System.IO.File.Move (cachedir + "log.txt", cachedir + "lastlog.txt");
				}
				catch (Exception)
				{ }
			}
			else
			{
                Utils.Log ("StackTrace: " + Environment.StackTrace);
			}

			// Create your application here
			DHHouse.Activity = this;
			Utils.Log ("Launched mytaltevio");
			Utils.Log ("Starting Appcenter");
			AppCenter.Start("<appcenter-app-secret>",
			typeof(Analytics), typeof(Crashes));
			
			Crashes.GetErrorAttachments = (ErrorReport report) =>
			{
				try
				{
					string cachedir = this.CacheDir.AbsolutePath+"/";
					string log = System.IO.File.ReadAllText (cachedir + "lastlog.txt");
					Analytics.TrackEvent ("Crash data attached");
					return new ErrorAttachmentLog[] { ErrorAttachmentLog.AttachmentWithText (log, "lastlog.txt") };
				}
				catch (Exception ex)
				{
					Analytics.TrackEvent ("Crash data not attached");
					return new ErrorAttachmentLog[] { ErrorAttachmentLog.AttachmentWithText ("no log: "+ex.Message, "lastlog.txt") };
				}
			};
			Crashes.SentErrorReport += (object sender, SentErrorReportEventArgs e) =>
            {
				Utils.Log ("Crash report sent");
				Analytics.TrackEvent ("Crash reported");
            };
			Crashes.FailedToSendErrorReport += (object sender, FailedToSendErrorReportEventArgs e) =>
			{
				Utils.Log ("Crash report failed to send");
				Analytics.TrackEvent ("Crash report failed: "+ e.ToString());
			};
			Analytics.TrackEvent ("App Started");


            Android.Views.View decorView = this.Window.DecorView;
            int uiOptions = (int)decorView.SystemUiVisibility;
            int newUiOptions = uiOptions;

            bool isEmulator = PackageManager.HasSystemFeature("org.chromium.arc.device_management");
            // fullscreen unless running on an emulator
            if (!isEmulator)
            {
	            newUiOptions |= (int)Android.Views.SystemUiFlags.LowProfile;
	            if ((int)Build.VERSION.SdkInt >= 19 && (int)Build.VERSION.SdkInt < 28)
	            {
		            newUiOptions |= (int)Android.Views.SystemUiFlags.Fullscreen;
		            newUiOptions |= (int)Android.Views.SystemUiFlags.HideNavigation;
		            newUiOptions |= (int)Android.Views.SystemUiFlags.Immersive;
		            newUiOptions |= (int)Android.Views.SystemUiFlags.ImmersiveSticky;
	            }
            }
            
			
			decorView.SystemUiVisibility = (StatusBarVisibility)newUiOptions;

                if (application != null)
				{
					if (((BriroViaAppDelegate)application.ApplicationDelegate).viewController != null)
					{
						((BriroViaAppDelegate)application.ApplicationDelegate).viewController.StartViewController.Dispose ();
						((BriroViaAppDelegate)application.ApplicationDelegate).viewController.StartViewController = null;
						((BriroViaAppDelegate)application.ApplicationDelegate).viewController = null;
					}
					DHHouse.Controller = null;
					application.ExitGame ();
					application.Dispose ();
					application = null;
					Animator.SharedAnimator.Resume ();
				}
			if (application == null)
			{
				Utils.Log ("Starting CCApplication");

				application
					= new CocosSharp.CCApplication(enableMultiSampling:true);
				application.ApplicationDelegate = new BriroViaAppDelegate();
				((BriroViaAppDelegate)application.ApplicationDelegate).BackButton = BackButton;
				SetContentView(application.AndroidContentView);
				Utils.Log (
					"StartGame");
				application.StartGame();
					Utils.Log (
						"StartGame done");
			}
			else
			{
				Analytics.TrackEvent ("Attempt to create second CCApplication");
				Utils.Log ("Attempt to create second CCApplication");
			}
			this.Window.DecorView.SetOnSystemUiVisibilityChangeListener(this);
            HideSystemUI(this);
        }

        void BackButton()
        {
	        StartViewController w = ((BriroViaAppDelegate)BriroVia.AndroidActivity.application.ApplicationDelegate).viewController
		        .StartViewController;
	        if (w.Paused)
	        {
		        Utils.Log ("back button pressed");
		        Microsoft.Xna.Framework.Game.Activity.MoveTaskToBack (true);
		        ((BriroViaAppDelegate)BriroVia.AndroidActivity.application.ApplicationDelegate)
			        .ApplicationDidEnterBackground (BriroVia.AndroidActivity.application);
		        return;
	        }
	        else
	        {
		        w.PauseImmediately();
	        }
        }

        public void OnSystemUiVisibilityChange(StatusBarVisibility visibility) {
            HideSystemUI(this);
        }

        private static void HideSystemUI(Activity activity)
        {
            bool isEmulator = activity.PackageManager.HasSystemFeature("org.chromium.arc.device_management");
            if(isEmulator)
            {
                return; //don't want immersive mode for emulator
            }
            //set as immersive mode if android version is >= 19 && < 28
            if ((int)Build.VERSION.SdkInt >= 19 && (int)Build.VERSION.SdkInt < 28)
            {
                SystemUiFlags flags =  SystemUiFlags.HideNavigation
                                      | SystemUiFlags.Fullscreen
                                      | SystemUiFlags.ImmersiveSticky;
                activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)flags;
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Android.Content.Intent data)
		{
			Utils.Log ("recieved result");
			Utils.Log (requestCode.ToString ());
			Utils.Log (resultCode.ToString ());
			if (data != null)
			{
				Utils.Log (data.DataString);
			}
			base.OnActivityResult (requestCode, resultCode, data);
			BriroViaAppDelegate.ProviderFinished ();
		}

		public static ErrorAttachmentLog[] GetLogAttachment ()
		{
			try
			{
				Android.App.Activity activity = CrossCurrentActivity.Current.Activity;
				string cachedir = activity.CacheDir.AbsolutePath+"/";
				string log = System.IO.File.ReadAllText (cachedir + "log.txt");
				return new ErrorAttachmentLog[] { ErrorAttachmentLog.AttachmentWithText (log, "log.txt") };
			}
			catch (Exception ex)
			{
				Analytics.TrackEvent ("Crash data not attached");
				return new ErrorAttachmentLog[] { ErrorAttachmentLog.AttachmentWithText ("no log: "+ex.Message, "log.txt") };
			}
		}
	}
}
