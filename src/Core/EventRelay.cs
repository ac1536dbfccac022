using BriroVia;

namespace Notifications
{
	/// <summary>
	/// Relays changes of the house to the other devices of a shared (multiplayer) session: the newer names for the
	/// older version's handler, MPCHandler, which does the relaying. The Android version has no such session:
	/// nothing is relayed, and this device never plays the part of a session's client.
	/// </summary>
	internal class EventRelay
	{
		private static readonly EventRelay sharedInstance = new EventRelay();

		public static EventRelay GetSharedInstance()
		{
			return sharedInstance;
		}

		/// <summary>Whether a session is connected.</summary>
		public bool IsActive
		{
			get { return MPCHandler.Singleton().Connected; }
		}

		/// <summary>Whether this device follows another's house (then it leaves setting up objects to that one).</summary>
		public bool CanHandle()
		{
			return MPCHandler.Singleton().IsRoomClient;
		}

		public static void NotifyObjectAdded(DHObject obj)
		{
			MPCHandler.ObjectAdded(obj);
		}

		public static void NotifyObjectRemoved(DHObject obj)
		{
			MPCHandler.ObjectDeleted(obj);
		}

		public static void NotifyEventStarted(ObjectView view)
		{
			MPCHandler.ViewChanged(view);
		}

		public static void NotifyViewChanged(ObjectView view)
		{
			MPCHandler.ViewChanged(view);
		}

		public static void NotifyMessage(string message)
		{
		}
	}
}
