/*
 * Builds a paged strip of object views along the right edge, with one container view per page:
 * page 0 shows the starting objects and pages 1..n show the layout rows from the shared
 * ResourceCache. DrawRect rebuilds every container but fills only the current page. LayoutSubviews
 * then swaps in fresh views for objects queued by QueueObject or flagged for update, and hands all
 * object views to FetcherUpdater. FetcherUpdater sets each view's opacity and touch state from the
 * room the view's object is in. SetRoom, SelectLayer and the banner's tap handler drive these
 * passes through MarkNeedsDisplay and MarkNeedsLayout.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using BriroVia;
using ExtensionMethods;
using Nodes;
using GameData;
using Sprites2;
using GameObjects;
using TouchInput;
using Localization;
using Bags;
using Notifications;
using Game.Rooms;
using Randomness;
using AnimationOptions;

namespace Game
{
internal class RoomLayer : UiView
{
	protected ResourceCache Platform;
	/// <summary>
	/// Room whose model decides which views are hidden or dimmed; DrawRect skips the layout pass
	/// and LayoutSubviews does nothing while this is null.
	/// </summary>
	protected PlayfieldLayer CurrentRoom;
	/// <summary>
	/// Objects shown on page 0; ObjectLayers holds pages 1..n, so page p maps to ObjectLayers[p -
	/// 1].
	/// </summary>
	protected List<DHObject> BaseObjects;
	protected List<List<DHObject>> ObjectLayers;
	protected List<DHObject> CurrentLayer;
	/// <summary>
	/// Container views by page index: entry 0 is the page 0 container and entry i holds row
	/// ObjectLayers[i - 1].
	/// </summary>
	protected List<UiView> LayerViews;

	/// <summary>
	/// Objects whose views LayoutSubviews must replace, kept without duplicates and emptied after
	/// each layout pass.
	/// </summary>
	protected List<DHObject> PendingObjects;

	protected int page = 0;
	protected SequenceSprite swipe;
	protected TouchSprite Banner;
	protected List<String> LayerNames;

	protected UiView ActiveLayer;

	/// <summary>
	/// True only while DrawRect runs LayoutSubviews, which shortens the animation argument there.
	/// </summary>
	protected bool IsLoading;

	public static RoomLayer Instance;

	/// <summary>The older version's name (FetcherView.SharedFetcherView).</summary>
	public static RoomLayer SharedFetcherView => Instance;

	public RoomLayer(BriroVia.CGRect frame) : base(frame)
	{
		ResourceCache labels = ResourceCache.GetShared();
		Instance = this;
		page = 0;
		PendingObjects = new List<DHObject>();
		SetContentOnlyFlag(true);
	}

	/// <summary>
	/// Normalizes the object before queuing it: an object of type 10768 is swapped for the object
	/// on it at 10792, and any object not of type 5042 is swapped for its 5042-type holder. Null
	/// results and repeats are dropped.
	/// </summary>
	public void QueueObject(BriroVia.DHObject other) {
		if (other == null) {
			return;
		}

		if (other.IsType(ResourceStrings.DecryptResourceString(10768))) {
			other = other.GetObjectOn (ResourceStrings.DecryptResourceString(10792));
		} else if (!other.IsType(ResourceStrings.DecryptResourceString(5042))) {
			other = other.GetHolderOfType (ResourceStrings.DecryptResourceString(5042));
		}

		if (other == null) {
			return;
		}

		if (PendingObjects.Contains(other)) {
			return;
		}
		PendingObjects.Add(other);
		MarkNeedsDisplay();
	}

	/// <summary>
	/// Takes a view off the strip: its object loses OverFetcher, nested views are released, and the
	/// object moves to the container found at (1000, 1000).
	/// </summary>
	public void DetachObjectView(BriroVia.ObjectView a) {
		a.Object.OverFetcher = false;

		foreach (UiView aView in a.CollectDescendants ()) {

			if (aView is BriroVia.ObjectView) {
				BriroVia.ObjectView view = (BriroVia.ObjectView)aView;

				// Nested views whose object has flag 10804 set are dropped by their parent; the
				// cast assumes that parent is an ObjectView.
				if (view.Object.Bool (ResourceStrings.DecryptResourceString (10804))) {
					((BriroVia.ObjectView)aView.GetSuperview()).Drop (view);
				}

				// Clears the interaction link on both sides so the partner view keeps no reference
				// to this one.
				if (view.InteractingWith != null) {
					view.InteractingWith.InteractingWith = null;
				}
				view.InteractingWith = null;
				continue;
			}

			if (aView is BriroVia.ParticleEmitter) {
				aView.RemoveFromSuperview ();
			}
		}

		Room2 target = ResourceCache.GetShared().FindContainerByCoords(1000, 1000);
		a.Object.Room.TransferHeld (a.Object, target);

		a.Object.OverFetcher = false;

		a.RemoveFromSuperview ();
		MarkNeedsDisplay();
	}

	public override void DrawRect (BriroVia.CGRect frame) {
		if (!ResourceCache.GetShared().IsInitialized()) {
			return;
		}

		AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(11746));

		// The loop walks a copied list because it removes subviews. TouchSprites survive, so the
		// Banner made once below is reused across redraws.
		foreach (UiView aView in new List<UiView>(this.GetSubviewList())) {
			if (aView is TouchSprite) {
				continue;
			}
			aView.RemoveFromSuperview ();
		}

		SpriteCache swipeImage = SpriteCache.Create(ResourceStrings.DecryptResourceString(11790));
		swipe = new SequenceSprite(swipeImage);
		this.AddSubview(swipe);
		this.SendToBack(swipe);
		// Puts the swipe image flush against the right edge of a 1024-wide area.
		swipe.SetFrameRect(CGRect.Make(1024f - swipeImage.GetSize().Width, 0f, swipeImage.GetSize().Width, swipeImage.GetSize().Height));
		swipe.SetUserInteractionEnabled (false);

		if (!ResourceCache.IsReady()) {
			swipe.ApplyPosition (new CCPoint (swipe.GetPositionValue().X, swipe.GetPositionValue().Y - 20));
			this.swipe.SetOpacityValue(0.75f);
		}

		BaseObjects = ResourceCache.GetShared().GetStartingRooms();
		ObjectLayers = ResourceCache.GetShared().GetLayoutRows();
		LayerNames = ResourceCache.GetShared().GetSectionTitles();

		float startx = CGRect.GetMaxX(this.GetContentRect ()) - 100;

		LayerViews = new List<UiView>();

		// Every page container spans the full 1024x768 area and starts at the swipe image's top.
		UiView combined = new UiView (CGRect.Make (0f, CGRect.GetMinY(swipe.GetContentRect ()), 1024f, 768f));
		combined.SetContentOnlyFlag(true);
		this.AddSubview (combined);
		this.LayerViews.Add (combined);
		ActiveLayer = combined;

		if (page == 0) {
			float x = startx;

			foreach (DHObject o in BaseObjects) {

				BriroVia.ObjectView view = new BriroVia.ObjectView (o, true, ResourceStrings.DecryptResourceString(11822));
				// A view shown at half scale is centred half its scaled width left of x. For
				// example, a 120-wide view sits with its centre at x - 30 and covers x - 60 to x;
				// x then moves 60 left.
				CCPoint point = new CCPoint (x - CGRect.GetWidth(view.GetContentRect()) / 4.0f, CGRect.GetHeight(view.GetContentRect()) / 4.0f + 10);

				// An object held by a 10768-type holder is shown through its holder's view. The
				// holder view is lowered by a quarter of the height difference, so a 200-high
				// holder over a 120-high object moves 20 lower.
				if (o.IsHeld && o.held_by.IsType (ResourceStrings.DecryptResourceString(10768))) {
					view = new BriroVia.ObjectView (o.held_by, true, ResourceStrings.DecryptResourceString(11822));
					view.ApplyPosition (new CCPoint (point.X, point.Y - (CGRect.GetHeight(view.GetContentRect()) - o.Height) / 4.0f));
				} else {
					view.ApplyPosition (point);
				}

				combined.AddSubview (view);
				view.DrawRect (new BriroVia.CGRect (0f, 0f, 0f, 0f));
				view.FetcherPoint = point;
				view.SetScaleXValue (0.5f);
				view.FetcherScale = 0.5f;

				// Objects already in the current room, or held by a 5042-type holder, stay in
				// place but are invisible and ignore touches.
				if (o.Room == CurrentRoom?.Model || (o.IsHeld && o.held_by.IsType (ResourceStrings.DecryptResourceString(5042)))) {
					view.SetOpacityValue (0f);
					view.SetUserInteractionEnabled (false);
				} else {
					view.SetOpacityValue (1f);
					view.SetUserInteractionEnabled (true);
				}

				x -= CGRect.GetWidth(view.GetContentRect()) * 0.5f;
			}
		}

		// Only the page 0 container's opacity is set here; row containers keep their default.
		combined.SetOpacityValue ((page == 0) ? 1f : 0f);

		int sv = 1;

		foreach (List<DHObject> list in ObjectLayers) {
			combined = new UiView (CGRect.Make (0f, CGRect.GetMinY(swipe.GetContentRect ()), 1024f, 768f));
			combined.SetContentOnlyFlag(true);
			this.AddSubview (combined);
			this.LayerViews.Add (combined);

			float x = startx;

			// Only the selected row gets views, so other row containers stay empty until a later
			// redraw.
			if (page == sv) {
				foreach (DHObject o in list) {

					BriroVia.ObjectView view = new BriroVia.ObjectView (o, true, ResourceStrings.DecryptResourceString(11830));

					float maxHeight = 150f;
					// The division is integer, so 360 is split evenly: 3 objects give 120 per slot
					// and 7 give 51.
					float slotWidth = 360 / list.Count;
					float height = view.GetContentRect().Size.Height;
					float width = view.GetContentRect().Size.Width;
					// The scale fits the view to 150 high, shrinks it to fit the slot width, and
					// is capped at 0.9. For a 100x200 view in a 120 slot: 150/200 = 0.75, the
					// width becomes 75, so 0.75 stands and the gap is 45.
					float scale = maxHeight / height;
					if (width * scale > slotWidth) {
						scale = slotWidth / width;
					}
					if (scale > 0.9f) {
						scale = 0.9f;
					}
					float gap = slotWidth - width * scale;

					if (o.IsHeld && o.held_by.IsType (ResourceStrings.DecryptResourceString(10768))) {
						view = new BriroVia.ObjectView (o.held_by, true, ResourceStrings.DecryptResourceString(11830));
					}

					combined.AddSubview (view);
					view.DrawRect (new BriroVia.CGRect (0f, 0f, 0f, 0f));

					// A view with a NaN measure stays added but is not positioned, scaled or
					// recorded.
					if (float.IsNaN(scale) || float.IsNaN(x) || float.IsNaN(width)) {
						continue;
					}

					// The position is the centre, rounded up: half the scaled width left of x, and
					// half the scaled height plus 5 up. In the example above that is x - 37.5
					// rounded up, and 80.
					view.ApplyPosition(new CCPoint((float)Math.Ceiling(x - width * scale / 2f), (float)Math.Ceiling(height * scale / 2f) + 5f));
					view.SetScaleXValue (scale);
					x -= CGRect.GetWidth(view.GetContentRect()) * scale + gap;

					if (o.Room == CurrentRoom?.Model) {
						view.SetOpacityValue (0.2f);
					}

					view.FetcherScale = scale;
					// FetcherPoint and FetcherScale keep the home position, which LayoutSubviews
					// and RebuildObjectViews copy onto replacement views.
					view.FetcherPoint = view.GetPositionValue();
				}
			}

			sv++;
		}

		if (Banner == null) {
			SpriteCache bannerImage = SpriteCache.Create(ResourceStrings.DecryptResourceString(11836));
			Banner = new TouchSprite ();
			this.Banner.AddHandler(new Action(this.ShowNextLayer), ButtonEventType.TouchUpInside);
			this.Banner.ConfigureSprite(bannerImage, AlignmentMode.Left);
			// The banner sits 10 below the swipe image's top when the cache is ready and 20
			// otherwise.
			Banner.SetFrameRect(CGRect.Make(1024f - bannerImage.GetSize().Width, CGRect.GetMinY(swipe.GetFrameRect()) + (ResourceCache.IsReady() ? 10 : 20), bannerImage.GetSize().Width, bannerImage.GetSize().Height));
			this.AddSubview (Banner);
		}

		if (CurrentRoom == null) {
			return;
		}

		this.IsLoading = true;
		LayoutSubviews ();
		this.IsLoading = false;
	}

	/// <summary>
	/// Steps to the next page, going back to 0 past the last container or when none exist.
	/// </summary>
	private void ShowNextLayer() {
		int p = this.page + 1;
		if (LayerViews == null || p >= this.LayerViews.Count) {
			p = 0;
		}
		this.SelectLayer(p);
	}

	public void SelectLayer(int n) {
		if (n == page && CurrentLayer != null) {
			return;
		}

		// Page n may equal ObjectLayers.Count because page 0 comes before the rows. When
		// ObjectLayers is null the lifted comparison is false.
		if (n > ObjectLayers?.Count) {
			n = 0;
		}

		if (n >= LayerNames.Count) {
			n = 0;
		}

		this.page = n;
		// Requires the layer lists built by DrawRect, since page p above 0 reads ObjectLayers[p -
		// 1].
		this.CurrentLayer = (page == 0) ? BaseObjects : ObjectLayers[page - 1];

		if (Banner != null) {
			// The banner image name is the page's section title plus a fixed resource suffix.
			this.Banner.ConfigureSprite (SpriteCache.Create(LayerNames[n] + ResourceStrings.DecryptResourceString(11860)), AlignmentMode.Left);
		}

		MarkNeedsLayout();
	}

	/// <summary>
	/// Switches to the page holding the object, after swapping a 10768-type object for the object
	/// on it. No switch happens if the current page already lists it. The loop keeps the last
	/// matching row, and an object found nowhere keeps the current page.
	/// </summary>
	public void FindObjectLayer(BriroVia.DHObject o) {
		if (o.IsType(ResourceStrings.DecryptResourceString(10768))) {
			o = o.GetObjectOn (ResourceStrings.DecryptResourceString(10792));
		}

		int index = page;

		if (CurrentLayer != null && CurrentLayer.Contains(o)) {
			return;
		}

		if (BaseObjects.Contains(o)) {
			index = 0;
		} else {
			int combIndex = 0;
			foreach (List<DHObject> list in ObjectLayers) {
				combIndex++;
				if (list.Contains(o)) {
					index = combIndex;
				}
			}
		}

		SelectLayer(index);
	}

	public void OnEnter() {

	}

	public void jumpRight() {

	}

	public void SelectFirstLayer() {
		this.SelectLayer(0);
	}

	public override void LayoutSubviews () {
		FetcherUpdater updater = new FetcherUpdater ();
		updater.Layer = this;

		if (CurrentRoom == null) {
			return;
		}

		if (ObjectLayers == null) {
			return;
		}

		// Objects flagged for update are queued and their flag cleared, so each flag is acted on
		// once.
		foreach (List<DHObject> list in ObjectLayers) {
			foreach (DHObject o in list) {
				if (o.NeedsFetcherUpdate) {
					QueueObject (o);
					o.NeedsFetcherUpdate = false;
				}
			}
		}

		updater.Room = CurrentRoom.Model;
		EventRelay.GetSharedInstance ();

		foreach (DHObject o in PendingObjects) {
			foreach (UiView v in this.CollectDescendants()) {

				if (!(v is BriroVia.ObjectView)) {
					continue;
				}

				BriroVia.ObjectView view = ((BriroVia.ObjectView)v);

				if (view.Object != o) {
					continue;
				}

				BriroVia.ObjectView replacement;
				// The replacement keeps the old view's name suffix and shows the holder when the
				// object is held by a 10768-type holder.
				if (o.IsHeld && o.held_by.IsType (ResourceStrings.DecryptResourceString (10768))) {
					replacement = new BriroVia.ObjectView (o.held_by, true, view.GetNameSuffix ());
				} else {
					replacement = new BriroVia.ObjectView (o, true, view.GetNameSuffix ());
				}

				// When the matched view sits inside a 10768-type holder view, the holder view is
				// what gets replaced and removed.
				if (view.GetSuperview () is BriroVia.ObjectView && ((BriroVia.ObjectView)view.GetSuperview ()).Object.IsType (ResourceStrings.DecryptResourceString (10768))) {
					view = (BriroVia.ObjectView)view.GetSuperview ();
				}

				view.GetSuperview ().AddSubview (replacement);
				replacement.DrawRect (new BriroVia.CGRect (0f, 0f, 0f, 0f));
				replacement.SetScaleXValue (view.GetScaleXValue ());
				replacement.ApplyPosition (view.FetcherPoint);
				replacement.SetOpacityValue (view.GetOpacityValue ());
				replacement.FetcherScale = view.FetcherScale;
				replacement.FetcherPoint = view.FetcherPoint;

				if (o.IsHeld && o.held_by.IsType (ResourceStrings.DecryptResourceString (10768))) {
					replacement.ApplyPosition (new CCPoint (replacement.FetcherPoint.X, replacement.FetcherPoint.Y - (CGRect.GetHeight (replacement.GetContentRect ()) - o.Height) / 4f));
				}

				view.RemoveFromSuperview ();
			}
		}

		PendingObjects.Clear ();

		// The updater gets every object from all pages and every descendant view, not only the
		// current page's.
		updater.Objects = new List<DHObject> ();
		updater.Objects.AddRange (BaseObjects);
		foreach (List<DHObject> list in ObjectLayers) {
			updater.Objects.AddRange (list);
		}

		this.swipe.SetOpacityValue((this.page == 0) ? 0.8f : 0.5f);
		updater.Views = CollectDescendants ();

		// This value is the first argument of AnimateInternal: 0.25 normally and 0.01 during a
		// DrawRect pass.
		double before = 0.25;
		if (IsLoading) {
			before = 0.01;
		}

		UiView.AnimateInternal (before, 0d, EaseType.EaseOut, new Action (updater.UpdateFetchers), null);
	}

	public void SetRoom(PlayfieldLayer canvasvc) {
		this.CurrentRoom = canvasvc;
		MarkNeedsDisplay();
	}
	
	public void ClearLayers() {
		BaseObjects = null;
		ObjectLayers = null;
		LayerViews = null;
		CurrentLayer = null;
		MarkNeedsLayout();
	}

	/// <summary>
	/// After a view is chosen, every page 0 entry that shares the object's PersonType is replaced
	/// by that object, and the new order is saved to preferences. A hidden replacement view is then
	/// placed at the old view's home position.
	/// </summary>
	public void RebuildObjectViews (BriroVia.ObjectView v) {
		DHObject o = v.Object;
		bool grip = false;

		if (o.IsType(ResourceStrings.DecryptResourceString(10768))) {
			o = o.GetObjectOn (ResourceStrings.DecryptResourceString(10792));
			grip = true;
		}

		string person_type = o.PersonType;

		List<DHObject> order = new List<DHObject>(5);

		foreach (var o2 in BaseObjects) {
			if (person_type.IsEqualToString(o2.PersonType)) {
				order.Add (o);
			} else {
				order.Add (o2);
			}
		}

		BaseObjects.Clear ();
		BaseObjects.AddRange (order);

		ResourceCache.SaveObjectsToPreferences (order);

		BriroVia.ObjectView view;
		if (o.IsHeld && o.held_by.IsType(ResourceStrings.DecryptResourceString(10768))) {
			view = new BriroVia.ObjectView (o.held_by, true, v.GetNameSuffix ());
		} else {
			view = new BriroVia.ObjectView (o, true, v.GetNameSuffix ());
		}

		v.GetSuperview ().AddSubview (view);
		view.DrawRect (new BriroVia.CGRect (0f, 0f, 0f, 0f));
		view.FetcherScale = v.FetcherScale;
		view.FetcherPoint = v.FetcherPoint;
		view.ApplyPosition (view.FetcherPoint);

		if (grip) {
			view.ApplyPosition (new CCPoint (view.FetcherPoint.X, view.FetcherPoint.Y - (CGRect.GetHeight (view.GetContentRect ()) - o.Height) / 4f));
		}

		view.SetScaleXValue (view.FetcherScale);
		view.SetOpacityValue (0f);
		view.SetUserInteractionEnabled (false);

		// If the chosen view was already on the page 0 container, no further swap is needed.
		if (v.GetSuperview () == ActiveLayer) {
			return;
		}

		UiView layer = ActiveLayer;

		// Each page 0 view whose object shares the PersonType is swapped for a hidden half-scale
		// copy at the same home point. The cast relies on DrawRect adding only ObjectViews to that
		// container.
		foreach (UiView aView in new List<UiView> (layer.GetSubviewList ())) {
			BriroVia.ObjectView old = (BriroVia.ObjectView)aView;

			if (!person_type.IsEqualToString (old.Object.PersonType)) {
				continue;
			}

			BriroVia.ObjectView copy;
			if (o.IsHeld && o.held_by.IsType (ResourceStrings.DecryptResourceString (10768))) {
				copy = new BriroVia.ObjectView (o.held_by, true);
			} else {
				copy = new BriroVia.ObjectView (o, true);
			}

			layer.AddSubview (copy);
			copy.DrawRect (new BriroVia.CGRect (0f, 0f, 0f, 0f));
			copy.ApplyPosition (old.FetcherPoint);
			copy.SetScaleXValue (0.5f);
			copy.FetcherScale = 0.5f;
			copy.FetcherPoint = old.FetcherPoint;

			if (o.IsHeld && o.held_by.IsType (ResourceStrings.DecryptResourceString (10768))) {
				copy.ApplyPosition (new CCPoint (copy.FetcherPoint.X, copy.FetcherPoint.Y - (CGRect.GetHeight (copy.GetContentRect ()) - o.Height) / 4f));
			}

			copy.SetOpacityValue (0f);
			copy.SetUserInteractionEnabled (false);
			aView.RemoveFromSuperview ();
		}
	}

	public override UiView HitTest(CocosSharp.CCPoint point) {
		UiView ret;

		// Touches go first to the current page's views, then only to TouchSprite children such as
		// the banner; the swipe image and other pages get none.
		if (LayerViews != null)
		foreach (UiView aView in LayerViews[page].GetSubviewList())
		{
			ret = aView.HitTest(aView.ConvertPointFromView(point, this));
		    if (ret == null) {

				continue;
			}

			return ret;
		}

		foreach (UiView child in GetSubviewList())
		{
			if (!(child is TouchSprite))
			{
				continue;
			}
			ret = child.HitTest(child.ConvertPointFromView(point, this));
		    if (ret == null)
		    {
				continue;
			}
			return ret;
		}

		return null;
	}

	/// <summary>
	/// Holds a snapshot of objects, views and room taken by LayoutSubviews and applies visibility
	/// when the animation runs UpdateFetchers.
	/// </summary>
	private sealed class FetcherUpdater {
		public List<DHObject> Objects;
		public CCRawList<UiView> Views;
		public RoomLayer Layer;
		public Room2 Room;

		internal void UpdateFetchers() {
			foreach (DHObject o in Objects) {
				foreach (UiView aView in Views) {
					if (!(aView is BriroVia.ObjectView)) {
						continue;
					}

					BriroVia.ObjectView view = (BriroVia.ObjectView)aView;

					// Matches views of the object itself or of a carrier whose 10792 object is it.
					// Views nested inside another ObjectView are skipped.
					if (view.Object != o && view.Object.GetObjectOn (ResourceStrings.DecryptResourceString (10792)) != o) {
						continue;
					}

					if (aView.GetSuperview () is BriroVia.ObjectView) {
						continue;
					}

					float current = aView.GetOpacityValue ();
					float target;
					bool firstLayer = aView.GetSuperview () == Layer.LayerViews[0];

					// Objects in the current room, in the snapshot room, or on page 0 held by a
					// 5042-type holder get target 0. The exception is a current-room object with
					// OverFetcher set, which gets 0.7 and still ignores touches. All other objects
					// get 1 and accept touches.
					if (o.Room == Layer.CurrentRoom.Model || o.Room == Room || (firstLayer && o.IsHeld && o.held_by.IsType (ResourceStrings.DecryptResourceString (5042)))) {
						if (o.Room == Layer.CurrentRoom.Model && o.OverFetcher) {
							aView.SetUserInteractionEnabled (false);
							target = 0.7f;
						} else {
							target = 0f;
							aView.SetUserInteractionEnabled (false);
						}
					} else {
						target = 1f;
						aView.SetUserInteractionEnabled (true);
					}

					if (current != target && target > 0f) {
						aView.SetOpacityValue (target);
					}

					// A target of 0 hides page 0 views fully but leaves row views dimmed at 0.2.
					if (target == 0f) {
						aView.SetOpacityValue (firstLayer ? 0f : 0.2f);
					}
				}
			}
		}
	}
}
}
