/*
 * Routes each touch to the subview under it, holding back the begin when the touch lands on a
 * BouncingScrollView so that a drag can go to a scroll view instead. Four dictionaries keyed by
 * CCTouch hold the chosen target, the start point, the held-back tracker and whether the target
 * has had TouchesBegan. TouchesBegan either delivers at once or stores a pending tracker and
 * schedules OnTouch after 0.2 s. HandleTouch, reached from that timer or from TouchesMoved,
 * settles the target. TouchesEnded sends any begin still held back before the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BouncingScroll;
using CocosSharp;
using GameItems;
using Input.Touch;
using Input3;
using Nodes;
using BriroVia;
using TouchRouting;

namespace TouchRouting
{
	class TouchLayer : UiView
	{
		private Dictionary<CCTouch, UiView> touchTargets;
		private Dictionary<CCTouch, CCPoint> touchStarts;
		private Dictionary<CCTouch, TouchTracker> pendingTouches;
		private Dictionary<CCTouch, bool> touchBegins;

		public TouchLayer() : this(new CGRect(0, 0, 0, 0)) { }
		public TouchLayer(CGRect r) : base(r)
		{
			touchBegins = new Dictionary<CCTouch, bool>();
			touchStarts = new Dictionary<CCTouch, CCPoint>();
			touchTargets = new Dictionary<CCTouch, UiView>();
			pendingTouches = new Dictionary<CCTouch, TouchTracker>();
		}
		/// <summary>
		/// The layer claims every point inside its own content rect.
		/// </summary>
		public override UiView HitTest(CCPoint touchLocation)
		{
			if (CGRect.ContainsPoint(GetContentRect(), touchLocation))
			{
				return this;
			}
			else
			{
				return null;
			}
		}
		void OnTouch(CCTouch touch)
		{
			HandleTouch(touch, true);
		}
		/// <summary>
		/// The timer passes noSwallow true, so the held-back begin goes to the first target even
		/// without movement; TouchesMoved passes false, so it is delivered only after the finger
		/// has moved more than 15 points.
		/// </summary>
		void HandleTouch(CCTouch touch, bool noSwallow)
		{
			pendingTouches.TryGetValue(touch, out TouchTracker pending);
			if (pending == null) return;

			const float interval = 15f;
			float dx = touch.Location.X - pending.OriginPoint().X;
			float dy = pending.OriginPoint().Y - touch.Location.Y;

			if (Math.Abs(dx) > interval || Math.Abs(dy) > interval)
			{
				// The smaller axis is zeroed to lock the scroll direction, e.g. dx 20 and dy 5
				// gives dx 20, dy 0; equal values keep both.
				if (Math.Abs(dx) < Math.Abs(dy))
				{
					dx = 0f;
				}
				if (Math.Abs(dy) < Math.Abs(dx))
				{
					dy = 0f;
				}
				// Hits are taken again from the stored start point: a topmost hit that is not a
				// scroll view takes the touch; otherwise the first scroll view whose TryScrollBy
				// accepts the delta wins, or null if none does.
				List<UiView> children = HitChildren(this, touchStarts[touch]);
				if (children.Count > 0 && !(children[0] is BouncingScrollView))
				{
					touchTargets[touch] = children[0];
				}
				else
				{
					// HitChildren lists a scroll view before the views inside it, so reversing
					// tries nested scroll views before the one containing them.
					children.Reverse();
					BouncingScrollView target = null;
					foreach (UiView child in children)
					{
						if (child is BouncingScrollView grid)
						{
							if (grid.TryScrollBy(dx, dy))
							{
								target = grid;
								break;
							}
						}
					}
					touchTargets[touch] = target;
				}
				noSwallow = true;
			}
			if (!noSwallow) return;

			UiView touchTarget = touchTargets[touch];
			if (touchTarget != null)
			{
				touchTarget.TouchesBegan(new TouchEvent(new ValueFactory[] { pending }));
			}
			// Clearing the pending entry makes a later timer call return early, and setting the
			// begin flag sends later moves straight to the target.
			pendingTouches.Remove(touch);
			touchBegins[touch] = true;
		}
		public override void TouchesBegan(TouchEvent touchEvent)
		{
			TouchTracker tracker = touchEvent.GetFirstTouch() as TouchTracker;
			CCPoint location = tracker.GetLocalTouchPoint(this);
			UiView target = base.HitTest(location);
			List<UiView> children = HitChildren(this, location);
			if (children.Count == 0)
			{
				return;
			}
			if (children[0] is BouncingScrollView)
			{
				// Deferral happens only when a subview other than the layer was hit; otherwise
				// nothing is recorded for the touch.
				if (target != null && target != this)
				{
					target.ScheduleOnce(x =>
					{
						OnTouch(tracker.Touch());
					}, 0.2f);
					touchTargets[tracker.Touch()] = target;
					touchBegins[tracker.Touch()] = false;
					pendingTouches[tracker.Touch()] = tracker;
					touchStarts[tracker.Touch()] = location;
				}
			}
			else
			{
				touchTargets[tracker.Touch()] = target;
				touchBegins[tracker.Touch()] = true;
				pendingTouches.Remove(tracker.Touch());
				touchStarts[tracker.Touch()] = location;
				target.TouchesBegan(touchEvent);
			}
			// Every scroll view under the finger has its velocity reset, whichever branch ran
			// above.
			foreach (UiView child in children)
			{
				if (child is BouncingScrollView grid)
				{
					grid.ResetVelocity();
				}
			}
		}
		public override void TouchesMoved(TouchEvent touchEvent)
		{
			TouchTracker tracker = touchEvent.GetFirstTouch() as TouchTracker;
			touchTargets.TryGetValue(tracker.Touch(), out UiView target);
			// Moves are forwarded only after the target has had its begin; until then HandleTouch
			// decides whether the drag is far enough.
			if (target != null && touchBegins[tracker.Touch()])
			{
				target.TouchesMoved(touchEvent);
				return;
			}
			HandleTouch(tracker.Touch(), false);
		}
		public override void TouchesEnded(TouchEvent touchEvent)
		{
			TouchTracker tracker = touchEvent.GetFirstTouch() as TouchTracker;
			touchTargets.TryGetValue(tracker.Touch(), out UiView target);
			pendingTouches.TryGetValue(tracker.Touch(), out TouchTracker pending);
			if (target == null)
			{
				return;
			}
			// A tap that ends before the 0.2 s timer still gives the target a begin right before
			// its end.
			if (pending != null)
			{
				target.TouchesBegan(new TouchEvent(new ValueFactory[] { pending }));
			}
			pendingTouches.Remove(tracker.Touch());
			touchTargets.Remove(tracker.Touch());
			target.TouchesEnded(touchEvent);
		}
		/// <summary>
		/// Hidden, disabled or fully transparent views and their subtrees add nothing, and the
		/// point is converted into each subview's space before recursing.
		/// </summary>
		private List<UiView> HitChildren(UiView node, CCPoint touchWorldPoint)
		{
			List<UiView> list = new List<UiView>();
			if (!node.GetUserInteractionEnabled() || node.GetHidden() || node.GetOpacityValue() == 0f)
			{
				return list;
			}
			if (node is BouncingScrollView && CGRect.ContainsPoint(node.GetContentRect(), touchWorldPoint))
			{
				list.Add(node);
			}
			// Subviews are visited from last to first.
			for (int i = node.GetSubviewList().Count; i > 0; i--)
			{
				list.AddRange(HitChildren(node.GetSubviewList()[i - 1], node.ConvertPointBetweenViews(touchWorldPoint, node.GetSubviewList()[i - 1])));
			}
			// A view is added as a plain hit only when nothing below it matched.
			if (list.Count == 0 && CGRect.ContainsPoint(node.GetContentRect(), touchWorldPoint))
			{
				list.Add(node);
			}
			return list;
		}
	}
}
