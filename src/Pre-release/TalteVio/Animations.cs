/*
 * Per-frame behaviour routines for room objects, several of them driven by Box2D bodies. Balloon
 * ties a balloon view to a destination object named by the balloon's "r" string. On its first run
 * it sets up a rope, collision filters and a mouse joint. On later runs it applies lift, wind and
 * edge forces, counts down the rope phase, sets z-order and snaps the balloon back when it strays
 * too far. Dial reacts to a pressed object by fading in arrow views and counting presses, and
 * Printer_init hides the first object lying on the printer.
 */
using System;
using System.Collections.Generic;
using ExtensionMethods;
using Randomness;
using Notifications;
using Localization;
using GameData;
using Collections2;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        ///  Initialises animation for balloon.
        /// </summary>
        /// <returns>void</returns>
        /// <param name="balloon">The View on which the balloon will be animated.</param>
        public static void Balloon(ObjectView balloon)
        {
            // When the destination lives in another room, the balloon object is moved into that
            // room and its view is removed, so no physics runs on this call.
            var destObject = ResourceCache.GetCachedObject(balloon.Object.String("r"));
            if (destObject.Room != balloon.Object.Room)
            {
                balloon.Object.Room.MoveObject(balloon.Object, destObject.Room);
                balloon.RemoveFromSuperview();
                return;
            }
            // The destination view is searched only in the balloon's own room view; without it
            // there is nothing to tie the balloon to.
            var destView = balloon.RoomView.Find_View(balloon.Object.String("r"));
            if (destView == null)
            {
                return;
            }
            destView.RoomView.Trigger(ResourceStrings.DecryptResourceString(18106));

            // A destination without a Box2D body means the rope is not set up yet; this block does
            // the one-time setup and ends the whole call if Rope_init returns false.
            if (destView.B2Body == null)
            {
                if (!Rope_init(balloon, destView))
                {
                    return;
                }
                var fixture = balloon.B2Body.FixtureList;
                while (fixture != null)
                {
                    // Balloon fixtures get category 4 and mask 5 (4|1), so they collide only with
                    // fixtures whose category has bit 1 or bit 4 set.
                    Box2D.Dynamics.b2Filter f = new Box2D.Dynamics.b2Filter();
                    f.categoryBits = 4;
                    f.maskBits = 5;
                    fixture.SetFilterData(f);
                    fixture = fixture.Next;
                }
                balloon.B2Body.LinearDamping = 2;
                balloon.Object.BoolValue("moving", false);

                // The anchor body is built from a default body definition. maxForce 0 leaves the
                // joint slack until a later call tightens it, and the joint is kept in the
                // balloon's temporary storage.
                var jointDef = new Box2D.Dynamics.Joints.b2MouseJointDef();
                var bodyDef = new Box2D.Dynamics.b2BodyDef();
                var world = destView.B2Body.World;

                var bodyA = world.CreateBody(bodyDef);

                jointDef.BodyA = bodyA;
                jointDef.BodyB = balloon.B2Body;
                jointDef.target.Set(balloon.B2Body.Position.x, balloon.B2Body.Position.y);
                jointDef.maxForce = 0.0f;
                jointDef.frequencyHz = 60;

                var joint = (Box2D.Dynamics.Joints.b2MouseJoint)world.CreateJoint(jointDef);
                balloon.Object.TempObject(ResourceStrings.DecryptResourceString(15312), joint);

                // Category 0 and mask 0 make the destination's fixtures collide with nothing.
                var destFixture = destView.B2Body.FixtureList;
                while (destFixture != null)
                {
                    Box2D.Dynamics.b2Filter f = new Box2D.Dynamics.b2Filter();
                    f.categoryBits = 0;
                    f.maskBits = 0;
                    destFixture.SetFilterData(f);
                    destFixture = destFixture.Next;
                }
            }

            // While the balloon itself is held, the holder drops it and takes the destination in
            // the same hand at the balloon's centre. The destination is first dropped by any other
            // holder.
            if (balloon.Object.Held)
            {
                var holder = balloon.Object.Held_by;
                var where = holder.WhereHolding(balloon.Object);
                var holderView = (ObjectView)balloon.GetSuperview();
                holderView.Drop(balloon);
                if (destView.Object.Held)
                {
                    ((ObjectView)destView.GetSuperview()).Drop(destView);
                }
                destView.Object.Center = balloon.Object.Center;
                destView.ApplyPosition(destView.Object.Center);
                holderView.Hold(destView, where);
                return;
            }

            // The joint is read from the destination object's temporary storage. It pulls with
            // 3000 while the destination is held and the balloon is still, goes slack when the
            // destination is not moving, and is otherwise left as it was.
            var mouseJoint = (Box2D.Dynamics.Joints.b2MouseJoint)destView.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
            if (destView.Object.Held && !balloon.Object.Moving)
            {
                mouseJoint.SetMaxForce(3000.0f);
            }
            else if (!destView.Object.Moving)
            {
                mouseJoint.SetMaxForce(0.0f);
            }

            // rope_phase counts down once per call and is not stored below zero: 3 becomes 2,
            // while 0 becomes -1 and is not written back.
            int phase = (int)balloon.Object.Value("rope_phase");
            balloon.B2Body.SetType(Box2D.Dynamics.b2BodyType.b2_dynamicBody);
            phase--;
            if (phase >= 0)
            {
                balloon.Object.ValueValue("rope_phase", phase);
            }

            if (!destView.Object.Held)
            {
                balloon.Object.Z = 1000;
            }
            // Upward force is 3.5 times the weight at g = 9.8; a mass of 2 gives 68.6.
            double m = balloon.B2Body.Mass;
            balloon.B2Body.ApplyForce(new Box2D.Common.b2Vec2(0, (float)(9.8 * m * 3.5)), balloon.B2Body.WorldCenter);

            bool wind = balloon.Object.Room.GetProperties().Get("wind").BoolValue();

            if (!destView.Object.Held)
            {
                // Without wind, a balloon below y 0 is reset to y 100. The body position divides
                // pixels by 90 and takes y from the room height, so a height of 900 gives (900 -
                // 100) / 90 ≈ 8.89.
                if (balloon.GetPositionValue().Y < 0 && !wind)
                {
                    balloon.Object.Center = new CocosSharp.CCPoint(balloon.GetPositionValue().X, 100);
                    balloon.B2Body.SetTransform(new Box2D.Common.b2Vec2(balloon.GetPositionValue().X / 90f, (balloon.Object.Room.GetHeight() - 100f) / 90f), 0);
                }
                // With wind, a destination that falls below y 0 is handed to the cached catcher
                // object under "red" and moved to the origin, and both views are removed.
                if (destView.GetPositionValue().Y < 0 && wind)
                {
                    var catcher = ResourceCache.GetCachedObject(ResourceStrings.DecryptResourceString(24014));
                    catcher.HoldOn(destView.Object, "red");
                    destView.Object.Center = new CocosSharp.CCPoint(0, 0);
                    destView.RemoveFromSuperview();
                    balloon.RemoveFromSuperview();
                    return;
                }
                // While the destination is not being moved, sideways pushes of 12 keep the balloon
                // between x 110 and the room width minus 60.
                if (!destView.Object.Moving)
                {
                    if (balloon.GetPositionValue().X < 110)
                    {
                        balloon.B2Body.ApplyForce(new Box2D.Common.b2Vec2(12, 0), balloon.B2Body.WorldCenter);
                    }
                    if (balloon.GetPositionValue().X > balloon.Object.Room.GetWidth() - 60)
                    {
                        balloon.B2Body.ApplyForce(new Box2D.Common.b2Vec2(-12, 0), balloon.B2Body.WorldCenter);
                    }
                }
            }

            // For a non-negative random value, recording pushes in 7 of 10 cases (remainder 3 to
            // 9): left by up to 79 and down by 40 to 79. Otherwise wind pushes right in 3 of 10
            // cases, by 0 to 19.5.
            if (wind)
            {
                if (ResourceCache.GetIsRecording())
                {
                    if (AppUtilities.NextRandomNumber() % 10 > 2)
                    {
                        balloon.B2Body.ApplyForce(new Box2D.Common.b2Vec2(-AppUtilities.NextRandomNumber() % 80, -40 - AppUtilities.NextRandomNumber() % 40), balloon.B2Body.WorldCenter);
                    }
                }
                else if (AppUtilities.NextRandomNumber() % 10 > 6)
                {
                    balloon.B2Body.ApplyForce(new Box2D.Common.b2Vec2((AppUtilities.NextRandomNumber() % 40) / 2f, 0), balloon.B2Body.WorldCenter);
                }
            }
            else if (destView.Object.Held && AppUtilities.NextRandomNumber() % 10 > 4)
            {
                balloon.B2Body.ApplyForce(new Box2D.Common.b2Vec2((AppUtilities.NextRandomNumber() % 40) / 15f, 0), balloon.B2Body.WorldCenter);
            }
            Rope(balloon);

            // When the shared event relay can handle events, the balloon is frozen as a static
            // body with fixed rotation.
            var relay = EventRelay.GetSharedInstance();
            if (relay != null && relay.CanHandle())
            {
                balloon.B2Body.SetFixedRotation(true);
                balloon.B2Body.SetType(Box2D.Dynamics.b2BodyType.b2_staticBody);
            }
            else
            {
                balloon.B2Body.SetType(Box2D.Dynamics.b2BodyType.b2_dynamicBody);
                balloon.B2Body.SetFixedRotation(false);
            }

            // In wind, a free and still balloon below y 50 has all its fixtures turned into
            // sensors, so it stops colliding.
            if (!balloon.Object.Held && !balloon.Object.Moving && wind && balloon.GetPositionValue().Y < 50)
            {
                var fixture = balloon.B2Body.FixtureList;
                while (fixture != null)
                {
                    fixture.IsSensor = true;
                    fixture = fixture.Next;
                }
            }

            // The attachment's z-order follows the destination's Z: Z 3 gives (3 + 5) * 200 + 10 =
            // 1610. It jumps to 400000 while the destination's holder is moving.
            balloon.attachment.SetZOrder((int)(destView.Object.Z + 5) * 200 + 10);
            balloon.Object.Z = destView.Object.Z;
            DHObject heldby = destView.Object.Held_by;
            if (heldby != null && heldby.Moving)
            {
                balloon.attachment.SetZOrder(400000);
            }

            // Distances are compared squared against three times the stored value. With a value of
            // 100 the limit is 300, so a gap of 20 (400) snaps the balloon, as a static body, onto
            // the destination's body and position, and logs it.
            var destPos = destView.RoomView.ConvertPointFromView(destView.GetPositionValue(), destView.FindSuperview());
            var width_diff = destPos.X - balloon.GetPositionValue().X;
            var height_diff = destPos.Y - balloon.GetPositionValue().Y;
            var dist2 = width_diff * width_diff + height_diff * height_diff;

            if (dist2 > balloon.Object.Value(ResourceStrings.DecryptResourceString(18596)) * 3f)
            {
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(24056));
                AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(24112) + balloon.Object.Value(ResourceStrings.DecryptResourceString(18596)).ToString() + ResourceStrings.DecryptResourceString(24124) + dist2.ToString());
                balloon.B2Body.SetType(Box2D.Dynamics.b2BodyType.b2_staticBody);
                balloon.B2Body.SetTransform(destView.B2Body.Position, 0);
                balloon.ApplyPosition(destPos);
            }
            else
            {
                balloon.B2Body.SetType(Box2D.Dynamics.b2BodyType.b2_dynamicBody);
            }
        }

        /// <summary>
        ///  Initialises animation for dial.
        /// </summary>
        /// <returns>void</returns>
        /// <param name="view">The View on which the dial will be animated.</param>
        public static void Dial(ObjectView view)
        {
            // The view named by the dial's "pressed" string has its sound stopped, and "arrow 4"
            // fades in on every call.
            var other = view.RoomView.Find_View(view.Object.String("pressed"));
            other.StopSound();
            view.RoomView.Find_View("arrow 4", false).FadeIn(0.2f);

            // If the pressed object's holder has the given type, the call stops before the random
            // arrow and the counter.
            bool heldby = other.Object.Held_by != null && other.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(24172));
            if (heldby == true)
            {
                return;
            }
            List<string> oop = new List<string>() { "cat", "bear", "fish", "book", "fish_tank" };

            // One of five names is picked; a remainder of 2, for example, fades in "arrow book".
            string nv = "arrow " + oop[AppUtilities.NextRandomNumber() % oop.Count].ToString();
            view.RoomView.Find_View(nv, false).FadeIn(0.1f);
            int c;
            // The pressed object's "current" counter goes up by one and is stored; when it reaches
            // 8, "arrow 2" is looked up with the true flag.
            c = (int)other.Object.Value("current")+1;
            other.Object.ValueValue("current", c);
            if(c == 8)
            {
                view.RoomView.Find_View("arrow 2", true);
            }
        }
        /// <summary>
        ///  Hides the first object lying on the printer.
        /// </summary>
        /// <returns>void</returns>
        /// <param name="view">The View of the printer</param>

        public static void Printer_init(ObjectView view)
        {
            // Only an ObjectList result counts. Of the objects on "self1", only the first is
            // hidden and moved to (-1000, -1000), and a missing view is logged instead.
            var container = view.Object.GetObjectsOn("self1") as ObjectList;
            if (container != null && container.Count > 0)
            {
                var dh = container[0] as DHObject;
                var v = view.FindObjectView(dh);
                if (v != null)
                {
                    v.SetHidden(true);
                    v.Object.Center = new CocosSharp.CCPoint(-1000, -1000);
                }
                else
                {
                    AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(24272));
                }
            }
        }
    }
}
