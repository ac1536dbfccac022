/*
 * Saves and restores the game's content cache for the shared ResourceCache manager, and answers
 * questions about the device screen. SaveCacheFile writes a timestamp marker and then a
 * gzip-compressed text dump of the diff payload, using a temporary file that replaces the final
 * one. LoadCache asks FindLatestCacheFile for candidate content providers ranked by version and
 * save time. It opens the first gzip stream it can read and rebuilds the manager's state from the
 * deserialized property bag. ReadVersionInfo reads the two-line marker that ranking depends on.
 * The isDirty flag is held true while loading, which also makes any save attempted during that
 * time return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using CocosSharp;
using BriroVia;
using Localization;
using Randomness;

namespace GameData
{
    partial class ResourceCache
    {
        /// <summary>
        /// Returns false without writing anything when the manager is mid-load or dirty, when there
        /// are no loaded assets, or when the last successful save was under 15 seconds ago. Only a
        /// full write moves lastRefresh forward.
        /// </summary>
        public static bool SaveCacheFile()
        {
            AppUtilities.InitializeLogging("Saving content to disk");

            ResourceCache mgr = SharedManager();

            if (mgr.isDirty || mgr.assetLoader == null || mgr.assetLoader.Count == 0)
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(39034));
                return false;
            }

            DateTime curTime = DateTime.Now;

            TimeSpan span = curTime - mgr.lastRefresh;

            if (span.TotalSeconds < 15.0)
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(39096));
                return false;
            }

            DateTime writeTime = DateTime.Now;

            // The marker's first line is the save time, which ReadVersionInfo parses back with
            // DateTime.Parse. Its second line is read there as an int version.
            using (StreamWriter writer = new StreamWriter(AppUtilities.GetFilesDirectory() + ResourceStrings.DecryptResourceString(39146), false))
            {
                writer.WriteLine(writeTime.ToString());
                writer.WriteLine("OBU");
            }

            Dictionaries.PropertyBag tc = BuildDiffPayload();

            // ASCII encoding turns any non-ASCII character in the dump into '?', and LoadCache
            // decodes the text the same way.
            var contents = Encoding.ASCII.GetBytes(tc.DbgDump());
            AppUtilities.InitializeLogging("Content size: " + contents.Length + " chars");

            AppUtilities.InitializeLogging("Saving to usual area, compression should be performed");

            string contentDir = AppUtilities.GetFilesDirectory() + ResourceStrings.DecryptResourceString(7030);
            Directory.CreateDirectory(contentDir);

            var TmpPath = Path.Combine(contentDir, "Content.dmp.tmp");

            // The compressed data goes to a .tmp file first, so the existing Content.dmp is only
            // removed once the new data is fully written and the streams are closed.
            using (var ff1 = new FileStream(TmpPath, FileMode.Create))
            {
                using (GZipStream zipStream = new GZipStream(ff1, CompressionMode.Compress, false))
                {
                    zipStream.Write(contents, 0, contents.Length);
                }
            }

            var path1 = Path.Combine(contentDir, "Content.dmp");

            // File.Delete does not throw when the target is missing, so the first save goes
            // through; File.Move would fail if the destination still existed.
            File.Delete(path1);
            File.Move(TmpPath, path1);

            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(39320) + new FileInfo(path1).Length);
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(10058));

            mgr.lastRefresh = DateTime.Now;
            return true;
        }

        public static bool LoadCache()
        {
            AppUtilities.InitializeLogging("Loading content from disk");

            // Setting isDirty at the start blocks SaveCacheFile until loading finishes. Clearing
            // the room cache and resetting the timestamp discards the previous state even if no
            // source is found.
            ResourceCache mgr = SharedManager();
            mgr.isLoaded = false;
            mgr.isDirty = true;
            mgr.roomRefCache.Clear();
            mgr.SetTimestamp(1L);

            string str = null;

            // Tries at most five candidates, ranked 0 to 4 by FindLatestCacheFile, and stops at
            // the first one that decompresses without an exception.
            for (int i = 0; str == null && i < 5; i++)
            {
                var ct = FindLatestCacheFile(i);
                var name = ct.Item1;

                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(37284) + name);

                if (name == null) continue;

                var path = "content://" + name + "/" + "Content." + ct.Item2 + ".dmp.gzip";

                WaitForTimestamp(name);

                AppUtilities.InitializeLogging("Loading plist from " + path);

                try
                {
                    var data = Android.Net.Uri.Parse(path);

                    using (var istream = CurrentActivity.ContentResolver.OpenInputStream(data))
                    {
                        using (GZipStream zipStream = new GZipStream(istream, CompressionMode.Decompress, false))
                        {
                            using (var sr = new StreamReader(zipStream))
                            {
                                str = sr.ReadToEnd();
                            }
                        }
                    }

                    AppUtilities.InitializeLogging(" unzipped size " + str.Length);
                }
                catch (Exception)
                {
                    // A failed read resets str, so the loop moves on to the next-ranked candidate.
                    str = null;
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(37436));
                }
            }

            if (str == null)
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(39408));
                // No candidate could be read, so the dirty flag is released and the caller gets
                // false with the caches left empty.
                mgr.isDirty = false;
                return false;
            }

            var contents = Encoding.ASCII.GetBytes(str);
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36822));

            var tc = (Dictionaries.PropertyBag)Serializer.Deserialize(contents);
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36844));

            // All three reference caches are emptied before InitWithPlist so stale entries cannot
            // mix with the loaded ones. The bag is cleared afterwards because its contents have
            // already been taken in.
            mgr.roomRefCache.Clear();
            mgr.objectRefCache.Clear();
            mgr.stateRefCache.Clear();
            mgr.InitWithPlist(tc);
            tc.Clear();

            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(39450) + mgr.assetLoader.Count);

            // A load only counts as successful when at least four assets came in. Fewer still
            // clears the dirty flag but leaves isLoaded false.
            if (mgr.assetLoader.Count >= 4)
            {
                mgr.isLoaded = true;
                mgr.isDirty = false;
                return true;
            }

            mgr.isDirty = false;
            return false;
        }

        public static DHObject GetCachedObject(string strName)
        {
            // TryGetValue leaves result null when the name is absent, so callers get null rather
            // than an exception.
            DHObject result = null;
            GetNamedObjects().TryGetValue(strName, out result);
            return result;
        }

        public static void ResetCache()
        {
            var mgr = ResourceCache.SharedManager();

            // Empties the float sequence, zeroes the frame count and marks the manager active.
            // ResumeCaching only reverses the active flag.
            mgr.GetFloatSequence().Clear();
            mgr.SetFrameCount(0);
            mgr.SetIsActive(true);
        }

        public static void ResumeCaching()
        {
            ResourceCache.SharedManager().SetIsActive(false);
        }

        public static void SetLoggingEnabled(bool flag)
        {
            // Repeating the current value does nothing, so audio polling starts only on a change
            // from false to true.
            if (SharedManager().isDirty2 == flag)
            {
                return;
            }
            SharedManager().isDirty2 = flag;

            AppUtilities.InitializeLogging("Original content active = " + flag);
            if (flag)
            {
                SharedManager().StartAudioPolling();
            }
        }

        public static CCSize GetScreenSize()
        {
            Display d = CurrentActivity.WindowManager.DefaultDisplay;
            
            DisplayMetrics metrics = new DisplayMetrics();

            // API 28 and later, devices reporting the portrait feature, and devices below API 19
            // use GetMetrics. Only API 19 to 27 without that feature use GetRealMetrics, which
            // includes system decoration areas.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 19)
            {
                if ((int)Android.OS.Build.VERSION.SdkInt >= 28 || CurrentActivity.PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureScreenPortrait))
                {
                    d.GetMetrics(metrics);
                }
                else
                {
                    d.GetRealMetrics(metrics);
                }
            }
            else
            {
                d.GetMetrics(metrics);
            }

            var w = (float)metrics.WidthPixels;
            var h = (float)metrics.HeightPixels;

            // Swaps so the width is always the longer side. A 1080x1920 reading returns 1920x1080.
            if (w < h)
            {
                w = h;
                h = metrics.WidthPixels;
            }

            return new CCSize(w, h);
        }

        // On a tablet a finger covers less of the house, so what is dragged is held less far above it.
        public static bool IsCompactLayout() => IsTablet();

        public static bool IsTablet()
        {
            DisplayMetrics metrics = new DisplayMetrics();

            CurrentActivity.WindowManager.DefaultDisplay.GetRealMetrics(metrics);

            // The value is the square of the diagonal in inches, so comparing it with 36 means a
            // diagonal over 6 inches. For example, 1200 px at 240 dpi and 1920 px at 240 dpi give
            // 25 + 64 = 89, which counts as a tablet.
            double screenDiagonalInches = Math.Pow((metrics.WidthPixels / metrics.Xdpi), 2) + Math.Pow((metrics.HeightPixels / metrics.Ydpi), 2);
            return screenDiagonalInches > 36;
        }

        // When the house behind a provider was last saved, and its version: the two lines of its save marker.
        public static Tuple<DateTime?, int> ReadVersionInfo(string name)
        {
            try
            {
                // Uses the same resource string as the marker file name written by SaveCacheFile.
                var data = Android.Net.Uri.Parse(ResourceStrings.DecryptResourceString(35894) + name + ResourceStrings.DecryptResourceString(39146));

                using (var sr = new StreamReader(CurrentActivity.ContentResolver.OpenInputStream(data)))
                {
                    DateTime time = DateTime.Parse(sr.ReadLine());
                    int version;
                    // A second line that is not a number leaves version at 0 instead of throwing.
                    int.TryParse(sr.ReadLine(), out version);
                    return new Tuple<DateTime?, int>(time, version);
                }
            }
            catch (Exception)
            {
                // Any failure, such as a missing provider, missing marker or unparsable date,
                // gives a null time, which FindLatestCacheFile treats as no save.
                return new Tuple<DateTime?, int>(null, 0);
            }
        }

        public static Tuple<string, int> FindLatestCacheFile(int i = 0)
        {
            var FolderIds = new List<string> { "blatte", "sphaerus", "ouranos", "pegasos", "erinyes" };

            var paths = new List<string> {"Content.0.tmp.dat",
                        "Content.1.tmp.dat", "Content.2.tmp.dat", "Content.3.tmp.dat", "Content.4.tmp.dat" };

            var table = new List<Tuple<string, DateTime, int>>();

            // Each candidate whose marker has a readable date becomes a table row of name, save
            // time and version.
            for (var j = 0; j < FolderIds.Count; j++)
            {
                var dt = ReadVersionInfo(paths[j]);

                if (dt.Item1 != null)
                {
                    table.Add(new Tuple<string, DateTime, int>(paths[j], dt.Item1.Value, dt.Item2));
                }
            }

            // This app's own save is behind its own provider, the one its setup activity names to the other apps.
            string own = Android.Net.Uri.Parse(ResourceStrings.DecryptResourceString(35348)).Authority;
            var mine = ReadVersionInfo(own);
            if (mine.Item1 != null)
            {
                table.Add(new Tuple<string, DateTime, int>(own, mine.Item1.Value, mine.Item2));
            }

            if (table.Count == 0)
            {
                return new Tuple<string, int>(null, 0);
            }

            // An index past the end of the found entries gives a null name, which LoadCache skips.
            if (table.Count <= i)
            {
                return new Tuple<string, int>(null, 0);
            }

            // The highest version wins first, and the save time breaks ties. An entry with version
            // 3 outranks one with version 2 even if the version-2 entry is newer.
            var arr = table.OrderByDescending(m => m.Item3).ThenByDescending(m => m.Item2).ToArray();

            return new Tuple<string, int>(arr[i].Item1, arr[i].Item3);
        }
    }
}
