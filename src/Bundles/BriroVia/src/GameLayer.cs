/*
 * Finishes a drag on an object view: it finds the dragged view from the touch tracker, swaps to
 * its ghost if there is one, and then settles the object. Depending on the object's flags, the
 * object is passed to a named custom drag, pinned or dropped by a holder, damped, moved into the
 * layer `Sound`, or handed to a neighbouring room tile near an edge. Otherwise it runs the view's
 * interactions. A `DragState` carries the view and its object through these steps. The
 * `placedOnFetcher` flag, set early, turns off custom drags and edge transfers and turns on
 * animators later.
 */
using System;
using System.Reflection;
using CocosSharp;
using BriroVia;
using Nodes;
using Bags;
using Game;
using Game.Rooms;
using Input.Touch;
using Localization;
using Randomness;
using GameData;

namespace App.DragInteraction
{
	internal partial class GameLayer
	{
		// the main code for dragging. Everything else is support.
		public void UpdateFrame(Input3.TouchEvent touchEvent)
		{
			// The source may be absent or not a `TouchTracker`; then `target` is null and the
			// method returns at the `ObjectView` check.
			TouchTracker tracker = touchEvent.GetSource() as TouchTracker;
			UiView target = tracker != null ? tracker.TargetNode : null;
			ObjectView targetView = target as ObjectView;
			if (targetView == null) {
				return;
			}
			targetView.MPClocalDrag = false;
			AppUtilities.InitializeLogging(string.Concat(ResourceStrings.DecryptResourceString(11442), targetView.Object.Name));

			bool placedOnFetcher = false;
			DragState state = new DragState();
			state.View = targetView;
			// A view that is itself a ghost is ignored; only the view that owns a ghost carries
			// on, and it is swapped for that ghost further down.
			if (state.View.GhostOf != null) {
				return;
			}

			// `OverFetcher` is cleared only for a local touch on a view whose opacity is above
			// 0.9.
			if (state.View.Object.OverFetcher && state.View.MPCisLocalTouch && state.View.GetOpacityValue() > 0.9) {
				state.View.Object.OverFetcher = false;
				Banner.MarkNeedsDisplay();
			}

			// Speed is turned into vector components divided by 60: a unit vector (1, 0) at speed
			// 120 gives `Vector_x` 2. At speed zero the existing vector is kept.
			var movement = state.View.Object.MovingVector();
			double speed = state.View.Object.MovingSpeed();
			if (speed != 0d) {
				state.View.Object.Vector_x = (float)(movement.X * speed / 60d);
				state.View.Object.Vector_y = (float)(movement.Y * speed / 60d);
			}

			// A fetcher view takes on the room layer's horizontal scale, and every descendant
			// object view gets its uuid as a name tag.
			if (state.View.ForFetcher) {
				state.View.SetScaleXValue(state.View.GetScaleXValue() * RoomLayer.Instance.GetScaleXValue());
				placedOnFetcher = true;
				Banner.RebuildObjectViews(state.View);
				foreach (UiView child in state.View.CollectDescendants()) {
					ObjectView childView = child as ObjectView;
					if (childView != null) {
						childView.SetContentOnlyFlag(false);
						childView.SetNameTag(childView.Object.uuid);
					}
				}

				// Each object on this one names a static method on `BriroVia.Holders` with its
				// first letter upper-cased ("open" becomes "Open"). The method is called by
				// reflection with that item's view, so the name must be non-empty and match a
				// public static one-argument method.
				if (!state.View.Object.IsType(ResourceStrings.DecryptResourceString(10768))) {
					state.View.Object.Position_state = "";
					object objectsOn = state.View.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(11086));
					Collections2.ObjectList objectList = objectsOn as Collections2.ObjectList;
					if (objectList != null) {
						foreach (object entry in objectList) {
							DHObject item = (DHObject)entry;
							string methodName = item.StringValue(ResourceStrings.DecryptResourceString(11106));
							ObjectView itemView = state.View.FindObjectView(item);
							MethodInfo method = typeof(BriroVia.Holders).GetMethod(string.Concat(methodName.Substring(0, 1).ToUpper(), methodName.Substring(1)));
							method.Invoke(null, new object[] { itemView });
						}
					}
				}

				// Views taller than 200 set this flag on their object; the same rule is applied
				// again when a held view is dropped.
				if (state.View.GetFrameRect().size.Height > 200f)
					state.View.Object.BoolValue(ResourceStrings.DecryptResourceString(11136), true);
			}

			// From here on, `state.View` may be the ghost, and `state.Data` is read from whichever
			// view is current.
			if (state.View.Ghost != null) {
				state.View = state.View.Ghost;
			}
			state.Data = state.View.Object;

			// A named custom drag takes over and ends the method only when `DoDrag` returns true.
			string dragName = state.Data.StringValue(ResourceStrings.DecryptResourceString(10756));
			if (!string.IsNullOrEmpty(dragName) && !placedOnFetcher) {
				if (BriroVia.CustomDrags.DoDrag(dragName, tracker))
					return;
			}

			// With this flag set, the method always returns here. If something sits on the object
			// it keeps moving; otherwise motion stops.
			if (state.Data.BoolValue(ResourceStrings.DecryptResourceString(10942))) {
				if (state.Data.GetObjectOn(ResourceStrings.DecryptResourceString(10792)) != null)
					return;
				state.Data.StopMoving();
				DHObject below = state.Data.GetObjectOn(ResourceStrings.DecryptResourceString(10792));
				if (below != null)
					below.StopMoving();
				return;
			}

			// For a holder with that flag, both stop. The item either snaps to the centre of the
			// holder's rect and copies its rotation in degrees (π/2 gives 90), or is dropped back
			// at its stored `Center`.
			if (state.Data.IsHeld && state.Data.held_by.BoolValue(ResourceStrings.DecryptResourceString(10942))) {
				ObjectView holderView = (ObjectView)state.View.FindSuperview();
				holderView.Object.StopMoving();
				state.Data.StopMoving();
				if (state.Data.BoolValue(ResourceStrings.DecryptResourceString(10738))) {
					state.View.ApplyPosition(new CCPoint(
						BriroVia.CGRect.GetMidX(holderView.Object.GetRectFor(ResourceStrings.DecryptResourceString(10792)).ToRect()),
						BriroVia.CGRect.GetMidY(holderView.Object.GetRectFor(ResourceStrings.DecryptResourceString(10792)).ToRect())));
					state.View.Object.Center = state.View.GetPositionValue();
					state.View.SetRotationValue((float)(holderView.Object.NumberValue(ResourceStrings.DecryptResourceString(11040)) * 180d / Math.PI));
					state.Data.BoolValue(ResourceStrings.DecryptResourceString(11136), false);
				} else {
					holderView.Drop(state.View);
					state.View.ApplyPosition(state.View.Object.Center);
					if (state.View.GetFrameRect().size.Height > 200f)
						state.Data.BoolValue(ResourceStrings.DecryptResourceString(11136), true);
					state.View.RoomView.MarkLayoutDirty();
				}
				if (state.Data.OverFetcher)
					RoomLayer.Instance.DetachObjectView(state.View);
				return;
			}

			if (!state.Data.Movable)
				return;

			// The vector is damped and then clamped to ±25: `Vector_x` 80 becomes 40 and then 25,
			// and `Vector_y` -30 becomes about -16.7.
			if (state.Data.BoolValue(ResourceStrings.DecryptResourceString(8252))) {
				state.Data.StopMoving();
				state.Data.Vector_x = state.Data.Vector_x / 2f;
				state.Data.Vector_y = state.Data.Vector_y / 1.8f;
				if (state.Data.Vector_x > 25f)
					state.Data.Vector_x = 25f;
				if (state.Data.Vector_x < -25f)
					state.Data.Vector_x = -25f;
				if (state.Data.Vector_y < -25f)
					state.Data.Vector_y = -25f;
				if (state.Data.Vector_y > 25f)
					state.Data.Vector_y = 25f;
				return;
			}

			state.Data.Position_state = state.Data.Drop_position_state;

			// `GhostOf` is non-null here only when the swap above picked a ghost. Its position is
			// converted into `Sound` coordinates, the original view is removed and the link is
			// cleared.
			if (state.View.GhostOf != null) {
				state.View.AssignNameTags();
				state.View.ApplyPosition(Sound.ConvertPointFromView(state.View.GetPositionValue(), state.View.FindSuperview()));
				if (state.Data.IsHeld) {
					DHObject holder = state.Data.GetHolderOfType(ResourceStrings.DecryptResourceString(5042));
					ObjectView ghostParent = (ObjectView)state.View.GhostOf.FindSuperview();
					if (ghostParent != null)
						ghostParent.Drop(state.View);
					holder.Updated();
					Banner.QueueObject(holder);
				}
				state.View.GhostOf.RemoveFromSuperview();
				state.View.GhostOf = null;
			}

			// A held view without a physics body is dropped from its parent object view once its
			// position is in `Sound` coordinates.
			if (state.Data.IsHeld && state.View.B2Body == null && state.View.FindSuperview() is ObjectView) {
				state.View.ApplyPosition(Sound.ConvertPointFromView(state.View.GetPositionValue(), state.View.FindSuperview()));
				((ObjectView)state.View.FindSuperview()).Drop(state.View);
			}

			// Views outside `Sound` stop unless they are fetcher views. A fetcher view replaces
			// any existing view of the object in its room layer, passes the object to
			// `PlayerData`, and is reparented into `Sound`. Its position is converted before
			// removal, while the old parent still exists.
			if (state.View.FindSuperview() != Sound) {
				if (!state.View.ForFetcher) {
					state.Data.StopMoving();
					return;
				}
				PlayfieldLayer roomLayer = Backdrop2.GetLayerForRoom(state.Data.Room);
				if (roomLayer != null) {
					ObjectView oldView = roomLayer.FindViewForObject(state.Data);
					oldView.RemoveFromSuperview();
				}
				if (state.Data.Room != null)
					state.Data.Room.TransferHeld(state.Data, PlayerData);
				else
					PlayerData.AddObject(state.Data);
				Banner.MarkNeedsDisplay();
				state.View.ApplyPosition(Sound.ConvertPointFromView(state.View.GetPositionValue(), state.View.FindSuperview()));
				state.View.RemoveFromSuperview();
				Sound.AddChildView(state.View);
				foreach (UiView child in state.View.CollectDescendants()) {
					if (child is ObjectView)
						((ObjectView)child).UpdateImage();
				}
				if (placedOnFetcher && state.Data.animation_name != null)
					state.View.initialiseAnimators();
			}

			// Scale eases back over 0.2 seconds, and direct child object views stop interacting.
			UiView.AnimateInternal(0.2, 0d, AnimationOptions.EaseType.EaseOut, new Action(state.UpdateScaleFromData), null);
			PlayfieldLayer layer = Sound;
			foreach (UiView subview in state.View.GetSubviewList()) {
				if (subview is ObjectView)
					((ObjectView)subview).InteractingWith = null;
			}

			// a slow, free item near a screen edge may move into the neighbouring room
			if (!state.Data.IsHeld && !state.Data.OverFetcher && state.View.FindSuperview() == state.View.RoomView
				&& state.Data.Vector_squared < 100f && !placedOnFetcher) {
				// Horizontal checks use a margin of a quarter of the width. With a room 2048 wide,
				// an object 100 wide at x 2030 gives 2030 + 25 > 2048, so the tile at page offset
				// 1 + pageCount/2 is looked up. The middle branches only stop the object and
				// scroll.
				Room2 tile = null;
				int tileOffset = 0;
				CCPoint position = state.View.GetPositionValue();

				if (position.X + state.Data.Width / 4f > state.Data.Room.GetWidth()) {
					tile = ResourceCache.GetShared().GetTileAt(state.Data.Room, 1 + Backdrop2.GetPageCount() / 2, 0);
					if (tile != null)
						state.Data.Center = new CCPoint(state.Data.Width / 2f, state.Data.Center.Y);
				} else if (Backdrop2.GetCurrentPage() < Backdrop2.GetPageCount()
					&& position.X + state.Data.Width / 4f > 1024d / layer.Model.GetScale() + Backdrop2.GetCurrentPage() * 512) {
					state.Data.StopMoving();
					if (state.View.MPCisLocalTouch)
						CenterSelection();
				} else if (position.X - state.Data.Width / 4f < 0f) {
					tile = ResourceCache.GetShared().GetTileAt(state.Data.Room, -1, 0);
					if (tile != null) {
						state.Data.Center = new CCPoint(tile.GetWidth() - state.Data.Width / 2f, state.Data.Center.Y);
						// A tile 2048 wide gives an offset of 2048/512 − 2 = 2 for `ShowObject`.
						tileOffset = (int)(tile.GetWidth() / 512f) - 2;
					}
				} else if (Backdrop2.GetCurrentPage() > 0
					&& position.X - state.Data.Width / 4f < Backdrop2.GetCurrentPage() * 512) {
					state.Data.StopMoving();
					if (state.View.MPCisLocalTouch)
						AdjustScroll();
				}

				// The vertical checks run after the horizontal ones and overwrite `tile`, so the
				// last lookup decides the transfer. The bottom uses an eighth of the height, and
				// both place the object at 700 minus half its height.
				if (position.Y + state.Data.Height / 4f > layer.Model.GetHeight()) {
					tile = ResourceCache.GetShared().GetTileAt(state.Data.Room, Backdrop2.GetCurrentPage() / 2, -1);
					if (tile != null)
						state.Data.Center = new CCPoint(state.Data.Center.X - Backdrop2.GetCurrentPage() * 512, 700f - state.Data.Height / 2f);
				}

				if (position.Y - state.Data.Height / 8f < 0f) {
					tile = ResourceCache.GetShared().GetTileAt(state.Data.Room, 0, 1);
					if (tile != null)
						state.Data.Center = new CCPoint(state.Data.Center.X, 700f - state.Data.Height / 2f);
				}

				// Transfer needs a found tile and this flag false. The view is removed, and only a
				// local touch shows the destination.
				if (tile != null && !state.Data.BoolValue(ResourceStrings.DecryptResourceString(10804))) {
					state.Data.StopMoving();
					layer.Model.TransferHeld(state.Data, tile);
					state.View.RemoveFromSuperview();
					if (state.View.MPCisLocalTouch)
						ShowObject(tile, tileOffset, false);
					return;
				}
			}

			// Non-surface objects stop before interactions; surfaces stop only after interactions
			// succeed.
			if (!state.Data.Surface)
				state.Data.StopMoving();

			// When no interaction applies, the view is put down and none of the holder updates
			// below run.
			if (!state.View.DoInteractions(false)) {
				state.View.PutDown();
				return;
			}

			// After an interaction, the holder of the given type is queued, the direct holder is
			// updated, and views over the fetcher are detached.
			Banner.QueueObject(state.Data.GetHolderOfType(ResourceStrings.DecryptResourceString(5042)));
			DHObject holdingObject = state.Data.held_by;
			if (holdingObject != null)
				holdingObject.Updated();
			Banner.MarkNeedsDisplay();
			if (state.Data.Surface)
				state.Data.StopMoving();
			state.View.UpdateImage();
			layer.MarkLayoutDirty();
			if (state.Data.OverFetcher)
				Banner.DetachObjectView(state.View);
		}
	}
}
