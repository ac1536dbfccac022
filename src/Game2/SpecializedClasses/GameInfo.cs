/*
 * Extends ResourceCache with a grouped layout of named objects, searches over the rooms in
 * assetLoader, and a cache of which other apps are installed on the device and whether each has
 * the same version name as this app. GetLayoutRows and GetSectionTitles add entries only when
 * GetFlag reports an app as installed and synced. GetFlag reads tables filled by Refresh, which
 * GetFlagValue and IsFlagsValid run lazily the first time they find the tables unset; later calls
 * reuse the cached result until Refresh runs again. SaveObjectsToPreferences replaces the contents
 * of the config store, and GetDeviceInfo builds a summary string that it also hands to logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using ExtensionMethods;
using Game.Rooms;
using Localization;
using Randomness;

namespace GameData
{
    partial class ResourceCache
    {
        /// <summary>
        /// Builds seven fixed rows and adds up to four more, depending on the flags: the 5138 flag
        /// adds two, and the 5530 and 9518 flags add one each. Each entry is looked up by name
        /// through a fresh GetNamedObjects call. For example, with only the 5530 flag set, the row
        /// sizes are 3, 3, 4, 5, 5, 6, 6 and 1, which makes eight rows.
        /// </summary>
        public List<List<BriroVia.DHObject>> GetLayoutRows()
        {
            List<List<BriroVia.DHObject>> result = new List<List<BriroVia.DHObject>>(5);

            List<BriroVia.DHObject> section = new List<BriroVia.DHObject>(5);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(36928)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37708)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37724)]);
            result.Add(section);
            // GetFlag checks the synced table, so an app that is installed but has a different
            // version name adds no row here. The same check is repeated for the second optional
            // row below.
            if (GetFlag(ResourceStrings.DecryptResourceString(5138)))
            {
                section = new List<BriroVia.DHObject>(5);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37740)]);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37756)]);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37772)]);
                result.Add(section);
            }


            section = new List<BriroVia.DHObject>(5);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(36944)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37788)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37804)]);
            result.Add(section);
            if (GetFlag(ResourceStrings.DecryptResourceString(5138)))
            {
                section = new List<BriroVia.DHObject>(5);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37820)]);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37836)]);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37852)]);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37868)]);
                result.Add(section);
            }

            // This row comes after both rows that the 5138 flag may add, so its position in the
            // result depends on that flag.
            if (GetFlag(ResourceStrings.DecryptResourceString(5530)))
            {
                section = new List<BriroVia.DHObject>(5);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37884)]);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37900)]);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37916)]);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37932)]);
                result.Add(section);
            }

            section = new List<BriroVia.DHObject>(5);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(36960)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37948)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37962)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37976)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(37990)]);
            result.Add(section);
            section = new List<BriroVia.DHObject>(5);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(36974)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38004)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38016)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38028)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38040)]);
            result.Add(section);
            if (GetFlag(ResourceStrings.DecryptResourceString(9518)))
            {
                section = new List<BriroVia.DHObject>(5);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38052)]);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38072)]);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38092)]);
                section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38112)]);
                result.Add(section);
            }

            section = new List<BriroVia.DHObject>(5);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38132)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38146)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38160)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(36986)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38174)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38188)]);
            result.Add(section);
            
            // This is the only row whose capacity of six matches its six entries; the single-entry
            // row after it closes the layout.
            section = new List<BriroVia.DHObject>(6);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38202)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38224)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38244)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38266)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38286)]);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38308)]);
            result.Add(section);

            section = new List<BriroVia.DHObject>(1);
            section.Add(GetNamedObjects()[ResourceStrings.DecryptResourceString(38328)]);
            result.Add(section);
            return result;
        }

        /// <summary>
        /// Starts from eight titles and inserts repeated titles when flags are set. Positions for
        /// the 5138 flag count from the front, and positions for the later flags count from the
        /// end. Example with all three flags set: the 5138 flag gives 10 titles, then the 5530 flag
        /// inserts at 10 - 5 = 5, giving 11, then the 9518 flag inserts at 11 - 3 = 8, giving 12.
        /// </summary>
        public List<String> GetSectionTitles()
        {
            List<String> result = new List<string>() { ResourceStrings.DecryptResourceString(38340),
                                                       ResourceStrings.DecryptResourceString(38356),
                                                       ResourceStrings.DecryptResourceString(38372),
                                                       ResourceStrings.DecryptResourceString(38388),
                                                       ResourceStrings.DecryptResourceString(38402),
                                                       ResourceStrings.DecryptResourceString(38414),
                                                       ResourceStrings.DecryptResourceString(38430),
                                                       ResourceStrings.DecryptResourceString(38458)};
            if (GetFlag(ResourceStrings.DecryptResourceString(5138)))
            {
                // The first insert shifts every later index by one. Index 3 therefore falls just
                // after the original third title, which is now at 2, so the duplicate sits next to
                // its original.
                result.Insert(1, ResourceStrings.DecryptResourceString(38356));
                result.Insert(3, ResourceStrings.DecryptResourceString(38372));
            }
            if (GetFlag(ResourceStrings.DecryptResourceString(5530)))
            {
                // Counting from the end keeps this insert at the same distance from the tail
                // whether or not the two earlier inserts happened.
                result.Insert(result.Count - 5, ResourceStrings.DecryptResourceString(38356));
            }
            if (GetFlag(ResourceStrings.DecryptResourceString(9518)))
            {
                result.Insert(result.Count - 3, ResourceStrings.DecryptResourceString(38356));
            }

            return result;
        }


        /// <summary>
        /// Checks only each room's top-level Objects, unlike FindByName, which also searches the
        /// objects they hold. It returns an empty list when assetLoader is null or nothing matches.
        /// </summary>
        public Collections2.ObjectList FilterByType(string type)
        {
            Collections2.ObjectList tempList = new Collections2.ObjectList();
            
            if (this.assetLoader != null)
            {
                // Rooms and their objects are visited in enumeration order, so the matches keep
                // that order.
                foreach (Room2 pagetodos in this.assetLoader)
                {
                    foreach (BriroVia.DHObject itemPerType in pagetodos.Objects)
                    {
                        if (itemPerType.IsType(type))
                        {
                            tempList.Add(itemPerType);
                        }
                    }
                }
            }
            return tempList;
        }

        /// <summary>
        /// Collects every object whose name matches, both in each room and among the objects that
        /// each room object holds. The result can contain several entries, and it is empty when
        /// assetLoader is null.
        /// </summary>
        public Collections2.ObjectList FindByName(string name)
        {
            Collections2.ObjectList tempList = new Collections2.ObjectList();

            if (this.assetLoader != null)
            {
                foreach (Room2 pagetodos in this.assetLoader)
                {
                    foreach (BriroVia.DHObject itemPerType in pagetodos.Objects)
                    {
                        if (itemPerType.Name.IsEqualToString(name))
                        {
                            tempList.Add(itemPerType);
                        }
                        // AllHeldObjects is enumerated for every room object, whether or not that
                        // object's own name matched.
                        foreach (BriroVia.DHObject heldItem in itemPerType.AllHeldObjects())
                        {
                            if (heldItem.Name.IsEqualToString(name))
                            {
                                tempList.Add(heldItem);
                            }
                        }
                    }
                }
            }
            return tempList;
        }

        /// <summary>
        /// Returns the first room whose two integer properties equal the given values. The property
        /// read with wordId is checked first so a mismatch skips the second lookup. It returns null
        /// when no room matches.
        /// </summary>
        public Room2 FindContainerByValue(int wordId, int characterId)
        {
            foreach (Room2 pagetodos in this.assetLoader)
            {
                if (pagetodos.GetProperties()[ResourceStrings.DecryptResourceString(5606)].IntValue() != wordId)
                    continue;
                if (pagetodos.GetProperties()[ResourceStrings.DecryptResourceString(5632)].IntValue() == characterId)
                    return pagetodos;
            }
            return null;
        }

        /// <summary>
        /// Matches characterId against GetIndex and wordId against GetLightLevel, returning the
        /// first room that fits both. It returns null when assetLoader is null or no room matches.
        /// </summary>
        public Room2 FindContainerByCoords(int wordId, int characterId)
        {
            if (this.assetLoader != null)
            {
                foreach (Room2 pagetodos in this.assetLoader)
                {
                    if (pagetodos.GetIndex() != characterId)
                        continue;
                    if (pagetodos.GetLightLevel() == wordId)
                    {
                        return pagetodos;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Clears the store before writing, so afterwards it holds only the entries for this list;
        /// an empty list leaves it empty. Each object is stored under its Uid with its PersonType
        /// as the value.
        /// </summary>
        public static void SaveObjectsToPreferences(List<BriroVia.DHObject> objects)
        {
            ResourceCache gameInfo = GameInfo();
            gameInfo.configStore.RemoveAllObjects();
            foreach (BriroVia.DHObject holdObj in objects)
            {
                gameInfo.configStore.SetObjectForKey(holdObj.Uid, holdObj.PersonType);
            }
        }

        // Which My BriroVia apps (by the app of their rooms) are installed on this device, and which of them are synced
        // with this one, that is have its version: characters and objects travel only between those.
        public static void Refresh()
        {
            ResourceCache gameInfo = GameInfo();
            // Fresh dictionaries and a reset mismatch flag keep results from an earlier run out of
            // this one.
            gameInfo.boolFlags = new Dictionary<string, bool>();
            gameInfo.extendedFlags = new Dictionary<string, bool>();
            gameInfo.flagsMismatched = false;
            Android.Content.PM.PackageManager packageManager = CurrentActivity.PackageManager;
            string version = packageManager.GetPackageInfo(CurrentActivity.PackageName, 0).VersionName;
            // The two arrays are parallel: apps[i] is the key stored in the flag tables, and
            // packages[i] is the package name queried for it. They must stay the same length and
            // order.
            int[] apps = { 7052, 6412, 5138, 5530 };
            int[] packages = { 7086, 7156, 7114, 7198 };
            for (int i = 0; i < apps.Length; i++)
            {
                string app = ResourceStrings.DecryptResourceString(apps[i]);
                Android.Content.PM.PackageInfo packageInfo = null;
                try
                {
                    // A package that is not installed throws NameNotFoundException. The empty
                    // catch turns that into a null packageInfo, so the app is recorded as not
                    // installed.
                    packageInfo = packageManager.GetPackageInfo(ResourceStrings.DecryptResourceString(packages[i]), 0);
                }
                catch (Android.Content.PM.PackageManager.NameNotFoundException)
                {
                }
                gameInfo.boolFlags[app] = packageInfo != null;
                // Three outcomes are possible. If the app is absent, both flags are false. If it
                // is installed with the same version name, both are true. If it is installed with
                // another version name, it is installed but not synced, and the mismatch is
                // recorded.
                gameInfo.extendedFlags[app] = packageInfo != null && packageInfo.VersionName.IsEqualToString(version);
                if (gameInfo.boolFlags[app] && !gameInfo.extendedFlags[app])
                {
                    gameInfo.flagsMismatched = true;
                }
            }
        }

        // Whether the app is installed (synced: and synced with this one).
        public static bool GetFlagValue(string app, bool synced)
        {
            ResourceCache gameInfo = GameInfo();
            // boolFlags stays null until the first Refresh, so the first query triggers the
            // package scan and later ones use the cache.
            if (gameInfo.boolFlags == null)
            {
                Refresh();
            }
            bool flag;
            (synced ? gameInfo.extendedFlags : gameInfo.boolFlags).TryGetValue(app, out flag);
            return flag;
        }

        /// <summary>
        /// Always asks for the synced value, meaning the app is both installed and on the same
        /// version name as this one.
        /// </summary>
        public bool GetFlag(string app)
        {
            return GetFlagValue(app, true);
        }

        // False when an installed My BriroVia app has another version: the title screen then shows the update notice.
        public static bool IsFlagsValid()
        {
            // Triggers the package scan if it has not run yet, so flagsMismatched is meaningful
            // before it is read.
            if (GameInfo().boolFlags == null)
            {
                Refresh();
            }
            return !GameInfo().flagsMismatched;
        }

        /// <summary>
        /// Builds the summary from the UI culture, every installed app key, this package's version
        /// code, and the device model when the manufacturer string matches. The result is passed to
        /// InitializeLogging and also returned.
        /// </summary>
        public static String GetDeviceInfo()
        {
            ResourceCache gameInfo = GameInfo();
            StringBuilder sbuilder = new StringBuilder();
            sbuilder.Append(ResourceStrings.DecryptResourceString(38470) + Thread.CurrentThread.CurrentUICulture.ToString());
            // Reads boolFlags directly, not through GetFlagValue, so this loop does not start a
            // Refresh. Installed apps are listed whether or not their version matches.
            foreach (string k in gameInfo.boolFlags.Keys)
            {
                if (gameInfo.boolFlags[k])
                {
                    sbuilder.Append(ResourceStrings.DecryptResourceString(38496) + k);
                }
            }
            Android.Content.PM.PackageInfo packageInfo = CurrentActivity.PackageManager.GetPackageInfo(CurrentActivity.PackageName, 0);
            sbuilder.Append(ResourceStrings.DecryptResourceString(38516) + packageInfo.VersionCode.ToString());
            // The model is appended only for one manufacturer; on other devices the string ends
            // with the version code.
            if (Android.OS.Build.Manufacturer.IsEqualToString(ResourceStrings.DecryptResourceString(38538)))
            {
                sbuilder.Append(ResourceStrings.DecryptResourceString(38554) + Android.OS.Build.Model);
            }
            string info = sbuilder.ToString();
            AppUtilities.InitializeLogging(info);
            return info;
        }
    }
}
