/*
 * Dispatches touch-drag handling by action name to static handlers that take a TouchTracker and
 * return bool. DoDrag turns the name into a method name, finds the method by reflection and caches
 * the delegate in DelegateCache. Each handler branches on the touch phase: Physics keeps a Box2D
 * mouse joint on the model between Began and Ended, Draw strokes segments into a SketchLayer,
 * Globe accumulates horizontal drag, Blinds slides a view vertically, and Snowball swaps the
 * touched object for a copy.
 */
using System;
using CocosSharp;
using System.Reflection;
using Box2D.Collision.Shapes;
using Box2D.Dynamics.Joints;
using Box2D.Dynamics;
using Box2D.Common;
using Serilog;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using ExtensionMethods;
using Input.Touch;
using Notifications;
using Models;
using Randomness;
using Audio2;
using Bags;
using GameData;

namespace BriroVia
{
	partial class CustomDrags
	{
		/// <summary>
		/// A null delegate is cached as well, so a name with no matching method is looked up only
		/// once and then always returns false.
		/// </summary>
		public static bool DoDrag(string action, TouchTracker touch)
		{
			Func<TouchTracker, bool> func;

			if (DelegateCache.TryGetValue(action, out func))
				return func != null && func(touch);

			// Upper-cases only the first character, so "physics" looks up "Physics"; the action
			// needs at least one character, and this overload of GetMethod matches public methods
			// only.
			MethodInfo methodInfo = typeof(CustomDrags).GetMethod(action.Substring(0, 1).ToUpper() + action.Substring(1), new Type[] { typeof(TouchTracker) });

			if (methodInfo != null)
				func = (Func<TouchTracker, bool>)Delegate.CreateDelegate(typeof(Func<TouchTracker, bool>), methodInfo);

			DelegateCache[action] = func;
			if (func != null)
				return func(touch);
			else
				return false;
		}

		public static bool Physics(TouchTracker touch)
		{
			CCPoint point;

			ObjectView objectView = (ObjectView)touch.TargetNode;

			b2World world = objectView.B2Body.World;


			// The touch point is taken in RoomView coordinates, the space the joint target below
			// is computed from.
			point = touch.GetLocalTouchPoint(objectView.RoomView);
			if (touch.State() == TouchPhase.TouchPhase.Began)
			{
				if (objectView.B2Body != null)
				{
					// A body from a default definition acts as the fixed anchor (BodyA) that the
					// mouse joint pulls the touched body against.
					b2BodyDef bodyDef = new b2BodyDef();

					b2Body bogroundBody = world.CreateBody(bodyDef);
					b2MouseJointDef md = new b2MouseJointDef();
					md.BodyA = bogroundBody; ;
					md.BodyB = objectView.B2Body;
					// Flips Y against the room height, then divides by 90. For example, room
					// height 720 and point (180, 540) give a target of (2, 2). The Moved branch
					// uses the same conversion.
					md.target = new b2Vec2(point.X / 90f, (objectView.RoomView.GetContentRect().size.Height - point.Y) / 90f);
					md.maxForce = 300f;
					md.frequencyHz = 60f;
					b2MouseJoint mouseJoint = (b2MouseJoint)world.CreateJoint(md);
					// The joint is parked on the model so the later Moved and Ended calls can
					// retrieve it.
					objectView.Object.TempObject("b2MouseJoint", mouseJoint);
				}

				var senceColl = EventRelay.GetSharedInstance();
				if (senceColl != null && senceColl.IsActive)
				{
					objectView.Object.StartMoving();
				}

				return true;
			}

			if (touch.State() == TouchPhase.TouchPhase.Ended || touch.State() == TouchPhase.TouchPhase.Cancelled)
			{
				// Ended and Cancelled destroy the stored joint and clear the slot.
				b2MouseJoint mouseJoint2 = (b2MouseJoint)objectView.Object.TempObject("b2MouseJoint");
				world.DestroyJoint(mouseJoint2);
				objectView.Object.TempObject("b2MouseJoint", null);

				objectView.Object.StopMoving();
				return true;
			}

			if (touch.State() == TouchPhase.TouchPhase.Moved)
			{
				b2MouseJoint mouseJoint = (b2MouseJoint)objectView.Object.TempObject("b2MouseJoint");
				// Moving the target makes the joint pull the body toward the finger.
				mouseJoint.SetTarget(new b2Vec2(point.X / 90f, (objectView.RoomView.GetContentRect().size.Height - point.Y) / 90f));
				return true;
			}

			return true;
		}


		public static bool Draw(TouchTracker touch)
		{
			ObjectView objectView = (ObjectView)touch.TargetNode;

			CCPoint point;
			if (touch.State() == TouchPhase.TouchPhase.Began)
			{
				// With a non-negative random value the suffix is 1 to 3. For example, 7 gives 7 %
				// 3 + 1 = 2, that is "LineWeight2".
				string nodeName = "LineWeight" + (AppUtilities.NextRandomNumber() % 3 + 1);
				objectView.RoomView.GetOrLoadSound(nodeName, false);

				return true;
			}

			if (touch.State() == TouchPhase.TouchPhase.Moved)
			{
				// Draws from the previous to the current point, both local to the object view, so
				// consecutive Moved events join into one stroke.
				point = touch.GetLocalTouchPoint(objectView);
				CCPoint point1 = touch.GetPreviousLocalPoint(objectView);
				SketchLayer lineWeight = objectView.Object.ObjectValue("board") as SketchLayer;
				lineWeight.DrawSoftSegment(point1.X, point1.Y, point.X, point.Y);
				// The first subview's attachment gets the updated texture so the stroke becomes
				// visible.
				objectView.GetSubviewList()[0].attachment.SetTexture(lineWeight.GetTexture());
				return true;
			}

			if (touch.State() == TouchPhase.TouchPhase.Ended || touch.State() == TouchPhase.TouchPhase.Cancelled)
			{
				// The end of the touch draws one last segment, so the final movement is not lost.
				point = touch.GetLocalTouchPoint(objectView);
				CCPoint point1 = touch.GetPreviousLocalPoint(objectView);
				SketchLayer lineWeight = (SketchLayer)objectView.Object.ObjectValue("board");
				lineWeight.DrawSoftSegment(point1.X, point1.Y, point.X, point.Y);
				objectView.GetSubviewList()[0].attachment.SetTexture(lineWeight.GetTexture());
				return true;
			}

			return true;
		}

		static bool Nusll(TouchTracker touch)
		{
			return true;
		}


		public static bool Snowball(TouchTracker touch)
		{
			ObjectView objectView = (ObjectView)touch.TargetNode;

			// Returns false for a moving or hidden object. At master speed 0.8 or below it returns
			// true without spawning.
			if (objectView.Object.Moving)
				return false;

			if (objectView.Object.State.IsEqualToString("Hidden"))
				return false;

			if (!(ResourceCache.GetMasterSpeed() > 0.8))
				return true;

			if (touch.State() != TouchPhase.TouchPhase.Began)
				return true;

			// The copy stays at the original spot, while the original is hidden, flagged
			// MovingAutoStop and jumped to the touch point.
			DHObject snowball = objectView.Object.Copy();
			snowball.Center = objectView.Object.Center;
			ObjectView snowballView = new ObjectView(snowball);

			objectView.RoomView.AddChildView(snowballView);
			snowballView.ApplyPosition(objectView.GetPositionValue());

			objectView.Object.Bool("MovingAutoStop", true);
			objectView.Object.State = "Hidden";
			objectView.UpdateImage();

			objectView.ApplyPosition(touch.GetLocalTouchPoint(objectView.RoomView));
			return false;
		}

		public static bool Globe(TouchTracker touch)
		{
			ObjectView objectView = (ObjectView)touch.TargetNode;
			DHObject dhObject = objectView.Object;
			PlayfieldLayer roomView = objectView.RoomView;

			// Reuses the running GlobeSpin sound or starts it, and mutes it on every call.
			SoundPlayer backgroundSound = objectView.BackgroundSound;
			if (backgroundSound == null)
			{
				backgroundSound = objectView.PlayBackgroundSound("GlobeSpin");
			}
			backgroundSound.SetVolume(0f);

			if (touch.State() == TouchPhase.TouchPhase.Began)
			{
				dhObject.ValueValue("Delta", 0d);
				dhObject.ValueValue("P", 0d);
			}

			if (touch.State() == TouchPhase.TouchPhase.Moved)
			{
				CCPoint current = touch.GetLocalTouchPoint(roomView);
				CCPoint began = touch.GetPreviousLocalPoint(roomView);

				// Example: StartDegree 30, with x moving from 100 to 112, gives Delta 12,
				// StartDegree 42 and P 0.02.
				double value = current.X - began.X;
				dhObject.ValueValue("Delta", value);

				double P = dhObject.Value("StartDegree") + value;

				dhObject.ValueValue("StartDegree", P);
				dhObject.ValueValue("P", 0.02);
			}

			if (touch.State() == TouchPhase.TouchPhase.Ended || touch.State() == TouchPhase.TouchPhase.Cancelled)
			{
				// On release, P takes the last Delta.
				dhObject.ValueValue("P", (double)dhObject.Value("Delta"));
			}

			return true;
		}

		public static bool Blinds(TouchTracker touch)
		{
			ObjectView objectView = (ObjectView)touch.TargetNode;
			// When the touched view has a non-zero marker, control moves to the last sibling whose
			// marker is 0.
			if (objectView.attachment.GetMarkerId() != 0)
			{
				foreach (ObjectView item3 in objectView.GetSuperview().GetSubviewList())
				{
					if (item3.attachment.GetMarkerId() != 0)
					{
						continue;
					}

					objectView = item3;
				}
			}

			// By this code, "began" holds the current point and "current" holds the previous one,
			// so disY is the movement since the last sample.
			CCPoint began = touch.GetLocalTouchPoint(objectView.RoomView);
			CCPoint current = touch.GetPreviousLocalPoint(objectView.RoomView);

			if (touch.State() == TouchPhase.TouchPhase.Began)
			{
				objectView.Object.StartMoving();
				objectView.RoomView.GetOrLoadSound("lineWeight", false);
				return true;
			}

			if (touch.State() == TouchPhase.TouchPhase.Moved)
			{
				float disY = began.Y - current.Y;
				float posY = objectView.Object.Center.Y + disY;

				// Keeps Y between 20 and the superview height. For example, a center of 30 with
				// disY -15 gives 15, which is raised to 20.
				if (posY < 20f)
					posY = 20f;
				else if (posY > objectView.GetSuperview().GetContentRect().Size.Height)
					posY = objectView.GetSuperview().GetContentRect().Size.Height;

				objectView.Object.Center = new CCPoint(objectView.Object.Center.X, posY);


				objectView.ApplyPosition(objectView.Object.Center);
				return true;
			}

			// Began and Moved return true, while the end of the touch and any other phase return
			// false.
			if (touch.State() == TouchPhase.TouchPhase.Ended || touch.State() == TouchPhase.TouchPhase.Cancelled)
				objectView.Object.StopMoving();

			return false;
		}
	}
}
