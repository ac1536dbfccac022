/*
 * Applies an incoming state dictionary to a scene object, copies it together with the objects it
 * holds, tears it down, and reads and writes its keyed values. Held objects form a tree through
 * held_by and holding, and Copy and Destroy walk that tree recursively. The string and bool
 * setters compare against the current value first, then call StoreState, write the value, raise
 * NotifyObjectAdded and record the key in DirtyValues, so a write that changes nothing sends no
 * event. Updated bumps a wrapping sync counter and passes the update up the chain of holders.
 */
using System;
using GameData;
using Collections2;
using Dictionaries;
using Drawing;
using Game.Rooms;
using GameItems;
using Localization;
using Models;
using Notifications;
using Timestamps;
using CocosSharp;

namespace BriroVia
{
	internal partial class DHObject : ValueFactory
	{
		public void UpdateWithDictionary(PropertyBag obDict)
		{
			// Starts from an empty last-state bag. Each field below is applied only when its key
			// is present, so an absent key leaves the current value as it was.
			LastStateDictionary = new PropertyBag();
			if (obDict[ResourceStrings.DecryptResourceString(40646)] != null)
			{
				Position_state = obDict[ResourceStrings.DecryptResourceString(40646)]?.ToString();
			}
			if (obDict[ResourceStrings.DecryptResourceString(40654)] != null)
			{
				Drop_position_state = obDict[ResourceStrings.DecryptResourceString(40654)]?.ToString();
			}
			if (obDict[ResourceStrings.DecryptResourceString(12602)] != null)
			{
				State = obDict[ResourceStrings.DecryptResourceString(12602)]?.ToString();
			}
			// Runs after the three state strings are set, so the image is picked from the new
			// state. UpdateImage resets width and height and shifts Center, and the position block
			// below then overwrites that Center.
			UpdateImage(CurrentImageFile());
			if (obDict[ResourceStrings.DecryptResourceString(13884)] != null)
			{
				// The position entry is a nested bag whose two float entries become the X and Y of
				// Center.
				PropertyBag position = (PropertyBag)obDict[ResourceStrings.DecryptResourceString(13884)];
				Center = new CCPoint(ExtensionMethods.MyExtensions.FloatValue(position[ResourceStrings.DecryptResourceString(5290)]), ExtensionMethods.MyExtensions.FloatValue(position[ResourceStrings.DecryptResourceString(5296)]));
			}
			if (obDict[ResourceStrings.DecryptResourceString(5174)] != null)
			{
				Z = ExtensionMethods.MyExtensions.FloatValue(obDict[ResourceStrings.DecryptResourceString(5174)]);
			}
			if (obDict[ResourceStrings.DecryptResourceString(40758)] != null)
			{
				moving = ExtensionMethods.MyExtensions.BoolValue(obDict[ResourceStrings.DecryptResourceString(40758)]);
			}
			if (obDict[ResourceStrings.DecryptResourceString(40766)] != null)
			{
				OverFetcher = ExtensionMethods.MyExtensions.BoolValue(obDict[ResourceStrings.DecryptResourceString(40766)]);
			}
			if (obDict[ResourceStrings.DecryptResourceString(40774)] != null)
			{
				Vector_x = ExtensionMethods.MyExtensions.FloatValue(obDict[ResourceStrings.DecryptResourceString(40774)]);
			}
			if (obDict[ResourceStrings.DecryptResourceString(40782)] != null)
			{
				Vector_y = ExtensionMethods.MyExtensions.FloatValue(obDict[ResourceStrings.DecryptResourceString(40782)]);
			}
			if (obDict[ResourceStrings.DecryptResourceString(40790)] != null)
			{
				ObjectSyncVal = ExtensionMethods.MyExtensions.IntValue(obDict[ResourceStrings.DecryptResourceString(40790)]);
			}
			// If parsing does not yield a PropertyBag, attributes is null and the size and removal
			// steps are skipped.
			PropertyBag attributes = ResourceCache.ParsePlist(obDict[ResourceStrings.DecryptResourceString(40802)]) as PropertyBag;
			if (attributes != null)
			{
				if (attributes[ResourceStrings.DecryptResourceString(5220)] != null)
				{
					width = ExtensionMethods.MyExtensions.FloatValue(attributes[ResourceStrings.DecryptResourceString(5220)]);
				}
				if (attributes[ResourceStrings.DecryptResourceString(5302)] != null)
				{
					height = ExtensionMethods.MyExtensions.FloatValue(attributes[ResourceStrings.DecryptResourceString(5302)]);
					// When the stored value under the width key reads as zero, Center is rebuilt
					// from the two coordinate keys also read for the position, plus half the size.
					// For example, 10 and 20 with a 40x60 size give (30, 50), which is also kept
					// as originalCenter.
					if ((float)NumberValue(ResourceStrings.DecryptResourceString(5220)) == 0f)
					{
						Center = new CCPoint((float)NumberValue(ResourceStrings.DecryptResourceString(5290)) + Width / 2f, (float)NumberValue(ResourceStrings.DecryptResourceString(5296)) + Height / 2f);
						originalCenter = Center;
					}
				}
			}
			ExtensionMethods.MyExtensions.AddEntriesFromDictionary(values, attributes);
			if (attributes != null)
			{
				// After the merge, any attribute whose value equals one particular marker string
				// is taken back out of values, so that marker deletes a key instead of storing it.
				foreach (string item in attributes.Keys)
				{
					string text = attributes[item]?.ToString();
					if (text != null && ExtensionMethods.MyExtensions.IsEqualToString(text, ResourceStrings.DecryptResourceString(3714)))
					{
						values.Remove(item);
					}
				}
			}
			if (obDict[ResourceStrings.DecryptResourceString(40818)] != null)
			{
				bool flag = ExtensionMethods.MyExtensions.BoolValue(obDict[ResourceStrings.DecryptResourceString(40818)]);
				// Open changes, and Room.Neighbor runs, only when the flag differs, so resending
				// the same value triggers nothing.
				if (flag != Open)
				{
					Open = flag;
					Room.Neighbor();
				}
			}
			ClearState();
		}

		public DHObject Copy()
		{
			return CopyWithChildren(children: true);
		}

		/// <summary>
		/// Builds the copy from startValues when they exist, otherwise from the current values. The
		/// copy is placed in the current room, or in the original room if this object has none.
		/// </summary>
		public DHObject CopyWithChildren(bool children)
		{
			Room2 room;
			if ((room = Room) == null)
			{
				room = GetOriginalRoom();
			}
			PropertyBag copiedValues;
			if (startValues == null)
			{
				copiedValues = ExtensionMethods.MyExtensions.Copy(values);
			}
			else
			{
				copiedValues = ExtensionMethods.MyExtensions.Copy(startValues);
			}
			// One key is always stripped from the copy, and a second one is stripped unless this
			// object is of a given type.
			copiedValues.Remove(ResourceStrings.DecryptResourceString(5226));
			if (copiedValues[ResourceStrings.DecryptResourceString(23470)] != null && !IsType(ResourceStrings.DecryptResourceString(28156)))
			{
				copiedValues.Remove(ResourceStrings.DecryptResourceString(23470));
			}
			DHObject dHObject = new DHObject(copiedValues, room);
			// A copy of a copy keeps the existing Copyofid instead of taking that copy's own Oid,
			// so every copy in a chain points to the same source.
			if (Copyofid > 0)
			{
				dHObject.Copyofid = Copyofid;
			}
			else
			{
				dHObject.Copyofid = Oid;
			}
			room.AddObject(dHObject);
			// With children, each spot gets a fresh empty list. Every held object is then copied
			// through Copy, which recurses into its own children, and is attached at the same
			// spot.
			if (children && holding != null)
			{
				foreach (string current in holding.Keys)
				{
					if (dHObject.holding == null)
					{
						dHObject.holding = new PropertyBag();
					}
					dHObject.Holding[current] = new ObjectList(Array.Empty<ValueFactory>());
					ObjectList heldList = (ObjectList)holding[current];
					foreach (ValueFactory entry in heldList)
					{
						DHObject land_object = ((DHObject)entry).Copy();
						dHObject.HoldOn(land_object, current);
					}
				}
			}
			dHObject.originalRoomId = originalRoomId;
			return dHObject;
		}

		public void Destroy()
		{
			_destroyed = true;
			// Held objects flagged by one bool are destroyed along with this object. The rest are
			// dropped from the spot where their holder keeps them.
			foreach (DHObject item in AllHeldObjects())
			{
				if (item.Bool(ResourceStrings.DecryptResourceString(5866)))
				{
					item.Destroy();
					continue;
				}
				string spot = item.held_by.WhereHolding(item);
				item.held_by.DropFrom(item, spot);
			}
			// This object is then detached from its own holder before it is removed from the room,
			// queued with the cache, and announced by its uuid.
			if (IsHeld)
			{
				string spot2 = held_by.WhereHolding(this);
				held_by.DropFrom(this, spot2);
			}
			Room.RemoveObject(this);
			ResourceCache.QueueObject(this);
			EventRelay.NotifyMessage(uuid);
		}

		public void Updated()
		{
			StoreState();
			// The counter wraps after 32765: 32764 becomes 32765, and the next call resets it to
			// 0. This keeps it within a 16-bit signed range.
			if (ObjectSyncVal < 32765)
			{
				int objectSyncVal = ObjectSyncVal;
				ObjectSyncVal = objectSyncVal + 1;
			}
			else
			{
				ObjectSyncVal = 0;
			}
			// A held object also calls Updated on its holder, which recurses up the chain. The
			// self-hold check stops an object that holds itself from recursing forever.
			if (IsHeld)
			{
				if (held_by == this)
				{
					EventRelay.NotifyObjectAdded(this);
					return;
				}
				held_by.Updated();
			}
			EventRelay.NotifyObjectAdded(this);
		}

		public DHObject GetHolderOfType(string type)
		{
			DHObject result;
			// Walks up the held_by links and returns the nearest holder of the given type, or null
			// if the chain has none. The object itself is never tested.
			for (result = held_by; result != null && !result.IsType(type); result = result.held_by)
			{
			}
			return result;
		}

		public void UpdateImage(string newImageFile)
		{
			if (newImageFile == null)
			{
				return;
			}
			// A null or unchanged file returns early, so no state is stored and no event is
			// raised.
			if (ExtensionMethods.MyExtensions.IsEqualToString(newImageFile, ImageFile))
			{
				return;
			}
			StoreState();
			float oldHeight = Height;
			imageFile = ExtensionMethods.MyExtensions.Copy(newImageFile);
			CCSize cCSize = ResourceCache.Size(imageFile);
			width = cCSize.Width;
			height = cCSize.Height;
			// A zero size from the cache is clamped to 1, so the object never ends up with zero
			// width or height.
			if (width == 0f)
			{
				width = 1f;
			}
			if (height == 0f)
			{
				height = 1f;
			}
			EventRelay.NotifyObjectAdded(this);
			// Shifting Y by half the height change keeps the edge at the larger Y fixed. For
			// example, going from height 100 to 60 moves the center up 20, so center plus half the
			// height stays at +50.
			Center = new CCPoint(Center.X, Center.Y + (oldHeight - Height) / 2f);
		}

		/// <summary>
		/// Returns null when the key is absent.
		/// </summary>
		public object TempObject(string key)
		{
			object result = null;
			tempvalues.TryGetValue(key, out result);
			return result;
		}

		/// <summary>
		/// A null value removes the key. Otherwise any existing entry is removed first and then
		/// replaced with the new one.
		/// </summary>
		public void TempObject(string key, object val)
		{
			if (val == null)
			{
				if (!tempvalues.ContainsKey(key))
				{
					return;
				}
				tempvalues.Remove(key);
			}
			else
			{
				if (tempvalues.ContainsKey(key))
				{
					tempvalues.Remove(key);
				}
				tempvalues.Add(key, val);
			}
		}

		public ValueFactory ObjectValue(string key)
		{
			return values.ObjectForKey(key);
		}

		public void ObjectValue(string key, object val)
		{
			if (val == null)
			{
				values.Remove(key);
			}
			else
			{
				ExtensionMethods.MyExtensions.SetObjectForKey(values, val, key);
			}
			// Only these value kinds raise an event, activate the object in the cache and mark the
			// key dirty. Other values are stored silently, and this setter never calls StoreState.
			if (val is StrokeData || val is TimeStamp || val is SketchLayer || val is ObjectList)
			{
				EventRelay.NotifyObjectAdded(this);
				ResourceCache.ActivateObject(this);
				DirtyValues.Add(key);
			}
		}

		public string String(string key)
		{
			return StringValue(key);
		}

		public string StringValue(string key)
		{
			return ExtensionMethods.MyExtensions.StringValue(values.ObjectForKey(key));
		}

		public void StringValue(string key, string val)
		{
			// Returns without any effect when the new text matches the stored value's text.
			if (ExtensionMethods.MyExtensions.IsEqualToString(val, values[key]?.ToString()))
			{
				return;
			}
			StoreState();
			if (val != null)
			{
				values.SetString(key, val);
			}
			else
			{
				values.Remove(key);
			}
			EventRelay.NotifyObjectAdded(this);
			DirtyValues.Add(key);
		}

		public bool Bool(string key)
		{
			return BoolValue(key);
		}

		public bool BoolValue(string key)
		{
			return ExtensionMethods.MyExtensions.BoolValue(values.ObjectForKey(key));
		}

		public void Bool(string key, bool val)
		{
			BoolValue(key, val);
		}

		public void BoolValue(string key, bool val)
		{
			if (val == BoolValue(key))
			{
				return;
			}
			StoreState();
			values.SetBool(key, val);
			// A write to one specific key is also mirrored into the surface field.
			if (ExtensionMethods.MyExtensions.IsEqualToString(key, ResourceStrings.DecryptResourceString(5700)))
			{
				surface = val;
			}
			EventRelay.NotifyObjectAdded(this);
			DirtyValues.Add(key);
		}

		public float Value(string key)
		{
			return ExtensionMethods.MyExtensions.FloatValue(values.ObjectForKey(key));
		}

		public int Int(string key)
		{
			return ExtensionMethods.MyExtensions.IntValue(values.ObjectForKey(key));
		}

		public float ValueValue(string key)
		{
			return ExtensionMethods.MyExtensions.FloatValue(values.ObjectForKey(key));
		}

		public double NumberValue(string key)
		{
			return ExtensionMethods.MyExtensions.DoubleValue(values.ObjectForKey(key));
		}

		/// <summary>
		/// Forwards to the double overload of NumberValue.
		/// </summary>
		public void ValueValue(string key, double val)
		{
			NumberValue(key, val);
		}
	}
}
