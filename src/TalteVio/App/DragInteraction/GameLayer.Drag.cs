/*
 * Moves a touched object view as the finger drags, called once per touch-move event through
 * ObjectTouchesMoved. HandleDrag picks the view, first flags whether it sits inside a fixed screen
 * rectangle (OverFetcher), then tries a named custom drag. Failing that it applies one of four
 * moves: a fixed-side frame, a swing, a rotation inside a holder, or a free move clamped to
 * bounds. A DoorFlagSetter holds the chosen view, and in the holder case a RotationApplier wraps
 * it so an animation can apply its angle and position later.
 */
using System;
using CocosSharp;
using Game;
using Input.Touch;
using Localization;
using Nodes;

namespace App.DragInteraction {
	internal partial class GameLayer {
		/// <summary>A touch on an object moves: the object is dragged.</summary>
		public void ObjectTouchesMoved(Input3.TouchEvent a) => HandleDrag(a);

		public void HandleDrag(Input3.TouchEvent a) {

			// Holds the view being moved; the RotationApplier below takes this same instance as
			// its Target, so the animation callbacks act on this view.
			DoorFlagSetter state = new DoorFlagSetter();
			TouchTracker tracker = a.GetTouch() as TouchTracker;

			if (!(tracker.TargetNode is BriroVia.ObjectView))
				return;

			// Read from the touched view before it may be swapped for its ghost, so the
			// custom-drag test below uses the original view's flag.
			bool startedForFetcher = ((BriroVia.ObjectView)tracker.TargetNode).ForFetcher;

			state.View = (BriroVia.ObjectView)tracker.TargetNode;

			if (!state.View.Object.Movable)
				return;

			// A view that is a ghost of another is ignored; drags act on the original, which is
			// redirected to its ghost just below.
			if (state.View.GhostOf != null)
				return;

			if (state.View.Ghost != null)
				state.View = state.View.Ghost;

			if (state.View.MPCisLocalTouch && !state.View.ForFetcher
				&& (state.View.Object.IsType(ResourceStrings.DecryptResourceString(5042))
					|| (state.View.Object.IsType(ResourceStrings.DecryptResourceString(10768))
						&& state.View.Object.GetObjectOn(ResourceStrings.DecryptResourceString(10792)) != null))
				&& !state.View.Object.BoolValue(ResourceStrings.DecryptResourceString(11236)))
			{
				bool wasOverFetcher = state.View.Object.OverFetcher;

				// Bottom edge of the fixed rectangle; for example GetGravity() of 168 gives (768 -
				// 168) / 2 = 300, so the rectangle spans y 100 to 450.
				float bottomBoundary = (768f - GameData.ResourceCache.GetGravity()) / 2f;

				// The view position is converted into RoomLayer space before the test, so the
				// rectangle is in that layer's coordinates.
				if (state.View.MPCisLocalTouch
					&& BriroVia.CGRect.ContainsPoint(
						BriroVia.CGRect.Make(570f, bottomBoundary - 200f, 454f, 350f),
						RoomLayer.Instance.ConvertPointFromView(state.View.GetPositionValue(), state.View.FindSuperview())))
				{
					state.View.Object.OverFetcher = true;

					// Fades only on the move that enters the rectangle; any move outside it
					// restores full opacity.
					if (!wasOverFetcher)
						state.View.SetOpacityValue(0.5f);

					if (state.View.Object.IsType(ResourceStrings.DecryptResourceString(5042)))
						state.View.Object.StringValue(ResourceStrings.DecryptResourceString(10756), null);
				}
				else
				{
					state.View.SetOpacityValue(1f);
					state.View.Object.OverFetcher = false;
				}

				// Redraw and look up the object layer only when OverFetcher changed on this move,
				// not on every move.
				if (wasOverFetcher != state.View.Object.OverFetcher)
				{
					Banner.MarkNeedsDisplay();

					if (state.View.MPCisLocalTouch)
						Banner.FindObjectLayer(state.View.Object);
				}
			}

			string customDrag = state.View.Object.StringValue(ResourceStrings.DecryptResourceString(10756));

			// An empty or missing custom drag name, or a drag that began on a ForFetcher view,
			// falls through to the normal movement below.
			if (customDrag != null && !customDrag.Equals("") && !startedForFetcher)
			{
				// When DoDrag returns true, the custom drag replaces all normal movement:
				// interactions run, the position is stored, and UpdateImage at the end is skipped.
				if (BriroVia.CustomDrags.DoDrag(customDrag, tracker))
				{
					bool interacted = state.View.DoInteractions(true);

					foreach (BriroVia.ObjectView subview in state.View.GetSubViewsForInteractions())
						interacted |= subview.DoInteractions(true);

					if (interacted)
						Banner.MarkNeedsDisplay();

					state.View.Object.StoreMovingPosition(
						state.View.RoomView.ConvertPointFromView(state.View.GetPositionValue(), state.View.FindSuperview()));

					return;
				}
			}

			if (state.View.Object.Movable)
			{
				if (state.View.Object.StringValue(ResourceStrings.DecryptResourceString(11062)) != null)
				{
					// The touch point in the superview's space becomes the fixed side, and its X
					// and Y are also saved as numbers on the object.
					CCPoint sidePoint = tracker.GetLocalTouchPoint(state.View.FindSuperview());

					state.View.SetFixedSideFrame(sidePoint);
					state.View.Object.NumberValue(ResourceStrings.DecryptResourceString(11192), (double)sidePoint.X);
					state.View.Object.NumberValue(ResourceStrings.DecryptResourceString(11214), (double)sidePoint.Y);
				}
				else if (state.View.Object.BoolValue(ResourceStrings.DecryptResourceString(10942)))
				{
					// While something is on the object in that slot it does not swing, and the
					// method returns before UpdateImage.
					if (state.View.Object.GetObjectOn(ResourceStrings.DecryptResourceString(10792)) != null)
						return;

					state.View.SwingToPoint(tracker.GetLocalTouchPoint(state.View.RoomView));
				}
				else if (state.View.Object.IsHeld
					&& state.View.Object.held_by.BoolValue(ResourceStrings.DecryptResourceString(10942)))
				{
					RotationApplier rotation = new RotationApplier();
					rotation.Target = state;

					// The holder is the superview; it swings toward the touch and the held view is
					// then placed relative to it.
					BriroVia.ObjectView holder = (BriroVia.ObjectView)rotation.Target.View.FindSuperview();

					holder.SwingToPoint(tracker.GetLocalTouchPoint(rotation.Target.View.RoomView));

					bool wasOpened = rotation.Target.View.Object.BoolValue(ResourceStrings.DecryptResourceString(10738));

					// Snaps into the holder's slot if the view was already in the open state and
					// the holder value's size is at least 0.02, or if the touch lies inside the
					// slot rectangle.
					if ((wasOpened && !(Math.Abs(holder.Object.NumberValue(ResourceStrings.DecryptResourceString(11004))) < 0.02))
						|| BriroVia.CGRect.ContainsPoint(
							holder.Object.GetRectFor(ResourceStrings.DecryptResourceString(10792)).ToCGRect(),
							tracker.GetLocalTouchPoint(holder)))
					{
						rotation.Angle = (float)holder.Object.NumberValue(ResourceStrings.DecryptResourceString(11040)) - 0.2f;

						var slot = holder.Object.GetRectFor(ResourceStrings.DecryptResourceString(10792)).ToCGRect();
						// Snapped position is the centre of the slot rectangle.
						rotation.Position = new CCPoint(BriroVia.CGRect.GetMidX(slot), BriroVia.CGRect.GetMidY(slot));

						rotation.Target.View.Object.BoolValue(ResourceStrings.DecryptResourceString(10738), true);

						if (rotation.Target.View.GetFrameRect().size.Height > 200f)
							rotation.Target.View.attachment.SetMode(1);
						else
							rotation.Target.View.attachment.SetMode(402000);
					}
					else
					{
						// Otherwise the view follows the touch, with an angle that is the negation
						// of a holder value.
						rotation.Position = tracker.GetLocalTouchPoint(rotation.Target.View.FindSuperview());
						rotation.Angle = (float)(-holder.Object.NumberValue(ResourceStrings.DecryptResourceString(10990)));

						rotation.Target.View.Object.BoolValue(ResourceStrings.DecryptResourceString(10738), false);
						rotation.Target.View.attachment.SetMode(400200);
					}

					// While the flag set at 156 is on, the view only follows the position, and
					// only if its open state did not change.
					if (rotation.Target.View.Object.BoolValue(ResourceStrings.DecryptResourceString(11270)))
					{
						if (rotation.Target.View.Object.BoolValue(ResourceStrings.DecryptResourceString(10738)) == wasOpened)
							rotation.Target.View.ApplyPosition(rotation.Position);
					}
					else if (rotation.Target.View.Object.BoolValue(ResourceStrings.DecryptResourceString(10738)) != wasOpened)
					{
						// Set before a 0.3 second ease-in-out animation, whose completion callback
						// runs on the state holder.
						rotation.Target.View.Object.BoolValue(ResourceStrings.DecryptResourceString(11270), true);

						UiView.AnimateInternal(0.3, 0d, AnimationOptions.EaseType.EaseInOut,
							new Action(rotation.ApplyRotationAndPosition),
							new Action<bool>(rotation.Target.ClearOpenedFlag));
					}
					else
					{
						// Converts the angle from radians to degrees and wraps it; an angle of π/2
						// gives 90.
						rotation.Target.View.SetRotationValue((float)(rotation.Angle * 180f / Math.PI) % 360f);
						rotation.Target.View.ApplyPosition(rotation.Position);
					}

					if (rotation.Target.View.GetFrameRect().size.Height < 200f)
						rotation.Target.View.attachment.SetMode(402000);

					rotation.Target.View.Object.Center = rotation.Target.View.GetPositionValue();

					return;
				}
				else
				{
					bool interacted = state.View.DoInteractions(true);

					foreach (BriroVia.ObjectView subview in state.View.GetSubViewsForInteractions())
						interacted |= subview.DoInteractions(true);

					if (interacted)
						Banner.MarkNeedsDisplay();

					// Interactions may destroy the object; then no move is applied.
					if (state.View.Object.Destroyed)
						return;

					// Touch and previous touch are both in Sound's space, so their difference is
					// this event's finger movement.
					CCPoint touch = tracker.GetLocalTouchPoint(Sound);
					CCPoint previous = tracker.GetPreviousLocalPoint(Sound);

					float deltaX = touch.X - previous.X;
					float deltaY = touch.Y - previous.Y;

					CCPoint current = state.View.GetPositionValue();

					float coords = current.X + deltaX;

					// Only free objects are kept within the room's width; for a width of 1024, an
					// x of 1050 becomes 1024 and -5 becomes 0.
					if (!state.View.Object.IsHeld && !state.View.ForFetcher)
					{
						if (coords > state.View.Object.Room.GetWidth())
							coords = state.View.Object.Room.GetWidth();

						if (coords < 0f)
							coords = 0f;
					}

					float dragY = current.Y + deltaY;

					// A non-zero first bound turns on four edge limits for the object's left,
					// bottom and two minimum edges. With width 100 and a bound of 300, x 400 gives
					// a left edge of 350 > 300, so x becomes 350.
					if (state.View.Object.NumberValue(ResourceStrings.DecryptResourceString(11292)) != 0d)
					{
						if (coords - state.View.Object.Width / 2f > state.View.Object.NumberValue(ResourceStrings.DecryptResourceString(11292)))
							coords = (float)state.View.Object.NumberValue(ResourceStrings.DecryptResourceString(11292)) + state.View.Object.Width / 2f;

						if (dragY - state.View.Object.Height / 2f > state.View.Object.NumberValue(ResourceStrings.DecryptResourceString(11304)))
							dragY = (float)state.View.Object.NumberValue(ResourceStrings.DecryptResourceString(11304)) + state.View.Object.Height / 2f;

						if (coords - state.View.Object.Width / 2f < state.View.Object.NumberValue(ResourceStrings.DecryptResourceString(11316)))
							coords = (float)state.View.Object.NumberValue(ResourceStrings.DecryptResourceString(11316)) + state.View.Object.Width / 2f;

						if (dragY - state.View.Object.Height / 2f < state.View.Object.NumberValue(ResourceStrings.DecryptResourceString(11328)))
							dragY = (float)state.View.Object.NumberValue(ResourceStrings.DecryptResourceString(11328)) + state.View.Object.Height / 2f;
					}

					foreach (UiView subview in state.View.GetSubviewList())
					{
						if (!(subview is BriroVia.ObjectView))
							continue;

						// Moving subviews are shifted opposite to the touch delta, against the
						// parent's move.
						if (!((BriroVia.ObjectView)subview).Object.Moving)
							continue;

						subview.ApplyPosition(new CCPoint(
							subview.GetPositionValue().X - (touch.X - previous.X),
							subview.GetPositionValue().Y - (touch.Y - previous.Y)));
					}

					// Computed before ApplyPosition, so the vector is the step actually taken
					// after clamping, not the raw touch delta.
					state.View.Object.Vector_x = coords - state.View.GetPositionValue().X;
					state.View.Object.Vector_y = dragY - state.View.GetPositionValue().Y;

					if (state.View.Object.StringValue(ResourceStrings.DecryptResourceString(11340)) != null)
					{
						// The linked view is moved by that same step.
						BriroVia.ObjectView linked = state.View.RoomView.FindObjectView(
							state.View.Object.StringValue(ResourceStrings.DecryptResourceString(11340)));

						linked.Object.Center = new CCPoint(
							linked.Object.Center.X + state.View.Object.Vector_x,
							linked.Object.Center.Y + state.View.Object.Vector_y);

						linked.ApplyPosition(linked.Object.Center);

						if (linked.Object.Surface)
							linked.Object.Room.UpdateObject(linked.Object);
					}

					CCPoint location = new CCPoint(coords, dragY);

					state.View.ApplyPosition(location);

					// The moving position is stored in room coordinates.
					if (state.View.RoomView != null)
						state.View.Object.StoreMovingPosition(
							state.View.RoomView.ConvertPointFromView(state.View.GetPositionValue(), state.View.FindSuperview()));

					if (state.View.Object.Surface)
					{
						state.View.Object.Center = state.View.GetPositionValue();
						state.View.Object.Room.UpdateObject(state.View.Object);
					}

					// When the related object is a surface, the room recomputes that object rather
					// than the dragged one.
					BriroVia.DHObject objectBelow = state.View.Object.GetObjectOn(ResourceStrings.DecryptResourceString(11362));

					if (objectBelow != null && objectBelow.Surface)
					{
						state.View.Object.Center = state.View.GetPositionValue();
						state.View.Object.Room.UpdateObject(
							state.View.Object.GetObjectOn(ResourceStrings.DecryptResourceString(11362)));
					}

					BriroVia.DHObject objectAbove = state.View.Object.GetObjectOn(ResourceStrings.DecryptResourceString(11382));

					if (objectAbove != null && objectAbove.Surface)
					{
						state.View.Object.Center = state.View.GetPositionValue();
						state.View.Object.Room.UpdateObject(
							state.View.Object.GetObjectOn(ResourceStrings.DecryptResourceString(11382)));
					}

					foreach (UiView subview in state.View.GetSubviewList())
					{
						if (!(subview is BriroVia.ObjectView))
							continue;

						((BriroVia.ObjectView)subview).Object.StoreMovingPosition(
							((BriroVia.ObjectView)subview).RoomView.ConvertPointFromView(subview.GetPositionValue(), subview.FindSuperview()));
					}

					// Both conditions needed; Center then takes the clamped location.
					if (state.View.Object.BoolValue(ResourceStrings.DecryptResourceString(8252))
						&& state.View.Object.NumberValue(ResourceStrings.DecryptResourceString(11292)) != 0d)
						state.View.Object.Center = location;

					// Each visible view in Sound whose group string matches and that overlaps the
					// dragged view gets each vector component raised to the dragged one. For
					// example, a Vector_x of -2 against a dragged 5 becomes 5.
					foreach (UiView node in Sound.GetSubviewList())
					{
						BriroVia.ObjectView other = (BriroVia.ObjectView)node;

						if (ReferenceEquals(other, state.View))
							continue;

						if (other.Object.Hidden)
							continue;

						string group = other.Object.StringValue(ResourceStrings.DecryptResourceString(11404));

						if (group == null || !group.Equals(ResourceStrings.DecryptResourceString(11424)))
							continue;

						// An exception from the overlap test skips that view.
						try {
							if (other.IntersectsWith(state.View))
							{
								if (Math.Abs(other.Object.Vector_x) < Math.Abs(state.View.Object.Vector_x))
									other.Object.Vector_x = state.View.Object.Vector_x;

								if (Math.Abs(other.Object.Vector_y) < Math.Abs(state.View.Object.Vector_y))
									other.Object.Vector_y = state.View.Object.Vector_y;
							}
						} catch {
						}
					}
				}
			}

			// ForFetcher views skip the image refresh.
			if (state.View.ForFetcher)
				return;

			state.View.UpdateImage();
		}
	}
}
