/*
 * Builds a game object from a property bag and keeps its state strings and rectangular sections up
 * to date. The constructor merges prototype values, the given dictionary and an optional nested
 * dictionary into values, registers the object with ResourceCache and snapshots startValues. It
 * then applies stored state through the property setters and may wear a named object. Setting
 * Position_state rebuilds sections in parts from coordinates stored for that sub-state. The state
 * setters call StoreState before changing their field.
 */
using Box2D.Dynamics;
using CocosSharp;
using GameData;
using ExtensionMethods;
using GeometryModels;
using Localization;

namespace BriroVia
{
	internal partial class DHObject : GameItems.ValueFactory
	{
		/// <summary>
		/// Has the object been destroyed
		/// </summary>
		public bool Destroyed
		{
			get
			{
				return _destroyed;
			}
			// Only assigning true has an effect, by calling Destroy; assigning false is ignored.
			set
			{
				if (value)
				{
					Destroy();
				}
			}
		}

		/// <summary>
		/// The state that the object should be in when it has been dropped
		/// </summary>
		public string Drop_position_state
		{
			get
			{
				return drop_position_state;
			}
			set
			{
				// StoreState runs before the field changes, then EventRelay is notified with this
				// object.
				StoreState();

				drop_position_state = value.Copy();

				Notifications.EventRelay.NotifyObjectAdded(this);
			}
		}

		/// <summary>
		/// The sub-state of the object <br />
		/// Setting it rebuilds the sections of the object from the values stored for that sub-state
		/// </summary>
		public string Position_state
		{
			get
			{
				return position_state;
			}
			set
			{
				// Null is treated as empty, so the stored field never holds null.
				if (value == null)
				{
					value = "";
				}

				// An unchanged value returns early, so StoreState and Updated do not run and parts
				// is left as is.
				if (position_state.IsEqualToString(value))
				{
					return;
				}

				StoreState();

				position_state = value.Copy();

				Updated();

				// Without parts the new state is still stored and Updated has run; only the
				// section rebuild is skipped.
				if (parts == null)
				{
					return;
				}

				// Coordinates come from the bag stored under the new sub-state name, falling back
				// to the top-level values.
				Dictionaries.PropertyBag a2 = values.ObjectForKey(position_state) as Dictionaries.PropertyBag;

				if (a2 == null)
				{
					a2 = values;
				}

				// A section is rebuilt only when its coordinate entry is a BoolFlag; a 2 by 2
				// rectangle is centered on the point, so x 100, y 200 gives origin 99, 199.
				if (a2.ObjectForKey(ResourceStrings.DecryptResourceString(40176)) is BoolFlag)
				{
					parts[ResourceStrings.DecryptResourceString(11362)] = new RectObject(CGRect.Make(
						a2.ObjectForKey(ResourceStrings.DecryptResourceString(40176)).FloatValue() - 1f,
						a2.ObjectForKey(ResourceStrings.DecryptResourceString(40190)).FloatValue() - 1f, 2f, 2f));
				}

				if (a2.ObjectForKey(ResourceStrings.DecryptResourceString(40204)) is BoolFlag)
				{
					parts[ResourceStrings.DecryptResourceString(11382)] = new RectObject(CGRect.Make(
						a2.ObjectForKey(ResourceStrings.DecryptResourceString(40204)).FloatValue() - 1f,
						a2.ObjectForKey(ResourceStrings.DecryptResourceString(40220)).FloatValue() - 1f, 2f, 2f));
				}

				if (a2.ObjectForKey(ResourceStrings.DecryptResourceString(40236)) is BoolFlag)
				{
					// One point places three 30 by 30 sections stacked along y; with x 100, y 200
					// their origins are (85, 185), (83, 220) and (85, 240).
					float x = a2.ObjectForKey(ResourceStrings.DecryptResourceString(40236)).FloatValue();
					float y = a2.ObjectForKey(ResourceStrings.DecryptResourceString(40248)).FloatValue();

					parts[ResourceStrings.DecryptResourceString(17670)] = new RectObject(CGRect.Make(x - 15f, y - 15f, 30f, 30f));
					parts[ResourceStrings.DecryptResourceString(40260)] = new RectObject(CGRect.Make(x - 17f, y + 20f, 30f, 30f));
					parts[ResourceStrings.DecryptResourceString(13804)] = new RectObject(CGRect.Make(x - 15f, y + 40f, 30f, 30f));

					// Some person types move the lower sections further down; a later matching
					// check overwrites an earlier one.
					if (PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(13392)))
					{
						parts[ResourceStrings.DecryptResourceString(40260)] = new RectObject(CGRect.Make(x - 13f, y + 28f, 30f, 30f));
						parts[ResourceStrings.DecryptResourceString(13804)] = new RectObject(CGRect.Make(x - 15f, y + 55f, 30f, 30f));
					}

					if (PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(13402)))
					{
						parts[ResourceStrings.DecryptResourceString(13804)] = new RectObject(CGRect.Make(x - 15f, y + 50f, 30f, 30f));
					}

					if (PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(25140)))
					{
						parts[ResourceStrings.DecryptResourceString(13804)] = new RectObject(CGRect.Make(x - 15f, y + 50f, 30f, 30f));
					}

					if (PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(25126)))
					{
						parts[ResourceStrings.DecryptResourceString(13804)] = new RectObject(CGRect.Make(x - 15f, y + 47f, 30f, 30f));
					}
				}

				if (a2.ObjectForKey(ResourceStrings.DecryptResourceString(40278)) is BoolFlag)
				{
					parts[ResourceStrings.DecryptResourceString(13804)] = new RectObject(CGRect.Make(
						a2.ObjectForKey(ResourceStrings.DecryptResourceString(40278)).FloatValue() - 15f,
						a2.ObjectForKey(ResourceStrings.DecryptResourceString(40292)).FloatValue() - 15f, 30f, 30f));
				}
				else if (values[ResourceStrings.DecryptResourceString(40278)] is BoolFlag)
				{
					parts[ResourceStrings.DecryptResourceString(13804)] = new RectObject(CGRect.Make(
						parts[ResourceStrings.DecryptResourceString(13804)].GetRect().origin.X,
						values.ObjectForKey(ResourceStrings.DecryptResourceString(40292)).FloatValue() - 15f, 30f, 30f));
				}

				if (a2.ObjectForKey(ResourceStrings.DecryptResourceString(40306)) is BoolFlag)
				{
					// This section is 30 wide and 70 tall, centered on x but starting at y.
					parts[ResourceStrings.DecryptResourceString(40328)] = new RectObject(CGRect.Make(
						a2.ObjectForKey(ResourceStrings.DecryptResourceString(40306)).FloatValue() - 15f,
						a2.ObjectForKey(ResourceStrings.DecryptResourceString(40348)).FloatValue(), 30f, 70f));
				}
			}
		}

		/// <summary>
		/// A number used to keep the object in sync
		/// </summary>
		public int ObjectSyncVal
		{
			get
			{
				return objectSyncValue;
			}
			private set
			{
				objectSyncValue = value;
			}
		}

		/// <summary>
		/// The person type of the object
		/// </summary>
		public string PersonType
		{
			get
			{
				return pendingLabel;
			}
			private set
			{
				pendingLabel = value;
			}
		}

		/// <summary>
		/// The default constructor
		/// </summary>
		public DHObject() : base()
		{

		}

		public DHObject(Dictionaries.PropertyBag dict, Game.Rooms.Room2 parent) : base()
		{
			// Set for the whole of construction and cleared at the end.
			initialisingFlag = true;

			holding = new Dictionaries.PropertyBag();

			// A positive prototype index starts from that prototype's startValues, then entries
			// from dict replace any with the same key.
			int proto = dict[ResourceStrings.DecryptResourceString(40370)].IntValue();

			if (proto > 0)
			{
				DHObject prototype = ResourceCache.GetObjectByIndex(proto);

				values = prototype.startValues.MutableDeepCopy();
				values.AddEntriesFromDictionary(dict.MutableDeepCopy());
			}else
			{
				values = dict.MutableDeepCopy();
			}

			Oid = dict[ResourceStrings.DecryptResourceString(5226)].IntValue();

			// A positive Oid marks the object active in ResourceCache; otherwise ActivateObject is
			// called.
			if (Oid > 0)
			{
				ResourceCache.MarkObjectActive(this);
			}
			else
			{
				ResourceCache.ActivateObject(this);
			}

			// The nested entry is merged into values unless it is an Items.Bread.
			if (!(dict[ResourceStrings.DecryptResourceString(40390)] is Items.Bread))
			{
				values.AddEntriesFromDictionary((Dictionaries.PropertyBag)dict[ResourceStrings.DecryptResourceString(40390)]);
			}

			// Snapshot taken before any state is applied; the prototype branch above starts from
			// this field.
			startValues = values.MutableDeepCopy();

			newObject = true;

			Room = parent;
			moving = false;
			// Reset so the Position_state setter below compares against an empty string.
			state = "";
			position_state = "";
			held_by = null;

			if (StringValue(ResourceStrings.DecryptResourceString(40408)) != null)
			{
				Position_state = StringValue(ResourceStrings.DecryptResourceString(40408));
			}

			// If both keys are present, this later assignment wins.
			if (StringValue(ResourceStrings.DecryptResourceString(40428)) != null)
			{
				Position_state = StringValue(ResourceStrings.DecryptResourceString(40428));
			}

			if (StringValue(ResourceStrings.DecryptResourceString(29394)) != null)
			{
				State = StringValue(ResourceStrings.DecryptResourceString(29394));
			}

			if (StringValue(ResourceStrings.DecryptResourceString(40450)) != null)
			{
				uuid = StringValue(ResourceStrings.DecryptResourceString(40450)).Copy();
			}

			CompleteInit();

			if (StringValue(ResourceStrings.DecryptResourceString(40462)) != null)
			{
				// A named object that is not held is worn directly; a held one is copied and the
				// copy is worn.
				DHObject wear = ResourceCache.GetNamedObjects()[StringValue(ResourceStrings.DecryptResourceString(40462))];

				if (wear != null)
				{
					if (wear.IsHeld == false)
					{
						Wear(wear);
					}
					else
					{
						wear = wear.Copy();

						Wear(wear);
					}
				}
			}

			initialisingFlag = false;
		}
	}
}
