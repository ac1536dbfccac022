/*
 * Restores and saves a DHObject's changeable state as a Dictionaries.PropertyBag whose keys all
 * come from Localization.ResourceStrings.DecryptResourceString. DiffSave writes an identifier, the
 * values named in DirtyValuesSave, depth, centre, and either the holder or the room; DiffLoad
 * reads the same keys back, puts the object in a room or with its holder, and registers it with
 * ResourceCache. A null value is saved as the marker string from resource 3714 and removed again
 * on load. Keys reloaded into values join DirtyValuesSave, so later saves keep writing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using ExtensionMethods;

#nullable enable

namespace BriroVia
{
    partial class DHObject : GameItems.ValueFactory
    {

    /// <summary>
    /// Set attributes from what was loaded from a saved file
    /// </summary>
    public void DiffLoad ( Dictionaries.PropertyBag dat )
    {
      // Hidden is cleared before any saved setting is applied.
      Hidden = false;

      /* Apply settings  */

      Tempid = dat[Localization.ResourceStrings.DecryptResourceString ( 37620 )].IntValue ();

      // Placement is tried in order: a positive room number under key 40608, then a positive
      // holder Oid under 40618 looked up by index, then a positive holder Tempid under 40628
      // looked up by id. If none is positive, or the holder is not found, the object is not placed
      // here.
      if ( dat[Localization.ResourceStrings.DecryptResourceString ( 40608 )].IntValue () > 0 )
        ResourceCache.GetRoom ( dat[Localization.ResourceStrings.DecryptResourceString ( 40608 )].IntValue () ).AddObject ( this );

      else if ( dat[Localization.ResourceStrings.DecryptResourceString ( 40618 )].IntValue () > 0 )                /* Are we being held */
        {
        DHObject gr = ResourceCache.GetObjectByIndex ( dat[Localization.ResourceStrings.DecryptResourceString ( 40618 )].IntValue () );  /* This is the parent*/
        if ( gr != null )
          {
          // A null entry under key 5302 means the holder wears the object; otherwise its string is
          // the holding place passed to HoldOn.
          if ( dat[Localization.ResourceStrings.DecryptResourceString ( 5302 )].AsObject () == null )
            gr.Wear ( this );                               /* No snap back - this object is worn by another. */
          else
            gr.HoldOn ( this, dat[Localization.ResourceStrings.DecryptResourceString ( 5302 )].ToString () );
          }
        }

      else if ( dat[Localization.ResourceStrings.DecryptResourceString ( 40628 )].IntValue () > 0 )
        {
        // DiffSave writes key 40628 only when the holder's Oid is not positive, so the holder is
        // found here by its Tempid.
        DHObject h = ResourceCache.FindObjectById ( dat[Localization.ResourceStrings.DecryptResourceString ( 40628 )].IntValue () );

        if ( h != null )
          {
          if ( dat[Localization.ResourceStrings.DecryptResourceString ( 5302 )].AsObject () == null )
            h.Wear ( this );
          else
            h.HoldOn ( this, dat[Localization.ResourceStrings.DecryptResourceString ( 5302 )].ToString () );
          }
        }

      if ( dat.ContainsKey ( Localization.ResourceStrings.DecryptResourceString ( 40640 ) ) )
        {
        // Each saved value is rebuilt through ResourceCache.ParsePlist and replaces any entry
        // already under that key.
        foreach ( string k in ( (object)dat[Localization.ResourceStrings.DecryptResourceString ( 40640 )] as Dictionaries.PropertyBag )!.Keys )
          {
          values[k] = (GameItems.ValueFactory)ResourceCache.ParsePlist ( ( (Dictionaries.PropertyBag)(object)dat[Localization.ResourceStrings.DecryptResourceString ( 40640 )] )[k] );       /* Spin all the values back in place */
          GameItems.ValueFactory cur = values[k];
          if ( cur is FetcherObject )  /* Is it in string format */
            {
            // DiffSave records a null value as this marker text, so the key is removed rather than
            // kept as a string.
            if ( cur.ToString ().IsEqualToString ( Localization.ResourceStrings.DecryptResourceString ( 3714 ) ) ) /* Matches value I'm putting in to null the value */
              values.Remove ( k );
            }
          }
        }

      // Each field below is overwritten only when its key is present; an absent key leaves the
      // current value.
      if ( dat.ContainsKey ( Localization.ResourceStrings.DecryptResourceString ( 5174 ) ) ) Depth = dat[Localization.ResourceStrings.DecryptResourceString ( 5174 )].FloatValue ();
      if ( dat.ContainsKey ( Localization.ResourceStrings.DecryptResourceString ( 12602 ) ) ) State = dat[Localization.ResourceStrings.DecryptResourceString ( 12602 )].ToString ();
      if ( dat.ContainsKey ( Localization.ResourceStrings.DecryptResourceString ( 40646 ) ) ) Position_state = dat[Localization.ResourceStrings.DecryptResourceString ( 40646 )].ToString ();

      // Runs after State and Position_state are applied; fields set after this line do not take
      // part in this refresh.
      UpdateImage ( CurrentImageFile () );     /* New values may have changed images to use */

      if ( dat.ContainsKey ( Localization.ResourceStrings.DecryptResourceString ( 40654 ) ) ) Drop_position_state = dat[Localization.ResourceStrings.DecryptResourceString ( 40654 )].ToString ();
      // Only the presence of the key is checked; its stored value is not read, and a missing key
      // does not reset Open.
      if ( dat.ContainsKey ( Localization.ResourceStrings.DecryptResourceString ( 13902 ) ) ) Open = true;
      // Only key 40664 is checked, but 40672 is also read; DiffSave always writes the two
      // together.
      if ( dat.ContainsKey ( Localization.ResourceStrings.DecryptResourceString ( 40664 ) ) ) Center = new CocosSharp.CCPoint ( dat[Localization.ResourceStrings.DecryptResourceString ( 40664 )].FloatValue (), dat[Localization.ResourceStrings.DecryptResourceString ( 40672 )].FloatValue () );
      if ( dat.ContainsKey ( Localization.ResourceStrings.DecryptResourceString ( 40680 ) ) ) ObjectSyncVal = dat[Localization.ResourceStrings.DecryptResourceString ( 40680 )].IntValue ();

      ResourceCache.RegisterObject ( this, true );

      // The reloaded keys go into DirtyValuesSave so the next DiffSave writes them again even if
      // they are not changed.
      if ( dat.ContainsKey ( Localization.ResourceStrings.DecryptResourceString ( 40640 ) ) )
        DirtyValuesSave.UnionWith ( ( (object)dat[Localization.ResourceStrings.DecryptResourceString ( 40640 )] as Dictionaries.PropertyBag )!.Keys );
    }


    /// <summary>
    /// An empty uid throws at uid[0]; a uid starting with '=' is only logged and leaves the current
    /// uuid.
    /// </summary>
    private void SetUuid ( string uid )
      {
      if ( uid[0] == '=' )
        {
        Console.WriteLine ( Localization.ResourceStrings.DecryptResourceString ( 40688 ) );
        return;
        }

      // The object is unregistered under its old id before uuid is replaced.
      ResourceCache.UnregisterObject ( this );
      uuid = MyExtensions.Copy ( uid );
      ResourceCache.NoOp ( this );
      }
  
    
    /// <summary>
    /// Send the value of these variables out.
    /// </summary>
    public Dictionaries.PropertyBag DiffSave ()
      {

      Dictionaries.PropertyBag ret = new Dictionaries.PropertyBag();


      // DirtyValuesSave only grows, so every save includes all keys ever marked dirty or loaded,
      // not just those changed since the last save.
      DirtyValuesSave.UnionWith (DirtyValues );

      // DiffLoad reads Tempid from key 37620; Oid under key 5226 is not read by DiffLoad.
      if ( Oid != 0 )
        ret[Localization.ResourceStrings.DecryptResourceString ( 5226 )] = GameItems.ValueFactory.FromInt ( Oid );
      else
        ret[Localization.ResourceStrings.DecryptResourceString ( 37620 )] = GameItems.ValueFactory.FromInt ( Tempid );


      Dictionaries.PropertyBag values = new Dictionaries.PropertyBag();
      foreach ( string s in DirtyValuesSave )
        {
        // A null copy is replaced by the marker string from resource 3714, which DiffLoad turns
        // back into a removed key.
        values[s] = (GameItems.ValueFactory)ResourceCache.Plist ( this.values[s] );    /* Dupe */
        if ( values [s] == null )
          values[s] = GameItems.ValueFactory.FromObject ( Localization.ResourceStrings.DecryptResourceString ( 3714 ) );
        }

      // The nested bag is written only when it is not empty, and DiffLoad skips it when the key is
      // absent.
      if ( values.Count > 0 )
        ret[Localization.ResourceStrings.DecryptResourceString ( 40640 )] = GameItems.ValueFactory.FromObject ( values );

      // The centre is written only after it has moved from originalCenter; when it is absent,
      // DiffLoad leaves Center unchanged.
      if ( !center.Equals(originalCenter) )
        {
        ret[Localization.ResourceStrings.DecryptResourceString ( 40664 )] = GameItems.ValueFactory.FromFloat ( center.X );
        ret[Localization.ResourceStrings.DecryptResourceString ( 40672 )] = GameItems.ValueFactory.FromFloat ( center.Y );
        }
      ret [Localization.ResourceStrings.DecryptResourceString ( 5174 )] = new BoolFlag((double)Depth);

      if ( Held )
        {
        // The holding place comes from the holder; the holder is then identified by Oid when
        // positive, else by Tempid, matching the order DiffLoad checks.
        ret[Localization.ResourceStrings.DecryptResourceString ( 5302 )] = new FetcherObject ( held_by.WhereHolding ( this ));
        if ( ret[Localization.ResourceStrings.DecryptResourceString ( 5302 )] == null && this.values.ValueForKey ( Localization.ResourceStrings.DecryptResourceString ( 28156 ) ) == null )
          Console.WriteLine ( Localization.ResourceStrings.DecryptResourceString ( 40722 ) );

        if ( held_by.Oid > 0 )
          ret[Localization.ResourceStrings.DecryptResourceString ( 40618 )] = GameItems.ValueFactory.FromInt ( held_by.Oid );
        else
          ret[Localization.ResourceStrings.DecryptResourceString ( 40628 )] = GameItems.ValueFactory.FromInt ( held_by.Tempid );
        }
      else
        ret[Localization.ResourceStrings.DecryptResourceString ( 40608 )] = new BoolFlag ( Room.Speed );

      // State and Position_state are written only when not null, Open only when true, and the drop
      // position only when not empty.
      if ( state != null ) ret [Localization.ResourceStrings.DecryptResourceString ( 12602 )] = GameItems.ValueFactory.FromObject(state);
      if ( position_state != null ) ret[Localization.ResourceStrings.DecryptResourceString ( 40646 )] = GameItems.ValueFactory.FromObject (position_state);
      if ( open) ret[Localization.ResourceStrings.DecryptResourceString ( 13902 )] = new BoolFlag(true);
      if ( !drop_position_state.IsEqualToString("")) ret[Localization.ResourceStrings.DecryptResourceString ( 40654 )] = new FetcherObject ( drop_position_state);
      // ObjectSyncVal is written on every save.
      ret[Localization.ResourceStrings.DecryptResourceString ( 40680 )] = new BoolFlag(ObjectSyncVal);


      return ret;
      }

    }


  }
