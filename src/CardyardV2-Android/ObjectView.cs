/*
 * Hand-over logic for held things in a room of views: Hold takes another view into one of this
 * object's parts, StartMoving lifts a held view out into the room for dragging, and
 * CreateHoldingGhostViews stands room-level ghosts in for held children. The model (DHObject
 * holding, dropping, centers) and the view tree (superviews, positions, z order) are updated
 * together, with positions converted between coordinate spaces at each re-parenting. Optional
 * static methods on Holders, found by reflection from a part name or a "Holder" string with its
 * first letter capitalised, lay out the holder after changes.
 */
using System;
using System.Reflection;
using ExtensionMethods;
using Nodes;
using Game;
using Localization;
namespace BriroVia
{
	partial class ObjectView : UiView
	{
		/// <summary>
		/// Places thingview in this object's part; whatever is already on that part is dropped or
		/// pushed aside first, and the room is re-queued at the end.
		/// </summary>
		public void Hold (ObjectView thingview, string part)
		{
			GhostSyncer syncer = new GhostSyncer ();
			syncer.Owner = thingview;

			thingview.ApplyPosition (ConvertPointFromView (thingview.GetPositionValue (), thingview.FindSuperview ()));

			if (thingview.Object.Holding != null) {
				foreach (string holding in thingview.Object.Holding.Keys) {
					GameItems.ValueFactory held = thingview.Object.Holding.GetValue (holding);
					// Starts empty, so a held value that is neither a DHObject nor an ObjectList
					// contributes nothing.
					Collections2.ObjectList holdeds = new Collections2.ObjectList (Array.Empty<GameItems.ValueFactory> ());
					if (held is DHObject) {
						holdeds.Add (held);
					} else if (held is Collections2.ObjectList) {
						// A copy is walked, so the DropFrom/HoldOn calls below do not alter the
						// list being enumerated.
						holdeds = ((Collections2.ObjectList)held).Copy ();
					}

					foreach (DHObject holded in holdeds) {
						// Only children still marked as moving are settled; DropFrom then HoldOn
						// re-seats each one in the same slot.
						if (!holded.Moving) {
							continue;
						}
						thingview.Object.DropFrom (holded, holding);
						thingview.Object.HoldOn (holded, holding);
						holded.StopMoving ();

						ObjectView holdedview = thingview.FindObjectView (holded);

						// A hidden child view has a ghost in the room; that room ghost is detached
						// and removed before the child is shown again.
						if (holdedview.GetHidden ()) {
							ObjectView roomholdedview = thingview.RoomView.FindViewForObject (holded);
							if (roomholdedview.Ghost != null) {
								roomholdedview.Ghost.GhostOf = null;
								roomholdedview.Ghost.RemoveFromSuperview ();
								roomholdedview.Ghost = null;
							}
						}
						holdedview.ApplyPosition (holded.Center);
						if (holdedview.Ghost != null) {
							holdedview.Ghost.GhostOf = null;
							holdedview.Ghost.RemoveFromSuperview ();
							holdedview.Ghost = null;
						}
						holdedview.SetHidden (false);
						holdedview.SetUserInteractionEnabled (true);
					}
				}
			}

			// Clears the target part: a moving occupant is simply released, a resting one is
			// evicted and placed elsewhere.
			if (Object.HasPart (part) && Object.GetObjectOn (part) != null) {
				var otherthingview = FindObjectView (Object.GetObjectOn (part));
				if (otherthingview.Object.Moving) {
					// Position_state is saved and restored around Drop so the moving occupant
					// keeps its own state.
					String position_state = otherthingview.Object.Position_state.Copy ();
					otherthingview.Object.held_by.Drop (otherthingview.Object);
					otherthingview.Object.Position_state = position_state;
				} else {
					if (otherthingview.Ghost != null) {
						otherthingview.Ghost.GhostOf = null;
						otherthingview.Ghost.RemoveFromSuperview ();
						otherthingview.Ghost = null;
						otherthingview.ApplyPosition (otherthingview.Object.Center);
						otherthingview.SetUserInteractionEnabled (true);
						otherthingview.SetHidden (false);
					}
					otherthingview.ApplyPosition (ConvertPointBetweenViews (otherthingview.GetPositionValue (), RoomView));

					// Ghosts of the evicted object's resting children become its real children
					// again, converted into its coordinates, and the hidden originals are removed.
					foreach (var v in otherthingview.GetSubviewList ()) {
						ObjectView subview = v as ObjectView;
						if (subview == null || subview.Ghost == null || subview.Object.Moving) {
							continue;
						}
						var ghost = subview.Ghost;
						ghost.AssignNameTags ();
						subview.Ghost = null;
						ghost.ApplyPosition (ghost.FindSuperview ().ConvertPointBetweenViews (ghost.GetPositionValue (), otherthingview));
						subview.RemoveFromSuperview ();
						otherthingview.AddSubview (ghost);
						ghost.GhostOf = null;
					}

					Drop (otherthingview);

					if (ExtensionMethods.MyExtensions.IsEqualToString (part, "cwe")) {
						// For part "cwe" the evicted object is put 60 units left or right of its
						// spot (x=100 becomes 40 or 160), at this view's y, 30 above its own Z,
						// with its drift vector zeroed.
						otherthingview.Object.PlaceAtMinz (new CocosSharp.CCPoint (otherthingview.GetPositionValue ().X + (ExtensionMethods.MyExtensions.IsEqualToString (Object.StringValue ("cwe"), ResourceStrings.DecryptResourceString (13322)) ? -60 : 60), GetPositionValue ().Y), otherthingview.Object.Z + 30f);
						otherthingview.Object.Position_state = "";
						otherthingview.Object.Drop_position_state = "";
						otherthingview.Object.Vector_x = 0;
						otherthingview.Object.Vector_y = 0;
					} else {
						otherthingview.Object.PlaceAtMinz (new CocosSharp.CCPoint (otherthingview.GetPositionValue ().X, otherthingview.GetPositionValue ().Y), Object.Z);
					}

					otherthingview.UpdatePosition ();
				}
			}

			Object.HoldOn (thingview.Object, part);
			thingview.attachment.SetZOrder (0);
			AddSubview (thingview);
			thingview.UpdateImage ();

			// Centers thingview in the part's rect; for one part its bottom sits on the rect's
			// bottom (minY 10, height 40 gives y 30), otherwise its "Offset" is subtracted from
			// the mid y (midY 50, Offset 5 gives 45).
			if (Object.HasPart (part)) {
				CGRect rect = Object.GetRectFor (part).ToRect ();
				if (ExtensionMethods.MyExtensions.IsEqualToString (part, ResourceStrings.DecryptResourceString (40328))) {
					thingview.Object.Center = new CocosSharp.CCPoint (CGRect.GetMidX (rect), CGRect.GetMinY (rect) + thingview.Object.Height / 2);
				} else {
					thingview.Object.Center = new CocosSharp.CCPoint (CGRect.GetMidX (rect), CGRect.GetMidY (rect) - (float)thingview.Object.NumberValue ("Offset"));
				}
			} else {
				thingview.Object.Center = thingview.GetPositionValue ();
				// With no such part, a Holders method named after it ("cwe" becomes "Cwe") is
				// invoked with this view.
				var holderr = typeof(Holders).GetMethod (part.Substring (0, 1).ToUpper () + part.Substring (1));
				if (holderr != null) {
					holderr.Invoke (null, new ObjectView[]{ this });
				}
			}

			// If this object's holder has a nonzero offset and this object is at rest, its
			// children need ghosts; the new ghost is widened to 1.2 and animated back to
			// thingview's scale over 0.3 seconds.
			if (Object.IsHeld && Object.held_by.NumberValue (ResourceStrings.DecryptResourceString (40142)) != 0 && !Object.Moving) {
				CreateHoldingGhostViews ();
				if (thingview.Ghost != null) {
					thingview.Ghost.SetScaleXValue (1.2f);
					UiView.Animate (0.3, syncer.Sync);
				}
			} else if (!ExtensionMethods.MyExtensions.IsEqualToString (part, "cwe")) {
				thingview.UpdatePosition ();
			}

			// thingview's own "Holder" method, if any, runs after it is placed.
			String holder = thingview.Object.StringValue ("Holder");
			if (holder != null) {
				var holderr = typeof(Holders).GetMethod (holder.Substring (0, 1).ToUpper () + holder.Substring (1));
				if (holderr != null) {
					holderr.Invoke (null, new ObjectView[]{ thingview });
				}
			}

			RoomLayer.Instance.QueueObject (Object);
		}

		/// <summary>
		/// Lifts this view out of its holder into the room while keeping its screen position, then
		/// marks the object as moving.
		/// </summary>
		public void StartMoving ()
		{
			if (ForFetcher) {
				foreach (object v in CollectDescendants()) {
					if (v is ObjectView) {
						((ObjectView)v).ForFetcher = false;

					}
				}
			}
			if (Object.IsHeld) {
				CocosSharp.CCPoint wherefrom = GetPositionValue ();
				UiView superview = FindSuperview ();
				RoomView.AddChildView (this);
				ApplyPosition (superview.ConvertPointBetweenViews (wherefrom, FindSuperview()));
				attachment.SetZOrder (400000);
				DHObject handler = Object.held_by;
				// The part name is read before Drop, since afterwards the object is no longer held
				// there; it names the Holders method that relays out the former superview.
				var glory = Object.held_by.WhereHolding (Object);
				Object.held_by.Drop (Object);
				if (superview is ObjectView) {
					var holderr = typeof(Holders).GetMethod (glory.Substring (0, 1).ToUpper () + glory.Substring (1));
					if (holderr != null) {
						holderr.Invoke (null, new UiView[]{ superview });
					}
				}
				String holder = Object.StringValue ("Holder");
				if (holder != null) {
					var holderr = typeof(Holders).GetMethod (holder.Substring (0, 1).ToUpper () + holder.Substring (1));
					if (holderr != null) {
						holderr.Invoke (null, new ObjectView[]{ this });
					}
				}
				// When the holder is of type "cardzhand", the moving object itself is updated and
				// queued instead of the holder.
				if (handler.IsType ("cardzhand")) {
					handler = Object;
				}
				handler.Updated ();
				RoomLayer.Instance.QueueObject (handler);
				UpdateImage ();
			}

			Object.StartMoving ();
			if (!Object.BoolValue ("learning")) {
				attachment.SetZOrder (200000);
			}
		}

		/// <summary>Sits this person (or thing) on the seat of the other.</summary>
		public void Sit (ObjectView seat)
		{
			seat.Hold (this, ResourceStrings.DecryptResourceString (10792));
		}

		/// <summary>
		/// A thing held by one whose contents stand out in front of it (a drawer in a cabinet: "ghost_offset")
		/// shows what it holds as ghosts in the room, that are touched and dragged in place of the hidden originals.
		/// </summary>
		public void CreateHoldingGhostViews ()
		{
			if (RoomView == null || !Object.IsHeld) {
				return;
			}
			// Ghost layer is this view's layer plus the offset, e.g. layer 3 with offset 2 gives
			// 5; an offset of 0 means no ghosts.
			int offset = (int)Object.held_by.NumberValue (ResourceStrings.DecryptResourceString (40142));
			if (offset == 0) {
				return;
			}
			foreach (UiView v in GetSubviewList ()) {
				ObjectView original = v as ObjectView;
				// Children that already have a ghost or are moving are skipped, so repeated calls
				// add no duplicates.
				if (original == null || original.Ghost != null || original.Object.Moving) {
					continue;
				}
				var ghost = new ObjectView (original.Object, false, GetNameSuffix ());
				ghost.ApplyPosition (original.Object.GetCenterInRoom ());
				RoomView.AddChildView (ghost);
				ghost.attachment.SetLayer (attachment.GetLayer () + offset);
				ghost.GhostOf = original;
				original.Ghost = ghost;
				original.SetHidden (true);
				original.SetUserInteractionEnabled (false);
			}
		}

		/// <summary>Brings a ghost back to the size of the thing it stands for.</summary>
		private sealed class GhostSyncer
		{
			public ObjectView Owner;

			internal void Sync ()
			{
				// Runs inside the animation block, so the ghost's x scale eases to its owner's.
				if (Owner.Ghost != null) {
					Owner.Ghost.SetScaleXValue (Owner.GetScaleXValue ());
				}
			}
		}

		/// <summary>
		/// Re-parents a held view into the room like StartMoving, but leaves the model holding it
		/// and does not mark the object as moving.
		/// </summary>
		private void StartMovingLocalDrag()
		{
			if (ForFetcher) {
				foreach (object v in CollectDescendants()) {
					if (v is ObjectView) {
						((ObjectView)v).ForFetcher = false;

					}
				}
			}
			if (Object.IsHeld) {
				CocosSharp.CCPoint wherefrom = GetPositionValue ();
				UiView superview = FindSuperview ();
				RoomView.AddChildView (this);
				ApplyPosition (superview.ConvertPointBetweenViews (wherefrom, FindSuperview()));
				attachment.SetZOrder (400000);
				DHObject handler = Object.held_by;
				if (handler.IsType ("cardzhand")) {
					handler = Object;
				}
				RoomLayer.Instance.QueueObject (handler);
			}
			if (!Object.BoolValue ("learning")) {
				attachment.SetZOrder (200000);
			}
		}


	}
}
