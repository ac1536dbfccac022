using System;
using App.DragInteraction;
using CocosSharp;

namespace GameData
{
	/// <summary>
	/// The older version's names for the house and its store (its DHHouse), pointed at this class's own members:
	/// the older classes (AndroidActivity, SetupActivity, BriroViaAppDelegate, StageLayer, DHImage) call them.
	/// </summary>
	internal partial class ResourceCache
	{
		public static Android.App.Activity Activity { get => CurrentActivity; set => CurrentActivity = value; }

		/// <summary>The game controller (the older DollHouseViewController).</summary>
		public static GameLayer Controller { get => GetCurrentHandler(); set => SetCurrentHandler(value); }

		public static ResourceCache SharedDHHouse() => GetShared();

		public void ResetDefaultFamily() => ResetPlist();

		public void CheckSyncedApps() => Refresh();

		/// <summary>Whether the house is being saved for the other apps right now.</summary>
		public bool HouseSaving => flagSet;

		public static bool AppPresentSynced(string app, bool synced) => GetFlagValue(app, synced);

		/// <summary>Whether the save of that app's provider can be read.</summary>
		public static bool CanReadSaveData(string provider) => ReadVersionInfo(provider).Item1 != null;

		public static void SetupProvider() => ExtractAssets();

		public static void RegisterAppWithServer() => RunSyncAsync();

		public static void SaveGame() => SaveCacheFile();

		public static void WaitForPasteboard(string provider) => WaitForTimestamp(provider);

		public static Tuple<string, int> GetLastUsedApp(int index) => FindLatestCacheFile(index);

		public static CCSize imageSize(string name) => GetImageSize(name);
	}
}
