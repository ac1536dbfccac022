/*
 * Gathers, behind one shared instance and a set of static entry points, the calls that report
 * object, view, room, sound, board, touch and animation changes or send keys and data. Every
 * method body here is empty, so each call returns at once with no effect and can be made in any
 * order. The role flags IsRoomClient, IsRoomServer and Connected always read false. The only state
 * is the shared instance and three settable properties.
 */
using Claunia.PropertyList;
using System;
using DHView = Nodes.UiView;
using DHRoom = Game.Rooms.Room2;
using DHBlackboard = Models.SketchLayer;
using FakeTouch = Input.Touch.TouchTracker;
using UIViewAnimationOption = AnimationOptions.EaseType;

namespace BriroVia;
internal class MPCHandler
{
    /// <summary>
    /// Created eagerly with the type, so Singleton never returns null and every caller gets this
    /// same instance.
    /// </summary>
    private static MPCHandler singleton = new();

    internal void DoViewChanges()
    {
    }

    internal static void EmitterStart(ParticleEmitter particleEmitter)
    {
    }

    internal static void EmitterStartAtParticleWithRateSoundParent(ParticleEmitter particleEmitter, CocosSharp.CCPoint point, Type particleClass, int max_particles, float rate, string sound, ObjectView parentObjectView)
    {
    }

    internal static void EmitterStop(ParticleEmitter particleEmitter)
    {
    }

    internal static void EndAnimBlock(double duration, double delay, UIViewAnimationOption options)
    {
    }

    internal static void FlushChanges()
    {
    }

    internal static void ObjectAdded(DHObject ob)
    {
    }

    internal static void ObjectChanged(DHObject @object, bool v)
    {
    }

    internal static void ObjectChanged(DHObject dHObject)
    {
    }

    internal static void ObjectDeleted(DHObject dHObject)
    {
    }

    internal static void RoomChanged(DHRoom room)
    {
    }

    internal static void SendData(NSDictionary d)
    {
    }

    internal static void SendKey(string v, NSArray nSArray)
    {
    }

    internal static void SendKey(string v, string nSArray)
    {
    }

    internal static void SendKey(string v, bool nSArray)
    {
    }

    internal static MPCHandler Singleton()
    {
        return singleton;
    }

    internal static void SoundChanged(string uuid)
    {
    }

    internal static void StartAnimBlock()
    {
    }

    internal void SendTouch(FakeTouch fakeTouch)
    {
    }

    internal void SendTouchWithUpdateData(FakeTouch fakeTouch, NSDictionary d)
    {
    }

    internal void SendUpdate()
    {
    }

    internal static void ViewAdded(DHView v, DHView dHView)
    {
    }

    internal static void ViewChanged(DHView dHView)
    {
    }

    internal static void ViewDeleted(DHView dHView)
    {
    }

    internal static void ViewUUIDChanged(string uuid, string value)
    {
    }

    internal void Start()
    {
    }

    internal void Stop()
    {
    }

    internal static void BoardChanged(DHBlackboard dHBlackboard)
    {
    }
    /// <summary>
    /// These are fixed values with no setter, so nothing can switch this instance into a client or
    /// server role.
    /// </summary>
    public bool IsRoomClient { get { return false; } }
    public bool IsRoomServer { get { return false; } }
    /// <summary>
    /// PeerRoom, PeerTouchStartOffset and ProcessingUpdate are plain auto-properties that only this
    /// assembly can set. No method here reads or writes them.
    /// </summary>
    public DHRoom PeerRoom { get; internal set; }
    public float PeerTouchStartOffset { get; internal set; }
    public bool ProcessingUpdate  { get; internal set; }
    /// <summary>
    /// Always false, whether or not Start or Stop has been called.
    /// </summary>
    public bool Connected { get  { return false; } }
}
