/*
 * Static Android helpers shared by the app, all resolving their context through
 * ResourceCache.CurrentActivity or the application context. Logging sets up a Serilog file logger
 * once, on the first call made while an activity exists. Assets are read through the application's
 * AssetManager, and typed preferences go through a single private SharedPreferences file. One
 * progress dialog is kept in a static field so that each new dialog or dismissal replaces or
 * cancels the previous one. Locale lookup, screen-size checks and random numbers round out the
 * set.
 */
using Android.App;
using Android.Content;
using Android.Views;
using App.Main;
using System;
using System.Collections.Generic;
using System.IO;
using ExtensionMethods;
using Serilog;

namespace Randomness
{
	/// <summary>
	/// Abstract with only static members, so it is never instantiated and serves purely as a
	/// namespace for the helpers.
	/// </summary>
	abstract class AppUtilities
	{
		#region Logging
		private static bool isLoggingInitialized = false;

		public static void InitializeLogging(string message)
		{
			// Configuration runs once; later calls only write the message.
			if (!isLoggingInitialized)
			{
				// Without an activity there is no cache directory, so the message is dropped and
				// setup is retried on the next call.
				if (ResourceCache.CurrentActivity == null)
				{
					return;
				}

				var logDirectory = ((Android.Content.Context)ResourceCache.CurrentActivity).CacheDir.AbsolutePath
								+ Localization.ResourceStrings.DecryptResourceString(4786);
				// With an infinite rolling interval and no roll-on-size option, Serilog writes one
				// file and stops appending once it reaches 7 * 1024 * 1024 = 7,340,032 bytes.
				Serilog.Log.Logger = new Serilog.LoggerConfiguration()
					.WriteTo.File(
						logDirectory + Localization.ResourceStrings.DecryptResourceString(
						4792),
						rollingInterval: Serilog.RollingInterval.Infinite,
						outputTemplate:
							Localization.ResourceStrings.DecryptResourceString(
							4810
						),
						retainedFileCountLimit: 31,
						fileSizeLimitBytes: 7 * 1024 * 1024
					)
					.CreateLogger();

				isLoggingInitialized = true;
			}

			Serilog.Log.Information(message);
		}
        #endregion

		public static Stream OpenAssetStream(string fileName)
		{
			// Any failure, such as a missing asset, is swallowed and reported as null, which
			// AssetExists relies on.
			try
			{
				return Android.App.Application.Context.Assets.Open(fileName);
			}
			catch {}
			return null;
		}

		public static long GetAssetLength(string fileName)
		{
			var assets = Android.App.Application.Context.Assets;
			// The descriptor is closed before returning, so only the length escapes.
			var descriptor = assets.OpenFd(fileName);
			var length = descriptor.Length;
			descriptor.Close();
			return length;
		}
        
		public static bool AssetExists(string fileName)
		{
			var stream = OpenAssetStream(fileName);
			if (stream != null)
			{
				stream.Close();
				return true;
			}
			return false;
		}

		#region Preferences
		/// <summary>
		/// Every getter and setter re-fetches the same private preferences file from the current
		/// activity, so an activity must exist.
		/// </summary>
		private static ISharedPreferences GetPreferences()
		{
			return
				((Android.Content.Context)ResourceCache.CurrentActivity).GetSharedPreferences(
					Localization.ResourceStrings.DecryptResourceString(4984), FileCreationMode.Private);
		}

		public static bool GetBoolSetting(string key)
		{
			// Missing keys read as false, 0 or the empty string.
			return GetPreferences().GetBoolean(key, false);
		}

		public static void SetBoolSetting(string key, bool value)
		{
			var preferences = GetPreferences();
			var editor = preferences.Edit();
			editor.PutBoolean(key, value);
			// Apply updates the in-memory preferences at once and writes to disk asynchronously.
			editor.Apply();
		}

		public static int GetIntSetting(string key)
		{
			return GetPreferences().GetInt(key, 0);
		}

		public static void SetIntSetting(string key, int value)
		{
			var preferences = GetPreferences();
			var editor = preferences.Edit();
			editor.PutInt(key, value);
			editor.Apply();
		}

		public static string GetStringSetting(string key)
		{
			return GetPreferences().GetString(key, "");
		}
		
		public static void SetStringSetting(string key, string value)
		{
			var preferences = GetPreferences();
			var editor = preferences.Edit();
			editor.PutString(key, value);
			editor.Apply();
		}
		#endregion

		#region Dialogs
		private static Android.App.Dialog dialog;

		public static Android.App.Dialog ShowProgressDialog(
			string message, 
			string title = "My BriroVia Plus",
			Action callback = null)
		{
			var builder = new AlertDialog.Builder(
				(Android.Content.Context)ResourceCache.CurrentActivity);
			
			builder.SetTitle(title);
			builder.SetMessage(message);
			builder.SetPositiveButton(Localization.ResourceStrings.DecryptResourceString(5004), (senderAlert, args) =>
			{
				MainActivity.ApplyImmersiveMode(ResourceCache.CurrentActivity);
				callback?.Invoke();
			});

			// Only one dialog is tracked; a previous one is cancelled before it is replaced.
			if (dialog != null)
			{
				dialog.Cancel();
			}

			dialog = builder.Create();
			// The window is kept unfocusable while shown so it does not disturb the activity's
			// immersive mode. It then copies the activity's system UI flags and becomes focusable
			// again.
			dialog.Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
			dialog.Show();
			dialog.Window.DecorView.SystemUiVisibility = ResourceCache.CurrentActivity.Window.DecorView.SystemUiVisibility;
			dialog.Window.ClearFlags(WindowManagerFlags.NotFocusable);

			return dialog;
		}

		public static void DismissProgressDialog()
		{
			// The reference is kept after cancelling, so a later ShowProgressDialog cancels it
			// again.
			if (dialog != null)
			{
				dialog.Cancel();
				MainActivity.ApplyImmersiveMode(ResourceCache.CurrentActivity);
			}
		}
		#endregion

		#region Uilities
		public static bool IsLargeScreen()
		{
			// Masks out the size bits; large and extra-large layouts both pass the >= test.
			return ((int)((Android.Content.Context)ResourceCache.CurrentActivity).Resources.Configuration.ScreenLayout & 
				(int)Android.Content.Res.ScreenLayout.SizeMask) >=
				(int)Android.Content.Res.ScreenLayout.SizeLarge;
		}

		public static string GetLocalizedString(
			Dictionaries.PropertyBag texts)
		{
			var configuration = ((Android.Content.Context)ResourceCache.CurrentActivity).Resources.Configuration;
			var locale = configuration.Locale;
			var language = locale.Language;
			// One language code is rewritten to another before lookup.
			if (
				language.IsEqualToString(Localization.ResourceStrings.DecryptResourceString(5012)))
			{
				language = Localization.ResourceStrings.DecryptResourceString(5020);
			}
			// Lookup order is language joined with country, then language alone, then a fixed
			// fallback key.
			if (texts.ContainsKey(
				language + Localization.ResourceStrings.DecryptResourceString(5028) + locale.Country))
			{
				return texts[language + Localization.ResourceStrings.DecryptResourceString(5028) + locale.Country].ToString();
			}
			if (texts.ContainsKey(language))
			{
				return texts[language].ToString();
			}
			return texts[Localization.ResourceStrings.DecryptResourceString(5034)].ToString();
		}

		private static List<string> stringList = null;

		private static Random random = new Random();

		public static int NextRandomNumber()
		{
			// The upper bound is exclusive, so results run from 0 to 65534.
			return random.Next(0,
				65535
			);
		}

		public static int NextValue() => NextRandomNumber();

		// The older version's names for the same helpers (its Utils), which its classes call.
		public static void Log(string message) => InitializeLogging(message);
		public static void SetBoolPref(string key, bool value) => SetBoolSetting(key, value);
		public static void SetIntPref(string key, int value) => SetIntSetting(key, value);
		public static string GetSavePath() => GetFilesDirectory();
		public static void CancelDialog() => DismissProgressDialog();
		public static int arc4random() => NextRandomNumber();
			
		public static int GetStringHash(string text)
		{ 
			// The first character is dropped before hashing, so strings differing only there hash
			// alike. An empty string throws, because Substring(1) exceeds its length.
			text = text.Substring(1);
			return text.GetHashCode();
		}
		
		public static string GetFilesDirectory()
		{
			// The app-private internal files directory, reached through the current activity.
			var path = ((Context)ResourceCache.CurrentActivity).FilesDir.AbsolutePath;
			return path;
		}
        #endregion
    }
}
