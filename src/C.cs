/*
 * Sets up a DHObject's initial held objects, saves its state to a PropertyBag, and restores it
 * from one. initHeldObjects resolves the names under the "held" value to room objects and attaches
 * them at their fetchers. Plist writes identity, position, motion, flags, state strings and held
 * or worn objects. InitWithPlist reads them back in a fixed order: values, then start values,
 * state and image, identity, held and worn back-links, and finally position.
 */
using CocosSharp;
using ExtensionMethods;
using GameItems;
using Dictionaries;
using Collections2;
using Items;
using GeometryModels;
using PointModels;
using Localization;
using Randomness;
using Fetchers;
using GameData;
using Serialization;

namespace BriroVia
{
	internal partial class DHObject : ValueFactory
	{
		public void initHeldObjects ()
		{
			if (name.Equals("cup"))
				AppUtilities.InitializeLogging ("SETING DRINK FOR " + name);
			
			// "held" maps each fetcher key to one FetcherObject or to an ObjectList; with no such
			// entry there is nothing to attach.
			PropertyBag hle = values.ObjectForKey ("held") as PropertyBag;
			if (hle == null)
				return;
			
			foreach (string s in hle.Keys) {
				object obj = hle.ObjectForKey (s);
				ObjectList rrt;
				// A single fetcher is wrapped in a list so both shapes go through the same loop.
				if (obj is FetcherObject)
					rrt = new ObjectList (new ValueFactory[]{ (FetcherObject)obj });
				else
					rrt = (ObjectList)obj;
				
				foreach (FetcherObject n in rrt) {
					// Names that match no object in the room are skipped.
					DHObject newObj = Room.FindObjectByName (n.ToString ());
					if (newObj == null)
						continue;
					// The holder's uuid, the fetcher key and the final center (saved below) record
					// where this object started out.
					newObj._initHeldByUid = uuid.Copy ();
					newObj._initHeldWhere = s.Copy ();
					
					HoldOn (newObj, s);
					newObj.UpdateImage (newObj.CurrentImageFile ());
					
					// For "onbase" the object's bottom edge sits on the rect's min Y: with min Y
					// 100 and height 40, center Y is 120. Any other fetcher with positive width
					// centers the object in the rect; otherwise the center is left unchanged.
					RectObject p = GetRectForFetcher (s, false);
					if (p != null && s.IsEqualToString ("onbase"))
						newObj.Center = new CCPoint (CGRect.GetMidX (p.GetRect ()), CGRect.GetMinY (p.GetRect ()) + newObj.Height / 2);
					else if (p != null && p.GetRect ().size.Width > 0)
						newObj.Center = new CCPoint (CGRect.GetMidX (p.GetRect ()), CGRect.GetMidY (p.GetRect ()));
					
					newObj._initHeldPos = newObj.center;
				}
			}
			
			// With "has_held" set, each held object is marked full in both values and startValues,
			// so a reset to start values keeps it full.
			if (!Bool ("has_held"))
				return;
			
			foreach (DHObject x in AllHeldObjects ()) {
				if (!x.Bool ("full")) {
					x.values ["full"] = new BoolFlag (1);
					x.startValues ["full"] = new BoolFlag (1);
				}
			}
		}
		
		public bool IsType(string ctype){
			if (types == null)
				return false;
			return types.ObjectForKey (ctype).BoolValue();
		}

		public void StoreState()
		{
			    ResourceCache.ActivateObject(this);
		}

		public void ClearState()
		{
			// Dirty keys are moved into DirtyValuesSave before clearing, so they are kept rather
			// than lost.
			LastStateDictionary = null;
			DirtyValuesSave.UnionWith (DirtyValues);
			DirtyValues.Clear();
		}

		public PropertyBag Plist()
		{
			GetOriginalRoom ();

			// Width and height are only stored when Width is greater than 1.
			if (Width > 1) {
				NumberValue ("width", width);
				NumberValue ("height", height);
			}

			PropertyBag start = null;
			// Start values are saved only for full objects or the two listed types; otherwise the
			// "start" entry is null.
			if (BoolValue ("full") || IsType ("pourable") || IsType (ResourceStrings.DecryptResourceString (28156))) {
				start = startValues;
			}

			PropertyBag dict = new PropertyBag ();
			dict ["UUID"] = ValueFactory.FromString (uuid);
			dict ["Position"] = new PointObject (center);
			dict [ResourceStrings.DecryptResourceString (41182)] = new PointObject (originalCenter);
			dict ["z"] = ValueFactory.FromFloat (z);
			dict [ResourceStrings.DecryptResourceString (40640)] = values;
			dict ["vector_x"] = ValueFactory.FromFloat (vector_x);
			dict ["vector_y"] = ValueFactory.FromFloat (vector_y);
			dict ["overFetcher"] = ValueFactory.FromBool (overFetcher);
			dict ["open"] = ValueFactory.FromBool (open);
			dict ["moving"] = ValueFactory.FromBool (moving);
			dict ["originalRoom"] = ValueFactory.FromInt (originalRoomId);
			dict ["state"] = ValueFactory.FromString (state);
			dict ["position_state"] = ValueFactory.FromString (position_state);
			dict ["drop_position_state"] = ValueFactory.FromString (drop_position_state);
			dict ["objectSyncVal"] = ValueFactory.FromInt (ObjectSyncVal);
			dict ["start"] = start;

			if (holding != null) {
				dict ["Holding"] = holding;
			}
			if (Wearing != null) {
				dict ["Wearing"] = Wearing;
			}
			return dict;
		}

		private void EncodeWithCoder(PlistChange encoder)
		{
		}

		public static CCPoint LoadPoint (PropertyBag d)
		{
			return new CCPoint (d["x"].FloatValue(), d["y"].FloatValue());
		}

		public void InitWithPlist(PropertyBag p)
		{
			values = (PropertyBag)ResourceCache.ParsePlist (p.ObjectForKey ("Values"));

			// A positive partOrWhole indexes the whole object. Its start values form the base, and
			// the saved values are laid over them, so saved keys win.
			int partOrWhole = values ["partOrWhole"].IntValue ();
			if (partOrWhole > 0) {
				DHObject whole = ResourceCache.GetObjectByIndex (partOrWhole);
				PropertyBag lastval = values.MutableDeepCopy ();
				values = whole.startValues.MutableDeepCopy ();
				values.AddEntriesFromDictionary (lastval);
			}

			startValues = null;
			// When there are no parsed start values, a copy of values is used, so startValues is
			// never null after this step.
			if (!(p.ObjectForKey ("start") is Bread)) {
				startValues = (PropertyBag)ResourceCache.ParsePlist (p.ObjectForKey (ResourceStrings.DecryptResourceString (41230)));
			}
			if (startValues == null) {
				startValues = values.MutableDeepCopy ();
			}

			Position_state = p.ObjectForKey ("position_state").ToString ();
			State = p.ObjectForKey ("state").ToString ();

			// The image is refreshed after the state strings are set, so the chosen file reflects
			// the restored state.
			UpdateImage (CurrentImageFile ());

			ObjectSyncVal = p ["objectSyncVal"].IntValue ();
			Oid = p.ObjectForKey ("Oid").IntValue ();

			ResourceCache.MarkObjectActive (this);
			uuid = p.ObjectForKey ("UUID").ToString ();
			CompleteInit ();

			Wearing = (PropertyBag)ResourceCache.ParsePlist (p.ObjectForKey ("Wearing"));
			holding = (PropertyBag)ResourceCache.ParsePlist (p.ObjectForKey ("Holding"));

			// Each Holding entry is either one DHObject or an ObjectList; every held object gets
			// held_by pointing back here.
			if (holding != null) {
				foreach (string s in holding.Keys) {
					object obj = holding.ObjectForKey (s);
					if (obj is DHObject) {
						((DHObject)obj).held_by = this;
					} else {
						foreach (DHObject r in (ObjectList)obj) {
							r.held_by = this;
						}
					}
				}
			}

			if (Wearing != null) {
				foreach (string ksy in Wearing.Keys) {
					((DHObject)Wearing.ObjectForKey (ksy)).held_by = this;
				}
			}

			// Position, original center and z are restored only when this flag is false.
			if (!p.ObjectForKey (ResourceStrings.DecryptResourceString (41256)).BoolValue ()) {
				if (p.ObjectForKey ("Position").ValueOrNull () != null) {
					Center = LoadPoint (p ["Position"] as PropertyBag);
				}
				if (p.ObjectForKey (ResourceStrings.DecryptResourceString (41182)).ValueOrNull () != null) {
					originalCenter = LoadPoint (p [ResourceStrings.DecryptResourceString (41182)] as PropertyBag);
				}
				Z = p.ObjectForKey ("z").FloatValue ();
			}

			Open = p.ObjectForKey ("open").BoolValue ();
			originalRoomId = p.ObjectForKey ("originalRoom").IntValue ();
		}
	}
}
