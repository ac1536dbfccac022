/*
 * Builds and keeps the house's room table: a property bag supplies a count of empty object slots
 * and a list of rooms, and each room is stored in renderNodes at the index given by its Speed.
 * LoadRoomsFromDictionary then restores the saved configuration store from a gzip file, and
 * LinkRooms passes every object, held object and worn object through NoOp. RemoveRoomObjects puts
 * objects back into their original room, prunes the active and pending lists, saves the cache and
 * restarts the configuration defaults. StartAudioPolling hands microphone reading to a thread-pool
 * worker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;

using BriroVia;
using CocosSharp;
using Microsoft.AppCenter.Analytics;
using Game.Rooms;
using Dictionaries;
using Collections2;
using GameItems;
using Timestamps;
using Serialization;
using Randomness;
using Localization;

namespace GameData
{

    internal partial class ResourceCache
    {



        #region init
        /// <summary>
        /// Builds the house from a description. isDirty and isLoaded read true and false while the
        /// rebuild runs and flip back only at the end, so an exception partway leaves them that
        /// way.
        /// </summary>
        public void LoadRoomsFromDictionary(PropertyBag dict)
        {
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36332));
            Analytics.TrackEvent(ResourceStrings.DecryptResourceString(36380));
            isDirty = true;
            isLoaded = false;
            SetNamedObjects(new Dictionary<string, DHObject>());

            int a = ExtensionMethods.MyExtensions.IntValue(dict[ResourceStrings.DecryptResourceString(36430)]);
            renderNodes = new CCRawList<Room2>(false);
            objectList = new CCRawList<DHObject>(false);
            activeObjects = new List<DHObject>();
            pendingObjects = new List<DHObject>();

            // Fills objectList with a nulls so slots 0 to a−1 exist before any object is placed. A
            // count of zero or less leaves it empty.
            for (int i = 0; i < a; i++)
            {
                objectList.Add(null);
            }

            assetLoader = new ObjectList(Array.Empty<ValueFactory>());
            // Because maxId starts at 0, renderNodes gets at least one slot even when the list
            // holds no rooms.
            int maxId = 0;
            object roomEntries = dict.GetValue(ResourceStrings.DecryptResourceString(36448));
            foreach (object entry in (ObjectList)roomEntries)
            {
                Room2 room = new Room2((PropertyBag)entry, this);
                assetLoader.Add(room);
                if (room.Speed > maxId) maxId = room.Speed;
            }

            // Example: rooms with Speed 0 and 3 give maxId 3 and four slots, with 1 and 2 left
            // null. Two rooms with the same Speed share one slot, and the later one in the list
            // wins.
            for (int i = 0; i <= maxId; i++)
            {
                renderNodes.Add(null);
            }
            foreach (object item in assetLoader)
            {
                Room2 r = (Room2)item;
                renderNodes[r.Speed] = r;
            }

            // The scene is set before the cache file is read, and LinkRooms runs only after every
            // room has its slot.
            SetCurrentScene(new TimeStamp(default(DateTime)));
            LoadCacheFile();
            LinkRooms();
            isDirty = false;
            isLoaded = true;
        }

        // The house from an archive of it: the next free object id and the rooms, as Room2.Plist writes them.
        public void InitWithPlist(PropertyBag dict)
        {
            // Unlike LoadRoomsFromDictionary, this leaves isDirty and isLoaded alone and does not
            // read the cache file.
            SetNamedObjects(new Dictionary<string, DHObject>());
            renderNodes = new CCRawList<Room2>(false);
            objectList = new CCRawList<DHObject>(false);
            activeObjects = new List<DHObject>();
            pendingObjects = new List<DHObject>();
            int a = ExtensionMethods.MyExtensions.IntValue(dict[ResourceStrings.DecryptResourceString(36430)]);
            for (int i = 0; i < a; i++)
            {
                objectList.Add(null);
            }
            assetLoader = (ObjectList)ParsePlist(dict[ResourceStrings.DecryptResourceString(36448)]);
            foreach (object item in assetLoader)
            {
                Room2 r = (Room2)item;
                // Grows renderNodes only as far as needed. With Count 2 and Speed 4, three nulls
                // are added so that index 4 exists.
                while (renderNodes.Count <= r.Speed)
                {
                    renderNodes.Add(null);
                }
                renderNodes[r.Speed] = r;
            }
            LinkRooms();
        }

        // Registers every object of the loaded house by its uuid, so that an object can find the one it was held by
        // at the start (DHObject.Reset).
        public void LinkRooms()
        {
            // For each object in each room, NoOp sees the object first, then every object it
            // holds, then every object it wears.
            foreach (object item in assetLoader)
            {
                foreach (DHObject o in ((Room2)item).GetAllObjects())
                {
                    NoOp(o);
                    foreach (DHObject m in o.AllHeldObjects())
                    {
                        NoOp(m);
                    }
                    foreach (DHObject w in o.AllWornObjects())
                    {
                        NoOp(w);
                    }
                }
            }
        }

        // The people bar's own family: for each person type, the first person of that type.
        public void ResetPlist()
        {
            configStore = new PropertyBag();
            // Five type ids go in, the same count LoadCacheFile requires before it accepts a
            // loaded store. Each value is the type's string with a fixed suffix appended.
            foreach (int type in new int[] { 25140, 25126, 13402, 13392, 16088 })
            {
                configStore.SetString(ResourceStrings.DecryptResourceString(type), ResourceStrings.DecryptResourceString(type) + ResourceStrings.DecryptResourceString(11710));
            }
        }


        #endregion

        public void StartAudioPolling()
        {
            // With no audioRecord nothing is queued. Otherwise RecordAudio runs on a pool thread
            // and this call returns at once.
            if (audioRecord != null)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(RecordAudio));
            }


        }

        // Listens to the microphone while the room with the microphone is shown (SetLoggingEnabled): 44.1 kHz mono,
        // a tenth of a second a read, up to seven seconds kept (HandleAudioRecord).
        private void RecordAudio(object state)
        {
            // Priority holds 44100. SampleRate becomes 44100 / 10 = 4410, the length of one read,
            // and the ring buffer holds 44100 × 1 × 7 = 308700 floats.
            SetPriority(44100);
            SetBufferCount(1);
            SetSampleRate(GetPriority() / 10);
            SetFloatSequence(new RingBuffers.RingBuffer<float>((uint)(GetPriority() * GetBufferCount() * 7)));
            HandleAudioRecord(audioRecord);
        }

        public static void Noop()
        {
        }

        /// <summary>
        /// Sends objects back to the room named by wasInRoomFrom, then drops entries from
        /// activeObjects and pendingObjects in four passes. It ends by saving the cache, zeroing
        /// two settings and rebuilding the defaults.
        /// </summary>
        public void RemoveRoomObjects(string wasInRoomFrom, PropertyBag toObject)
        {
            GetCurrentCache().isLoaded = false;
            GetCurrentCache().isDirty = true;
            Noop();

            // Gathers room objects and their held objects into a fixed list before anything is
            // moved. Worn objects are not included.
            List<DHObject> putAway1 = new List<DHObject>();
            foreach (object item in assetLoader)
            {
                Room2 room = (Room2)item;
                foreach (DHObject o in room.GetAllObjects())
                {
                    putAway1.Add(o);
                    foreach (DHObject m in o.AllHeldObjects())
                    {
                        putAway1.Add(m);
                    }
                }
            }

            foreach (DHObject o3 in putAway1)
            {
                // Objects that are not Movable, or that have the 5866 flag set, stay where they
                // are.
                if (!o3.Movable || o3.Bool(ResourceStrings.DecryptResourceString(5866)))
                {
                    continue;
                }
                // The object moves only when it started in wasInRoomFrom and now sits elsewhere.
                if (ExtensionMethods.MyExtensions.IsEqualToString(o3.GetOriginalRoom().GetName(), wasInRoomFrom)
                    && !ExtensionMethods.MyExtensions.IsEqualToString(o3.Room.GetName(), wasInRoomFrom))
                {
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36462) + o3.Name + ResourceStrings.DecryptResourceString(36488) + o3.GetOriginalRoom().GetTitle());
                    o3.GetOriginalRoom().AddObject(o3);
                }
            }

            // Each pass walks a copy of both lists, because removing from a List<T> while
            // enumerating it throws InvalidOperationException. The copy is rebuilt for every pass,
            // so later passes skip entries already dropped.
            List<DHObject> tempCloud = new List<DHObject>(activeObjects);
            tempCloud.AddRange(pendingObjects);
            foreach (DHObject o2 in tempCloud)
            {
                // Drops every object whose original room has Speed 1, which is the room in
                // renderNodes slot 1.
                if (o2.GetOriginalRoom().Speed == 1)
                {
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36514) + o2.Name);
                    activeObjects.Remove(o2);
                    pendingObjects.Remove(o2);
                }
            }

            tempCloud = new List<DHObject>(activeObjects);
            tempCloud.AddRange(pendingObjects);
            foreach (DHObject o in tempCloud)
            {
                if (o.Held && o.Held_by.IsType(ResourceStrings.DecryptResourceString(5042)))
                {
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36544) + o.Name);
                    activeObjects.Remove(o);
                    pendingObjects.Remove(o);
                }
            }

            tempCloud = new List<DHObject>(activeObjects);
            tempCloud.AddRange(pendingObjects);
            foreach (DHObject o in tempCloud)
            {
                // Only objects with Oid above zero are dropped here.
                if (ExtensionMethods.MyExtensions.IsEqualToString(o.GetOriginalRoom().GetName(), wasInRoomFrom) && o.Oid > 0)
                {
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36574) + o.Name);
                    activeObjects.Remove(o);
                    pendingObjects.Remove(o);
                }
            }

            tempCloud = new List<DHObject>(activeObjects);
            tempCloud.AddRange(pendingObjects);
            foreach (DHObject o in tempCloud)
            {
                // A room with a null name also counts as a match.
                if (ExtensionMethods.MyExtensions.IsEqualToString(o.Room.GetName(), wasInRoomFrom) || o.Room.GetName() == null)
                {
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36604) + o.Name);
                    activeObjects.Remove(o);
                    pendingObjects.Remove(o);
                }
            }

            // Sets lastRefresh a minute in the past, so any comparison against it sees at least a
            // minute gone.
            lastRefresh = System.DateTime.Now.Subtract(new TimeSpan(0, 1, 0));
            // The flags are restored before SaveCacheFile runs. ResetPlist and LinkRooms come
            // after the save.
            GetCurrentCache().isLoaded = true;
            GetCurrentCache().isDirty = false;
            SaveCacheFile();
            AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(6664), 0);
            AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(6644), 0);
            ResetPlist();
            LinkRooms();
        }

        /// <summary>
        /// Handles the objects held by o before o itself. A held object with the 23554 flag is
        /// destroyed if it also has the 5866 flag, and is reset otherwise. Held objects without the
        /// 23554 flag are left untouched. o is reset last.
        /// </summary>
        public void ResetHeldObjects(DHObject o)
        {
            foreach (DHObject m in o.AllHeldObjects())
            {
                if (m.BoolValue(ResourceStrings.DecryptResourceString(23554)))
                {
                    if (m.BoolValue(ResourceStrings.DecryptResourceString(5866)))
                    {
                        m.Destroy();
                    }
                    else
                    {
                        m.Reset();
                    }
                }
            }
            o.Reset();
        }

        #region media
        /// <summary>
        /// Fills configStore from the newest cache file, falling back to ResetPlist's defaults.
        /// </summary>
        public void LoadCacheFile()
        {
            configStore = new PropertyBag();
            string latest = FindLatestCacheFile(0).Item1;
            // With no cache file found, the name part is empty, and the path is just the prefix
            // plus the suffix.
            if (latest == null)
            {
                latest = "";
            }
            string path = ResourceStrings.DecryptResourceString(35894) + latest + ResourceStrings.DecryptResourceString(36634);
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36692) + path);

            String data1 = null;
            try
            {
                // The path is opened as a content URI through the activity's ContentResolver,
                // gunzipped and read as text. Any failure is logged and leaves data1 null.
                Android.Net.Uri uri = Android.Net.Uri.Parse(path);
                using (Stream input = CurrentActivity.ContentResolver.OpenInputStream(uri))
                using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
                using (StreamReader reader = new StreamReader(gzip))
                {
                    data1 = reader.ReadToEnd();
                }
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36726) + data1.Length.ToString());
            }
            catch (Exception)
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36766));
            }

            configStore = new PropertyBag();
            PropertyBag dictionary = null;
            try
            {
                if (data1 != null)
                {
                    // A bag that fails to deserialize, or one that is not a PropertyBag, throws an
                    // exception. The catch logs it and dictionary stays null.
                    byte[] bytes = System.Text.Encoding.ASCII.GetBytes(data1);
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36822));
                    object parsed = Serializer.Deserialize(bytes);
                    dictionary = (PropertyBag)parsed;
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36844));
                }
            }
            catch
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36872));
            }

            // Only a store with exactly five entries is kept. Anything else, including a missing
            // file, gets the defaults.
            if (dictionary != null && dictionary.Count == 5)
            {
                configStore = dictionary;
                return;
            }
            ResetPlist();
        }

        #endregion


    }
}
