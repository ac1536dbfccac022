/*
 * Moves the view between rooms laid out on a grid and scrolls inside rooms wider than one screen.
 * ShowObject handles every room change: unless forced, it refuses while a change is pending or the
 * backdrop is animating. Otherwise it sets IsTransitioning, finds the view for the room and index,
 * hands that view to the banner layer and starts an animation whose callbacks come from a
 * CaptureContext. The scroll and neighbour methods read the current index from Backdrop2 and
 * either animate inside the room or ask the current cache for an adjacent tile and pass it to
 * ShowObject. ResetStoredViews restores a saved position, and GetDirector builds the scaled root
 * view once.
 */
using System;

using System.Collections.Generic;

using CocosSharp;

using Bags;

using Game;

using Game.Rooms;

using GameScreens;

using Localization;

using Music;

using Nodes;

using Randomness;

using Sprites2;

using TouchInput;

using SlotViews;

namespace App.DragInteraction
{
	partial class GameLayer
	{
		protected ResourceCache RootNode;
		protected Room2 PlayerData;
		protected PlayfieldLayer Sound;
		protected ObjectViewLayer Backdrop2;
		protected UiView Canvas;
		protected RoomLayer Banner;
		protected UiView Backdrop;
		protected IList<WeakReference> WeakCache;
		protected BriroVia.CGRect Bounds;
		protected CCPoint Offset;
		protected bool IsPanning;
		protected bool IsBusy;
		/// <summary>
		/// Set by ShowObject when a room change starts and cleared there if the view lookup fails.
		/// While it is set, unforced ShowObject calls, AdjustScroll and CenterSelection return at
		/// once.
		/// </summary>
		protected bool IsTransitioning;
		private UiView leftPanel;
		private SequenceState firstSlot;
		private SequenceState handleBottom;
		private SequenceState handleLeft;
		private SequenceState fourthSlot;
		private SequenceState cornerTopLeft;
		private SequenceState cornerBottomRight;
		private List<SequenceState> PrimarySlots;
		private List<SequenceState> SecondarySlots;
		protected TouchSprite BottomButton;
		protected TouchSprite RightButton;
		protected TouchSprite LeftButton;
		protected TouchSprite CenterButton;
		protected TouchSprite ResetButton;
		protected TouchSprite Background;
		protected SequenceSprite ActiveSprite;
		protected UiView Highlight;
		protected UiView Director;
		protected double PanVelocity;
		protected double ZoomVelocity;
		protected CCPoint LastTouch;
		protected MainScreen Animator;
		protected bool IsSelecting;
		public bool IsEditable;
		protected bool IsPendingUpdate;

		public bool CanZoomIn()
		{
            // True if either a room change is pending or the backdrop is animating, whereas
            // CanZoomOut needs both at once.
            return IsTransitioning || this.Backdrop2.IsAnimating();
		}

		/// <summary>Whether the house is moving between rooms (touches wait for it).</summary>
		public bool HasActiveController() => CanZoomIn();

		public MainScreen GetActiveController() => GetLayout();

		public bool CanZoomOut()
		{
			return IsTransitioning && this.Backdrop2.IsAnimating();
		}

		private bool ShouldAnimate()
		{
			return true;
		}

		public MainScreen GetLayout()
		{
			return Animator;
		}

		public void SetLayout(MainScreen layout)
		{
			Animator = layout;
		}

		public PlayfieldLayer GetViewSet()
		{
			return Sound;
		}

		/// <summary>The room now shown.</summary>
		public PlayfieldLayer GetRoomView() => GetViewSet();

		public void ResetStoredViews(ResourceCache cache)
		{
			// Reads three saved integer settings as the room column, the room row and the view
			// index inside that room.
			RootNode = cache;
			int x = AppUtilities.GetIntSetting(ResourceStrings.DecryptResourceString(6644));
			int y = AppUtilities.GetIntSetting(ResourceStrings.DecryptResourceString(6664));
			int index = AppUtilities.GetIntSetting(ResourceStrings.DecryptResourceString(6680));
			// Sound is null until a room has been shown, so nothing is purged on the first call.
			if (Sound != null)
			{
				foreach (var view in Sound.CollectDescendants())
				{
					if ((object)view is BriroVia.ObjectView objectView)
						objectView.Object.PurgeStoredViews();
				}
			}
			// If no room exists at the saved coordinates, shows the room at (202, 99) with index 1
			// instead.
			Room2 room = RootNode.FindContainerByCoords(x, y);
			if (room != null)
				ShowObject(room, index);
			else
				ShowObject(RootNode.FindContainerByCoords(202, 99), 1);
		}

		public UiView GetDirector()
		{
			if (Director == null)
			{
				// Built only on the first call; later calls return the same view.
				Director = new UiView(BriroVia.CGRect.Make(0f, 0f, 1024f, 768f));
				CCSize screenSize = ResourceCache.GetScreenSize();
				float width = screenSize.Width;
				float height = screenSize.Height;
				ResourceCache.Refresh();
				float originalWidth = width;
				float originalHeight = height;
				// The screen is rescaled to a height of 768, so height always ends as 768 and the
				// first scale is 768/700. For a 2048x1536 screen, width becomes 1024, and 1024
				// times that scale is about 1123, which is more than 1024, so the scale falls back
				// to 1. For a 2436x1125 screen, width becomes about 1663, so the scale stays about
				// 1.097 and its square root, about 1.047, is kept.
				width /= height / 768f;
				height = width / originalWidth * originalHeight;
				Director.SetScaleXValue(height / 700f);
				ResourceCache.SetGravity(700f);
				if (1024f * Director.GetScaleXValue() > width)
				{
					Director.SetScaleXValue(1f);
					ResourceCache.SetGravity(768f);
				}
				else
				{
					ResourceCache.InitializeSession();
				}
				Director.SetScaleXValue((float)Math.Sqrt(Director.GetScaleXValue()));
			}
			return Director;
		}

		/// <summary>
		/// The view that holds the game: the director, inside the title screen's house view (the older start,
		/// BriroViaAppDelegate, builds the game before its title screen and puts the view there itself).
		/// </summary>
		public UiView GetRootView()
		{
			UiView root = GetDirector();
			// Adds the director to the menu view only while it has no superview, so repeated calls
			// do not add it twice.
			if (root.FindSuperview() == null && Animator != null)
				Animator.GetMenuView().AddSubview(root);
			return root;
		}

		public void SelectObject(Room2 room)
		{
			ShowObject(room, 0);
		}

		public void ShowObject(Room2 room, int index, bool force = false)
		{
			// The context carries the room and this layer into the animation callbacks.
			CaptureContext context = new CaptureContext();
			context.Handle = room;
			context.Owner = this;
			// A null room, for example a missing neighbour tile, returns without logging or
			// changing state.
			if (context.Handle == null)
				return;
			if (!force)
			{
				if (IsTransitioning)
				{
					AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(9632));
					return;
				}
				if (Backdrop2.IsAnimating())
				{
					AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(9644));
					return;
				}
			}
			IsTransitioning = true;
			// ApplyMoves runs on the old room view, and the banner is emptied, before Sound is
			// replaced.
			ApplyMoves(Sound);
			Banner.SetRoom(null);
			Sound = Backdrop2.FindViewAtIndex(context.Handle, index);
			// If no view matches this room, the flag is cleared so that later room changes are not
			// blocked.
			if (Sound == null || (object)Sound.Model != context.Handle)
			{
				IsTransitioning = false;
				return;
			}
			PlayerData = context.Handle;
			Banner.SetRoom(Sound);
			DumpDebugInfo();
			// ShouldAnimate always returns true, so the move lasts 0.6 seconds.
			double duration = ShouldAnimate() ? 0.6 : 0.3;
			UiView.AnimateInternal(duration, 0d, AnimationOptions.EaseType.Linear, context.PlayMoveSequence, context.ClearBusy);
		}

		/// <summary>Goes to a room (the lift, a door, a car driven out of the room, a linked screen).</summary>
		public void ShowRoom(Room2 room, int index, bool force) => ShowObject(room, index, force);

		public void OpenRoom(Room2 room, int index, bool force) => ShowObject(room, index, force);

		public void LoadRoom(Room2 room, int index, bool force) => ShowObject(room, index, force);

		public void HandleRequest(Room2 room, int index, bool force) => ShowObject(room, index, force);

		/// <summary>Scrolls a wide room by half a screen.</summary>
		public void ScrollLeft() => AdjustScroll();

		public void ScrollRight() => CenterSelection();

		public void AdjustScroll()
		{
			if (IsTransitioning || Backdrop2.IsAnimating())
				return;
			// Inside a wide room that is not at index 0, this steps back one index instead of
			// changing rooms.
			if (Backdrop2.MaxIndex() > 0 && Backdrop2.CurrentIndex() > 0)
			{
				Backdrop2.ShowPrevious();
				UiView.AnimateInternal(0.6, 0d, AnimationOptions.EaseType.Linear, UpdateArrows, null);
				return;
			}
			Room2 previous = ResourceCache.GetCurrent().GetTileAt(PlayerData, -1, 0);
			if (previous == null)
				return;
			// Picks the entry index from the room's width: a 2048-wide room gives 4 - 2 = 2, and a
			// 1024-wide room gives 0.
			int index = (int)(previous.GetWidth() / 512f) - 2;
			ShowObject(previous, index);
		}

		public void CenterSelection()
		{
			if (IsTransitioning || Backdrop2.IsAnimating())
				return;
			// At the last index, this moves to the tile to the right, with a column offset of 1 +
			// index/2 using integer division; index 2 gives offset 2.
			if (Backdrop2.CurrentIndex() >= Backdrop2.MaxIndex())
			{
				SelectObject(ResourceCache.GetCurrent().GetTileAt(PlayerData, 1 + Backdrop2.CurrentIndex() / 2, 0));
				return;
			}
			Backdrop2.AnimateScrollToCurrent();
			UiView.AnimateInternal(0.6, 0d, AnimationOptions.EaseType.Linear, UpdateScroll, null);
		}

		public void ShowNextObject()
		{
			// Uses index/2 as the column offset and +1 as the row. The index is kept only when
			// both the current index and the next room's width allow it; otherwise the room opens
			// at 0.
			Room2 next = ResourceCache.GetCurrent().GetTileAt(PlayerData, Backdrop2.CurrentIndex() / 2, 1);
			int index = 0;
			if (Backdrop2.CurrentIndex() > 0 && next != null && next.GetWidth() > 1024f)
				index = Backdrop2.CurrentIndex();
			ShowObject(next, index);
		}

		/// <summary>The arrow at the bottom: the room below.</summary>
		private void HandleRightButton() => ShowPreviousObject();

		public void ShowPreviousObject()
		{
			// Mirrors ShowNextObject with a row offset of -1.
			Room2 previous = ResourceCache.GetCurrent().GetTileAt(PlayerData, Backdrop2.CurrentIndex() / 2, -1);
			int index = 0;
			if (Backdrop2.CurrentIndex() > 0 && previous != null && previous.GetWidth() > 1024f)
				index = Backdrop2.CurrentIndex();
			ShowObject(previous, index);
		}
	}
}
