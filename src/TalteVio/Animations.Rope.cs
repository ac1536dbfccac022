/*
 * Drives a chain of jointed Box2D bodies that links a start object view to an end object view, and
 * removes rope views whose start object is in another room. Rope finds the end view through a
 * string property of the start and creates the bodies with Rope_init when the end has none yet. It
 * then copies held positions into physics space and builds tension from the strain on the start's
 * revolute joint, which can drop a held end. Last, it walks the chain from the start through each
 * joint's body A, setting sensor state, Z depth and drawing layer on every segment.
 */
using System;

using CocosSharp;

using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;

using Frames;
using Localization;
using Notifications;

namespace BriroVia
{
    partial class Animations
    {
        public static void Rope(ObjectView rope_start)
        {
            // Without a matching end view the rope is left untouched this frame.
            ObjectView ropeEnd = rope_start.RoomView.FindObjectView(rope_start.Object.String(ResourceStrings.DecryptResourceString(17924)));
            if (ropeEnd == null)
                return;

            // Rope_init runs only while the end has no body, and a failed init ends the call.
            if (ropeEnd.B2Body == null && !Rope_init(rope_start, ropeEnd))
                return;

            if (rope_start.B2Body == null)
                return;

            bool sensor = false;

            if (rope_start.Object.Held)
            {
                CCPoint startPoint = rope_start.RoomView.ConvertPointFromView(rope_start.Object.Center, rope_start.GetSuperview());
                // View points map to physics by dividing by 90 and flipping Y against the room
                // height, so (180, 100) in a room 400 high becomes (2, 3.33).
                b2Vec2 startPosition = new b2Vec2(startPoint.X / 90f, (ropeEnd.Object.Room.GetHeight() - startPoint.Y) / 90f);
                rope_start.B2Body.SetTransform(startPosition, rope_start.GetSuperview().GetSuperview().GetRotationValue());
            }

            bool startFlag = rope_start.Object.Bool(ResourceStrings.DecryptResourceString(17944));

            if (ropeEnd.Object.Held && !ropeEnd.Object.Moving)
            {
                DHObject holder = ropeEnd.Object.Held_by;
                // An end whose holder is itself held by an object of one particular type is
                // dropped instead of dragged, and nothing else runs this frame.
                if (holder != null && holder.Held_by != null && holder.Held_by.IsType(ResourceStrings.DecryptResourceString(17978)))
                {
                    ((ObjectView)ropeEnd.GetSuperview()).Drop(ropeEnd);
                    return;
                }

                sensor = true;

                CCPoint endPoint = ropeEnd.RoomView.ConvertPointFromView(ropeEnd.Object.Center, ropeEnd.GetSuperview());
                // The drag joint is stored as a temp object on the end; while held it is aimed at
                // the held point with a force of at least 300.
                b2MouseJoint dragJoint = (b2MouseJoint)ropeEnd.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
                if (dragJoint != null)
                {
                    dragJoint.SetTarget(new b2Vec2(endPoint.X / 90f, (ropeEnd.Object.Room.GetHeight() - endPoint.Y) / 90f));
                    if (dragJoint.GetMaxForce() < 300f)
                        dragJoint.SetMaxForce(300f);
                }

                ropeEnd.B2Body.SetFixedRotation(true);
                // The holder's value is read as degrees and turned into radians, so 90 becomes
                // about 1.571.
                ropeEnd.B2Body.SetTransform(ropeEnd.B2Body.Position, (float)(ropeEnd.Object.Held_by.Value(ResourceStrings.DecryptResourceString(17998)) / 180d * Math.PI));

                if (!rope_start.Object.Bool(ResourceStrings.DecryptResourceString(18022)))
                {
                    // The first joint on the start body is taken unless it is not revolute, in
                    // which case the next one is used.
                    b2JointEdge edge = rope_start.B2Body.JointList;
                    if (!(edge.Joint is b2RevoluteJoint))
                        edge = edge.Next;

                    b2Vec2 reaction = ((b2RevoluteJoint)edge.Joint).GetReactionForce(1f);
                    float strain = reaction.LengthSquared;
                    float tension = ropeEnd.Object.Value(ResourceStrings.DecryptResourceString(18058));
                    float lastStrain = ropeEnd.Object.Value(ResourceStrings.DecryptResourceString(18096));

                    // Strain is the squared reaction force, and this frame's strain plus last
                    // frame's must exceed 20. Tension then rises by one: values 6 to 30 play the
                    // sound, and a step from 30 to 31 stops it, drops the end and resets tension.
                    if (lastStrain + strain > 20d)
                    {
                        tension++;
                        if (tension > 5f && tension <= 30f)
                            ropeEnd.RoomView.PlaySound(ResourceStrings.DecryptResourceString(18106), true);
                        if (tension > 30f)
                        {
                            ropeEnd.RoomView.StopSound(ResourceStrings.DecryptResourceString(18106));
                            ((ObjectView)ropeEnd.GetSuperview()).Drop(ropeEnd);
                            tension = 0f;
                        }
                    }
                    else
                    {
                        // Low strain lowers tension by 2 per call; it stops at zero and the sound
                        // stops too.
                        tension -= 2f;
                        if (tension < 0f)
                        {
                            tension = 0f;
                            ropeEnd.RoomView.StopSound(ResourceStrings.DecryptResourceString(18106));
                        }
                    }

                    // Strain is saved so the next call can add it to its own.
                    ropeEnd.Object.ValueValue(ResourceStrings.DecryptResourceString(18096), (double)strain);
                    ropeEnd.Object.ValueValue(ResourceStrings.DecryptResourceString(18058), (double)tension);
                }

                // Scale is divided by the parent's X scale, so a parent at 2 gives the end 0.5 and
                // it keeps its size.
                if (!ropeEnd.Object.Bool(ResourceStrings.DecryptResourceString(18124)))
                    ropeEnd.SetScaleXValue(1f / ropeEnd.GetSuperview().GetScaleXValue());
            }
            else if (ropeEnd.Object.Moving || startFlag)
            {
                sensor = true;
            }
            else
            {
                // A resting end gets zero drag force and free rotation, so it falls freely unless
                // it is above the limit value, where it is pulled to 100 below that limit with
                // force 60.
                b2MouseJoint dragJoint = (b2MouseJoint)ropeEnd.Object.TempObject(ResourceStrings.DecryptResourceString(15312));
                dragJoint.SetMaxForce(0f);
                ropeEnd.B2Body.SetFixedRotation(false);

                CCPoint endPoint = ropeEnd.RoomView.ConvertPointFromView(ropeEnd.GetPositionValue(), ropeEnd.GetSuperview());
                if (endPoint.Y > ropeEnd.Object.Value(ResourceStrings.DecryptResourceString(18146)))
                {
                    sensor = true;
                    float targetX = endPoint.X / 90f;
                    float targetY = (ropeEnd.Object.Room.GetHeight() - (ropeEnd.Object.Value(ResourceStrings.DecryptResourceString(18146)) - 100f)) / 90f;
                    dragJoint.SetTarget(new b2Vec2(targetX, targetY));
                    dragJoint.SetMaxForce(60f);
                }
            }

            EventRelay.GetSharedInstance();
            // The end body is made dynamic on every call, whichever branch ran.
            ropeEnd.B2Body.SetType(b2BodyType.b2_dynamicBody);

            ObjectView segment = rope_start;
            int layerIndex = 1;
            float depth = 0f;
            // Segments whose view Y passes this limit become sensors even when sensor is false.
            float sensorLimit = ropeEnd.Object.Value(ResourceStrings.DecryptResourceString(18146));

            while (segment != null)
            {
                for (b2Fixture fixture = segment.B2Body.FixtureList; fixture != null; fixture = fixture.Next)
                {
                    if (startFlag && segment == rope_start)
                    {
                        // With the start flag set, the start's fixtures are sensors only while the
                        // end is held and either the holder is not of the named type or the
                        // start's center Y is below 1.
                        fixture.IsSensor = ropeEnd.Object.Held && (!ropeEnd.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(18162)) || rope_start.Object.Center.Y < 1f);
                        continue;
                    }

                    fixture.IsSensor = sensor;
                    if (!sensor && segment.GetPositionValue().Y > sensorLimit)
                        fixture.IsSensor = true;
                }

                if (segment != rope_start)
                {
                    // Depth is worked out once, at the first segment after the start, and reused
                    // for the rest of the chain.
                    if (depth == 0f)
                    {
                        if (!ropeEnd.Object.Held)
                        {
                            depth = ropeEnd.Object.Moving ? 1050f : rope_start.Object.Z;
                        }
                        else
                        {
                            // A held end puts the rope 5 below the end's Z, or 5 above it when the
                            // holder or the start has the flag; a moving holder instead uses its
                            // parent's layer divided by 200, plus one.
                            depth = ropeEnd.Object.Z - 5f;
                            if (ropeEnd.Object.Held_by.Bool(ResourceStrings.DecryptResourceString(18194)) || rope_start.Object.Bool(ResourceStrings.DecryptResourceString(18194)))
                            {
                                depth = ropeEnd.Object.Z + 5f;
                                if (ropeEnd.Object.Held_by.Moving)
                                    depth = ropeEnd.GetSuperview().attachment.GetLayer() / 200 + 1;
                            }
                        }

                        // The clamp floor always applies, but the ceiling applies only when
                        // positive.
                        float minDepth = rope_start.Object.Value(ResourceStrings.DecryptResourceString(16324));
                        float maxDepth = rope_start.Object.Value(ResourceStrings.DecryptResourceString(18224));
                        if (depth < minDepth)
                            depth = minDepth;
                        if (maxDepth > 0f && depth > maxDepth)
                            depth = maxDepth;
                    }

                    segment.Object.Z = depth;
                    if (segment == ropeEnd && ropeEnd.Object.Moving)
                        segment.Object.Z = 1050f;
                }

                // A layer of 200 times Z plus a running index keeps segments in chain order, so
                // the third segment at Z 3 gets 603; the start then gets 150 more.
                segment.attachment.SetLayer((int)(200f * segment.Object.Z + layerIndex));
                layerIndex++;

                if (segment == rope_start)
                {
                    FrameNode node = segment.attachment;
                    node.SetLayer(node.GetLayer() + 150);
                }

                b2JointEdge jointEdge = segment.B2Body.JointList;
                ObjectView next = null;
                // The next segment is body A of the first joint on this body; the walk ends when
                // that body belongs to the segment itself.
                while (next == null && jointEdge.Joint != null)
                {
                    next = (ObjectView)jointEdge.Joint.GetBodyA().UserData;
                    jointEdge = jointEdge.Next;
                }

                segment = next == segment ? null : next;
            }
        }

        public static void Clearrope(ObjectView rope)
        {
            // The rope stores its start object's id, which is resolved through the shared cache.
            string startId = rope.Object.StringValue(ResourceStrings.DecryptResourceString(18236));
            DHObject start = ResourceCache.GetCachedObject(startId);
            if (start.Room != rope.Object.Room)
                rope.Destroy();
        }
    }
}
