/*
 * Loads a room from a property bag and keeps its objects, visibility and landing surfaces.
 * LoadProperties reads size, scale and flags; the constructor then builds the objects and sets
 * copies of flagged ones aside in SavedObjects. Three lazily built caches are derived from
 * AllObjects: the visible objects, the stack surfaces and the basic surfaces. ResetCaches clears
 * them whenever objects are added or the layout changes, and both surface caches read Objects, so
 * visibility is always worked out first. FindLandingAt uses those surfaces to choose where a
 * dropped object rests. Plist and InitWithPlist write and read the room as a property bag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CocosSharp;
using BriroVia;
using GameItems;
using Collections2;
using Dictionaries;
using GeometryModels;
using Timestamps;
using Localization;
using Interactive;

namespace Game.Rooms
{
	/// <summary>
	/// Equality is by reference. The room's saved form comes from Plist, because the ValueFactory
	/// writer overrides at the end of the class output nothing.
	/// </summary>
	internal class Room2 : ValueFactory
	{
		/// <summary>
		/// Owning list of top-level objects. AddObject and RemoveObject keep it and each object's
		/// Room in step; held objects are reached through their holders, not through this list.
		/// </summary>
		protected List<DHObject> AllObjects;
		/// <summary>
		/// Cache built by the Objects getter; null means it must be rebuilt on next access.
		/// </summary>
		protected List<DHObject> VisibleObjects;
		/// <summary>
		/// Each pair is a landing rectangle and the object it belongs to, or null for a rectangle
		/// taken from ExtraRects.
		/// </summary>
		protected List<Tuple<RectObject, DHObject>> BasicSurfaces;
		protected List<Tuple<RectObject, DHObject>> StackSurfaces;
		/// <summary>
		/// Rectangles read from the properties with no owning object; both surface caches append
		/// them last.
		/// </summary>
		protected List<RectObject> ExtraRects;
		protected string Title;
		/// <summary>
		/// Copies of objects flagged by resource 5126 that were not held at construction. Plist
		/// writes them only when non-null.
		/// </summary>
		protected ObjectList SavedObjects;
		protected ResourceCache Environment;
		/// <summary>
		/// When true, Objects skips the door test and shows everything. Setting it does not clear
		/// VisibleObjects, so ResetCaches is needed before it takes effect.
		/// </summary>
		public bool AlwaysShowAll = false;
		/// <summary>
		/// Width and Height hold values already divided by the room's scale (see LoadProperties).
		/// </summary>
		protected float Width;
		protected float Height;
		private int ceiling;
		public int Speed;
		private int lightLevel;
		private int index;
		private int number;
		private string kind;
		private string onLeaveScript;
		private TimeStamp bounds;
		private int layer;
		private PropertyBag properties;
		private double scale;
		private bool dark;
		private bool locked;
		private bool outdoor;
		private bool collapsed;
		private bool looping;
		private bool sleeping;
		private bool frozen;
		private bool paused;

		public int GetCeiling()
		{
			return ceiling;
		}

		private void SetCeiling(int a)
		{
			ceiling = a;
		}

		/// <summary>
		/// Builds the visible list once and caches it. With no closed door, or with AlwaysShowAll,
		/// every object is visible. Otherwise an object is hidden when a probe strip under it meets
		/// a closed door's rect, and that door has a larger Z. Held objects, doors and type 5042
		/// objects are exempt, as are objects flagged 5058 or 5090. Each object's Hidden flag is
		/// rewritten as a side effect.
		/// </summary>
		public List<DHObject> Objects
		{
			get {
				if (VisibleObjects != null) return VisibleObjects;
			
				ObjectList doors = new ObjectList(Array.Empty<ValueFactory>());
				foreach (DHObject o in AllObjects)
				{
					if (o.door && !o.open) doors.Add(o);
				}
			
				if ((doors.Count == 0) || AlwaysShowAll)
				{
					VisibleObjects = new List<DHObject>(AllObjects);
					foreach (DHObject o in VisibleObjects) o.Hidden = false;
					return VisibleObjects;
				}
			
				VisibleObjects = new List<DHObject>();
				foreach (DHObject o in AllObjects)
				{
					bool visible = true;
					foreach (DHObject od in doors)
					{
						// The casts to object make this a reference comparison, so a door is never
						// tested against itself even if equality is overridden.
						if (!o.IsHeld && !o.door && ((object)o != (object)od) && (o.Z < od.Z) &&  !o.IsType(ResourceStrings.DecryptResourceString(5042)) && (o.BoolValue(ResourceStrings.DecryptResourceString(5058)) == false))
						{
							CGRect frame;
							// A surface probes a 1-unit strip along its top edge at full width.
							if (o.Surface)
							{
								frame = new CGRect(CGRect.GetMinX(o.Rect), CGRect.GetMinY(o.Rect), o.Width, 1f);
							}
							else
							{
								// Other objects probe a centered strip a quarter of their width
								// wide, at their bottom edge raised by numeric 5072. For example,
								// Rect x 100..180 (Width 80), MaxY 300 and 5072 = 10 give x 130, y
								// 290, width 20, height 1.
								frame = new CGRect(CGRect.GetMidX(o.Rect) - o.Width/8.0f, (float)(CGRect.GetMaxY(o.Rect) - o.NumberValue(ResourceStrings.DecryptResourceString(5072))), o.Width / 4f, 1f);
							}

							if (CGRect.IntersectsRect(od.Rect, frame) && o.Bool(ResourceStrings.DecryptResourceString(5090)) == false)
							{
								visible = false;
							}
						}
					}
					// Moving objects stay visible even when a door would hide them.
					if (visible || o.Moving)
					{
						VisibleObjects.Add(o);
						o.Hidden = false;
					}
					else
					{
						o.Hidden = true;
					}
				}
				return VisibleObjects;
			}
		}

		public List<RectObject> GetExtraRects()
		{
			return ExtraRects;
		}

		public ResourceCache GetEnvironment()
		{
			return Environment;
		}

		public int GetLightLevel()
		{
			return lightLevel;
		}

		private void SetLightLevel(int a)
		{
			lightLevel = a;
		}

		public int GetIndex()
		{
			return index;
		}

		private void SetIndex(int a)
		{
			index = a;
		}

		public int GetNumber()
		{
			return number;
		}

		// the room's z: how far the room sits off its row, and how far its floor is raised
		public float GetRoomZ() => GetNumber();

		/// <summary>
		/// Returns the same int as GetNumber, widened to float.
		/// </summary>
		public float GetTableSurfaceZ() => GetNumber();

		private void SetNumber(int a)
		{
			number = a;
		}

		public string GetKind()
		{
			return kind;
		}

		// the room's app (its kind), as the room navigation asks for it
		public string GetLinkedApp() => GetKind();

		/// <summary>
		/// Same value as GetKind and GetLinkedApp.
		/// </summary>
		public string GetRoomName() => GetKind();

		private void SetKind(string a)
		{
			kind = a;
		}

		public string GetOnLeaveScript()
		{
			return onLeaveScript;
		}

		private void SetOnLeaveScript(string a)
		{
			onLeaveScript = a;
		}

		public string GetTitle()
		{
			return Title;
		}

		public string GetName() => GetTitle();

		public float GetWidth()
		{
			return Width;
		}

		/// <summary>
		/// getWidth, ScreenWidth and GetRoomWidth all return the scaled Width field.
		/// </summary>
		public float getWidth() => GetWidth();

		public float ScreenWidth() => GetWidth();

		public float GetRoomWidth() => GetWidth();

		public float GetHeight()
		{
			return Height;
		}

		// the lowest depth in the room: its height
		public float GetHeightOrAnimationHeight() => GetHeight();

		// the room's height, from which the physics world's y-up coordinates are counted
		public float Infinity() => GetHeight();

		/// <summary>
		/// LoadProperties sets this to null; only SetBounds gives it a value.
		/// </summary>
		public TimeStamp GetBounds()
		{
			return bounds;
		}

		public void SetBounds(TimeStamp a)
		{
			bounds = a;
		}

		public int GetLayer()
		{
			return layer;
		}

		/// <summary>
		/// GetRoomLayer and GetRoomKind both return the layer field read from resource 5456.
		/// </summary>
		public int GetRoomLayer() => GetLayer();

		public int GetRoomKind() => GetLayer();

		private void SetLayer(int a)
		{
			layer = a;
		}

		public PropertyBag GetProperties()
		{
			return properties;
		}

		public PropertyBag Properties() => GetProperties();

		public PropertyBag GetRoomProperties() => GetProperties();

		private void SetProperties(PropertyBag a)
		{
			properties = a;
		}

		public double GetScale()
		{
			return scale;
		}

		private void SetScale(double a)
		{
			scale = a;
		}

		public bool GetDark()
		{
			return dark;
		}

		public void SetDark(bool a)
		{
			dark = a;
		}

		public bool GetLocked()
		{
			return locked;
		}

		public void SetLocked(bool a)
		{
			locked = a;
		}

		public bool GetOutdoor()
		{
			return outdoor;
		}

		public void SetOutdoor(bool a)
		{
			outdoor = a;
		}

		public bool GetCollapsed()
		{
			return collapsed;
		}

		/// <summary>
		/// Returns the collapsed flag.
		/// </summary>
		public bool GetClosed() => GetCollapsed();

		public void SetCollapsed(bool a)
		{
			collapsed = a;
		}

		public bool GetLooping()
		{
			return looping;
		}

		private void SetLooping(bool a)
		{
			looping = a;
		}

		public bool GetSleeping()
		{
			return sleeping;
		}

		private void SetSleeping(bool a)
		{
			sleeping = a;
		}

		public bool GetFrozen()
		{
			return frozen;
		}

		private void SetFrozen(bool a)
		{
			frozen = a;
		}

		public bool GetPaused()
		{
			return paused;
		}

		public void SetPaused(bool a)
		{
			paused = a;
		}

		public Room2()
		{
		}

		/// <summary>
		/// Properties must be set before LoadProperties reads them. Each object is built with this
		/// room and goes through AddObject, which resets the caches and raises a notification.
		/// initHeldObjects runs only after every object exists. The loops enumerate copies of
		/// AllObjects, because changing a List during foreach over it throws.
		/// </summary>
		public Room2(PropertyBag dict, ResourceCache environment)
		{
			SetProperties(dict);
			Environment = environment;
			LoadProperties();
			AllObjects = new List<DHObject>();
			// The objects entry (resource 5108) must exist as an ObjectList; a missing entry casts
			// to null and the foreach throws.
			foreach (PropertyBag objectDict in (ObjectList)dict.ObjectForKey(ResourceStrings.DecryptResourceString(5108)))
			{
				AddObject(new DHObject(objectDict, this));
			}
			foreach (DHObject o in new List<DHObject>(GetAllObjects()))
			{
				o.initHeldObjects();
			}
			SavedObjects = new ObjectList(Array.Empty<ValueFactory>());
			foreach (DHObject o in new List<DHObject>(GetAllObjects()))
			{
				// Only unheld objects with flag 5126 are copied into SavedObjects.
				if (!o.BoolValue(ResourceStrings.DecryptResourceString(5126)) || o.IsHeld)
				{
					continue;
				}
				DHObject copy = o.Copy();
				SavedObjects.Add(copy);
				copy.Room.RemoveObject(copy);
			}
			// The caches are cleared once more, so the first query rebuilds them from the final
			// object set.
			VisibleObjects = null;
			StackSurfaces = null;
			BasicSurfaces = null;
		}

		/// <summary>
		/// Scale example: width 2048 and scale base 384 give scale 768/384 = 2, so Width becomes
		/// 1024 and Height 384. A zero scale base falls back to Height, giving scale 1 and
		/// unchanged sizes. The kind, on-leave script and title entries must be non-null, because
		/// ToString is called on them.
		/// </summary>
		private void LoadProperties()
		{
			PropertyBag dict = GetProperties();
			AlwaysShowAll = false;
			SetBounds(null);
			// Uses the same key, resource 5138, that is later compared with the room's kind.
			ItemPosition position = ReadItemPosition(ResourceStrings.DecryptResourceString(5138));
			SetLightLevel(position.LightLevel);
			SetIndex(position.Index);
			SetNumber(ExtensionMethods.MyExtensions.IntValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5174))));
			SetKind(GetProperties().ObjectForKey(ResourceStrings.DecryptResourceString(5180)).ToString());
			SetOnLeaveScript(GetProperties().ObjectForKey(ResourceStrings.DecryptResourceString(5190)).ToString());
			Title = dict.ObjectForKey(ResourceStrings.DecryptResourceString(5206)).ToString();
			Width = ExtensionMethods.MyExtensions.FloatValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5220)));
			Speed = ExtensionMethods.MyExtensions.IntValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5226)));
			// A width of 0 falls back to 1024 before scaling.
			if (GetWidth() == 0f)
			{
				Width = 1024f;
			}
			Height = 768f;
			double scaleBase = ExtensionMethods.MyExtensions.FloatValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5234)));
			if (scaleBase == 0d)
			{
				scaleBase = GetHeight();
			}
			SetScale(GetHeight() / scaleBase);
			Width = (float)(GetWidth() / GetScale());
			Height = (float)(GetHeight() / GetScale());
			ExtraRects = new List<RectObject>();
			foreach (PropertyBag rectDict in (ObjectList)dict.ObjectForKey(ResourceStrings.DecryptResourceString(5264)))
			{
				CGRect frame = CGRect.Make(
					ExtensionMethods.MyExtensions.FloatValue(rectDict.ObjectForKey(ResourceStrings.DecryptResourceString(5290))),
					ExtensionMethods.MyExtensions.FloatValue(rectDict.ObjectForKey(ResourceStrings.DecryptResourceString(5296))),
					ExtensionMethods.MyExtensions.FloatValue(rectDict.ObjectForKey(ResourceStrings.DecryptResourceString(5220))),
					ExtensionMethods.MyExtensions.FloatValue(rectDict.ObjectForKey(ResourceStrings.DecryptResourceString(5302))));
				ExtraRects.Add(new RectObject(frame));
			}
			SetCollapsed(ExtensionMethods.MyExtensions.BoolValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5308))));
			SetLocked(ExtensionMethods.MyExtensions.BoolValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5326))));
			SetDark(ExtensionMethods.MyExtensions.BoolValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5348))));
			SetOutdoor(ExtensionMethods.MyExtensions.BoolValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5370))));
			SetFrozen(ExtensionMethods.MyExtensions.BoolValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5394))));
			SetPaused(ExtensionMethods.MyExtensions.BoolValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5420))));
			SetLayer(ExtensionMethods.MyExtensions.IntValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5456))));
			SetCeiling(ExtensionMethods.MyExtensions.IntValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5482))));
			// GetWidth is already scaled here. The 750 default applies only when flag 5512 is set
			// and no ceiling was given.
			if (ExtensionMethods.MyExtensions.BoolValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5512))) && GetWidth() <= 1024f && GetCeiling() == 0)
			{
				SetCeiling(750);
			}
			// For kinds 5138 or 5530, frozen is replaced by the negation of flag 5512, overriding
			// the value read from 5394.
			if (GetKind() != null && (GetKind().Equals(ResourceStrings.DecryptResourceString(5138)) || GetKind().Equals(ResourceStrings.DecryptResourceString(5530))))
			{
				SetFrozen(!ExtensionMethods.MyExtensions.BoolValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5512))));
			}
			SetLooping(ExtensionMethods.MyExtensions.BoolValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5570))));
			SetSleeping(ExtensionMethods.MyExtensions.BoolValue(dict.ObjectForKey(ResourceStrings.DecryptResourceString(5586))));
		}

		/// <summary>
		/// Reads light level and index from a nested bag under key, deep-copying it first. If that
		/// entry is missing or is not a PropertyBag, it reads the same two keys from the room's
		/// top-level properties instead.
		/// </summary>
		public ItemPosition ReadItemPosition(string key)
		{
			ItemPosition position = default(ItemPosition);
			PropertyBag entry = GetProperties().ObjectForKey(key)?.DeepCopy() as PropertyBag;
			if (entry != null)
			{
				position.LightLevel = ExtensionMethods.MyExtensions.IntValue(entry.ObjectForKey(ResourceStrings.DecryptResourceString(5606)));
				position.Index = ExtensionMethods.MyExtensions.IntValue(entry.ObjectForKey(ResourceStrings.DecryptResourceString(5632)));
			}
			else
			{
				position.LightLevel = ExtensionMethods.MyExtensions.IntValue(GetProperties().ObjectForKey(ResourceStrings.DecryptResourceString(5606)));
				position.Index = ExtensionMethods.MyExtensions.IntValue(GetProperties().ObjectForKey(ResourceStrings.DecryptResourceString(5632)));
			}
			return position;
		}

		/// <summary>
		/// Deep-copies every property except the objects entry (5108) under key 5662. It lists all
		/// of AllObjects, not just the visible subset, and adds SavedObjects by reference when
		/// present. InitWithPlist reads the same three keys.
		/// </summary>
		public PropertyBag Plist()
		{
			PropertyBag copied = new PropertyBag();
			foreach (string key in GetProperties().Keys)
			{
				if (!ExtensionMethods.MyExtensions.IsEqualToString(key, ResourceStrings.DecryptResourceString(5108)))
				{
					ExtensionMethods.MyExtensions.SetObjectForKey(copied, GetProperties().ObjectForKey(key).DeepCopy(), key);
				}
			}
			PropertyBag plist = new PropertyBag();
			plist[ResourceStrings.DecryptResourceString(5662)] = copied;
			plist[ResourceStrings.DecryptResourceString(5108)] = new ObjectList(AllObjects.ToArray());
			if (SavedObjects != null)
			{
				plist[ResourceStrings.DecryptResourceString(5674)] = SavedObjects;
			}
			return plist;
		}

		/// <summary>
		/// Searches Objects, so objects hidden behind closed doors are not found, and the
		/// visibility cache may be built as a side effect. Returns the first non-destroyed match by
		/// string equality.
		/// </summary>
		public DHObject FindObjectByName(string name)
		{
			foreach (DHObject o in Objects)
			{
				if (o.Name == name && !o.Destroyed) return o;
			}
			return null;
		}

		/// <summary>
		/// This alias and the two after it forward to FindObjectByName; the seven list aliases
		/// below forward to ObjectsNamed.
		/// </summary>
		public DHObject FindObject(string name) => FindObjectByName(name);

		public DHObject GetObject(string name) => FindObjectByName(name);

		public DHObject GetFoundObject(string name) => FindObjectByName(name);

		public List<DHObject> GetObjectsOfName(string name) => ObjectsNamed(name);

		public List<DHObject> FindObjects(string name) => ObjectsNamed(name);

		public List<DHObject> GetAllObjectsByName(string name) => ObjectsNamed(name);

		public List<DHObject> GetObjectsNamed(string name) => ObjectsNamed(name);

		public List<DHObject> ObjectsByName(string name) => ObjectsNamed(name);

		public List<DHObject> OfObjectName(string name) => ObjectsNamed(name);

		public List<DHObject> FindObjectsNamed(string name) => ObjectsNamed(name);

		/// <summary>
		/// Besides visible objects, it matches objects returned by GetObjectsOn(5700) for each
		/// visible object, even if those are not in Objects. That call must yield an ObjectList for
		/// the inner foreach to run.
		/// </summary>
		public List<DHObject> ObjectsNamed(string name)
		{
			List<DHObject> ret = new List<DHObject>();
			foreach (DHObject o in Objects)
			{
				if (ExtensionMethods.MyExtensions.IsEqualToString(o.Name, name) && !o.Destroyed) ret.Add(o);
				
				foreach(DHObject ob in o.GetObjectsOn(ResourceStrings.DecryptResourceString(5700)) as ObjectList)
				{
					if (ExtensionMethods.MyExtensions.IsEqualToString(ob.Name, name) && !ob.Destroyed) ret.Add(ob);
				}
			}
			return ret;
		}

		public List<DHObject> ObjectsOfType(string name) => FindObjectsByType(name);

		public List<DHObject> GetObjectsByType(string name) => FindObjectsByType(name);

		public List<DHObject> ObjectsWithType(string name) => FindObjectsByType(name);

		public List<DHObject> ObjectsWithTag(string name) => FindObjectsByType(name);

		public List<DHObject> Group(string name) => FindObjectsByType(name);

		/// <summary>
		/// Like ObjectsNamed, but it matches by type and descends into each visible object's
		/// AllHeldObjects.
		/// </summary>
		public List<DHObject> FindObjectsByType(string name)
		{
			List<DHObject> ret = new List<DHObject>();
			foreach (DHObject o in Objects)
			{
				if (o.IsType(name) && !o.Destroyed) ret.Add(o);
				
				foreach(DHObject ob in o.AllHeldObjects())
				{
					if (ob.IsType(name) && !ob.Destroyed) ret.Add(ob);
				}
			}
			return ret;
		}

		/// <summary>
		/// Only visible top-level objects are matched; held objects are not searched.
		/// </summary>
		public List<DHObject> FindTopLevelObjectsOfType(string name)
		{
			List<DHObject> ret = new List<DHObject>();
			foreach (DHObject o in Objects)
			{
				if (o.IsType(name) && !o.Destroyed) ret.Add(o);
			}
			return ret;
		}

		public void MoveObject(DHObject ob, Room2 r) => TransferHeld(ob, r);

		public void MoveObjectTo(DHObject ob, Room2 r) => TransferHeld(ob, r);

		/// <summary>
		/// After the move, every held object that was moving is stopped and held again under the
		/// same key, so it stays attached in the new room.
		/// </summary>
		public void TransferHeld (DHObject ob, Room2 r)
		{
			RemoveObject(ob);
			r.AddObject(ob);
			if (ob.Holding != null)
			{
				foreach (string key in ob.Holding.Keys)
				{
					object held = ob.Holding[key];
					if (held is DHObject && ((DHObject)held).Moving)
					{
						DHObject o = (DHObject)held;
						o.StopMoving();
						ob.HoldOn(o, key);
					}
				}
			}
		}

		/// <summary>
		/// Removing a door clears all caches, because visibility depends on doors. Otherwise the
		/// object's entries are removed from the existing caches in place, without a rebuild.
		/// </summary>
		public void RemoveObject(DHObject o)
		{
			// Remove the object from the room.
			AllObjects.Remove(o);
			
			// Release the caches.
			if (o.door) ResetCaches();
			if (VisibleObjects != null) VisibleObjects.Remove(o);
			for (int i = 0; i < (StackSurfaces?.Count ?? 0); i++)
			{
				Tuple<RectObject, DHObject> ca = StackSurfaces[i];
				if ((object)ca.Item2 == (object)o)
				{
					StackSurfaces.Remove(ca);
				}
			}
			for (int i = 0; i < (BasicSurfaces?.Count ?? 0); i++)
			{
				Tuple<RectObject, DHObject> ca = BasicSurfaces[i];
				if ((object)ca.Item2 == (object)o)
				{
					BasicSurfaces.Remove(ca);
				}
			}
		}
		
		public void Add(DHObject o) => AddObject(o);

		public void AddRoomObject(DHObject o) => AddObject(o);

		/// <summary>
		/// A null object is ignored. A held object is first dropped by its holder and removed from
		/// its previous room. Its held and worn objects take on this room as well, although only
		/// the object itself joins AllObjects.
		/// </summary>
		public void AddObject(DHObject o)
		{
			if (o == null) return;
			if (o.IsHeld) o.held_by.Drop(o);
			Room2 previous = o.Room;
			if (previous != null) previous.RemoveObject(o);
			AllObjects.Add(o);

			o.Room = this;
			foreach (DHObject held in o.AllHeldObjects())
			{
				held.Room = this;
			}
			foreach (DHObject worn in o.AllWornObjects())
			{
				worn.Room = this;
			}
			ResetCaches();
			Notifications.EventRelay.NotifyObjectAdded(o);
		}

		/// <summary>
		/// The next access to Objects, GetStackSurfaces or GetBasicSurfaces rebuilds from
		/// AllObjects.
		/// </summary>
		public void ResetCaches()
		{
			VisibleObjects = null;
			StackSurfaces = null;
			BasicSurfaces = null;
		}

		// a door opened or closed, or a surface moved: what is visible and where things land is worked out again
		public void Refresh() => ResetCaches();

		public void Neighbor() => ResetCaches();

		public void AllObjectsChanged() => ResetCaches();

		public List<DHObject> GetAllObjects()
		{
			return AllObjects;
		}

		public Tuple<CCPoint, DHObject> FindLanding(DHObject o, CCPoint from)
		{
			return FindLandingAt(o, from, 0f);
		}

		/// <summary>
		/// Same as FindLandingAt; FindLanding passes a minY of 0.
		/// </summary>
		public Tuple<CCPoint, DHObject> AttemptMove(DHObject o, CCPoint from, float minY) => FindLandingAt(o, from, minY);

		/// <summary>
		/// Three passes over the surfaces. First, an owned surface spanning from.X that passes the
		/// height, limit, type and interaction checks returns at once if its top is at or above
		/// from.Y; otherwise it is set aside. Second, a set-aside rect that contains from.Y returns
		/// from.Y with no owner. Third, the set-aside rect whose MinY is the smallest value greater
		/// than from.Y is chosen. Example: an ownerless rect x 0..200, y 300, h 20 with from (100,
		/// 50) and minY 0 yields (100, 300).
		/// </summary>
		public Tuple<CCPoint, DHObject> FindLandingAt(DHObject o, CCPoint from, float minY)
		{
			bool isCook = o.IsType(ResourceStrings.DecryptResourceString(5718));

			List<Tuple<RectObject, DHObject>> caches;
			// Stackable objects use the stack surfaces, others the basic ones. Cache order decides
			// which surface wins the first pass.
			if (o.Stackable)
			{
				caches = GetStackSurfaces();
			}
			else
			{
				caches = GetBasicSurfaces();
			}
			
			List<Tuple<RectObject, DHObject>> intersections = new List<Tuple<RectObject, DHObject>>();
			foreach (Tuple<RectObject, DHObject> ca in caches)
			{
				CGRect frame = ca.Item1.GetRect();
				DHObject cob = ca.Item2;
				float x = frame.origin.X;
				float y = frame.origin.Y;
				float minYs = 0;
				if (cob != null)
				{
					minYs = (float)cob.Z;
				}
				// A surface's level is its owner's Z, or the rect's y when Z is 0.
				if (minYs == 0)
				{
					minYs = y;
				}
				if (cob !=	null && (object)cob != (object)o &&
				    x <= from.X && x + frame.size.Width >= from.X && minYs >= minY && y + frame.size.Height >= from.Y &&
				    ((int)cob.NumberValue(ResourceStrings.DecryptResourceString(5728)) == 0 || o.Height <= (int)cob.NumberValue(ResourceStrings.DecryptResourceString(5728))) &&
				    (!isCook || o.Z >= 2000f || y >= from.Y))
				{
					bool condition = false;
					bool hasMatchingInteraction = false;
					foreach (ProfileRecord i in cob.Interactions)
					{
						if (!i.GetIsSelected()) continue;
						
						// The selected interaction's identifier plus suffix 5752, with its first
						// letter upper-cased, must name a public static bool method on
						// Interactions taking (object, surface). An empty identifier makes
						// Substring throw.
						string method = i.GetIdentifier() + ResourceStrings.DecryptResourceString(5752);
						System.Reflection.MethodInfo m = typeof(Interactions).GetMethod(method.Substring(0, 1).ToUpper() + method.Substring(1));
						if (m == null) continue;
			
						hasMatchingInteraction = true;
						condition = condition || (bool)m.Invoke(null, new object[] {o, cob});
					}
					// If any matching method exists and none returned true, the surface is
					// skipped.
					if (hasMatchingInteraction && !condition) continue;
					
					if (y <= from.Y)
					{
						// Flag 5058 keeps the object's own y, raised to minY if it is lower; other
						// surfaces snap it to the surface's y.
						if (cob.BoolValue(ResourceStrings.DecryptResourceString(5058)))
						{
							if (from.Y < minY)
							{
								from = new CCPoint(from.X, minY);
							}
							return new Tuple<CCPoint, DHObject>(from, cob);
						}
						else
						{
							return new Tuple<CCPoint, DHObject>(new CCPoint(from.X, y), cob);
						}
					}
					else
					{
						intersections.Add(ca);
					}
				}
				else if (cob == null && x <= from.X && x + frame.size.Width >= from.X && y + frame.size.Height >= minY)
				{
					intersections.Add(ca);
				}
			}
			
			foreach (Tuple<RectObject, DHObject> cac in intersections)
			{
				CGRect frame = cac.Item1.GetRect();
			
				if (CGRect.GetMinY(frame) <= from.Y && CGRect.GetMaxY(frame) >= from.Y && CGRect.GetMaxY(frame) >= minY)
				{
					if (from.Y < minY)
					{
						from = new CCPoint(from.X, minY);
					}
					return new Tuple<CCPoint, DHObject>(from, null);
				}
			}
			
			// -1 marks that no candidate has been found yet.
			float lowest = -1;
			DHObject lowestO = null;
			foreach (Tuple<RectObject, DHObject> ci in intersections)
			{
				CGRect frame = ci.Item1.GetRect();
			
				if (lowest < 0 || CGRect.GetMinY(frame) < lowest)
				{
					if (CGRect.GetMinY(frame) > from.Y)
					{
						lowest = CGRect.GetMinY(frame);
						lowestO = ci.Item2;
					}
				}
			}
			
			// The result is raised to minY when the rect has no owner or its owner has flag 5058.
			// Other owners keep their own MinY.
			if (lowest > -1)
			{
				if (lowestO == null && minY > lowest)
				{
					lowest = minY;
				}
				else if (minY > lowest && lowestO != null && lowestO.BoolValue(ResourceStrings.DecryptResourceString(5058)))
    			{
    				lowest = minY;
    			}
				return new Tuple<CCPoint, DHObject>(new CCPoint(from.X, lowest), lowestO);
			}
			// With no surface found, the object rests at Height - 18 with no owner.
			return new Tuple<CCPoint, DHObject>(new CCPoint(from.X, GetHeight() - 18f), null);
		}

		/// <summary>
		/// Surfaces flagged 5766 come first. Unflagged surfaces follow, shifted in y by numeric
		/// 5818. Rect height defaults to 20, grows to the object's height if larger, and is
		/// overridden by a positive 5788. Example: Center (100, 200), size 40x10, 5818 = 5 gives x
		/// 80, y 200, height 20.
		/// </summary>
		public List<Tuple<RectObject, DHObject>> GetStackSurfaces()
		{
			if (StackSurfaces != null) return StackSurfaces;

			List<Tuple<RectObject, DHObject>> cache = new List<Tuple<RectObject, DHObject>>();
			foreach (DHObject o in Objects)
			{
				if (o.Surface && o.BoolValue(ResourceStrings.DecryptResourceString(5766)))
				{
					float x = (float)(o.Center.X - o.Width/2.0f);
					float y = (float)(o.Center.Y - o.Height/2.0f);
					float height = 20; // Default surface height, passable
					if (o.Height > height) height = (float)o.Height; // If the height is great than that, then the surface is only as high as the object
					if (o.NumberValue(ResourceStrings.DecryptResourceString(5788)) > 0) height = (float)o.NumberValue(ResourceStrings.DecryptResourceString(5788));
					CGRect frame = CGRect.Make(x, y, (float)o.Width, height);
					cache.Add(new Tuple<RectObject, DHObject>(new RectObject(frame), o));
				}
			}
			foreach (DHObject o in Objects)
			{
				if (o.Surface && o.BoolValue(ResourceStrings.DecryptResourceString(5766)) == false)
				{
					float h = (float)o.NumberValue(ResourceStrings.DecryptResourceString(5818));
					float x = (float)(o.Center.X - o.Width/2.0f);
					float y = (float)(o.Center.Y - o.Height/2.0f) + h;
					float height = 20; // Default surface height, passable
					if (o.Height > height) height = (float)o.Height; // If the height is great than that, then the surface is only as high as the object
					if (o.NumberValue(ResourceStrings.DecryptResourceString(5788)) > 0) height = (float)o.NumberValue(ResourceStrings.DecryptResourceString(5788));
					CGRect frame = CGRect.Make(x, y, (float)o.Width, height);
					cache.Add(new Tuple<RectObject, DHObject>(new RectObject(frame), o));
				}
				else if (o.Holding != null && o.Holding.Count > 0)
				{
					foreach (string key in o.Holding.Keys)
					{
						object oder = o.Holding.ObjectForKey(key);
						if (oder is DHObject)
						{
							DHObject od = (DHObject)oder;
							if (od.Surface && od.BoolValue(ResourceStrings.DecryptResourceString(5766)) == false)
							{
								float x = (float)(od.Center.X - od.Width/2.0f) + o.Center.X - o.Width/2.0f;
								float y = (float)(od.Center.Y - od.Height/2.0f) + o.Center.Y - o.Height/2.0f;
								float height = 20; // Default surface height, passable
								if (od.Height > height) height = (float)od.Height; // If the height is great than that, then the surface is only as high as the object
								if (od.NumberValue(ResourceStrings.DecryptResourceString(5788)) > 0) height = (float)od.NumberValue(ResourceStrings.DecryptResourceString(5788));
								CGRect frame = CGRect.Make(x, y, (float)od.Width, height);
								cache.Add(new Tuple<RectObject, DHObject>(new RectObject(frame), od));
							}
						}
					}
				}
			}
			// Extra rects go last, with no owner, so owned surfaces take priority in
			// FindLandingAt.
			for (int i = 0; i < ExtraRects.Count; i++)
			{
				CGRect frame = ExtraRects[i].GetRect();
				cache.Add(new Tuple<RectObject, DHObject>(new RectObject(frame), null));
			}
			StackSurfaces = cache;
			return cache;
		}

		// an object moved: its surface rect is worked out again
		public void UpdateObject(DHObject o) => UpdateHeldRect(o);

		public void RecalculateSurfaces(DHObject o) => UpdateHeldRect(o);

		public void DropOnRoomboard(DHObject o) => UpdateHeldRect(o);

		public void ObjectMoved(DHObject o) => UpdateHeldRect(o);

		/// <summary>
		/// Recomputes the first stack entry for o, keeping its height. A held object is offset by
		/// its holder's top-left corner, and the 5818 shift is then not applied. If the cache is
		/// null or lacks o, nothing changes; BasicSurfaces is not updated.
		/// </summary>
		public void UpdateHeldRect(DHObject o)
		{
			for (int i = 0; i < (StackSurfaces?.Count ?? 0); i++)
			{
				Tuple<RectObject, DHObject> ca = StackSurfaces[i];
				if ((object)ca.Item2 == (object)o)
				{
					CGRect rect = ca.Item1.GetRect();
					float h = (float)o.NumberValue(ResourceStrings.DecryptResourceString(5818));
					float x = (float)(o.Center.X - o.Width/2.0f);
					float y;
					if (o.IsHeld == false)
					{
						y = (float)(o.Center.Y - o.Height/2.0f) + h;
					}
					else
					{
						x = (float)(o.Center.X - o.Width/2.0f) + o.held_by.Center.X - o.held_by.Width/2.0f;
						y = (float)(o.Center.Y - o.Height/2.0f) + o.held_by.Center.Y - o.held_by.Height/2.0f;
					}
					CGRect frame = CGRect.Make(x, y, (float)o.Width, rect.size.Height);
					StackSurfaces[i] = new Tuple<RectObject, DHObject>(new RectObject(frame), o);
					break;
				}
			}
		}

		/// <summary>
		/// Includes every object flagged 5766, whether or not it is a surface. The rect is 1 unit
		/// tall unless flag 5058 or 5850 gives it the object's full height.
		/// </summary>
		public List<Tuple<RectObject, DHObject>> GetBasicSurfaces()
		{
			if (BasicSurfaces != null) return BasicSurfaces;

			List<Tuple<RectObject, DHObject>> cache = new List<Tuple<RectObject, DHObject>>();
			foreach (DHObject o in Objects)
			{
				if (o.BoolValue(ResourceStrings.DecryptResourceString(5766)) == true)
				{
					float x = (float)(o.Center.X - o.Width / 2.0f);
					float y = (float)(o.Center.Y - o.Height / 2.0f);
					float ch = 1;
					if (o.BoolValue(ResourceStrings.DecryptResourceString(5058)) || o.BoolValue(ResourceStrings.DecryptResourceString(5850)))
					{
						ch = o.Height;
					}
					CGRect frame = CGRect.Make(x, y, (float)o.Width, ch);
					cache.Add(new Tuple<RectObject, DHObject>(new RectObject(frame), o));
				}
			}
			for (int i = 0; i < ExtraRects.Count; i++)
			{
				CGRect frame = ExtraRects[i].GetRect();
				cache.Add(new Tuple<RectObject, DHObject>(new RectObject(frame), null));
			}
			BasicSurfaces = cache;
			return cache;
		}

		/// <summary>
		/// For each flagged (5126) object from this room, including objects on others via 5700, it
		/// handles the held objects. Those flagged 5866 are destroyed. The rest are dropped: items
		/// away from their original room get absolute positions, and the others are reset and
		/// re-initialized. The holder is then destroyed.
		/// </summary>
		public void RefreshHeldObjects()
		{
			List<DHObject> objectArrayCopy = new List<DHObject>(GetAllObjects());
			
			foreach (DHObject d in GetAllObjects())
			{
				ObjectList objectsOn = d.GetObjectsOn(ResourceStrings.DecryptResourceString(5700)) as ObjectList;
				foreach (DHObject on in objectsOn)
				{
					objectArrayCopy.Add(on);
				}
			}
			
			// Iterating a separate list means changes to AllObjects from Drop or Destroy cannot
			// break the enumeration.
			foreach (DHObject o in objectArrayCopy)
			{
				if (o.BoolValue(ResourceStrings.DecryptResourceString(5126)) == false)
				{
					continue;
				}

				// Objects whose original room is elsewhere are logged and left alone.
				if (o.GetOriginalRoom() != this)
				{
					Console.WriteLine(ResourceStrings.DecryptResourceString(5884));
					continue;
				}
				
				ObjectList kept = new ObjectList(Array.Empty<ValueFactory>());
				foreach (DHObject held in o.AllHeldObjects())
				{
					if (held.BoolValue(ResourceStrings.DecryptResourceString(5866)))
					{
						held.Destroy();
						continue;
					}
					o.Drop(held);
					if (held.Room != held.GetOriginalRoom())
					{
						float X = (float)held.Center.X + o.Center.X - o.Width/2.0f;
						float Y = (float)held.Center.Y + o.Center.Y - o.Height/2.0f;
						held.Center = new CCPoint(X, Y);
					}
					else
					{
						held.Reset();
						kept.Add(held);
					}
				}
				
				foreach (DHObject k in kept)
				{
					k.initHeldObjects();
				}
				
				o.Destroy();
			}
		}

		/// <summary>
		/// RefreshHeldObjects always runs first. The copies are fresh objects made from
		/// SavedObjects; SavedObjects itself is not replaced.
		/// </summary>
		public void SaveState()
		{
			Randomness.AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(5126));
			RefreshHeldObjects();
			if (SavedObjects == null) return;
			
			ObjectList copies = new ObjectList(SavedObjects.Count);
			foreach (DHObject o in SavedObjects)
			{
				copies.Add(o.Copy());
			}
			foreach (DHObject o in copies)
			{
				o.initHeldObjects();
			}
		}

		// the lowest point of the floor: above the people bar when it is shown
		public float GetDefaultFloorZ() => GetHudOffset();

		public int GetInt() => GetHudOffset();

		/// <summary>
		/// 710 once ResourceCache is initialized, otherwise Height - 20; for example, Height 384
		/// gives 364.
		/// </summary>
		public int GetHudOffset()
		{
			if (ResourceCache.GetIsInitialized())
				return 710;
			return (int)Height - 20;
		}

		/// <summary>
		/// Reads the three keys that Plist writes. Properties are copied and Environment comes from
		/// ResourceCache.GetInstance. SavedObjects becomes null when its entry is missing or not an
		/// ObjectList. Unlike the constructor, this does not call initHeldObjects or rebuild
		/// SavedObjects; it adds objects through AddObject, which sets their Room and resets the
		/// caches.
		/// </summary>
		public void InitWithPlist(PropertyBag p)
		{
			PropertyBag dict = (PropertyBag)ResourceCache.ParsePlist(p.ObjectForKey(ResourceStrings.DecryptResourceString(5662)));
			ObjectList objectList = (ObjectList)ResourceCache.ParsePlist(p.ObjectForKey(ResourceStrings.DecryptResourceString(5108)));
			SetProperties(ExtensionMethods.MyExtensions.Copy(dict));
			Environment = ResourceCache.GetInstance();
			AllObjects = new List<DHObject>();
			object saved = ResourceCache.ParsePlist(p.ObjectForKey(ResourceStrings.DecryptResourceString(5674)));
			SavedObjects = saved as ObjectList;
			LoadProperties();
			foreach (DHObject o in objectList)
			{
				AddObject(o);
			}
		}

		/// <summary>
		/// The serializer overrides write nothing for a room.
		/// </summary>
		internal override void ToXml(StringBuilder builder, int level)
		{
		}

		internal override void ToBinary(BinaryOutput output)
		{
		}

		internal override void ToASCII(StringBuilder builder, int level)
		{
		}

		internal override void ToASCIIGnuStep(StringBuilder builder, int level)
		{
		}

		/// <summary>
		/// Two rooms are equal only when they are the same instance.
		/// </summary>
		public override bool Equals(ValueFactory other)
		{
			return (object)this == (object)other;
		}
	}
}
