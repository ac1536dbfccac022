/*
 * Touch-drag handlers for room objects that have physics bodies. Each static method takes a
 * TouchTracker, casts its target node to an ObjectView and moves that view's Box2D body through a
 * mouse joint fetched from the object's temporary storage. Touch points are turned into physics
 * units by dividing by 90, with Y flipped against the room height and shifted by 40 pixels. Began
 * wakes the body, sets the joint's max force and sets its target. Moved only retargets the joint,
 * and Ended or Canceled drops the force to zero and calls StopMoving. Syringe instead places its
 * view directly, without the physics body.
 */
using Box2D.Collision;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;
using GameData;
using CocosSharp;
using Input.Touch;
using Localization;
using System;

namespace BriroVia
{
	internal partial class CustomDrags
	{
		/// <summary>
		/// Drags the balloon with a mouse joint at max force 200. Before that, it raises the joint
		/// of the object named by "held_by" to 4400 when that object is held. It returns true on
		/// Began and for any unlisted phase, and false on Moved, Ended, Canceled or when there is
		/// no body.
		/// </summary>
		public static bool Balloon(TouchTracker touch)
		{
			ObjectView objectView = (ObjectView)touch.TargetNode;
			b2Body body = objectView.B2Body;
			// Objects without a physics body are left untouched.
			if (body == null)
			{
				return false;
			}
			CCPoint cCPoint = (touch.GetLocalTouchPoint(objectView.RoomView));
			float num = cCPoint.X / 90f;
			// Converts pixels to physics units with Y pointing up. For example, in a room 900
			// high, a touch at (180, 400) gives x = 180/90 = 2.0 and y = (900 - 400 + 40)/90 =
			// 6.0.
			float num2 = (objectView.RoomView.GetContentRect().Size.Height - cCPoint.Y + 40f) / 90f;
			if (touch.State() == TouchPhase.TouchPhase.Began)
			{
				objectView.Object.StartMoving();
				if (objectView.Object.Held)
				{
					objectView.StartMoving();
				}
				ObjectView balloonholder = objectView.RoomView.FindObjectView(objectView.Object.String("held_by"));
				// The holder is reconfigured only if it exists and is currently held. Its joint
				// force is raised and the balloon's "held_by" flag is cleared before the balloon's
				// own joint is set up.
				if (balloonholder != null && balloonholder.Object.Held)
				{
					b2MouseJoint b2MouseJoint = (b2MouseJoint)balloonholder.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
					b2MouseJoint.SetMaxForce(4400f);
					objectView.Object.BoolValue("held_by", false);
					body.SetFixedRotation(false);
				}
				body.SetAwake(true);
				b2MouseJoint b2MouseJoint2 = (b2MouseJoint)objectView.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
				b2MouseJoint2.SetMaxForce(200f);
				b2MouseJoint2.SetTarget(new b2Vec2(num, num2));
				// Keeps the current position but resets the body's angle to 0 at the start of each
				// drag.
				body.SetTransform(body.Position, 0);
				return true;
			}
			if (touch.State() == TouchPhase.TouchPhase.Moved)
			{
				b2Vec2 target = new b2Vec2(num, num2);
				b2MouseJoint b2MouseJoint2 = (b2MouseJoint)objectView.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
				b2MouseJoint2.SetTarget(target);
				return false;
			}
			if (touch.State() == TouchPhase.TouchPhase.Ended || touch.State() == TouchPhase.TouchPhase.Canceled)
			{
				b2MouseJoint b2MouseJoint3 = (b2MouseJoint)objectView.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
				// With zero max force, the joint stays attached but no longer pulls the body
				// toward the touch.
				b2MouseJoint3.SetMaxForce(0f);
				objectView.Object.BoolValue("held_by", true);
				ObjectView balloonholder2 = objectView.RoomView.FindObjectView(objectView.Object.String("held_by"));
				// Charging state lives on the object found through "held_by". Its charging sound
				// is stopped and its "Charging" value reset to 0 only if that object exists.
				if (balloonholder2 != null)
				{
					balloonholder2.RoomView.StopSound("Hot_Air_Balloon/Charging");
					balloonholder2.Object.ValueValue("Charging", 0.0);
				}
				body.SetFixedRotation(false);
				objectView.Object.StopMoving();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same drag pattern as Balloon, with force 300 and rotation locked while dragging.
		/// Rotation is unlocked again on Ended or Canceled.
		/// </summary>
		public static bool Balloon_holder(TouchTracker touch)
		{
			ObjectView objectView = (ObjectView)touch.TargetNode;
			b2Body body = objectView.B2Body;
			if (body == null)
			{
				return false;
			}
			CCPoint cCPoint = (touch.GetLocalTouchPoint(objectView.RoomView));
			float num = cCPoint.X / 90f;
			float num2 = (objectView.RoomView.GetContentRect().Size.Height - cCPoint.Y + 40f) / 90f;
			if (touch.State() == TouchPhase.TouchPhase.Began)
			{
				objectView.Object.StartMoving();
				if (objectView.Object.Held)
				{
					objectView.StartMoving();
				}
				body.SetAwake(true);
				b2MouseJoint b2MouseJoint = (b2MouseJoint)objectView.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
				// Only Began checks for a missing joint. Without one, the body is still woken and
				// the StartMoving calls above still happen.
				if (b2MouseJoint != null)
				{
					b2MouseJoint.SetMaxForce(300f);
					b2MouseJoint.SetTarget(new b2Vec2(num, num2));
					body.SetFixedRotation(true);
					body.SetTransform(body.Position, 0);
				}
				return true;
			}
			if (touch.State() == TouchPhase.TouchPhase.Moved)
			{
				b2Vec2 target = new b2Vec2(num, num2);
				b2MouseJoint b2MouseJoint = (b2MouseJoint)objectView.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
				b2MouseJoint.SetTarget(target);
				return false;
			}
			if (touch.State() == TouchPhase.TouchPhase.Ended || touch.State() == TouchPhase.TouchPhase.Canceled)
			{
				b2MouseJoint b2MouseJoint2 = (b2MouseJoint)objectView.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
				b2MouseJoint2.SetMaxForce(0f);
				body.SetFixedRotation(false);
				objectView.Object.StopMoving();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Moves the syringe view directly to the touch point in its parent's coordinates, for
		/// every touch phase. It always returns false.
		/// </summary>
		public static bool Syringe(TouchTracker touch)
		{
			ObjectView@object = (ObjectView)touch.TargetNode;
			if (touch.State() == TouchPhase.TouchPhase.Began)
			{
				// The take animation runs once, at the start of the touch.
				Animations.Take_syringe(@object);
			}
			CCPoint cCPoint = (touch.GetLocalTouchPoint(@object.GetSuperview()));
			// Lifts the view above the finger by 25 pixels when ResourceCache reports ready,
			// otherwise by 40. For example, a touch at y = 300 places the view at y = 275 or y =
			// 260.
			@object.ApplyPosition(new CCPoint(cCPoint.X, cCPoint.Y - ((!ResourceCache.IsReady()) ? 40 : 25)));
			return false;
		}

		/// <summary>
		/// Drags with force 200 like Balloon, but skips the holder handling at Began. On release it
		/// also decides the holder's "Held_by" flag by distance.
		/// </summary>
		public static bool Stethoscope(TouchTracker touch)
		{
			ObjectView objectView = (ObjectView)touch.TargetNode;
			b2Body body = objectView.B2Body;
			if (body == null)
			{
				return false;
			}
			CCPoint cCPoint = (touch.GetLocalTouchPoint(objectView.RoomView));
			float num = cCPoint.X / 90f;
			float num2 = (objectView.RoomView.GetContentRect().Size.Height - cCPoint.Y + 40f) / 90f;
			if (touch.State() == TouchPhase.TouchPhase.Began)
			{
				objectView.Object.StartMoving();
				body.SetAwake(true);
				b2MouseJoint b2MouseJoint = (b2MouseJoint)objectView.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
				b2MouseJoint.SetMaxForce(200f);
				b2MouseJoint.SetTarget(new b2Vec2(num, num2));
				body.SetTransform(body.Position, 0);
				return true;
			}
			if (touch.State() == TouchPhase.TouchPhase.Moved)
			{
				b2Vec2 target = new b2Vec2(num, num2);
				b2MouseJoint b2MouseJoint2 = (b2MouseJoint)objectView.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
				b2MouseJoint2.SetTarget(target);
				return false;
			}
			if (touch.State() == TouchPhase.TouchPhase.Ended || touch.State() == TouchPhase.TouchPhase.Canceled)
			{
				b2MouseJoint b2MouseJoint3 = (b2MouseJoint)objectView.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
				b2MouseJoint3.SetMaxForce(0f);
				objectView.Object.BoolValue("held_by", true);
				ObjectView objectView3 = objectView.RoomView.FindObjectView(objectView.Object.String("held_by"));
				if (objectView3 != null)
				{
					objectView3.RoomView.StopSound("Hot_Air_Balloon/Charging");
					objectView3.Object.ValueValue("Charging", 0.0);
				}
				objectView.Object.StopMoving();
				// The distance test runs only when the holder reports held. Otherwise the release
				// ends here.
				if (!objectView.Object.held_by.held)
				{
					return false;
				}
				CGRect cGRect = objectView.Object.Held_by.Held_by.GetRectFor("Held_by").Standardized();
				CGRect cGRect2 = objectView.Object.Held_by.Held_by.GetRectFor("Hold_only_within_threshold_distance").Standardized();
				// The touch point is taken in the coordinates of the view's grandparent. These are
				// the coordinates the two rectangle midpoints are compared in.
				CCPoint cCPoint2 = (touch.GetLocalTouchPoint(((objectView.GetSuperview()).GetSuperview())));
				// Squared distances are compared, which keeps the order of true distances without
				// square roots. For example, a touch at (10, 0) is 9 + 16 = 25 from a midpoint at
				// (13, 4) and 100 from one at (0, 0), so 25 < 100 gives true.
				float value = (float)Math.Pow(cCPoint2.X - CGRect.GetMidX(cGRect), 2.0) + (float)Math.Pow(cCPoint2.Y - CGRect.GetMidY(cGRect), 2.0);
				float num3 = (float)Math.Pow(cCPoint2.X - CGRect.GetMidX(cGRect2), 2.0) + (float)Math.Pow(cCPoint2.Y - CGRect.GetMidY(cGRect2), 2.0);
				// True when the release point is nearer the "Held_by" rectangle's centre than the
				// threshold rectangle's centre.
				objectView.Object.Held_by.BoolValue("Held_by", value < num3);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Like Stethoscope, but with force 300 and rotation locked during the drag. On release it
		/// runs the distance test unconditionally and leaves the charging state alone.
		/// </summary>
		public static bool Stethoscope_end(TouchTracker touch)
		{
			ObjectView Object = (ObjectView)touch.TargetNode;
			b2Body body = Object.B2Body;
			if (body == null)
			{
				return false;
			}
			CCPoint cCPoint = (touch.GetLocalTouchPoint(Object.RoomView));
			float num = (cCPoint.X / 90f);
			float num2 = (Object.RoomView.GetContentRect().Size.Height - cCPoint.Y + 40f) / 90f;
			if (touch.State() == TouchPhase.TouchPhase.Began)
			{
				Object.Object.StartMoving();
				body.SetAwake(true);
				b2MouseJoint b2MouseJoint = (b2MouseJoint)Object.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
				b2MouseJoint.SetMaxForce(300f);
				b2MouseJoint.SetTarget(new b2Vec2(num, num2));
				body.SetFixedRotation(true);
				body.SetTransform(body.Position, 0);
				return true;
			}
			if (touch.State() == TouchPhase.TouchPhase.Moved)
			{
				b2Vec2 target = new b2Vec2(num, num2);
				b2MouseJoint b2MouseJoint = (b2MouseJoint)Object.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
				b2MouseJoint.SetTarget(target);
				return false;
			}
			if (touch.State() == TouchPhase.TouchPhase.Ended || touch.State() == TouchPhase.TouchPhase.Canceled)
			{
				b2MouseJoint b2MouseJoint2 = (b2MouseJoint)Object.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
				b2MouseJoint2.SetMaxForce(0f);
				body.SetFixedRotation(false);
				Object.Object.StopMoving();
				CGRect cGRect = Object.Object.Held_by.Held_by.GetRectFor("Held_by").Standardized();
				CGRect cGRect2 = Object.Object.Held_by.Held_by.GetRectFor("Hold_only_within_threshold_distance").Standardized();
				CCPoint cCPoint2 = (touch.GetLocalTouchPoint(((Object.GetSuperview()).GetSuperview())));
				float value = (float)Math.Pow(cCPoint2.X - CGRect.GetMidX(cGRect), 2.0) + (float)Math.Pow(cCPoint2.Y - CGRect.GetMidY(cGRect), 2.0);
				float num3 = (float)Math.Pow(cCPoint2.X - CGRect.GetMidX(cGRect2), 2.0) + (float)Math.Pow(cCPoint2.Y - CGRect.GetMidY(cGRect2), 2.0);
				Object.Object.Held_by.BoolValue("Held_by", value < num3);
				return false;
			}
			return true;
		}
	}
}
