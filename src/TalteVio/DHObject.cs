/*
 * Finishes setting up a game object from its stored property bag. It fills in a fallback uuid,
 * announces the object through EventRelay, copies flags and settings, builds the interaction list
 * and registers the object under its Uid when one is given. It then works out size, center and
 * depth, collects type tags and a person-type label, and lays out named rectangles around anchor
 * points read from the bag. Two rectangle maps result: defaultparts uses only the top-level
 * values, while parts starts from them and is then overridden by the bag stored under the current
 * position_state. The order matters, because later steps read fields set by earlier ones, such as
 * name for PersonType and PersonType for the rectangle offsets.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CocosSharp;
using ExtensionMethods;
using GameItems;
using Dictionaries;
using Collections2;
using Items;
using GeometryModels;
using Interactive;
using Notifications;
using Fetchers;
using GameData;
using Flags;
using static Localization.ResourceStrings;

namespace BriroVia
{
    internal partial class DHObject : ValueFactory
    {
        /// <summary>
        /// Reads values, position_state and Oid, so those must already hold their final contents
        /// when this runs. Every derived field below is overwritten, so calling it again rebuilds
        /// the state from the bag and discards earlier runtime state such as dirty sets and temp
        /// values.
        /// </summary>
        private void CompleteInit()
        {
            // A uuid that is already set is kept. Otherwise a fixed string is used, and when Oid
            // is positive it is replaced by a prefix followed by the Oid digits. For example, Oid
            // 7 gives that prefix plus "7", while Oid 0 or a negative Oid keeps the fixed string.
            if (uuid == null)
            {
                uuid = DecryptResourceString(11710);
                if (Oid > 0)
                {
                    uuid = DecryptResourceString(40480) + Oid.ToString();
                }
            }

            // The announcement comes before name, size and parts are filled in, so code reached
            // from this call cannot rely on those fields yet.
            EventRelay.NotifyObjectAdded(this);

            PropertyBag data = values;
            name = data.GetValue(DecryptResourceString(14232)).StringValue();
            // The dirty-tracking sets and the temp value map are replaced with empty ones, which
            // drops any pending entries from an earlier setup.
            DirtyValues = new HashSet<string>();
            DirtyValuesSave = new HashSet<string>();
            tempvalues = new Dictionary<string, object>();
            // A missing name falls back to a fixed string, so PersonType and other code that reads
            // name later get a non-null value.
            if (name == null)
            {
                name = DecryptResourceString(40486);
            }

            // The null-conditional ToString leaves animation_name null when the lookup yields
            // nothing. The flag reads below convert whatever the lookup returns through BoolValue.
            animation_name = data.GetValue(DecryptResourceString(21856))?.ToString();
            movable = data.GetValue(DecryptResourceString(23554)).BoolValue();
            surface = data.GetValue(DecryptResourceString(5700)).BoolValue();
            stackable = data.GetValue(DecryptResourceString(40502)).BoolValue();
            holdable = data.GetValue(DecryptResourceString(40524)).BoolValue();
            Hat = data.GetValue(DecryptResourceString(40544)).BoolValue();
            Glasses = data.GetValue(DecryptResourceString(40260)).BoolValue();
            door = data.GetValue(DecryptResourceString(18860)).BoolValue();
            // Open starts false whatever the bag holds.
            Open = false;
            soundFile = data.GetValue(DecryptResourceString(29380))?.ToString();

            // A stored value of zero under this key is rewritten as 1 in the bag itself, so later
            // readers do not get 0 from it. For example, a stored 0 becomes 1, and a stored 3
            // stays 3.
            if (NumberValue(DecryptResourceString(8220)) == 0d)
            {
                NumberValue(DecryptResourceString(8220), 1d);
            }

            // The list is rebuilt from scratch, with one ProfileRecord per entry. If the stored
            // value is not an ObjectList, the list stays empty. Each entry is cast to PropertyBag,
            // and an entry of any other type throws InvalidCastException.
            interactions = new List<ProfileRecord>();
            if (data.GetValue(DecryptResourceString(31198)) is ObjectList interactionList)
            {
                foreach (object interaction in interactionList)
                {
                    interactions.Add(new ProfileRecord((PropertyBag)interaction));
                }
            }
            // The position trail, sync counter and drop state start empty or zero on every setup.
            positionTrail = new List<ObjectList>();

            ObjectSyncVal = 0;
            Drop_position_state = "";

            // When a Uid string is stored, a copy of it is kept and the object is written into the
            // shared named-object map under that key, so lookups by Uid find this instance.
            if (StringValue(DecryptResourceString(23470)) != null)
            {
                Uid = StringValue(DecryptResourceString(23470)).Copy();
                ResourceCache.GetNamedObjects()[Uid] = this;
            }

            // When an image entry exists, the stored width and height are read and the image is
            // updated only while Width is still 0. The image file is computed before that check,
            // even when the update is skipped.
            string image = data.GetValue(DecryptResourceString(5206))?.ToString();
            if (image != null)
            {
                width = data.GetValue(DecryptResourceString(5220)).FloatValue();
                height = data.GetValue(DecryptResourceString(5302)).FloatValue();
                string imageFile = CurrentImageFile();
                if (Width == 0f)
                {
                    UpdateImage(imageFile);
                }
            }
            // Without an image, or when both width and height are exactly 1 after the image step,
            // the stored sizes are read again and replace the current ones.
            if (image == null || (width == 1f && height == 1f))
            {
                width = data.GetValue(DecryptResourceString(5220)).FloatValue();
                height = data.GetValue(DecryptResourceString(5302)).FloatValue();
            }

            // The stored position is taken as the top-left corner, so the center adds half the
            // size. For example, x 100, y 40, Width 60 and Height 20 give the center (130, 50).
            // originalCenter records the center field after this assignment.
            Center = new CCPoint(data.GetValue(DecryptResourceString(5290)).FloatValue() + Width / 2f, data.GetValue(DecryptResourceString(5296)).FloatValue() + Height / 2f);
            originalCenter = center;

            // without an explicit depth, the object is placed by its vertical offset
            if ((float)NumberValue(DecryptResourceString(5174)) == 0f)
            {
                // For example, y 40 and Height 20 give Z 60. The check casts to float, so a stored
                // depth too small to survive the cast also counts as zero.
                Z = (float)NumberValue(DecryptResourceString(5296)) + Height;
            }
            else
            {
                // A non-zero depth is used exactly as stored, with no size added.
                Z = (float)NumberValue(DecryptResourceString(5174));
            }

            // The priority is read with no default, so whatever NumberValue returns for a missing
            // entry is used.
            HitPriority = (float)NumberValue(DecryptResourceString(40554));

            // Type tags are kept as keys mapped to true. They come from one single value and from
            // each item of an optional list, and a tag that appears twice writes the same key
            // again. IsType checks below depend on this map.
            types = new PropertyBag();
            string gender = data.GetValue(DecryptResourceString(2658)).ToString();
            if (gender != null)
            {
                types[gender] = ValueFactory.FromBool(true);
            }
            // Each list item is cast to FetcherObject before its text is used, so an item of
            // another type throws.
            object genders = data.GetValue(DecryptResourceString(40580));
            if (genders is ObjectList genderList)
            {
                foreach (object genderItem in genderList)
                {
                    types[((FetcherObject)genderItem).ToString()] = ValueFactory.FromBool(true);
                }
            }

            // Only objects carrying this type get a PersonType, which is name with every regex
            // match removed. Other objects get null, so none of the person-type branches below
            // apply to them.
            if (IsType(DecryptResourceString(5042)))
            {
                var regex = new Regex(DecryptResourceString(40594));
                PersonType = regex.Replace(name, "");
            }
            else
            {
                PersonType = null;
            }

            // Each rectangle sits around an anchor point read from the bag. Small parts are 2×2 at
            // (x−1, y−1), most are 30×30 at (x−15, y−15) or shifted, one is 140×140 at (x−70,
            // y−70), and one is a 30×70 strip starting at the anchor's y. A block is skipped when
            // its lookup returns a Bread value.
            defaultparts = new Dictionary<string, RectObject>();
            PropertyBag partValues = values;
            if (!(partValues.GetValue(DecryptResourceString(40176)) is Bread))
            {
                // For example, an anchor at (50, 80) gives the rectangle (49, 79, 2, 2).
                defaultparts[DecryptResourceString(11362)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40176)).FloatValue() - 1, partValues.GetValue(DecryptResourceString(40190)).FloatValue() - 1, 2, 2));
            }
            if (!(partValues.GetValue(DecryptResourceString(40204)) is Bread))
            {
                defaultparts[DecryptResourceString(11382)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40204)).FloatValue() - 1, partValues.GetValue(DecryptResourceString(40220)).FloatValue() - 1, 2, 2));
            }
            if (!(partValues.GetValue(DecryptResourceString(40236)) is Bread))
            {
                // From one anchor, three 30×30 boxes are placed. For an anchor at (200, 300), they
                // start at (185, 285), (183, 322) and (183, 340). Later writes to the same key
                // replace earlier ones.
                defaultparts[DecryptResourceString(17670)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40236)).FloatValue() - 15, partValues.GetValue(DecryptResourceString(40248)).FloatValue() - 15, 30, 30));
                defaultparts[DecryptResourceString(40260)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40236)).FloatValue() - 17, partValues.GetValue(DecryptResourceString(40248)).FloatValue() + 22, 30, 30));
                defaultparts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40236)).FloatValue() - 17, partValues.GetValue(DecryptResourceString(40248)).FloatValue() + 40, 30, 30));
                // Matching person types move the last two boxes. For this type and the anchor
                // (200, 300), they start at (187, 328) and (185, 355).
                if (PersonType.IsEqualToString(DecryptResourceString(13392)))
                {
                    defaultparts[DecryptResourceString(40260)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 13, data.GetValue(DecryptResourceString(40248)).FloatValue() + 28, 30, 30));
                    defaultparts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 55, 30, 30));
                }
                // For these types, only the last box moves. The vertical offset is 50 here and for
                // the next type, and 47 for the type after it.
                if (PersonType.IsEqualToString(DecryptResourceString(13402)))
                {
                    defaultparts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 50, 30, 30));
                }
                if (PersonType.IsEqualToString(DecryptResourceString(25140)))
                {
                    defaultparts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 50, 30, 30));
                }
                if (PersonType.IsEqualToString(DecryptResourceString(25126)))
                {
                    defaultparts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 47, 30, 30));
                }
            }
            // When this value is a BoolFlag, the box stored under this key is replaced by one
            // centered on its own point. Because it comes after the anchor and person-type writes,
            // it wins over them.
            if (partValues.GetValue(DecryptResourceString(40278)) is BoolFlag)
            {
                defaultparts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40278)).FloatValue() - 15, partValues.GetValue(DecryptResourceString(40292)).FloatValue() - 15, 30, 30));
            }
            // The 140×140 box is centered on its anchor. For example, (200, 300) gives the origin
            // (130, 230).
            if (!(partValues.GetValue(DecryptResourceString(13348)) is Bread))
            {
                defaultparts[DecryptResourceString(10792)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(13348)).FloatValue() - 70, partValues.GetValue(DecryptResourceString(20192)).FloatValue() - 70, 140, 140));
            }
            if (!(partValues.GetValue(DecryptResourceString(40306)) is Bread))
            {
                // The 30×70 strip is centered horizontally but starts at the anchor's y. For
                // example, (200, 300) gives (185, 300, 30, 70).
                defaultparts[DecryptResourceString(40328)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40306)).FloatValue() - 15, partValues.GetValue(DecryptResourceString(40348)).FloatValue(), 30, 70));
            }

            // The copy constructor gives parts its own dictionary, but the RectObject entries are
            // shared with defaultparts until a key is written again. The block below writes the
            // same keys from the top-level values.
            parts = new Dictionary<string, RectObject>(defaultparts);
            if (partValues != null)
            {
                if (!(partValues.GetValue(DecryptResourceString(40176)) is Bread))
                {
                    parts[DecryptResourceString(11362)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40176)).FloatValue() - 1, partValues.GetValue(DecryptResourceString(40190)).FloatValue() - 1, 2, 2));
                }
                if (!(partValues.GetValue(DecryptResourceString(40204)) is Bread))
                {
                    parts[DecryptResourceString(11382)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40204)).FloatValue() - 1, partValues.GetValue(DecryptResourceString(40220)).FloatValue() - 1, 2, 2));
                }
                if (!(partValues.GetValue(DecryptResourceString(40236)) is Bread))
                {
                    parts[DecryptResourceString(17670)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40236)).FloatValue() - 15, partValues.GetValue(DecryptResourceString(40248)).FloatValue() - 15, 30, 30));
                    parts[DecryptResourceString(40260)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40236)).FloatValue() - 17, partValues.GetValue(DecryptResourceString(40248)).FloatValue() + 22, 30, 30));
                    parts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40236)).FloatValue() - 17, partValues.GetValue(DecryptResourceString(40248)).FloatValue() + 40, 30, 30));
                    if (PersonType.IsEqualToString(DecryptResourceString(13392)))
                    {
                        parts[DecryptResourceString(40260)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 13, data.GetValue(DecryptResourceString(40248)).FloatValue() + 28, 30, 30));
                        // In this branch the last box uses the offsets −11 and +50. For an anchor
                        // at (200, 300), it starts at (189, 350).
                        parts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 11, data.GetValue(DecryptResourceString(40248)).FloatValue() + 50, 30, 30));
                    }
                    if (PersonType.IsEqualToString(DecryptResourceString(13402)))
                    {
                        parts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 50, 30, 30));
                    }
                    if (PersonType.IsEqualToString(DecryptResourceString(25140)))
                    {
                        parts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 50, 30, 30));
                    }
                    if (PersonType.IsEqualToString(DecryptResourceString(25126)))
                    {
                        parts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 47, 30, 30));
                    }
                }
                // This check reads the BoolFlag from data, while the rectangle itself is built
                // from partValues.
                if (data.GetValue(DecryptResourceString(40278)) is BoolFlag)
                {
                    parts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40278)).FloatValue() - 15, partValues.GetValue(DecryptResourceString(40292)).FloatValue() - 15, 30, 30));
                }
                if (!(partValues.GetValue(DecryptResourceString(13348)) is Bread))
                {
                    parts[DecryptResourceString(10792)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(13348)).FloatValue() - 70, partValues.GetValue(DecryptResourceString(20192)).FloatValue() - 70, 140, 140));
                }
                if (!(partValues.GetValue(DecryptResourceString(40306)) is Bread))
                {
                    parts[DecryptResourceString(40328)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40306)).FloatValue() - 15, partValues.GetValue(DecryptResourceString(40348)).FloatValue(), 30, 70));
                }
            }

            // defaultparts is rebuilt with the same rules and inputs. Each key it writes again
            // gets a new RectObject instance, so those entries are no longer shared with parts.
            if (!(partValues.GetValue(DecryptResourceString(40176)) is Bread))
            {
                defaultparts[DecryptResourceString(11362)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40176)).FloatValue() - 1, partValues.GetValue(DecryptResourceString(40190)).FloatValue() - 1, 2, 2));
            }
            if (!(partValues.GetValue(DecryptResourceString(40204)) is Bread))
            {
                defaultparts[DecryptResourceString(11382)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40204)).FloatValue() - 1, partValues.GetValue(DecryptResourceString(40220)).FloatValue() - 1, 2, 2));
            }
            if (!(partValues.GetValue(DecryptResourceString(40236)) is Bread))
            {
                defaultparts[DecryptResourceString(17670)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40236)).FloatValue() - 15, partValues.GetValue(DecryptResourceString(40248)).FloatValue() - 15, 30, 30));
                defaultparts[DecryptResourceString(40260)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40236)).FloatValue() - 17, partValues.GetValue(DecryptResourceString(40248)).FloatValue() + 22, 30, 30));
                defaultparts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40236)).FloatValue() - 17, partValues.GetValue(DecryptResourceString(40248)).FloatValue() + 40, 30, 30));
                if (PersonType.IsEqualToString(DecryptResourceString(13392)))
                {
                    defaultparts[DecryptResourceString(40260)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 13, data.GetValue(DecryptResourceString(40248)).FloatValue() + 28, 30, 30));
                    defaultparts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 55, 30, 30));
                }
                if (PersonType.IsEqualToString(DecryptResourceString(13402)))
                {
                    defaultparts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 50, 30, 30));
                }
                if (PersonType.IsEqualToString(DecryptResourceString(25140)))
                {
                    defaultparts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 50, 30, 30));
                }
                if (PersonType.IsEqualToString(DecryptResourceString(25126)))
                {
                    defaultparts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 47, 30, 30));
                }
            }
            if (partValues.GetValue(DecryptResourceString(40278)) is BoolFlag)
            {
                defaultparts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40278)).FloatValue() - 15, partValues.GetValue(DecryptResourceString(40292)).FloatValue() - 15, 30, 30));
            }
            if (!(partValues.GetValue(DecryptResourceString(13348)) is Bread))
            {
                defaultparts[DecryptResourceString(10792)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(13348)).FloatValue() - 70, partValues.GetValue(DecryptResourceString(20192)).FloatValue() - 70, 140, 140));
            }
            if (!(partValues.GetValue(DecryptResourceString(40306)) is Bread))
            {
                defaultparts[DecryptResourceString(40328)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40306)).FloatValue() - 15, partValues.GetValue(DecryptResourceString(40348)).FloatValue(), 30, 70));
            }

            // parts of the current position state override the defaults
            partValues = values[position_state] as PropertyBag;
            // The as cast yields null when the state entry is not a PropertyBag. In that case
            // parts keeps the top-level rectangles built above.
            if (partValues != null)
            {
                // Only the anchors present in the state bag replace rectangles in parts, and any
                // others keep their top-level versions. defaultparts is not touched here, so it
                // stays independent of position_state.
                if (!(partValues.GetValue(DecryptResourceString(40176)) is Bread))
                {
                    parts[DecryptResourceString(11362)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40176)).FloatValue() - 1, partValues.GetValue(DecryptResourceString(40190)).FloatValue() - 1, 2, 2));
                }
                if (!(partValues.GetValue(DecryptResourceString(40204)) is Bread))
                {
                    parts[DecryptResourceString(11382)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40204)).FloatValue() - 1, partValues.GetValue(DecryptResourceString(40220)).FloatValue() - 1, 2, 2));
                }
                if (!(partValues.GetValue(DecryptResourceString(40236)) is Bread))
                {
                    parts[DecryptResourceString(17670)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40236)).FloatValue() - 15, partValues.GetValue(DecryptResourceString(40248)).FloatValue() - 15, 30, 30));
                    parts[DecryptResourceString(40260)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40236)).FloatValue() - 17, partValues.GetValue(DecryptResourceString(40248)).FloatValue() + 22, 30, 30));
                    parts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40236)).FloatValue() - 17, partValues.GetValue(DecryptResourceString(40248)).FloatValue() + 40, 30, 30));
                    // The person-type branches for the state bag read their anchors from data, so
                    // these boxes are positioned from the top-level values even while a state bag
                    // is active.
                    if (PersonType.IsEqualToString(DecryptResourceString(13392)))
                    {
                        parts[DecryptResourceString(40260)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 13, data.GetValue(DecryptResourceString(40248)).FloatValue() + 28, 30, 30));
                        parts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 55, 30, 30));
                    }
                    if (PersonType.IsEqualToString(DecryptResourceString(13402)))
                    {
                        parts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 50, 30, 30));
                    }
                    if (PersonType.IsEqualToString(DecryptResourceString(25140)))
                    {
                        parts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 50, 30, 30));
                    }
                    if (PersonType.IsEqualToString(DecryptResourceString(25126)))
                    {
                        parts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(data.GetValue(DecryptResourceString(40236)).FloatValue() - 15, data.GetValue(DecryptResourceString(40248)).FloatValue() + 47, 30, 30));
                    }
                }
                // A BoolFlag in the state bag replaces this box last, overriding both the
                // state-bag anchor and the person-type offsets.
                if (partValues.GetValue(DecryptResourceString(40278)) is BoolFlag)
                {
                    parts[DecryptResourceString(13804)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40278)).FloatValue() - 15, partValues.GetValue(DecryptResourceString(40292)).FloatValue() - 15, 30, 30));
                }
                if (!(partValues.GetValue(DecryptResourceString(13348)) is Bread))
                {
                    parts[DecryptResourceString(10792)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(13348)).FloatValue() - 70, partValues.GetValue(DecryptResourceString(20192)).FloatValue() - 70, 140, 140));
                }
                if (!(partValues.GetValue(DecryptResourceString(40306)) is Bread))
                {
                    parts[DecryptResourceString(40328)] = new RectObject(CGRect.Make(partValues.GetValue(DecryptResourceString(40306)).FloatValue() - 15, partValues.GetValue(DecryptResourceString(40348)).FloatValue(), 30, 70));
                }
            }

            // Both references are cleared at the end, so an object comes out of setup neither
            // wearing nor holding anything.
            Wearing = null;
            holding = null;
        }
    }
}
