/*
 * Lets one game object hold, wear, drop and reset other objects, with a link in both directions.
 * The holder keeps each item in its holding or Wearing bag, and the item points back to its holder
 * through held_by. HoldOn, Wear, DropFrom and Takeoff move the item out of or back into a Room and
 * notify EventRelay, so listeners see the item leave or return. Reset rebuilds an object from its
 * start values and can re-attach it to an initial holder through HoldOn. Other members compute a
 * position up the holder chain, gather matching interaction records, work out a closed fraction
 * and track a time-based hunger value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CocosSharp;

using Box2D;
using Box2D.Dynamics;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

using ExtensionMethods;
using Game.Rooms;
using Interactive;
using Localization;
using Notifications;
using Randomness;


namespace BriroVia
{
	internal partial class DHObject : GameItems.ValueFactory
	{
		public void HoldOn(DHObject thing, string part)
		{
			if (thing == null)
				return;
			if (part == null)
				return;

			// An item that is already held is first dropped by its current holder, so it never
			// sits in two holders' bags at once.
			if (thing.IsHeld)
			{
				thing.held_by.Drop(thing);
			}

			if(holding == null)
				holding = new Dictionaries.PropertyBag();

			// An item from another room (or from no room) is brought into this room first, so the
			// RemoveObject call below takes it out of the right room's list.
			if (thing.Room != Room)
			{
				if (thing.Room == null)
					Room.AddObject(thing);
				else
					thing.Room.TransferHeld(thing, Room);
			}

			ResourceCache.ActivateObject(thing);
			Room.RemoveObject(thing);

			// A part listed in parts holds a single object and replaces whatever was there; any
			// other part holds an ObjectList of items.
			if (parts.ContainsKey(part))
			{
				holding.SetObjectForKey(thing, part);
			}
			else
			{
				// A slot whose current value is an Items.Bread is replaced by a new empty list
				// before the item is added.
				if (holding [part] is Items.Bread) {
					var list = new Collections2.ObjectList(Array.Empty<GameItems.ValueFactory>());
					holding.SetObjectForKey (list, part);
				}

				// An item already in the list is not added a second time; a message is logged
				// instead.
				if (!((Collections2.ObjectList)holding [part]).Contains (thing))
					((Collections2.ObjectList)holding [part]).Add (thing);
				else
					AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(40954));
			}

			thing.held_by = this;
			thing.Z = Depth;
			thing.Position_state = ResourceStrings.DecryptResourceString(26266);

			// When this flag is set, the position state depends on which part holds the item; two
			// of the parts lead to the same state.
			if (thing.BoolValue(ResourceStrings.DecryptResourceString(40974)))
			{
				if (part.IsEqualToString(ResourceStrings.DecryptResourceString(11382)))
				{
					thing.Position_state = ResourceStrings.DecryptResourceString(29516);
				}
				else if (part.IsEqualToString(ResourceStrings.DecryptResourceString(11362)))
				{
					thing.Position_state = ResourceStrings.DecryptResourceString(41016);
				}
				else if (part.IsEqualToString(ResourceStrings.DecryptResourceString(17670)))
				{
					thing.Position_state = ResourceStrings.DecryptResourceString(31714);
				}
				else if (part.IsEqualToString(ResourceStrings.DecryptResourceString(40260)))
				{
					thing.Position_state = ResourceStrings.DecryptResourceString(31714);
				}
				else if (part.IsEqualToString(ResourceStrings.DecryptResourceString(40328)))
				{
					thing.Position_state = ResourceStrings.DecryptResourceString(41038);
				}
			}

			thing.Updated ();
			// The velocity is zeroed so that the held item carries no leftover motion.
			thing.Vector_x = 0;
			thing.Vector_y = 0;
			EventRelay.NotifyObjectRemoved(thing);
		}

		public void Debug()
		{
			AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(41068) + values.ToString());
		}

		/// <summary>
		/// Walks up the held_by chain and returns true if holder appears at any level, so an item
		/// in a bag that a player holds counts as held by both. The starting object itself is never
		/// compared.
		/// </summary>
		public bool IsHeldBy(DHObject holder)
		{
			var current = this;
			while (current.IsHeld)
			{
				current = current.held_by;
				if (current == holder)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The layer comes from the item's wearable bag. Anything already worn in that layer is
		/// taken off and returned to the caller; the return value is null when the layer was empty.
		/// </summary>
		public DHObject Wear(DHObject thing)
		{
			StoreState();
			thing.Room.RemoveObject(thing);

			if (Wearing == null) {
				Wearing = new Dictionaries.PropertyBag();
			}

			var things = thing.values["wearable"] as Dictionaries.PropertyBag;
			var layer = things["layer"].ToString();
			var worn = Wearing[layer] as DHObject;
			if (worn != null) {
				Takeoff(worn);
			}

			if (thing.IsHeld) {
				thing.held_by.Drop(thing);
			}
			thing.Room.RemoveObject(thing);

			Wearing.SetObjectForKey(thing, layer);
			thing.held_by = this;

			EventRelay.NotifyObjectAdded(this);
			EventRelay.NotifyObjectRemoved(thing);

			return worn;
		}

		public bool IsHeld { get {
				return held_by != null;
			} }

		/// <summary>
		/// Same test as IsHeld.
		/// </summary>
		public bool Held { get {
				return held_by != null;
			} }

		public bool held => Held;

		/// <summary>
		/// Clears the item's layer in Wearing, breaks the link back to this object and puts the
		/// item into this object's Room.
		/// </summary>
		public void Takeoff(DHObject thing)
		{
			var things = thing.values["wearable"] as Dictionaries.PropertyBag;
			var layer = things["layer"].ToString();
			if (layer != null)
				Wearing.Remove (layer);
			thing.held_by = null;
			Room.AddObject(thing);
		}

		public void Drop(DHObject thing)
		{
			string part = WhereHolding(thing);

			DropFrom(thing, part);
		}

		/// <summary>
		/// Does nothing for an item that this object does not hold. A null part means the item is
		/// worn rather than held, so Takeoff removes it from Wearing.
		/// </summary>
		public void DropFrom(DHObject thing, string part)
		{
			if (thing == null || thing.held_by != this)
				return;

			if (part != null) {
				if (holding [part] is Collections2.ObjectList) {
					((Collections2.ObjectList)holding [part]).Remove (thing);
				} else {
					holding.SetValueForKey(null, part);
				}
			}
			else {
				thing.held_by.Takeoff(thing);
			}
			
			thing.held_by = null;
			thing.Position_state = "";

			Room.AddObject(thing);
			thing.Updated ();
			Updated ();
			EventRelay.NotifyObjectRemoved(thing);
		}

		public Room2 GetOriginalRoom()
		{
			var r = ResourceCache.GetRoom(originalRoomId);
			// Gives null when no room is registered under originalRoomId.
			return r ?? null;
		}

		/// <summary>
		/// Adds each holder's lower-left corner (its center minus half its size), so Center is read
		/// as relative to its holder. Example: an item centered at (10,5), held by a holder
		/// centered at (100,50) with size 40x20, gives (10+80, 5+40) = (90,45).
		/// </summary>
		public CCPoint GetCenterInRoom()
		{
			var rv = Center;

			for (var i = held_by; i != null; i = i.held_by)
			{
				rv.X += i.Center.X - i.Width/2.0f;
				rv.Y += i.Center.Y - i.Height/2.0f;
			}

			return rv;
		}

		/// <summary>
		/// The order matters here: the object is detached from its holder and its room before
		/// values are restored, and the room and holder links are rebuilt last.
		/// </summary>
		public void Reset()
		{
			if (IsHeld) {
				var r = held_by.WhereHolding(this);
				held_by.DropFrom(this, r);
			}
			Room.RemoveObject(this);

			values = startValues.MutableDeepCopy();

			if (BoolValue(ResourceStrings.DecryptResourceString(20752))) {
				AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(41086));
			}

			Center = originalCenter;

			moving = false;

			State = "";

			Position_state = "";

			Drop_position_state = "";

			if (StringValue(ResourceStrings.DecryptResourceString(40408)) != null) {
				Position_state = StringValue(ResourceStrings.DecryptResourceString(40408));
			}

			if (StringValue(ResourceStrings.DecryptResourceString(29394)) != null) {
				State = StringValue(ResourceStrings.DecryptResourceString(29394));
			}

			UpdateImage(CurrentImageFile());

			// The stored x and y give the lower-left corner; with x=100 and Width=40, the center X
			// is 120.
			Center = new CCPoint((float)NumberValue("x") + Width / 2.0f, (float)NumberValue("y") + Height / 2.0f);

			// A nonzero display_order fixes the depth; otherwise the depth follows the
			// bottom-center Y.
			if (NumberValue ("display_order") != 0) {
				Depth = (float)NumberValue ("display_order");
			} else {
				Depth = GetBottomCenterPoint ().Y;
			}

			// A stored value of zero is raised to 1.
			if (NumberValue(ResourceStrings.DecryptResourceString(8220)) == 0) {
				NumberValue(ResourceStrings.DecryptResourceString(8220), 1);
			}

			var r1 = GetOriginalRoom();
			if (r1 != null) {
				r1.AddObject(this);
			}

			// The dirty record is cleared because the values now match their start state.
			DirtyValuesSave.Clear();

			// Re-holding comes last so that HoldOn sees the finished state; Center is then set to
			// the stored held position.
			if (_initHeldByUid != null) {
				var holder = ResourceCache.GetRegisteredObject(_initHeldByUid) as DHObject;
				if (holder != null) {
					holder.HoldOn(this, _initHeldWhere);
					Center = _initHeldPos;
				}
			}
		}

		/// <summary>
		/// Collects matching records from both objects. A record's file path filters by type and
		/// its description filters by name; a match on either filter is enough, and a record with
		/// neither filter matches any object.
		/// </summary>
		public List<ProfileRecord> InteractsWithWhileMoving(DHObject theObject, bool isMoving)
		{
			var rv = new List<ProfileRecord>();

			// these are my interactions with other objects.
			foreach (var script in interactions)
			{
				ProfileRecord match = null;

				if (script.GetIsEnabled() && script.GetIsLocked() == isMoving && !script.GetIsSelected())
			    { 
			    	if (script.GetFilePath () != null || script.GetDescription () != null)
			        { 
			            if (script.GetFilePath() != null && theObject.IsType(script.GetFilePath()))
			            {
			                match = script;
						}
						if (script.GetDescription() != null && script.GetDescription().IsEqualToString(theObject.Name))
			            {
			                match = script;
			            }
			        }
			        else
			        {
						match = script;
			        }
					if (match != null)
					{
						rv.Add(match);
					}
				}
			}

			// these are their interactions with my type
			foreach (var script in theObject.Interactions)
			{
				ProfileRecord match = null;

				// The other object's records are checked against this object's type and name.
				if (!script.GetIsEnabled() && script.GetIsLocked() == isMoving && !script.GetIsSelected())
				{
					if (script.GetFilePath () != null || script.GetDescription () != null)
					{
						if (script.GetFilePath() != null && IsType(script.GetFilePath()))
						{
							match = script;
						}
						if (script.GetDescription() != null && script.GetDescription().IsEqualToString(Name))
						{
							match = script;
						}
					}
					else
					{
						match = script;
					}
					if (match != null)
					{
						rv.Add(match);
					}
				}

			}

			return rv;
		}

		/// <summary>
		/// Uses an edge position from a stored number, offset by 30 and clamped inside Rect, over
		/// the width minus 60. Example: with Rect from 0 to 200 and a stored value of 100, the
		/// second branch gives maxX 70 and returns (140-70)/140 = 0.5.
		/// </summary>
		public float GetPercentageClosed() {
			var width = Width - 60.0f;
			if (StringValue (ResourceStrings.DecryptResourceString(11062)).IsEqualToString (ResourceStrings.DecryptResourceString(13322))) {
				var minX = (float)NumberValue (ResourceStrings.DecryptResourceString(11192)) + 30.0f;
				if (minX > CGRect.GetMaxX (Rect)) {
					minX = CGRect.GetMaxX (Rect);
				}
				if (minX < CGRect.GetMinX (Rect) + 60.0f) {
					minX = CGRect.GetMinX (Rect) + 60.0f;
				}
				return (width - (CGRect.GetMaxX (Rect) - minX)) / width;
			}

			var maxX = (float)NumberValue (ResourceStrings.DecryptResourceString(11192)) - 30.0f;
			if (maxX < CGRect.GetMinX (Rect)) {
				maxX = CGRect.GetMinX (Rect);
			}
			if (maxX > CGRect.GetMaxX (Rect) - 60.0f) {
				maxX = CGRect.GetMaxX (Rect) - 60.0f;
			}
			return (width - (maxX - CGRect.GetMinX (Rect))) / width;
		}

		/// <summary>
		/// Stores the current computed hunger minus 30 and resets the timestamp, so elapsed time
		/// counts from now. Example: a stored 20 plus 50 seconds gives 70, and 40 is saved.
		/// </summary>
		public void UpdateHunger(DHObject food)
		{
			float hungerValue = GetHunger ();
			NumberValue ("hunger_time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ());
			hungerValue -= 30.0f;

			NumberValue ("hunger", hungerValue);
		}

		/// <summary>
		/// The stored value plus the seconds since hunger_time, capped at 100. There is no lower
		/// bound, so the result can be negative after UpdateHunger; for example, 95 plus 10 seconds
		/// gives 100.
		/// </summary>
		public float GetHunger ()
		{
			float seconds = (float)NumberValue ("hunger");
			var hungerValue = (float)((DateTimeOffset.UtcNow.ToUnixTimeMilliseconds () - NumberValue ("hunger_time")) / 1000.0);
			seconds += hungerValue;
			if (seconds > 100.0f) {
				seconds = 100.0f;
			}

			return seconds;
		}

		public void ChangeSound(string sound)
		{
			// Only a different sound is applied, and the field and the value bag are kept in step.
			if (!soundFile.IsEqualToString(sound))
			{
				soundFile = sound.Copy();
				StringValue("sound", sound);
			}
		}
	}
}
