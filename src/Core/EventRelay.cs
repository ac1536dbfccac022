using BriroVia;

namespace Notifications
{
	/// <summary>
	/// Relays changes of the house to the other devices of a shared (multiplayer) session, as MPCHandler did in
	/// the older version. The Android version has no such session: nothing is relayed, and this device never
	/// plays the part of a session's client.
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
			get { return false; }
		}

		/// <summary>Whether this device follows another's house (then it leaves setting up objects to that one).</summary>
		public bool CanHandle()
		{
			return false;
		}

		public static void NotifyObjectAdded(DHObject obj)
		{
		}

		public static void NotifyObjectRemoved(DHObject obj)
		{
		}

		public static void NotifyEventStarted(ObjectView view)
		{
		}

		public static void NotifyViewChanged(ObjectView view)
		{
		}

		public static void NotifyMessage(string message)
		{
		}
	}
}
