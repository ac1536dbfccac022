/*
 * Static handlers that drive animated room objects, each taking the ObjectView it acts on.
 * GetAction turns an action name into one of these handlers through reflection, so any public
 * static method that takes a single ObjectView can be reached by name. Entrance prepares an
 * AnimationContext and hands it to a short animation. Heat and its callers mark movable objects
 * that overlap a hot source. The cradle methods build Box2D bodies and joints for balls hung on
 * strings, then switch them between static and dynamic.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using App.DragInteraction;
using Audio;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;
using Randomness;
using GameData;

namespace BriroVia
{
	internal partial class Animations
	{
		public static Action<ObjectView> GetAction(string action)
		{
			// Lookups are memoized, including failed ones: a name with no matching method is
			// stored as null, so later calls return null without reflecting again.
			if (!DelegateCache.TryGetValue(action, out var value))
			{
				// The first letter is upper-cased, so "heat" resolves to Heat. An empty action
				// string makes Substring throw.
				MethodInfo method = typeof(Animations).GetMethod(action.Substring(0, 1).ToUpper() + action.Substring(1), new Type[1] { typeof(ObjectView) });
				if (method != null)
				{
					value = (Action<ObjectView>)Delegate.CreateDelegate(typeof(Action<ObjectView>), method);
				}
				DelegateCache[action] = value;
			}
			return value;
		}

		public static void Entrance(object info)
		{
			ResourceCache cache = ResourceCache.GetShared();
			// Anything that is not an ObjectView is ignored.
			if (!(info is ObjectView objectView))
			{
				return;
			}
			AnimationContext context = new AnimationContext();
			context.Screen = objectView;
			if (objectView.Object.State.IsEqualToString(ResourceStrings.DecryptResourceString(11872)))
			{
				GameLayer.ShowAlertDialog();
				return;
			}
			if (objectView.Object.State.IsEqualToString(ResourceStrings.DecryptResourceString(11890)))
			{
				AnimationStep step = new AnimationStep();
				step.Closer = context;
				step.Target = step.Closer.Screen.RoomView.FindObjectView(ResourceStrings.DecryptResourceString(11902));
				step.Target.SetHidden(false);
				step.Target.SetOpacityValue(0f);
				UiView.Animate(0.4, step.HideAndFade);
				return;
			}
			// If a linked object is named and it is still closed, the entrance does nothing more.
			DHObject linkedObject = objectView.RoomView.GetRoom().FindObject(objectView.Object.StringValue(ResourceStrings.DecryptResourceString(11918)));
			if (linkedObject != null && !linkedObject.Open)
			{
				return;
			}
			context.Overlay = objectView.RoomView.FindObjectView(ResourceStrings.DecryptResourceString(11948));
			if (context.Overlay != null)
			{
				context.Overlay.SetOpacityValue(0.5f);
			}
			// A nonzero first coordinate selects a container by coordinates. Zero falls back to a
			// tile in the object's own room.
			if (objectView.Object.NumberValue(ResourceStrings.DecryptResourceString(11980)) != 0.0)
			{
				context.Request = cache.FindContainerByCoords((int)objectView.Object.NumberValue(ResourceStrings.DecryptResourceString(11980)), (int)objectView.Object.NumberValue(ResourceStrings.DecryptResourceString(12030)));
			}
			else
			{
				context.Request = cache.GetTileAt(objectView.Object.Room, (int)objectView.Object.NumberValue(ResourceStrings.DecryptResourceString(12074)), (int)objectView.Object.NumberValue(ResourceStrings.DecryptResourceString(12116)));
			}
			// The no-op animation acts as a 0.1 second delay before the context's OnTouchEnded
			// runs.
			UiView.AnimateWithCompletion(0.1, SortKeys.Shared.DoNothing, context.OnTouchEnded);
		}

		public static void Ovenheat(ObjectView oven)
		{
			// The oven heats only while its object is hidden.
			if (oven.Object.Hidden)
			{
				Heat(oven);
			}
		}

		public static void Heat(ObjectView stove)
		{
			if (!stove.Object.BoolValue(ResourceStrings.DecryptResourceString(12152)))
			{
				return;
			}
			// The stove frame is converted into its superview's coordinates once, before the loop,
			// and then reused for every overlap test.
			CGRect stoveFrame = stove.RoomView.ConvertRectToView(stove.GetFrameRect(), stove.FindSuperview());
			foreach (ObjectView objectView in stove.RoomView.GetSubviewList())
			{
				if (stove == objectView || !objectView.Object.Movable || objectView.Object.Moving)
				{
					continue;
				}
				// Only objects in a Z window from 2 below to 5 above the source count. With a
				// stove at Z 10, objects at Z 8 through 15 qualify if their frames intersect.
				if (!(objectView.Object.Z >= stove.Object.Z - 2f) || !(objectView.Object.Z <= stove.Object.Z + 5f) || !CGRect.IntersectsRect(objectView.GetFrameRect(), stoveFrame))
				{
					continue;
				}
				objectView.Object.NumberValue(ResourceStrings.DecryptResourceString(12160), 1.0);
				// Only direct ObjectView children get the same value. Deeper descendants are left
				// unchanged.
				foreach (UiView child in objectView.GetSubviewList())
				{
					if (child is ObjectView childView)
					{
						childView.Object.NumberValue(ResourceStrings.DecryptResourceString(12160), 1.0);
					}
				}
			}
		}

		public static void Bunsen(ObjectView bunsen)
		{
			// The sound is started on every tap. Looping and volume then decide whether it keeps
			// playing.
			AudioPlayer player = bunsen.PlaySound();
			ObjectView flame = bunsen.RoomView.FindObjectView(ResourceStrings.DecryptResourceString(12178));
			// Each call toggles the flame's flag. Turning it on also clears a room flag.
			if (flame.Object.BoolValue(ResourceStrings.DecryptResourceString(12152)))
			{
				flame.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), false);
				player.SetLooping(false);
				player.Volume = 0f;
			}
			else
			{
				flame.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), true);
				player.SetLooping(true);
				player.Volume = 1f;
				bunsen.RoomView.SetFlag(ResourceStrings.DecryptResourceString(12192), false);
			}
		}

		public static void Bunsen_flame(ObjectView flame)
		{
			if (flame.Object.BoolValue(ResourceStrings.DecryptResourceString(12152)))
			{
				flame.attachment.SetAnchorPoint(new CCPoint(0.5f, 1f));
				// The random modulus varies the flicker. For a random value of 7, 7 % 5 = 2, which
				// gives opacity 0.7, ScaleY 0.95 and ScaleX 1.1.
				flame.SetOpacityValue(0.5f + (float)(AppUtilities.NextRandomNumber() % 5) / 10f);
				((CCNode)flame).ScaleY = 0.75f + (float)(AppUtilities.NextRandomNumber() % 5) / 10f;
				((CCNode)flame).ScaleX = 1f + (float)(AppUtilities.NextRandomNumber() % 5) / 20f;
				// A lit flame also heats whatever overlaps it on each call.
				Heat(flame);
			}
			else
			{
				flame.SetOpacityValue(0f);
			}
		}

		public static void Newtons_cradle_init(ObjectView cradle)
		{
			// Strings and balls are paired by list index, so balls needs at least as many entries
			// as strings.
			List<DHObject> strings = cradle.Object.Room.FindObjectsByType(ResourceStrings.DecryptResourceString(12216));
			List<DHObject> balls = cradle.Object.Room.FindObjectsByType(ResourceStrings.DecryptResourceString(12246));
			cradle.RoomView.ResetView(cradle);
			cradle.B2Body.SetType(b2BodyType.b2_staticBody);
			b2Vec2 position = cradle.B2Body.Position;
			float spacing = 18.35f;
			for (int i = 0; i < strings.Count; i++)
			{
				// Dividing by 90 converts view units into physics units. For a cradle 90 wide and
				// i = 2, the offset is (-45 + 36.7) / 90 ≈ -0.092.
				float offset = (0f - (cradle.Object.Width / 2f) + (float)i * spacing) / 90f;
				ObjectView ball = cradle.RoomView.ViewFor(balls[i]);
				ObjectView stringView = cradle.RoomView.ViewFor(strings[i]);
				Newtons_cradle_create(cradle, ball, stringView);
				stringView.B2Body.SetTransform(new b2Vec2(offset + position.x, position.y), 0f);
				// Each ball is placed one physics unit below its string, directly under it.
				ball.B2Body.SetTransform(new b2Vec2(offset + position.x, position.y - 1f), 0f);
				b2RevoluteJointDef joint = new b2RevoluteJointDef();
				joint.BodyA = stringView.B2Body;
				joint.BodyB = cradle.B2Body;
				joint.CollideConnected = false;
				// The joint pins the string's top end to its offset point on the static cradle
				// body.
				joint.localAnchorA.Set(0f, stringView.Object.Height / 2f / 90f);
				joint.localAnchorB.Set(offset, 0f);
				joint.enableLimit = true;
				// This is ±80 degrees in radians, which limits how far each string can swing.
				joint.lowerAngle = -1.3962634f;
				joint.upperAngle = 1.3962634f;
				cradle.B2Body.World.CreateJoint(joint);
			}
		}

		public static void MPC_newtons_cradle(ObjectView cradle)
		{
			List<DHObject> strings = cradle.Object.Room.FindObjectsByType(ResourceStrings.DecryptResourceString(12216));
			List<DHObject> balls = cradle.Object.Room.FindObjectsByType(ResourceStrings.DecryptResourceString(12246));
			for (int i = 0; i < strings.Count; i++)
			{
				ObjectView ball = cradle.RoomView.ViewFor(balls[i]);
				ObjectView stringView = cradle.RoomView.ViewFor(strings[i]);
				// Making the pairs static freezes them in place. Newtons_cradle below makes them
				// dynamic again.
				stringView.B2Body.SetType(b2BodyType.b2_staticBody);
				ball.B2Body.SetType(b2BodyType.b2_staticBody);
			}
		}

		public static void Newtons_cradle(ObjectView cradle)
		{
			List<DHObject> strings = cradle.Object.Room.FindObjectsByType(ResourceStrings.DecryptResourceString(12216));
			List<DHObject> balls = cradle.Object.Room.FindObjectsByType(ResourceStrings.DecryptResourceString(12246));
			for (int i = 0; i < strings.Count; i++)
			{
				ObjectView ball = cradle.RoomView.ViewFor(balls[i]);
				ObjectView stringView = cradle.RoomView.ViewFor(strings[i]);
				stringView.B2Body.SetType(b2BodyType.b2_dynamicBody);
				ball.B2Body.SetType(b2BodyType.b2_dynamicBody);
			}
		}

		public static ObjectView Newtons_cradle_create(ObjectView cradle, ObjectView ball, ObjectView String)
		{
			cradle.RoomView.ResetView(String);
			b2BodyDef bodyDef = new b2BodyDef();
			bodyDef.type = b2BodyType.b2_dynamicBody;
			CCPoint ballPosition = ball.GetPositionValue();
			// The Y axis is flipped by subtracting from the room height, because the physics
			// world's Y axis runs opposite to the view's.
			bodyDef.position.Set(ballPosition.X / 90f, (cradle.Object.Room.GetHeight() - ballPosition.Y) / 90f);
			bodyDef.userData = ball;
			b2Body body = String.B2Body.World.CreateBody(bodyDef);
			b2CircleShape shape = new b2CircleShape();
			shape.Radius = ball.Object.Width / 2f / 90f;
			b2FixtureDef fixture = new b2FixtureDef();
			fixture.shape = shape;
			fixture.density = 30f;
			fixture.friction = 0f;
			// Friction of 0 and restitution above 1 let collisions pass momentum along the row
			// with little loss.
			fixture.restitution = 1.02f;
			body.CreateFixture(fixture);
			body.SetType(b2BodyType.b2_dynamicBody);
			body.LinearDamping = 0.2f;
			// The ball view is re-pointed to the new body, so later physics calls act on this
			// body.
			ball.B2Body = body;
			b2WeldJointDef weld = new b2WeldJointDef();
			weld.BodyA = ball.B2Body;
			weld.BodyB = String.B2Body;
			weld.CollideConnected = false;
			weld.localAnchorA.Set(0f, 0f);
			// The ball's centre is welded to the bottom end of its string.
			weld.localAnchorB.Set(0f, -String.Object.Height / 2f / 90f);
			String.B2Body.World.CreateJoint(weld);
			ball.Object.Z = 311f;
			String.Object.Z = 310f;
			// The Z-order values follow the Z values, 311 and 310, scaled by 200, which keeps each
			// ball drawn above its string.
			ball.attachment.SetZOrder(62200);
			String.attachment.SetZOrder(62000);
			return String;
		}

		public static void Mirror_init(ObjectView mirror)
		{
			// Interaction is turned off first, then the same handler as the Mirror action runs.
			mirror.SetUserInteractionEnabled(false);
			Mirror(mirror);
		}
	}
}
