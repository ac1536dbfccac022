using System;
using System.Collections.Generic;
using System.Timers;
using System.Linq;
using ExtensionMethods;
using CocosSharp;
using GameItems;
using Dictionaries;
using Collections2;
using GeometryModels;
using PointModels;
using Items;
using Timestamps;
using Notifications;
using Localization;
using Randomness;
using GameData;
namespace BriroVia
{
	// This is a class reposible for all objects in the game.
	// The game classes are all determined by JSON data
	// This class represents all of these objects in the game.
	
	internal partial class DHObject : ValueFactory
	{
		public void NumberValue(string key, double val)
		{
			// The stored value is compared as a float. Equal values return early, so no state is
			// stored and no notification goes out.
			if ((float)NumberValue(key)!=val)
			{
				// The state is stored before the write so the prior values are captured.
				StoreState ();
				values.SetValue(key,val);
				DirtyValues.Add(key);
				EventRelay.NotifyObjectAdded (this);
			} else return; // no change so no need to change it
				
		}
		public string WhereHolding(DHObject thing)
		{
			if (holding == null) return null;
			foreach (string part in holding.Keys)
			{
				if (thing == holding.GetValue(part))
				{
					// Only one level of lists is searched. Items nested deeper return null.
					return part.Copy ();
				}
				// multiple as well? allow only one level of multiple for now
				if (holding.GetValue(part) is ObjectList && (holding.GetValue(part) as ObjectList).Contains (thing))
				{
					return part.Copy ();
				}
			}
			return null;
		}
		public CCPoint GetBottomCenterPoint()
		{
			return new CCPoint (center.X, center.Y + ((height / 2) * (float)NumberValue ("scale")));
		}
		public void SetPositionOnRail()
		{
			DHObject rail = held_by;
			if (rail == null) return;
			float percentage = (float)rail.NumberValue ("percent");
			// need to convert the percent into a pos
			float pos;
			// Positive percent scales the gap to the rail's right edge, negative scales Center.X
			// itself. With rail width 100, Center.X 40 and percent 0.5, pos is 30 and the new Y is
			// 27.
			if (percentage > 0) pos = (rail.Width - Center.X) * percentage;
			else pos = Center.X * -percentage;
			Center = new CCPoint (Center.X, (pos - 3));
			
			double railscale = rail.NumberValue ("rail");
			if (railscale == 0) // set to the center
			{
				float x;
				float y;
				// With no rail scaling, the center snaps to the pixel grid: odd sizes get a .5
				// offset so their edges fall on whole pixels. Width 5 at X 12.7 gives 12.5.
				if (((int)Width % 2) == 1) // odd
				{
					x = 0.5f;
				}
				else x = 0;
				if (((int)Height % 2) == 1) // odd
				{
					y = 0.5f;
				}
				else y = 0;
				Center = new CCPoint (
					(float) Math.Floor(Center.X) + x,
					(float) Math.Floor(Center.Y) + y
				);
			}
			// Horizontal scale grows with X. With rail 0.5, X 50 and width 100, the scale is 1.25.
			if (rail.NumberValue ("horizontal") != 0)
			{
				NumberValue ("scale", 1 + railscale * (Center.X / rail.Width));
			} else {
				// vertical rail
				NumberValue ("scale", 1 + railscale * ((rail.Width - Center.X) / rail.Width));
			} 
		}
		public void PurgeStoredViews()
		{
			// for objects that remain in a room that is being deleted, clear the views in
			// values
			List <string> keys = new List<string>(values.Keys);
			foreach (string key in keys)
			{
				Object obj = values [key];
				// if it is a view then delete it and remove it from values
				Object val = (obj as ValueFactory)?.AsObj ();
				if (val is ObjectView)
				{
					
					values.Remove (key);
				}
			}
			// the dict is used to store the original value when it does not equal its
			// possibly from the intialization of the Room, Character or Object.
			// Once they are changed then this is stored as a way begin able to be restored
			// if the room is recreated
			tempvalues.Clear ();
		}
		
		public DHObject MoveToSurface()
		{
			return MoveToSurface (0);
		}
		public DHObject MoveToSurface(float minz)
		{
			if (!movable) return null;
			Tuple <CCPoint, DHObject> results = Room.FindLandingAt(this, GetBottomCenterPoint (), minz);
			CCPoint rp = results.Item1;
			// The position before landing, less offset_y, used below to tell whether it already
			// sat inside the surface.
			CCPoint np = new CCPoint((float)Center.X, (float)Center.Y - (float)NumberValue("offset_y"));
			float sy = rp.Y - ((height / 2) * (float)NumberValue ("scale"));
			Center = new CCPoint (rp.X, sy);
			DHObject onsurface = results.Item2;
			if (onsurface == null)
			{
				Depth = GetBottomCenterPoint ().Y;
				Depth += (float)NumberValue ("z");
				return null;
			}
			int shift = 0;
			int thickness = (int)onsurface.NumberValue (ResourceStrings.DecryptResourceString (40874));
			if (thickness > 0)
			{
				// A random drop within the surface thickness, so stacked items don't all line up.
				// shift then becomes the remaining depth into the surface.
				shift = AppUtilities.NextRandomNumber () % thickness;
				Center = new CCPoint (Center.X, Center.Y + shift);
				shift = thickness - shift;
			}
			if (onsurface.BoolValue (ResourceStrings.DecryptResourceString (5058)))
			{
				Z = GetBottomCenterPoint ().Y - shift;
			}
			else Z = onsurface.Z - shift;
			Depth += (float)NumberValue ("z");
			Depth += (float)onsurface.NumberValue ("z");
			// it started within the surface so keep it where it was
			if (thickness > 0 && np.Y >= sy && np.Y <= sy + thickness)
			{
				Center = new CCPoint (np.X, np.Y);
				float inset = thickness - (Center.Y - sy);
				Depth = onsurface.Z - inset;
				Depth += (float)NumberValue ("z");
				Depth += (float)onsurface.NumberValue ("z");
			}
			return onsurface;
		}
		public void StartMoving ()
		{
			OnSurface = null;
			positionTrail.Clear ();
			positionTrailFlag = false;
			BoolValue("animated", false);
			Position_state = ResourceStrings.DecryptResourceString (5942);
			moving = true;
		}
		public void StopMoving ()
		{
			moving = false;
			// Velocity and trail are only cleared when nothing is animating the object.
			if (Animator_method == null || BoolValue ("animated"))
			{
				vector_y = vector_x = 0;
				positionTrail.Clear ();
				positionTrailFlag = false;
			}
			// Only the state set by StartMoving is cleared; any other position state is left
			// alone.
			if (Position_state.IsEqualToString (ResourceStrings.DecryptResourceString (5942))) Position_state = "";
		}
		public void StoreMovingPosition (CCPoint p)
		{
			positionTrailFlag = false;
			// record the position in history and speed
			double sp = 0.0;
			double vx = 0.0;
			double vy = 0.0;
			if (positionTrail.Count > 0)
			{
				ObjectList last = positionTrail [positionTrail.Count - 1];
				DateTime lasttime = ((TimeStamp)last [1]).TimeValue ();
				TimeSpan elapsed = DateTime.Now.Subtract (lasttime);
				// A zero time step or zero distance returns without adding an entry, so speed and
				// direction are never divided by zero.
				if (elapsed.TotalSeconds == 0) return;
				CCPoint lastp = ((PointObject)last [0]).GetPoint ();
				vx = p.X - lastp.X;
				vy = p.Y - lastp.Y;
				double dist = Math.Sqrt (vx * vx + vy * vy);
				if (dist == 0) return;
				// Moving (3, 4) over 0.5 seconds gives dist 5, speed 10 and direction (0.6, 0.8).
				// The first entry always records speed 0.
				sp = dist / elapsed.TotalSeconds;
				// direction of the movement
				vx /= dist;
				vy /= dist;
			}
			ObjectList step = new ObjectList (new ValueFactory[] {
				new PointObject (p),
				ValueFactory.ObjectWithTime (ObjectTime ()),
				ValueFactory.NumberValue (sp),
				ValueFactory.NumberValue (vx),
				ValueFactory.NumberValue (vy),
			});
			positionTrail.Add (step);
			// Only the last five samples are kept.
			if (positionTrail.Count > 5) positionTrail.RemoveAt (0);
		}
		public DHObject PlaceAt(CCPoint point)
		{
			return PlaceAtMinz(point, 0);
		}
		public DHObject PlaceAtMinz(CCPoint point, float minz)
		{
			moving = false;
			DHObject underwhat;
			Center = point;
			// A positive z gives a fixed depth; otherwise depth follows the bottom edge.
			if ((float)NumberValue("z")>0) Depth = (float) NumberValue ("z");
			else // indicates that it was floating
			{
				Depth = GetBottomCenterPoint().Y;
			}
			if (BoolValue (ResourceStrings.DecryptResourceString (8252))) return null;
			// keep it on the nav bar
			if (Center.X < width / 2 && ResourceCache.GetInstance ().GetTileAt (Room, -1, 0) == null)
			{
				Center = new CCPoint (width / 2, Center.Y);
			}
			if (Center.X > Room.GetWidth () - width / 2 && ResourceCache.GetInstance ().GetTileAt (Room, 1, 0) == null)
			{
				Center = new CCPoint (Room.GetWidth () - width / 2, Center.Y);
			}
			underwhat = MoveToSurface (minz);
			// offset_y is added after landing, so the object rests above the surface by that
			// amount.
			if ((float)NumberValue ("offset_y") != 0) 
			{
				// raise by the y offset
				Center = new CCPoint (Center.X, Center.Y +
					(float)NumberValue ("offset_y"));
			}
			OnSurface = underwhat;
			return underwhat;
		}
		
		public string CurrentImageFile ()
		{
			
			string file = StringValue ("image");
			PropertyBag images = values [ResourceStrings.DecryptResourceString (29480)] as PropertyBag;
			if (images == null) return file;
			object statefile = images [state];
			if (!(statefile is Bread)) file = statefile.ToString ();
			// An entry for state plus position_state overrides the state-only entry, and the state
			// entry overrides the plain image. A Bread entry is skipped.
			object positionfile = images [state + position_state];
			if (positionfile is Bread) return file;
			return positionfile.ToString ();
		}
		// for things like particles, fire, etc.
		public string CurrentOverlayImageFile ()
		{
			string file = StringValue ("overlay_image");
			PropertyBag images = values [ResourceStrings.DecryptResourceString (40924)] as PropertyBag;
			if (images == null) return file;
			object statefile = images [state];
			if (!(statefile is Bread)) file = statefile.ToString ();
			object positionfile = images [state + position_state];
			if (positionfile is Bread) return file;
			return positionfile.ToString ();
		}
		public bool HasInteraction ()
		{
			if (interactions.Count>0) return true;
			else return false;
		}
		
		public bool HasPart (string part)
		{
			return GetRectFor (part) != null;
		}
		public RectObject GetRectFor (string part)
		{
			
			if (!parts.TryGetValue (part, out RectObject value))
			{
				return null;
			}
			return value;
			
		}
		public RectObject GetRectForFetcher (string part, bool fetcher)
		{
			if (!fetcher)
			{
				return GetRectFor (part);
			}
			if (defaultparts.TryGetValue (part, out RectObject value))
			{
				return value;
			}
			return null;
		}
		public DHObject GetObjectOn(string part)
		{
			if (holding == null) return null;
			Object obj = holding.GetValue (part);
			if (obj is ObjectList) // multiple objects on a part
			{
				// just return the first one for now
				return (DHObject)((ObjectList)obj) [0];
			}
			if (obj is DHObject) return (DHObject)obj;
			return null; // couldn't find a thing
		}
		public ValueFactory GetObjectsOn(string part)
		{
			// Never returns null; an empty list stands for nothing held.
			if (holding == null) return new ObjectList (Array.Empty<ValueFactory> ());
			ValueFactory obj = holding.GetValue (part);
			if (obj is ObjectList) // multiple objects on a part
			{
				return obj;
			}
			if (obj is DHObject)
			{
				return obj;
			}
			// no objs to return so return an empty list
			return new ObjectList (Array.Empty<ValueFactory> ());
			
		}
		// for situations like game over where I want to retrieve all items to
		// store them
		public List <DHObject> AllHeldObjects ()
		{
			List <DHObject> list = new List <DHObject> ();
			if (holding == null) return list;
			foreach (string part in holding.Keys)
			{
				object obj = holding.GetValue (part);
				if (obj is DHObject)
				{
					list.Add ((DHObject)obj);
					// Recursion lists held items depth-first, each before its own contents.
					list.AddRange (((DHObject)obj).AllHeldObjects ());
				} else
				if (obj is ObjectList)
				{
					// Every list element is cast to DHObject, and any other type throws.
					foreach (DHObject o in (ObjectList) obj)
					{
						list.Add (o);
						list.AddRange (o.AllHeldObjects ());
					}
				} 
			}
			return list;
		}
		public List <DHObject> AllWornObjects ()
		{
			List <DHObject> list = new List <DHObject> ();
			if (Wearing == null) return list;
			foreach (string part in Wearing.Keys)
			{
				// Worn items are not searched for what they hold.
				list.Add ((DHObject) Wearing [part]);
			}
			return list;
		}
	}
}
