/*
 * Drag handlers for specific room objects. Each takes a TouchTracker whose target node is cast to
 * ObjectView, and returns true when it handled the touch phase. The shopping bag and phone return
 * false to let the touch pass on. The bag either moves with damping or stretches and snaps back.
 * The trolley and wheelchair follow the touch delta, store it as the object's velocity and derive
 * their z-order from the bottom edge. The phone is steered through a Box2D mouse joint held in the
 * object's temp objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;

using CocosSharp;

using Audio;
using Bags;
using Input.Touch;
using Localization;
using Nodes;
using Randomness;


namespace BriroVia
{
	partial class CustomDrags
	{
		public static bool Shoppingbag(TouchTracker touch)
		{
			ObjectView shoppingBag = (ObjectView)touch.TargetNode;
			PlayfieldLayer roomView = shoppingBag.RoomView;

			// From here on the ghost view, if present, is the one moved and measured.
			if (shoppingBag.Ghost != null) {
				shoppingBag = shoppingBag.Ghost;
			}

			// The surface key passed to GetObjectsOn depends on the bag's name. The same key is
			// reused for the second count below.
			string s = ResourceStrings.DecryptResourceString(19110);

			if (ExtensionMethods.MyExtensions.IsEqualToString(shoppingBag.Object.Name, ResourceStrings.DecryptResourceString(31840))) {
				s = ResourceStrings.DecryptResourceString(28134);
			}

			int haveObjects = shoppingBag.Object.GetObjectsOn(s).Count;
			int minimum = (int)shoppingBag.Object.Value(ResourceStrings.DecryptResourceString(33894));
			int maximum = (int)shoppingBag.Object.Value(ResourceStrings.DecryptResourceString(28194));

			// The damped move applies only while the item count is in [minimum, maximum). Example:
			// minimum 2 and 4 items give stacked 3. X is divided by 1.6 and a downward Y by 2.5.
			// An upward Y is divided by 4 when the touch is below the bag's Y plus 40.
			if (touch.State() == TouchPhase.TouchPhase.Moved && haveObjects >= minimum && haveObjects < maximum) {
				CCPoint z = touch.GetLocalTouchPoint(roomView);
				CCPoint p2 = touch.GetPreviousLocalPoint(roomView);

				int stacked = haveObjects - minimum + 1;

				float n = z.Y - p2.Y;
				float m = (z.X - p2.X) / (1f + stacked / 5f);

				if (n < 0f) {
					n /= 1f + stacked / 2f;
				}
				else if (touch.GetLocalTouchPoint(shoppingBag.GetSuperview()).Y < shoppingBag.GetPositionValue().Y + 40f) {
					n /= 1 + stacked;
				}

				shoppingBag.ApplyPosition(new CCPoint(shoppingBag.GetPositionValue().X + m, shoppingBag.GetPositionValue().Y + n));
				shoppingBag.Object.Center = shoppingBag.GetPositionValue();

				// The room is notified only after Object.Center matches the new view position.
				shoppingBag.Object.Room.ObjectMoved(shoppingBag.Object);
				return true;
			}

			// The stretch path below runs only for a bag that is full, not moving and not held.
			// Every other case reports the touch as unhandled.
			if (shoppingBag.Object.Moving) {
				return false;
			}
			if (shoppingBag.Object.GetObjectsOn(s).Count < maximum) {
				return false;
			}
			if (shoppingBag.Object.Held == true) {
				return false;
			}

			if (touch.State() == TouchPhase.TouchPhase.Began) {
				shoppingBag.RoomView.GetOrLoadSound(ResourceStrings.DecryptResourceString(18106), true);
			}

			if (touch.State() == TouchPhase.TouchPhase.Moved) {
				CCPoint x = touch.GetLocalTouchPoint(roomView);
				CCPoint p2 = touch.GetPreviousLocalPoint(roomView);

				// Vertical pull is divided by 3 plus a random number modulo 10, so it jitters
				// between moves.
				float addY = (x.Y - p2.Y) / (3 + AppUtilities.NextRandomNumber() % 10);
				float addX = (x.X - p2.X) / 5.0f;

				// The bag stretches with vertical offset from its resting center. An offset of 90
				// gives ScaleX 0.9 and ScaleY 1.1.
				shoppingBag.ScaleX = 1f - Math.Abs(shoppingBag.GetPositionValue().Y - shoppingBag.Object.Center.Y) / 900f;
				shoppingBag.ScaleY = 1f + Math.Abs(shoppingBag.GetPositionValue().Y - shoppingBag.Object.Center.Y) / 900f;

				shoppingBag.ApplyPosition(new CCPoint(shoppingBag.GetPositionValue().X + addX, shoppingBag.GetPositionValue().Y + addY));
			}

			double offsetY = shoppingBag.GetPositionValue().Y - shoppingBag.Object.Center.Y;
			double offsetX = shoppingBag.GetPositionValue().X - shoppingBag.Object.Center.X;
			// This is the squared distance, so 2500 means a pull of more than 50 units. That pull,
			// or the end of the touch, releases the bag.
			double dist = offsetX * offsetX + offsetY * offsetY;

			if (dist > 2500 || touch.State() == TouchPhase.TouchPhase.Cancelled || touch.State() == TouchPhase.TouchPhase.Ended) {
				AudioPlayer sound = shoppingBag.RoomView.GetOrLoadSound(ResourceStrings.DecryptResourceString(18106), true);
				if (sound != null) {
					sound.Stop();
				}

				UiView viewContainer = shoppingBag.GetSuperview();
				shoppingBag.RemoveFromSuperview();
				viewContainer.AddSubview(shoppingBag);

				// Release keeps the dragged X but restores the resting Y before placing the object
				// there.
				shoppingBag.Object.Center = new CCPoint(shoppingBag.GetPositionValue().X, shoppingBag.Object.Center.Y);
				shoppingBag.Object.PlaceAt(shoppingBag.Object.Center);

				CenterMover mover = new CenterMover();
				mover.View = shoppingBag;
				// CenterAndRefresh runs inside a 0.1 second animation.
				UiView.Animate(0.1, new Action(mover.CenterAndRefresh));

				shoppingBag.RoomView.GetOrLoadSound(ResourceStrings.DecryptResourceString(34548), false);
			}

			return true;
		}

		public static bool Trolley(TouchTracker touch)
		{
			ObjectView trolley = (ObjectView)touch.TargetNode;

			var container = trolley.RoomView.GetSuperview();

			// Began only marks the model object as moving. Phases other than Began and Moved are
			// not handled.
			if (touch.State() == TouchPhase.TouchPhase.Began) {
				trolley.Object.StartMoving();

				return true;
			}
			if (touch.State() != TouchPhase.TouchPhase.Moved) {
				return false;
			}

			// Points are taken in the coordinates of the room view's superview.
			CCPoint x = touch.GetLocalTouchPoint(container);
			CCPoint p2 = touch.GetPreviousLocalPoint(container);

			float m = x.X - p2.X;
			float n = x.Y - p2.Y;

			trolley.ApplyPosition(new CCPoint(trolley.GetPositionValue().X + m, trolley.GetPositionValue().Y + n));
			trolley.Object.Center = trolley.GetPositionValue();

			// The last frame's delta is kept as the object's velocity.
			trolley.Object.Vector_x = m;
			trolley.Object.Vector_y = n;

			// The dragged X is saved before MoveToSurface. The view then keeps that X and takes Y
			// from Object.Center.
			CCPoint position = trolley.GetPositionValue();

			trolley.Object.MoveToSurface(trolley.Object.Value(ResourceStrings.DecryptResourceString(16324)));

			trolley.ApplyPosition(new CCPoint(position.X, trolley.Object.Center.Y));

			// Z-order is 200 times the bottom edge, truncated. Center.Y 300 with Height 100 gives
			// 70000.
			trolley.attachment.SetZOrder(200 * (int)(trolley.Object.Center.Y + trolley.Object.Height / 2f));
			return true;
		}

		public static bool Phone(TouchTracker touch)
		{
			ObjectView phone = (ObjectView)touch.TargetNode;

			b2Body phoneBody = phone.B2Body;

			// Without a physics body the drag is not handled at all.
			if (phoneBody == null) {
				return false;
			}

			CCPoint position = touch.GetLocalTouchPoint(phone.RoomView);

			if (touch.State() == TouchPhase.TouchPhase.Began) {
				phone.Object.ValueValue(ResourceStrings.DecryptResourceString(24224), 0d);

				if (phone.Object.Held == true) {
					if (phone.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(24172)) == true) {
						phone.PlaySound();
					}
				}

				phone.Object.StartMoving();

				if (phone.Object.Held == true) {
					phone.StartMoving();
				}

				phoneBody.SetAwake(true);

				// The cast assumes the temp object under this key is a mouse joint.
				b2MouseJoint mouseJoint = (b2MouseJoint)phone.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
				mouseJoint.SetMaxForce(300);

				// View points become physics units by dividing by 90, with Y flipped against the
				// room height plus 40. Height 768 and touch (450, 300) give (5, about 5.64).
				float dx = position.X / 90.0f;
				float dy = (phone.RoomView.GetContentRect().Size.Height - position.Y + 40.0f) / 90.0f;

				mouseJoint.SetTarget(new b2Vec2(dx, dy));

				// Rotation is locked and the angle zeroed, so the phone stays upright while
				// dragged.
				phoneBody.SetFixedRotation(true);
				phoneBody.SetTransform(phoneBody.Position, 0f);
				return true;
			}

			if (touch.State() == TouchPhase.TouchPhase.Moved) {
				b2MouseJoint mouseJoint = (b2MouseJoint)phone.Object.TempObject(ResourceStrings.DecryptResourceString(15312));

				b2Vec2 mousePosition = new b2Vec2(position.X / 90.0f, (phone.RoomView.GetContentRect().Size.Height - position.Y + 40.0f) / 90.0f);

				mouseJoint.SetTarget(mousePosition);
				return true;
			}

			// Only Ended and Cancelled fall through to release. Any other phase is still reported
			// as handled.
			if (touch.State() != TouchPhase.TouchPhase.Ended && touch.State() != TouchPhase.TouchPhase.Cancelled) {
				return true;
			}

			b2MouseJoint releasedJoint = (b2MouseJoint)phone.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
			// A zero max force stops the joint pulling, and rotation is unlocked again.
			releasedJoint.SetMaxForce(0f);

			phoneBody.SetFixedRotation(false);

			// When released below Y 500, the phone and objects named with the suffix become solid.
			// Their fixtures stop being sensors, and they get depth 450, which is z-order 90000.
			if (phone.GetPositionValue().Y < 500f) {
				string name = phone.Object.Name + ResourceStrings.DecryptResourceString(18258);

				List<DHObject> objectsInRoom = phone.Object.Room.GetObjectsNamed(name);
				objectsInRoom.Add(phone.Object);

				foreach (DHObject obj in objectsInRoom) {
					ObjectView fromView = phone.RoomView.FindViewForObject(obj);

					Box2D.Dynamics.b2Fixture fixtures = fromView.B2Body.FixtureList;

					while (fixtures != null) {
						fixtures.IsSensor = false;

						fixtures = fixtures.Next;
					}

					obj.Depth = 450f;
					fromView.attachment.SetZOrder(200 * (int)obj.Depth);
				}
			}

			phone.Object.StopMoving();
			// Release reports the touch as not handled.
			return false;
		}

		public static bool Wheelchair(TouchTracker touch)
		{
			ObjectView wheelchair = (ObjectView)touch.TargetNode;

			var container = wheelchair.RoomView.GetSuperview();

			// Here Began starts moving on the view, not on the model object.
			if (touch.State() == TouchPhase.TouchPhase.Began) {
				wheelchair.StartMoving();
				return true;
			}
			if (touch.State() != TouchPhase.TouchPhase.Moved) {
				return false;
			}

			CCPoint x = touch.GetLocalTouchPoint(container);
			CCPoint p2 = touch.GetPreviousLocalPoint(container);

			float m = x.X - p2.X;
			float n = x.Y - p2.Y;

			wheelchair.ApplyPosition(new CCPoint(wheelchair.GetPositionValue().X + m, wheelchair.GetPositionValue().Y + n));

			wheelchair.Object.Center = wheelchair.GetPositionValue();

			wheelchair.Object.Vector_x = m;
			wheelchair.Object.Vector_y = n;

			// When this flag is set, the chair gets a fixed z-order of 400000 and skips surface
			// snapping and wheel rotation.
			if (wheelchair.Object.Bool(ResourceStrings.DecryptResourceString(32556)))
			{
				wheelchair.attachment.SetZOrder(400000);
			}
			else
			{
				wheelchair.Object.MoveToSurface(0f);

				// Wheels turn only while the view's Y is above Center.Y minus 5. Their angle is
				// the truncated X modulo 360, so X 725.4 gives 5.
				if (wheelchair.Object.Center.Y - 5f < wheelchair.GetPositionValue().Y)
				{
					CCRawList<UiView> subViews = wheelchair.GetSubviewList();

					foreach (var view in subViews)
					{
						ObjectView wheel = (ObjectView)view;

						if (wheel == null)
						{
							continue;
						}

						if (ExtensionMethods.MyExtensions.IsEqualToString(wheel.Object.Name, ResourceStrings.DecryptResourceString(13256)))
						{
							wheel.SetRotationValue((int)(wheelchair.GetPositionValue().X) % 360);
						}
						else if (ExtensionMethods.MyExtensions.IsEqualToString(wheel.Object.Name, ResourceStrings.DecryptResourceString(13220)))
						{
							wheel.SetRotationValue((int)(wheelchair.GetPositionValue().X) % 360);
						}
					}
				}

				// The z-order uses the same bottom-edge rule as the trolley.
				wheelchair.attachment.SetZOrder(200 * (int)(wheelchair.Object.Center.Y + wheelchair.Object.Height / 2f));
			}

			// Center is reset to the view position after any adjustment by MoveToSurface.
			wheelchair.Object.Center = wheelchair.GetPositionValue();

			return true;
		}
	}
}
