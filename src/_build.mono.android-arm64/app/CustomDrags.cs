/*
 * Touch-drag handlers for individual room objects. Each one casts the touch's TargetNode to an
 * ObjectView, branches on the touch phase and returns a bool to its caller. They share state only
 * through the view's DHObject: Center, Z, Vector_x/Vector_y and various string and bool values. Z
 * decides draw order through attachment.SetZOrder(200 × Z). Hairdryer moves its body through a
 * Box2D mouse joint kept in the object's temp storage, while the others reposition the view
 * directly from touch deltas.
 */
using System;
using System.Collections.Generic;
using Box2D.Dynamics;
using CocosSharp;
using ExtensionMethods;
using Box2D.Dynamics.Joints;
using Box2D.Common;
using Input.Touch;
using Localization;
using Music;

namespace BriroVia 
{
    using TouchPhase = global::TouchPhase.TouchPhase;

    internal partial class CustomDrags
    {
        /// <summary>
        /// Drags the view by the finger's delta and derives a depth Z and a State string from where
        /// it ends up.
        /// </summary>
        public static bool Doll(TouchTracker touch)
        {
            ObjectView interactingObject = (ObjectView)touch.TargetNode;

            if (touch.State() == TouchPhase.Started)
            {
                // Center is first synced from the view and then lowered by 20 before
                // UpdatePosition, so picking the object up offsets it 20 units downward.
                interactingObject.StartMoving();
                interactingObject.Object.Center = interactingObject.GetPositionValue();
                interactingObject.Object.Center = new CCPoint(interactingObject.Object.Center.X, interactingObject.Object.Center.Y - 20f);
                interactingObject.UpdatePosition();
                return true;
            }
            else if(touch.State() == TouchPhase.Moved)
            {
                // Both points are measured in the room view's superview layer, so the object
                // follows the finger by relative delta rather than snapping its center to the
                // touch.
                ObjectViewLayer layer = (ObjectViewLayer)interactingObject.RoomView.GetSuperview();
                CCPoint touchPoint = touch.GetLocalTouchPoint(layer);
                CCPoint previousPoint = touch.GetPreviousLocalPoint(layer);

                float dx = touchPoint.X - previousPoint.X;
                float dy = touchPoint.Y - previousPoint.Y;

                interactingObject.ApplyPosition(new CCPoint(interactingObject.GetPositionValue().X + dx, interactingObject.GetPositionValue().Y + dy));
                // Center is re-synced after ApplyPosition so the Z and State checks below use the
                // new position.
                interactingObject.Object.Center = interactingObject.GetPositionValue();

                interactingObject.Object.Vector_x = dx;
                interactingObject.Object.Vector_y = dy;

                // This is center Y plus half the height, minus 350. For example, Center.Y 400 and
                // Height 100 give z = 100.
                float z = interactingObject.Object.Center.Y  + interactingObject.Object.Height / 2f - 350f;
                interactingObject.Object.Z = z;

                // These tests compare the local z, not Object.Z, so the bumps stack. For z = 100,
                // Z becomes 100 + 100 + 200 = 400; z = 180 stays 180; z = 250 becomes 1200.
                if (z < 160)
                {
                    interactingObject.Object.Z += 100;
                }
                if (z < 110)
                {
                    interactingObject.Object.Z += 200;
                }
                if (z > 200)
                {
                    interactingObject.Object.Z = 1200;
                }

                // If X is between 840 and 865, or above 865 with z of 90 or more, State ends up
                // empty.
                if (interactingObject.Object.Center.X > 865 && z < 90)
                {
                    interactingObject.Object.State = ResourceStrings.DecryptResourceString(13778);
                }
                else if (interactingObject.Object.Center.X < 840)
                {
                    interactingObject.Object.State = ResourceStrings.DecryptResourceString(34338);
                }
                else
                {
                    interactingObject.Object.State = "";
                }

                interactingObject.UpdateImage();
                // The float Z is scaled by 200 and truncated, so Z = 400 gives draw order 80000.
                interactingObject.attachment.SetZOrder((int)(200f * interactingObject.Object.Z));
                return true;
            }
            else
            {
                touch.State();
                // Ended, cancelled and any other phase report false.
                return false;
            }
            
        }


        /// <summary>
        /// Drags a physics body by retargeting a mouse joint. On release it may switch related
        /// objects from sensors to solid fixtures.
        /// </summary>
        public static bool Hairdryer(TouchTracker touch)
        {
            ObjectView interactingObject = (ObjectView)touch.TargetNode;
            b2Body body = interactingObject.B2Body;

            // Without a Box2D body nothing happens and false is returned.
            if (body == null)
            {
                return false;
            }

            CCPoint touchPoint = touch.GetLocalTouchPoint(interactingObject.RoomView);

            if (touch.State() == TouchPhase.Started)
            {
                // The background sound starts at volume 0.
                interactingObject.PlayBackgroundSound(ResourceStrings.DecryptResourceString(34356)).SetVolume(0f);

                interactingObject.Object.StartMoving();

                // The view's own StartMoving runs only when the object is held.
                if (interactingObject.Object.Held)
                {
                    interactingObject.StartMoving();
                }

                body.SetAwake(true);

                // The temp object must be a b2MouseJoint, or the cast throws InvalidCastException.
                b2MouseJoint bgJoint = (b2MouseJoint)interactingObject.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
                bgJoint.SetMaxForce(300);

                // The touch maps to physics space by dividing by 90, with Y flipped against the
                // room height and shifted by 40. With height 768 and touch (450, 300): x = 5, y =
                // 508 / 90 ≈ 5.64.
                float x = touchPoint.X / 90f;
                float y = (interactingObject.RoomView.GetContentRect().Size.Height - touchPoint.Y + 40) / 90f;
                b2Vec2 vec = new b2Vec2(x, y);
                bgJoint.SetTarget(vec);

                // Rotation is locked and the angle reset to 0 for as long as the joint pulls the
                // body.
                body.SetFixedRotation(true);
                body.SetTransform(body.Position, 0);
                interactingObject.UpdateImage();
                return true;

            }
            else if (touch.State() == TouchPhase.Moved)
            {
                // Only the joint target is updated here, using the same mapping as on start.
                b2MouseJoint bgJoint = (b2MouseJoint)interactingObject.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
                float x = touchPoint.X / 90f;
                float y = (interactingObject.RoomView.GetContentRect().Size.Height - touchPoint.Y  + 40) / 90f;
                b2Vec2 vec = new b2Vec2(x, y);
                bgJoint.SetTarget(vec);

                return false;

            }
            else if (touch.State() == TouchPhase.Ended || touch.State() == TouchPhase.Cancelled)
            {
                b2MouseJoint bgJoint = (b2MouseJoint)interactingObject.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
                // A max force of 0 leaves the joint attached but stops it pulling the body;
                // rotation is freed again.
                bgJoint.SetMaxForce(0);

                body.SetFixedRotation(false);

                // When released below Y 550, the objects found by name plus a suffix, together
                // with this object, get non-sensor fixtures and Z 450, which is draw order 90000.
                if (interactingObject.GetPositionValue().Y < 550)
                {
                    string state = interactingObject.Object.Name + ResourceStrings.DecryptResourceString(18258);

                    List<DHObject> brokenObjects = interactingObject.Object.Room.FindObjects(state);
                    brokenObjects.Add(interactingObject.Object);

                    foreach (DHObject @object in brokenObjects)
                    {
                        ObjectView objView = interactingObject.RoomView.GetObjectView(@object);

                        for (b2Fixture fixture = objView.B2Body.FixtureList; fixture != null; fixture = fixture.Next)
                        {
                            fixture.IsSensor = false;
                        }

                        @object.Z = 450;
                        objView.attachment.SetZOrder((int)(200 * @object.Z));
                    }
                }

                interactingObject.Object.StopMoving();
                interactingObject.UpdateImage();
                interactingObject.StopBackgroundSound();
                interactingObject.StopSound();
                // Release also adds an object to the room view, passing false.
                interactingObject.RoomView.AddObject(ResourceStrings.DecryptResourceString(34396), false);

                return false;
            }

            // Phases not matched above report true.
            return true;

        }
        /// <summary>
        /// Drags a spatula. A partner object and a first subview decide whether it may sink into a
        /// band, where its motion is damped, and what depth it is drawn at.
        /// </summary>
        public static bool Spatula(TouchTracker touch)
        {
            ObjectView interactingObject = (ObjectView)touch.TargetNode;

            // When a ghost exists, every step below acts on the ghost rather than the touched
            // view.
            if (interactingObject.Ghost != null)
            {
                interactingObject = interactingObject.Ghost;
            }

            int r = 0;
            string name = null;

            // r shifts every Y threshold below. With no partner, r stays 0 and name stays null.
            if (interactingObject.InteractingWith != null)
            {
                name = interactingObject.InteractingWith.Object.String(ResourceStrings.DecryptResourceString(26224));
                r = (int)interactingObject.InteractingWith.Object.Value(ResourceStrings.DecryptResourceString(34426));
            }

            string breakObjName = null;

            if (interactingObject.GetSubviewList().Count > 0)
            {
                ObjectView breakObject = interactingObject.GetSubviewList()[0] as ObjectView;
                breakObjName = breakObject.Object.String(ResourceStrings.DecryptResourceString(26224));
            }

            // Despite its name, touchPoint is the object's own position converted into RoomView
            // coordinates, not the finger location.
            CCPoint touchPoint = interactingObject.GetSuperview().ConvertPointBetweenViews(interactingObject.GetPositionValue(), interactingObject.RoomView);

            // If the names match and the last recorded motion was upward, the first flag is
            // cleared.
            if (name != null && name.IsEqualToString(breakObjName) && interactingObject.Object.Vector_y > 0f)
            {
                interactingObject.Object.BoolValue(ResourceStrings.DecryptResourceString(28642), false);
            }

            bool isEqual = false;

            // isEqual requires the first flag to be false and either no subview or a subview whose
            // string matches the partner's.
            if (!interactingObject.Object.Bool(ResourceStrings.DecryptResourceString(28642)))
            {
                if (breakObjName == null || name.IsEqualToString(breakObjName))
                {
                    isEqual = true;
                }
            }

            // A stored depth of 0 falls back to 544. The int cast happens before multiplying, so
            // 544 gives draw order 108800.
            if (isEqual && interactingObject.Object.Bool(ResourceStrings.DecryptResourceString(30418)))
            {
                int depth = (int)interactingObject.Object.Value(ResourceStrings.DecryptResourceString(34452));
                if (depth == 0)
                {
                    depth = 544;
                }
                interactingObject.Object.Z = depth;
            }
            else
            {
                interactingObject.Object.Z = 2000;
            }

            interactingObject.attachment.SetZOrder((int)interactingObject.Object.Z * 200);

            // The start phase also falls through to the move logic in the same call.
            if (touch.State() == TouchPhase.Started)
            {
                interactingObject.StartMoving();
                interactingObject.SetScaleXValue(1.2f);
                interactingObject.Object.Position_state = ResourceStrings.DecryptResourceString(5942);
                interactingObject.UpdateImage();
            }

            // Ended and Cancelled report false; any other non-move phase reports true without
            // moving.
            if (touch.State() != TouchPhase.Moved && touch.State() != TouchPhase.Started)
            {
                if (touch.State() == TouchPhase.Cancelled || touch.State() == TouchPhase.Ended)
                {
                    return false;
                }
                return true;
            }

            CCPoint currentPoint = touch.GetLocalTouchPoint(interactingObject.RoomView);
            CCPoint previousPoint = touch.GetPreviousLocalPoint(interactingObject.RoomView);

            bool moved = false;

            float dy = currentPoint.Y - previousPoint.Y;
            float dx = currentPoint.X - previousPoint.X;

            // The raw delta is stored before any damping below.
            interactingObject.Object.Vector_x = dx;
            interactingObject.Object.Vector_y = dy;

            // With r = 0, the band is 320 < Y < 400.
            if (isEqual && touchPoint.Y > 320 - r && touchPoint.Y < 400 - r && name != null)
            {
                // The second flag is set only when there is no subview, the motion is upward and Y
                // is below 340 − r.
                if (breakObjName == null && dy > 0f && touchPoint.Y < 340 - r)
                {
                    interactingObject.Object.BoolValue(ResourceStrings.DecryptResourceString(30418), true);
                }

                if (interactingObject.Object.Bool(ResourceStrings.DecryptResourceString(30418)))
                {
                    if (dy > 0f || touch.GetLocalTouchPoint(interactingObject.RoomView).Y < 500 - r)
                    {
                        if (touchPoint.Y > 320 - r)
                        {
                            dy /= 3f;
                            dx /= 2f;
                        }
                        if (touchPoint.Y > 340 - r)
                        {
                            dy /= 4f;
                            dx /= 3f;
                        }
                    }
                    else
                    {
                        dy = 0f;
                    }
                    moved = true;
                }
            }

            interactingObject.ApplyPosition(new CCPoint(interactingObject.GetPositionValue().X + dx, interactingObject.GetPositionValue().Y + dy));

            if (isEqual & moved)
            {
                // After a damped move, a Y between 346 − r and 500 − r is snapped down to 346 − r.
                if (interactingObject.GetPositionValue().Y > 346 - r && interactingObject.GetPositionValue().Y < 500 - r && interactingObject.GetPositionValue().X < 111500)
                {
                    interactingObject.ApplyPosition(new CCPoint(interactingObject.GetPositionValue().X, 346 - r));
                }
            }

            // Damped moves stop here. Otherwise the object follows the finger directly.
            if (moved)
            {
                return true;
            }

            // The target sits below the finger by the radius plus half the object's height. The
            // radius is 35 when ResourceCache is ready and 70 when it is not.
            CCPoint target = touch.GetLocalTouchPoint(interactingObject.GetSuperview());

            int radius = ResourceCache.IsReady() ? 35 : 70;

            target = new CCPoint(target.X, target.Y - radius - interactingObject.Object.Height / 2f);

            // This is the squared distance. For radius 35, a distance squared between 1225 and
            // 1325 (about 35 to 36.4 units) leaves the object where it is; anything else jumps to
            // the target.
            double length = Math.Pow(target.X - interactingObject.GetPositionValue().X, 2) + Math.Pow(target.Y - interactingObject.GetPositionValue().Y, 2);

            if (length > radius * radius + 100 || length < radius * radius)
            {
                interactingObject.ApplyPosition(target);
            }

            return true;
        }
        /// <summary>
        /// Ignores the touch and always reports false.
        /// </summary>
        public static bool Fork(TouchTracker touch)
        {
            return false;
        }

        /// <summary>
        /// On start, marks the object moving, clears a string value to null and empties
        /// Drop_position_state; every other phase reports false.
        /// </summary>
        public static bool Clerk_hack(TouchTracker touch)
        {
            ObjectView interactingObject = (ObjectView)touch.TargetNode;

            if (touch.State() == TouchPhase.Started)
            {
                interactingObject.Object.StartMoving();
                interactingObject.Object.StringValue(ResourceStrings.DecryptResourceString(10756), null);
                interactingObject.Object.Drop_position_state = "";
                return true;
            }
            return false;
        }

    }
}
