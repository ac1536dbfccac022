/*
 * Holds shared game, image and capture state in one lazily created ResourceCache, which every
 * static alias reaches through GetShared. Objects move through the instance's lists:
 * RegisterObject adds an object to activeObjects once, unless edit mode blocks it. QueueObject
 * moves objects with a positive Oid to pendingObjects, and MarkObjectActive stores them in
 * objectList by Oid. A table of weak references maps uuids to objects and sketch layers under a
 * lock. GetImageSize caches pixel sizes per path, and HandleAudioRecord loops on a flag, feeding
 * levels and samples into fields the getters expose.
 */
namespace GameData {
    using System;
    using System.Collections.Generic;
    using System.IO;

    using CocosSharp;
    using Collections2;
    using Dictionaries;
    using Game;
    using Game.Rooms;
    using GameObjects;
    using Localization;
    using BriroVia;
    using Randomness;
    using RingBuffers;
    using Timestamps;
    using App.DragInteraction;
    using Activity = Android.App.Activity;
    using AudioRecord = Android.Media.AudioRecord;

	internal partial class ResourceCache {
// The capture: the peak of each read goes to rotation and, slowly, to elapsedTime (the room's quiet level), the
// samples to vertexData and, while a recording is armed (ResetCache), to floatSequence, counted in frameCount.
public void HandleAudioRecord(AudioRecord record) {
// An uninitialized recorder is left alone: the method returns before StartRecording, so no field
// changes.
if (record . State != Android.Media.State.Initialized) {
return ;
}
// The buffer holds GetSampleRate() * GetBufferCount() samples; with a rate of 44100 and a count of
// 2 that is 88200 Int16 values, requested in full on each read.
Int16[] samples = new Int16[GetSampleRate() * GetBufferCount()];
record . StartRecording();
// The flag is checked before each read, so clearing it ends the capture after the current pass,
// and then Stop runs.
while (isDirty2) {
Int32 read = record . Read(samples,0,samples . Length);
// A negative Read result, which is an error code, yields an empty frame rather than a negative
// array size, so vertexData becomes empty and the level stays 0.
Single[] frame = new Single[Math . Max(read,0)];
Single level = 0F;
for (Int32 i = 0; i < frame . Length; i ++) {
// Scales each 16-bit sample into [-1, 1): -32768 maps to -1 and 16384 to 0.5. The level keeps the
// largest absolute value, which is the frame's peak.
frame[i] = samples[i] / 32768F;
level = Math . Max(level,Math . Abs(frame[i]));
}
SetVertexData(frame);
SetRotation(level);
// Each read moves elapsedTime a tenth of the way toward the peak. Starting from 0 with a steady
// peak of 0.5, it reads 0.05, then 0.095, then 0.1355.
SetElapsedTime(GetElapsedTime() * 0.9F + level * 0.1F);
if (GetIsActive()) {
// Samples are kept only while a recording is armed, and frameCount grows by the frame length, so
// it counts the floats written to the ring buffer.
GetFloatSequence() . WriteRange(frame);
SetFrameCount(GetFrameCount() + frame . Length);
}
}
record . Stop();
}

private ObjectList assetLoader;

private TimeStamp currentScene;

private PropertyBag configStore;

private Dictionary<String, Boolean> boolFlags;

private Dictionary<String, Boolean> extendedFlags;

private DateTime lastRefresh;

private Boolean flagsMismatched;

private Single cameraZoom;

private Single cameraOffset;

private Single[] bufferSamples;

private Int32 bufferIndex;

private Dictionary<String, WeakReference> roomRefCache;

/// <summary>
/// Maps uuid to WeakReference. Every access below locks on this dictionary instance itself.
/// </summary>
private Dictionary<String, WeakReference> objectRefCache;

private Dictionary<String, WeakReference> stateRefCache;

/// <summary>
/// Filled by RegisterObject; QueueObject and MarkObjectActive remove entries again.
/// </summary>
private List<DHObject> activeObjects;

/// <summary>
/// Objects with a positive Oid that QueueObject moved out of activeObjects.
/// </summary>
private List<DHObject> pendingObjects;

private Dictionary<String, DHObject> objectsById;

/// <summary>
/// Rooms indexed by id, read by GetRoom.
/// </summary>
private CCRawList<Room2> renderNodes;

/// <summary>
/// Objects indexed by Oid: MarkObjectActive writes a slot and GetObjectByIndex reads one.
/// </summary>
private CCRawList<DHObject> objectList;

/// <summary>
/// Returned by GetIsEditMode; while it is set, RegisterObject ignores calls made without force.
/// </summary>
private Boolean isDirty;

private Boolean isLoaded;

private PropertyBag defaultTouchHandler;

/// <summary>
/// Pixel sizes per path, filled by GetImageSize. The field is static, so every instance shares it.
/// </summary>
private static Dictionary<String, CCSize> imageSizeCache;

public static Activity CurrentActivity;

private static Boolean isTestMode;

private static Boolean flagSet;

private Int64 timestamp;

private String sceneName;

private Double offsetX;

private Double offsetY;

private Double scale;

private static GameLayer currentHandler;

private static DHObject selectedObject;

private static Dictionary<String, DHObject> namedObjects;

private static RoomLayer renderer;

private static Boolean isInitialized;

private static Single globalVolume;

private static Boolean isMuted;

private static Boolean isRecording;

private static Boolean isPlaying;

private static Single masterSpeed;

private Single[] vertexData;

private Int32 bufferCount;

private Int32 sampleRate;

private Single rotation;

private Int32 priority;

private Single elapsedTime;

private static Single gravity;

private Int32 frameCount;

private Boolean isActive;

/// <summary>
/// Keeps the capture loop in HandleAudioRecord running while true.
/// </summary>
private Boolean isDirty2;

private RingBuffer<Single> floatSequence;

private AudioRecord audioRecord;

/// <summary>
/// Created on first use by GetShared.
/// </summary>
private static ResourceCache sharedInstance;

private static Int32[] layerOrder;

internal static ResourceCache CurrentInstance;

private String GetResourceText() {
return ResourceStrings.DecryptResourceString(35558);
}

private static Boolean IsHeadless() {
return false;
}

public static Single GetDefaultRotation() {
return 0F;
}

public static Boolean IsReady() {
return true;
}

private static Boolean IsSuspended() {
return false;
}

private static Single GetUnitScale() {
return 1F;
}

public PropertyBag GetTouchHandler() {
return configStore;
}

public static Int32 GetDefaultCount() {
return 1;
}

public static void InitializeSession() {
SetIsInitialized(true);
}

public static ResourceCache GetShared() {
// The instance is created on first call without a lock, and every alias below returns this same
// object.
if (sharedInstance == null) {
sharedInstance = new ResourceCache();
}
return sharedInstance;
}

public static ResourceCache GetInstance() => GetShared();

public static ResourceCache GetCurrent() => GetShared();

public static ResourceCache SharedManager() => GetShared();

public static ResourceCache GetSharedInstance() => GetShared();

public static ResourceCache GetCurrentCache() => GetShared();

public static ResourceCache GetDefault() => GetShared();

public static ResourceCache Current() => GetShared();

public static ResourceCache Shared() => GetShared();

public static ResourceCache GameInfo() => GetShared();

public static void MarkObjectActive(DHObject obj) {
// An Oid of 0 is skipped, so slot 0 is never written here. Any other Oid stores the object at that
// index and drops it from activeObjects.
if ((obj . Oid) == 0) {
return ;
}
GetShared() . objectList[(obj . Oid)] = obj;
GetShared() . activeObjects . Remove(obj);
}

public static void ActivateObject(DHObject obj) {
ResourceCache . RegisterObject(obj,false);
}

public static void RegisterObject(DHObject obj,Boolean force) {
// An object already marked changed is not added again, so this path adds each object to
// activeObjects at most once.
if (obj . changed) {
return ;
}
// In edit mode only a forced call gets through; ActivateObject passes false, so it does nothing
// while isDirty is set.
if (ResourceCache . GetShared() . isDirty && !force) {
return ;
}
obj . changed = true;
ResourceCache . GetShared() . activeObjects . Add(obj);
}

public static void QueueObject(DHObject obj) {
ResourceCache . GetShared() . activeObjects . Remove(obj);
// An object with an Oid of 0 or below is removed from activeObjects but is not queued.
if ((obj . Oid) > 0) {
ResourceCache . GetShared() . pendingObjects . Add(obj);
}
}

public static DHObject GetObjectByIndex(Int32 oid) {
CCRawList<DHObject> objects = GetShared() . objectList;
// Out-of-range indexes return null instead of throwing; for example, oid 5 in a five-element list
// is rejected.
if (oid < 0 || oid >= objects . Count) {
return null;
}
return objects[oid];
}

public static DHObject FindObjectById(Int32 tempid) {
DHObject obj = null;
if (GetShared() . objectsById != null) {
// Keys are the decimal text of the id, so 42 is looked up as "42". When the dictionary is null,
// the result is null.
GetShared() . objectsById . TryGetValue(tempid . ToString(), out obj);
}
return obj;
}

public static Room2 GetRoom(Int32 id) {
CCRawList<Room2> rooms = GetShared() . renderNodes;
if (id < 0 || id >= rooms . Count) {
return null;
}
return rooms[id];
}

// Objects and drawings by their uuid. The references are weak, so a registered object can still be collected;
// its finalizer unregisters it.
public static void NoOp(GameItems.ValueFactory obj) {
String uuid = GetUuid(obj);
if (uuid == null) {
return ;
}
lock (GetShared() . objectRefCache) {
GetShared() . objectRefCache[uuid] = new WeakReference(obj);
}
}

public static void UnregisterObject(GameItems.ValueFactory obj) {
String uuid = GetUuid(obj);
WeakReference entry;
lock (GetShared() . objectRefCache) {
// The entry is removed only when it still points to this object or its target was already
// collected, so a newer object registered under the same uuid stays in place.
if (uuid != null && GetShared() . objectRefCache . TryGetValue(uuid,out entry) && (entry . Target == obj || entry . Target == null)) {
GetShared() . objectRefCache . Remove(uuid);
}
}
}

public static GameItems.ValueFactory GetRegisteredObject(String uuid) {
WeakReference entry;
lock (GetShared() . objectRefCache) {
if (uuid != null && GetShared() . objectRefCache . TryGetValue(uuid,out entry)) {
// A collected target yields null, the same as a missing uuid.
return entry . Target as GameItems.ValueFactory;
}
}
return null;
}

private static String GetUuid(GameItems.ValueFactory obj) {
// Only DHObject and SketchLayer supply a uuid. Any other type yields null, so NoOp never registers
// it.
if (obj is DHObject) {
return ((DHObject)obj) . uuid;
}
if (obj is Models.SketchLayer) {
return ((Models.SketchLayer)obj) . uuid;
}
return null;
}

public static CCSize GetMyImageSize(String path) => GetImageSize(path);

public static CCSize Size(String path) => GetImageSize(path);

public static CCSize GetImageSize(String path) {
CCSize cachedSize;
// A cached size is returned at once, including a 0 by 0 size stored for a missing frame.
if (ResourceCache . imageSizeCache . TryGetValue(path,out cachedSize)) {
return cachedSize;
}
String extension = Path . GetExtension(path);
// A file whose extension differs from the decoded string is measured by loading its sprite, and
// that size is cached.
if (!ExtensionMethods . MyExtensions . IsEqualToString(extension,ResourceStrings . DecryptResourceString(11860))) {
SpriteCache sprite = LoadResource(path);
imageSizeCache[path] = sprite.GetPixelSize();
return sprite.GetPixelSize();
}
Stream stream = AppUtilities . OpenAssetStream(ResourceStrings . DecryptResourceString(35510) + path);
// With no asset stream, the size comes from the shared sprite frame cache, or is 0 by 0 when that
// name has no frame; either result is cached.
if (stream == null) {
CCSpriteFrame frame = CCSpriteFrameCache . SharedSpriteFrameCache [path];
CCSize frameSize = new CCSize(0F,0F);
if ((frame) != null) {
frameSize = frame.ContentSize;
}
imageSizeCache[path] = frameSize;
return frameSize;
}
// Only the first 40 bytes are read, and the stream is closed before the bytes are parsed.
Byte[] header = new Byte[40];
stream.Read(header,0,40);
stream.Close();
stream.Dispose();
Byte[] chunkName = System.Text.Encoding . ASCII.GetBytes(ResourceStrings . DecryptResourceString(35546));
CCSize size;
// The four bytes at offset 28 are compared with the chunk name. On a match, each dimension is a
// big-endian pair of bytes; for example, byte 34 = 0x01 and byte 35 = 0x40 give a width of 320.
if (ResourceCache . MatchBytes(header,28,chunkName,4)) {
UInt32 width = header[35] + ((UInt32)header[34] << 8);
UInt32 height = header[39] + ((UInt32)header[38] << 8);
size = new CCSize(width,height);
imageSizeCache[path] = size;
return size;
}
// A second layout places the chunk name at offset 12, with width in bytes 18 and 19 and height in
// bytes 22 and 23, high byte first.
if (ResourceCache . MatchBytes(header,12,chunkName,4)) {
UInt32 width = header[19] + ((UInt32)header[18] << 8);
UInt32 height = header[23] + ((UInt32)header[22] << 8);
size = new CCSize(width,height);
imageSizeCache[path] = size;
return size;
}
// When neither offset matches, the size comes from loading the sprite and is not stored in
// imageSizeCache.
SpriteCache fallback = LoadResource(path);
return fallback.GetPixelSize();
}

private static Boolean MatchBytes(Byte[] data,Int32 offset,Byte[] pattern,Int32 length) {
// Compares length bytes of data, starting at offset, with pattern from its start. The 40-byte
// header keeps 28 + 4 and 12 + 4 within range.
for (Int32 index = 0; index < length; index ++) {
if (data[offset] != pattern[index]) {
return false;
}
offset ++;
}
return true;
}

public static SpriteCache LoadResource(String path) {
return SpriteCache . Create(path);
}

public Int64 GetTimestamp() {
return timestamp;
}

public void SetTimestamp(Int64 value) {
timestamp = value;
}

public String GetSceneName() {
return sceneName;
}

private void SetSceneName(String value) {
sceneName = value;
}

public Boolean GetIsLoaded() {
return isLoaded;
}

public Boolean IsLoaded() => GetIsLoaded();

/// <summary>
/// Edit mode is the isDirty flag that RegisterObject checks.
/// </summary>
public Boolean GetIsEditMode() {
return isDirty;
}

public Boolean GetIsTestMode() {
return isTestMode;
}

public TimeStamp GetCurrentScene() {
return currentScene;
}

public void SetCurrentScene(TimeStamp value) {
currentScene = value;
}

public Double GetOffsetX() {
return offsetX;
}

public void SetOffsetX(Double value) {
offsetX = value;
}

public Double GetOffsetY() {
return offsetY;
}

public void SetOffsetY(Double value) {
offsetY = value;
}

public Double GetScale() {
return scale;
}

public void SetScale(Double value) {
scale = value;
}

public static GameLayer GetCurrentHandler() {
return currentHandler;
}

public static void SetCurrentHandler(GameLayer value) {
currentHandler = value;
}

public static DHObject GetSelectedObject() {
return selectedObject;
}

public static void SetSelectedObject(DHObject value) {
selectedObject = value;
}

public static Dictionary<String, DHObject> GetNamedObjects() {
return namedObjects;
}

private static void SetNamedObjects(Dictionary<String, DHObject> value) {
namedObjects = value;
}

public static RoomLayer GetRenderer() {
return renderer;
}

public static void SetRenderer(RoomLayer value) {
renderer = value;
}

public static Boolean GetIsInitialized() {
return isInitialized;
}

public Boolean IsInitialized() => GetIsLoaded();

private static void SetIsInitialized(Boolean value) {
isInitialized = value;
}

public static Single GetGlobalVolume() {
return globalVolume;
}

public static void SetGlobalVolume(Single value) {
globalVolume = value;
}

public static Boolean GetIsMuted() {
return isMuted;
}

public static void SetIsMuted(Boolean value) {
isMuted = value;
}

public static Boolean GetIsRecording() {
return isRecording;
}

public static void SetIsRecording(Boolean value) {
isRecording = value;
}

public static Boolean GetIsPlaying() {
return isPlaying;
}

public static void SetIsPlaying(Boolean value) {
isPlaying = value;
}

public static Single GetMasterSpeed() {
return masterSpeed;
}

public static void SetMasterSpeed(Single value) {
masterSpeed = value;
}

public Single[] GetVertexData() {
return vertexData;
}

public void SetVertexData(Single[] value) {
vertexData = value;
}

public Int32 GetBufferCount() {
return bufferCount;
}

public void SetBufferCount(Int32 value) {
bufferCount = value;
}

public Int32 GetSampleRate() {
return sampleRate;
}

public void SetSampleRate(Int32 value) {
sampleRate = value;
}

public Single GetRotation() {
return rotation;
}

private void SetRotation(Single value) {
rotation = value;
}

public Int32 GetPriority() {
return priority;
}

private void SetPriority(Int32 value) {
priority = value;
}

public Single GetElapsedTime() {
return elapsedTime;
}

private void SetElapsedTime(Single value) {
elapsedTime = value;
}

public static Single GetGravity() {
return gravity;
}

public static void SetGravity(Single value) {
gravity = value;
}

public Int32 GetFrameCount() {
return frameCount;
}

public void SetFrameCount(Int32 value) {
frameCount = value;
}

public Boolean GetIsActive() {
return isActive;
}

private void SetIsActive(Boolean value) {
isActive = value;
}

public RingBuffer<Single> GetFloatSequence() {
return floatSequence;
}

private void SetFloatSequence(RingBuffer<Single> value) {
floatSequence = value;
}
}
}
