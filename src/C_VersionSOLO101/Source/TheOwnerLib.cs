using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Localization;
using Microsoft.AppCenter.Analytics;
using BriroVia;
using Randomness;

namespace GameData {
internal partial class ResourceCache
{
    public static bool RestoreHouseFromDiff()
    {
        Analytics.TrackEvent(ResourceStrings.DecryptResourceString(37154), null);
        AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(37198));

        ResourceCache cache = GetSharedInstance();
        cache.isLoaded = false;
        cache.isDirty = true;
        cache.roomRefCache.Clear();
        cache.objectRefCache.Clear();
        cache.stateRefCache.Clear();
        cache.SetTimestamp(1L);

        string assetName = ResourceStrings.DecryptResourceString(10032);
        AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(10058));
        if (cache.defaultTouchHandler == null)
        {
            cache.defaultTouchHandler = (Dictionaries.PropertyBag)Serializer.ReadFromStream(AppUtilities.OpenAssetStream(assetName));
        }
        AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(37248));
        GetSharedInstance().LoadRoomsFromDictionary(cache.defaultTouchHandler);
        cache.isLoaded = false;
        cache.isDirty = true;

        // Fetch the data
        string dataString = null;
        int attempts = 0;

        do
        {
            Tuple<string, int> cacheFile = FindLatestCacheFile(attempts);
            string fileName = cacheFile.Item1;
            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(37284) + fileName);
            if (fileName != null)
            {
                string connectableURI = string.Concat(
                    ResourceStrings.DecryptResourceString(35894),
                    fileName,
                    ResourceStrings.DecryptResourceString(37310),
                    cacheFile.Item2.ToString(),
                    ResourceStrings.DecryptResourceString(37346));
                WaitForTimestamp(fileName);
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(37362) + connectableURI);

                try
                {
                    Android.Net.Uri uri = Android.Net.Uri.Parse(connectableURI);
                    using (Stream data3 = CurrentActivity.ContentResolver.OpenInputStream(uri))
                    using (var decomp = new GZipStream(data3, CompressionMode.Decompress))
                    using (var reading = new StreamReader(decomp))
                    {
                        dataString = reading.ReadToEnd();
                    }
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(37400) + dataString.Length.ToString());
                }
                catch (Exception e)
                {
                    dataString = null;
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(37436));
                    AppUtilities.InitializeLogging(e.Message);
                }
            }
            attempts++;
        }
        while (dataString == null && attempts < 5);

        if (dataString == null)
        {
            cache.isLoaded = true;
            cache.isDirty = false;
            return true;
        }

        byte[] extderdag = Encoding.ASCII.GetBytes(dataString);
        AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36822));
        var data = (Dictionaries.PropertyBag)Serializer.ReadFromBytes(extderdag);
        AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(36844));

        var removed = data[ResourceStrings.DecryptResourceString(13890)] as Collections2.ObjectList;
        if (removed != null)
        {
            foreach (BoolFlag entry in removed)
            {
                DHObject obj = GetObjectByIndex(ExtensionMethods.MyExtensions.IntValue(entry));
                if (obj != null)
                {
                    if (obj.Copyofid > 0)
                    {
                        AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(37496) + obj.Name);
                    }
                    obj.Destroy();
                }
            }
        }

        cache.objectsById = new Dictionary<string, DHObject>();
        {
            var objects = data[ResourceStrings.DecryptResourceString(8820)] as Collections2.ObjectList;
            if (objects != null)
            {
                foreach (Collections2.ObjectList tempObj in objects)
                {
                    DHObject obj;
                    if (tempObj[1] is Dictionaries.PropertyBag)
                    {
                        obj = new DHObject(tempObj[1] as Dictionaries.PropertyBag, null);
                        obj.Tempid = ExtensionMethods.MyExtensions.IntValue(tempObj[0]);
                        cache.objectsById[obj.Tempid.ToString()] = obj;
                    }
                    else
                    {
                        obj = GetObjectByIndex(ExtensionMethods.MyExtensions.IntValue(tempObj[1]));
                        if (obj != null)
                        {
                            obj = obj.Copy();
                            obj.Tempid = ExtensionMethods.MyExtensions.IntValue(tempObj[0]);
                            if (obj.Tempid == 0)
                            {
                                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(37528));
                            }
                            cache.objectsById[obj.Tempid.ToString()] = obj;
                        }
                        else
                        {
                            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(37538) + tempObj[0]?.ToString() + ResourceStrings.DecryptResourceString(37594) + tempObj[1]?.ToString());
                        }
                    }

                    if (obj != null && tempObj.Count > 2)
                    {
                        obj.uuid = ExtensionMethods.MyExtensions.StringValue(tempObj[2]);
                    }
                }
            }
        }

        {
            var objects = data[ResourceStrings.DecryptResourceString(13902)] as Collections2.ObjectList;
            if (objects != null)
            {
                foreach (Dictionaries.PropertyBag del in objects)
                {
                    int exTempId = ExtensionMethods.MyExtensions.IntValue(del[ResourceStrings.DecryptResourceString(37620)]);
                    if (exTempId > 0)
                    {
                        DHObject obj = FindObjectById(exTempId);
                        if (obj != null)
                        {
                            obj.DiffLoad(del);
                        }
                    }

                    int originalIndex = ExtensionMethods.MyExtensions.IntValue(del[ResourceStrings.DecryptResourceString(5226)]);
                    if (originalIndex > 0)
                    {
                        DHObject obj2 = GetObjectByIndex(originalIndex);
                        if (obj2 != null && !obj2.Destroyed)
                        {
                            obj2.DiffLoad(del);
                        }
                    }
                }
            }
        }

        cache.isDirty = false;
        cache.objectsById = null;

        SetIsMuted(ExtensionMethods.MyExtensions.BoolValue(data[ResourceStrings.DecryptResourceString(37630)]));
        SetIsRecording(ExtensionMethods.MyExtensions.BoolValue(data[ResourceStrings.DecryptResourceString(12614)]));
        SetIsPlaying(ExtensionMethods.MyExtensions.BoolValue(data[ResourceStrings.DecryptResourceString(37142)]));
        SetMasterSpeed(ExtensionMethods.MyExtensions.FloatValue(data[ResourceStrings.DecryptResourceString(37640)]));

        cache.isLoaded = true;
        cache.lastRefresh = DateTime.Now;
        return true;
    }

    // Constructors
    private ResourceCache(PlistChange theplace)
    {

    }

    private ResourceCache()
    {
        roomRefCache = new Dictionary<string, WeakReference>();
        objectRefCache = new Dictionary<string, WeakReference>();
        stateRefCache = new Dictionary<string, WeakReference>();
        audioRecord = new Android.Media.AudioRecord(Android.Media.AudioSource.Mic, 44100, Android.Media.ChannelIn.Mono, Android.Media.Encoding.Pcm16bit, Android.Media.AudioRecord.GetMinBufferSize(44100, Android.Media.ChannelIn.Mono, Android.Media.Encoding.Pcm16bit) * 4);
    }

    static ResourceCache()
    {
        imageSizeCache = new Dictionary<string, CocosSharp.CCSize>();
    }

    public List<DHObject> GetStartingRooms()
    {
        List<DHObject> array = new List<DHObject>(5);

        AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(37660));
        array.Add(GetRoomObject(ResourceStrings.DecryptResourceString(25140)));
        array.Add(GetRoomObject(ResourceStrings.DecryptResourceString(25126)));
        array.Add(GetRoomObject(ResourceStrings.DecryptResourceString(13402)));
        array.Add(GetRoomObject(ResourceStrings.DecryptResourceString(13392)));
        array.Add(GetRoomObject(ResourceStrings.DecryptResourceString(16088)));
        return array;
    }

    private DHObject GetRoomObject(string RoomName)
    {
        string realroom = configStore[RoomName].ToString();

        if (realroom == null || GetNamedObjects().GetValueOrDefault(realroom) == null)
        {
            AppUtilities.InitializeLogging(RoomName + ResourceStrings.DecryptResourceString(37684));
            realroom = RoomName + ResourceStrings.DecryptResourceString(11710);
        }
        return GetNamedObjects()[realroom];
    }
}
}
