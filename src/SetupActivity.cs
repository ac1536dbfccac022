using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Microsoft.AppCenter.Analytics;
using Utils = Randomness.AppUtilities;
using DHHouse = GameData.ResourceCache;

namespace BriroVia
{
	[Activity(Label = "SetupActivity")]

	public class SetupActivity : Activity
	{
		
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			DHHouse.Activity = this;
			
			dosetup ();
		}
		protected override void OnResume ()
		{
			Utils.Log ("On resume");
			base.OnResume ();
			dosetup ();
		}
		private void dosetup ()
		{
			string s = PackageName;

			Utils.Log ("Hello from Activity " + s);
			Android.Content.Intent intent = new Android.Content.Intent ();
			String result = "Result to be returned....";
			intent.SetData (Android.Net.Uri.Parse (result));
			SetResult (Result.Ok, intent);
			
			string version;

	 
			try
			{
				Android.Content.PM.PackageInfo info = PackageManager.GetPackageInfo (PackageName, 0);
				version = info.VersionName;
			}
			catch (PackageManager.NameNotFoundException e)
			{
				e.PrintStackTrace ();
				version = "1.1.1.1";
			}
			
			DHHouse.SetupProvider ();


			Android.Content.Intent data = this.Intent;
			
			Utils.Log (data.GetStringExtra ("launchData"));
			string [] parts= (data.GetStringExtra ("launchData")).Split('/');
			if(parts.Length>2)
			{
				string next = parts [1];
				Android.Content.Intent i = new Android.Content.Intent(next+".SETUP_PROVIDER_ACTIVITY");
				i.PutExtra ("launchData", "setup");
				for(int s1=2;s1<parts.Length;s1++)
				{
					i.PutExtra ("launchData", i.GetStringExtra("launchData") + "/" + parts [s1]);
				}
				Utils.Log ("launching to "+parts [1]);
			}
			
			else {
				Analytics.TrackEvent ("Returning to "+parts [parts.Length-1]);
				Utils.Log ("returning to "+parts [parts.Length-1]);
				Android.Content.Intent i = PackageManager.GetLaunchIntentForPackage (parts [parts.Length-1]);
			}
			
			Finish ();
		}
	}
}
