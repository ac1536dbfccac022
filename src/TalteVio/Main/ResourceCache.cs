/*
 * Builds save data and writes it to storage. BuildDiffPayload packs changed and new cache objects,
 * pending object ids and playback flags into one PropertyBag. StartWorkerThread runs a background
 * save: CheckWriteAccess writes a timestamp marker file and sets the shared flagSet, the cache and
 * a gzip of the config store are written, and DeleteTimestampFile removes the marker and clears
 * the flag. WaitForTimestamp polls another process's timestamp until it is at least 15 seconds
 * old. Plist and ParsePlist convert values to and from dictionaries tagged with a class name, and
 * GetTileAt finds a neighbouring room by grid coordinates.
 */
using Android.Content;
using Collections2;
using Dictionaries;
using Game.Rooms;
using GameItems;
using Localization;
using BriroVia;
using Randomness;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace GameData
{
    internal partial class ResourceCache
    {
        /// <summary>
        /// Each object with Oid 0 gets a Tempid counted from 1 in list order. For example, Oids 0,
        /// 5, 0 give Tempids 1 and 2, and the Oid 5 object keeps its Tempid. A copy is entered as
        /// [tempid, copyofid, uuid]; any other new object is entered as [tempid, start values],
        /// with its uuid on the entry itself. Tempids are reassigned on every call, so the same
        /// object can get a different number next time.
        /// </summary>
        private static PropertyBag BuildDiffPayload()
        {
            ResourceCache cache = ResourceCache.GetShared();
            PropertyBag payload = new PropertyBag();
            ObjectList savedObjects = new ObjectList(10000);
            ObjectList newObjects = new ObjectList(10000);
            int num = 1;
            // Both loops walk this snapshot, so they see the same objects in the same order even
            // if the cache's collection changes meanwhile.
            List<DHObject> list = new List<DHObject>(cache.activeObjects);
            foreach (DHObject dhobject in list)
            {
                if (dhobject.Oid == 0)
                {
                    dhobject.Tempid = num;
                    num++;
                    if (dhobject.Copyofid > 0)
                    {
                        newObjects.Add(new ObjectList(new ValueFactory[]
                        {
                            ValueFactory.FromInt(dhobject.Tempid),
                            ValueFactory.FromInt(dhobject.Copyofid),
                            ValueFactory.FromString(dhobject.uuid)
                        }));
                    }
                    else
                    {
                        ObjectList targetList = newObjects;
                        ObjectList entry = new ObjectList(System.Array.Empty<ValueFactory>())
                        {
                            ValueFactory.FromInt(dhobject.Tempid),
                            dhobject.GetStartValues()
                        };
                        entry.SetUuid(dhobject.uuid);
                        targetList.Add(entry);
                    }
                }
            }
            // This runs after the first loop, so every new object already has its Tempid when
            // DiffSave is called. Every active object is diffed here, new ones included.
            foreach (DHObject dhobject2 in list)
            {
                savedObjects.Add(dhobject2.DiffSave());
            }
            payload[ResourceStrings.DecryptResourceString(13902)] = savedObjects;
            payload[ResourceStrings.DecryptResourceString(8820)] = newObjects;
            // Pending objects are sent by Oid alone, so an unsaved pending object contributes 0.
            ObjectList pendingIds = new ObjectList(cache.pendingObjects.Count);
            foreach (DHObject dhobject3 in new List<DHObject>(cache.pendingObjects))
            {
                pendingIds.Add(ValueFactory.FromInt(dhobject3.Oid));
            }
            payload[ResourceStrings.DecryptResourceString(13890)] = pendingIds;
            // The playback flags and speed are read at the moment the payload is built.
            payload[ResourceStrings.DecryptResourceString(37630)] = ValueFactory.FromBool(GetIsMuted());
            payload[ResourceStrings.DecryptResourceString(12614)] = ValueFactory.FromBool(GetIsRecording());
            payload[ResourceStrings.DecryptResourceString(37142)] = ValueFactory.FromBool(GetIsPlaying());
            payload[ResourceStrings.DecryptResourceString(37640)] = ValueFactory.FromFloat(GetMasterSpeed());
            return payload;
        }

        /// <summary>
        /// In test mode nothing starts. Otherwise each call starts a new thread and returns at once
        /// without waiting for it. The delegate is created on the first call and kept in a static
        /// field for later calls.
        /// </summary>
        public static void StartWorkerThread()
        {
            if (ResourceCache.isTestMode)
            {
                return;
            }
            ThreadStart threadStart;
            if ((threadStart = ResourceCache.EntrySelectors.ThreadStartCallback) == null)
            {
                threadStart = (ResourceCache.EntrySelectors.ThreadStartCallback = new ThreadStart(ResourceCache.EntrySelectors.SharedInstance.RunCleanup));
            }
            new Thread(threadStart).Start();
        }

        // A sibling app asks for the house (the launcher answers it): it is saved as before opening another app.
        public static void ExtractAssets() => StartWorkerThread();

        // What StartWorkerThread runs before another My BriroVia app is opened: the house and the people bar are
        // saved, so that the other app finds them.
        private sealed class EntrySelectors
        {
            public static readonly EntrySelectors SharedInstance = new EntrySelectors();

            public static ThreadStart ThreadStartCallback;

            // A process that has not loaded the house (one started only to answer a sibling's setup request) has
            // nothing to save: the last save stays for the other app.
            internal void RunCleanup()
            {
                // CheckWriteAccess returns false when a save already holds flagSet or the marker
                // cannot be written, so the three writes run only when the marker was written
                // here. DeleteTimestampFile comes last, so the marker exists for the whole time
                // the files are being written.
                if (ResourceCache.GetShared().IsLoaded() && ResourceCache.CheckWriteAccess())
                {
                    ResourceCache.SaveCacheFile();
                    ResourceCache.SaveCompressedData();
                    ResourceCache.DeleteTimestampFile();
                }
            }
        }

        /// <summary>
        /// The config store's text is encoded as ASCII, so any character outside ASCII is written
        /// as '?'. FileMode.Create replaces an existing file with the same name. CreateDirectory
        /// does nothing if the folder already exists.
        /// </summary>
        public static void SaveCompressedData()
        {
            ResourceCache cache = ResourceCache.GetShared();
            string text3 = cache.configStore.Serialize();
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(38574));
            string text = ((Context)ResourceCache.CurrentActivity).FilesDir.AbsolutePath + ResourceStrings.DecryptResourceString(7030);
            Directory.CreateDirectory(text);
            string text2 = Path.Combine(text, ResourceStrings.DecryptResourceString(38622));
            byte[] bytes = Encoding.ASCII.GetBytes(text3);
            FileStream fileStream = new FileStream(text2, FileMode.Create);
            try
            {
                // The gzip stream is disposed before the file stream, which writes its final
                // compressed block into the file before it closes. Because leaveOpen is false,
                // disposing it also closes fileStream, and the second Dispose then has no effect.
                GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Compress, false);
                try
                {
                    gzipStream.Write(bytes, 0, bytes.Length);
                }
                finally
                {
                    if (gzipStream != null)
                    {
                        gzipStream.Dispose();
                    }
                }
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }
            }
        }

        /// <summary>
        /// The step (dx, dy) is refused outright for some directions: dx of at least 1 with dy 0
        /// from an outdoor room, dx -1 from a locked room, dy 1 from a closed room, and dy -1 from
        /// a dark room. Otherwise the room at (GetLightLevel + dx, GetIndex + dy) is looked up.
        /// </summary>
        public Room2 GetTileAt(Room2 room, int dx, int dy)
        {
            if (dx >= 1 && room.GetOutdoor() && dy == 0)
            {
                return null;
            }
            if (dx == -1 && room.GetLocked())
            {
                return null;
            }
            if (dy == 1 && room.GetClosed())
            {
                return null;
            }
            if (dy == -1 && room.GetDark())
            {
                return null;
            }
            // A room found directly is returned without the width test below. Only the fallback
            // lookups reject a room whose width is 1024.
            Room2 target = FindContainerByCoords(room.GetLightLevel() + dx, room.GetIndex() + dy);
            if (target != null)
            {
                return target;
            }
            // Fallbacks: when moving left, look one column further left. When moving right with a
            // vertical step, look straight up or down in the same column. For a room at (3,5), dx
            // -1 with dy 0 tries (2,5) and then (1,5). dx 1 with dy 1 tries (4,6) and then (3,6).
            // dx 0, or dx greater than 0 with dy 0, gets no fallback.
            if (dx < 0)
            {
                target = FindContainerByCoords(room.GetLightLevel() + dx - 1, room.GetIndex() + dy);
            }
            else
            {
                if (dx <= 0 || dy == 0)
                {
                    return null;
                }
                target = FindContainerByCoords(room.GetLightLevel(), room.GetIndex() + dy);
            }
            if (target != null && target.GetWidth() == 1024f)
            {
                return null;
            }
            return target;
        }

        public static void Initialize()
        {
        }

        /// <summary>
        /// An async void starter: the state machine begins in state -1 and runs synchronously on
        /// the caller's thread until its first incomplete await. Callers cannot await it, and its
        /// exceptions go to the synchronization context.
        /// </summary>
        [AsyncStateMachine(typeof(ResourceCache.PathLoadStateMachine))]
        public static void RunSyncAsync()
        {
            ResourceCache.PathLoadStateMachine stateMachine = default(ResourceCache.PathLoadStateMachine);
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.State = -1;
            stateMachine.Builder.Start<ResourceCache.PathLoadStateMachine>(ref stateMachine);
        }

        public static string GetEmptyText()
        {
            return "";
        }

        /// <summary>
        /// This blocks the calling thread. It reads a timestamp text through a content URI built
        /// from path and keeps re-reading it while that time is less than 15 seconds old. There are
        /// at most 100 sleeps of 250 ms, about 25 seconds plus read time. A read or parse failure
        /// leaves no timestamp and ends the wait, and the result is always true.
        /// </summary>
        public static bool WaitForTimestamp(string path)
        {
            DateTime dateTime2 = DateTime.Now;
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(38650) + path + ResourceStrings.DecryptResourceString(38672) + dateTime2.ToString());
            string text = ResourceStrings.DecryptResourceString(35894) + path + ResourceStrings.DecryptResourceString(38708);
            Android.Net.Uri uri = Android.Net.Uri.Parse(text);
            DateTime? dateTime = null;
            try
            {
                Stream stream = ((Context)ResourceCache.CurrentActivity).ContentResolver.OpenInputStream(uri);
                Java.IO.ByteArrayOutputStream byteArrayOutputStream = new Java.IO.ByteArrayOutputStream();
                byte[] array = new byte[1024];
                int count;
                while ((count = stream.Read(array, 0, 1024)) > 0)
                {
                    byteArrayOutputStream.Write(array, 0, count);
                }
                string text2 = byteArrayOutputStream.ToString(ResourceStrings.DecryptResourceString(3750));
                AppUtilities.InitializeLogging(text2);
                dateTime = new DateTime?(DateTime.Parse(text2));
            }
            catch
            {
            }
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(38750) + dateTime.ToString());
            int num = 100;
            // Compare(now - 15 s, stamp) < 0 means the stamp is newer than 15 seconds. A stamp
            // from 10 seconds ago keeps the loop waiting; one from 20 seconds ago ends it.
            while (num > 0 && dateTime != null && DateTime.Compare(DateTime.Now.AddSeconds(-15.0), dateTime.Value) < 0)
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(38778) + dateTime.ToString());
                Thread.Sleep(250);
                // The value is cleared before each re-read so that a failed read stops the loop
                // instead of reusing the old stamp.
                dateTime = null;
                try
                {
                    Stream stream2 = ((Context)ResourceCache.CurrentActivity).ContentResolver.OpenInputStream(uri);
                    Java.IO.ByteArrayOutputStream byteArrayOutputStream2 = new Java.IO.ByteArrayOutputStream();
                    byte[] array2 = new byte[1024];
                    int count2;
                    while ((count2 = stream2.Read(array2, 0, 1024)) > 0)
                    {
                        byteArrayOutputStream2.Write(array2, 0, count2);
                    }
                    string text3 = byteArrayOutputStream2.ToString(ResourceStrings.DecryptResourceString(3750));
                    AppUtilities.InitializeLogging(text3);
                    dateTime = new DateTime?(DateTime.Parse(text3));
                }
                catch
                {
                }
                num--;
            }
            return true;
        }

        /// <summary>
        /// flagSet makes a second call return false until DeleteTimestampFile clears it, so saves
        /// in one process do not overlap. The marker file is overwritten with the current local
        /// time. On a write failure the flag is reset, so a later call can try again.
        /// </summary>
        public static bool CheckWriteAccess()
        {
            if (ResourceCache.flagSet)
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(38796));
                return false;
            }
            ResourceCache.flagSet = true;
            DateTime dateTime = DateTime.Now;
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(38850) + dateTime.ToString());
            try
            {
                dateTime = DateTime.Now;
                StreamWriter streamWriter = new StreamWriter(((Context)ResourceCache.CurrentActivity).FilesDir.AbsolutePath + ResourceStrings.DecryptResourceString(38894), false);
                try
                {
                    streamWriter.WriteLine(dateTime.ToString());
                }
                finally
                {
                    if (streamWriter != null)
                    {
                        streamWriter.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(38926));
                ResourceCache.flagSet = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The flag is cleared even when the marker file is already gone, so CheckWriteAccess can
        /// succeed again.
        /// </summary>
        public static void DeleteTimestampFile()
        {
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(38968));
            if (File.Exists(((Context)ResourceCache.CurrentActivity).FilesDir.AbsolutePath + ResourceStrings.DecryptResourceString(38894)))
            {
                File.Delete(((Context)ResourceCache.CurrentActivity).FilesDir.AbsolutePath + ResourceStrings.DecryptResourceString(38894));
            }
            ResourceCache.flagSet = false;
        }

        // In an archived dictionary, the name of the class of the object, room or drawing it holds.
        private const string ArchivedClassKey = "$class";

        // A value as it is archived: objects, rooms and drawings become their dictionaries, and lists and dictionaries
        // are copied with their contents archived. No value is null; other values stay as they are.
        public static ValueFactory Plist(ValueFactory value)
        {
            // Bread values archive to null.
            if (value is Items.Bread)
            {
                return null;
            }
            PropertyBag archived = null;
            if (value is DHObject)
            {
                archived = ((DHObject)value).Plist();
            }
            else if (value is Room2)
            {
                archived = ((Room2)value).Plist();
            }
            else if (value is Models.SketchLayer)
            {
                archived = ((Models.SketchLayer)value).Plist();
            }
            // The object's own dictionary goes through Plist again so that any objects nested
            // inside it are archived as well. The class entry is added afterwards, so ParsePlist
            // can pick the type from the runtime type name.
            if (archived != null)
            {
                archived = (PropertyBag)Plist(archived);
                archived[ArchivedClassKey] = ValueFactory.FromString(value.GetType().Name);
                return archived;
            }
            // Dictionaries and lists are rebuilt rather than changed in place, so the caller's
            // values stay untouched.
            PropertyBag bag = value as PropertyBag;
            if (bag != null)
            {
                PropertyBag copy = new PropertyBag(bag.Count);
                foreach (string key in bag.Keys)
                {
                    copy[key] = Plist(bag[key]);
                }
                return copy;
            }
            ObjectList list = value as ObjectList;
            if (list != null)
            {
                ObjectList copy = new ObjectList(list.Count);
                foreach (ValueFactory item in list)
                {
                    copy.Add(Plist(item));
                }
                return copy;
            }
            return value;
        }

        // An archived value back as the game keeps it (the reverse of Plist).
        public static ValueFactory ParsePlist(ValueFactory value)
        {
            if (value is Items.Bread)
            {
                return null;
            }
            PropertyBag bag = value as PropertyBag;
            if (bag != null)
            {
                // When the class entry names none of the three known types, the dictionary is
                // copied with each value restored. The class entry itself is kept in that copy.
                string archivedClass = bag[ArchivedClassKey]?.ToString();
                if (archivedClass == typeof(DHObject).Name)
                {
                    DHObject obj = new DHObject();
                    // InitWithPlist receives the archived dictionary as it is, so nested values
                    // inside it have not yet been restored when it runs.
                    obj.InitWithPlist(bag);
                    return obj;
                }
                if (archivedClass == typeof(Room2).Name)
                {
                    Room2 room = new Room2();
                    room.InitWithPlist(bag);
                    return room;
                }
                if (archivedClass == typeof(Models.SketchLayer).Name)
                {
                    return new Models.SketchLayer(bag);
                }
                PropertyBag copy = new PropertyBag(bag.Count);
                foreach (string key in bag.Keys)
                {
                    copy[key] = ParsePlist(bag[key]);
                }
                return copy;
            }
            ObjectList list = value as ObjectList;
            if (list != null)
            {
                ObjectList copy = new ObjectList(list.Count);
                foreach (ValueFactory item in list)
                {
                    copy.Add(ParsePlist(item));
                }
                return copy;
            }
            return value;
        }

        private object ConvertKeys(object value)
        {
            PropertyBag bag = value as PropertyBag;
            if (bag != null)
            {
                IEnumerator<string> enumerator = bag.Keys.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string key = enumerator.Current;
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
            }
            return null;
        }
    }
}
