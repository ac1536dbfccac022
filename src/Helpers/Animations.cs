/*
 * Gravity advances one frame of motion for an object view and writes the result back to its
 * position, scale and z-order. For an "aerostat" object it first lays out the suspended object and
 * its two rope subviews for the current direction of travel. It also adjusts horizontal speed
 * against any tall floor object it overlaps. Unless the object is moving, held or hidden, it then
 * finds the surface below through MoveToSurface, applies drag, gravity, bounce or landing with the
 * surface's interactions, and handles room edges, including handing the object to a neighbouring
 * tile. Frames share state through named values on the object such as "falling", "vert_position",
 * "horizontal_offset" and "suspended_location". The two Blanket_init methods attach the "icon_on"
 * view to the right edge of a view and re-anchor that view at its top centre.
 */
using CocosSharp;
using System;
using System.Linq;
using System.Reflection;
using App.Animation;
using Audio;
using GameData;
using Interactive;
using Nodes;
using Randomness;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Runs once per frame for one view; every velocity step is scaled by deltaTimeFactor so
        /// the motion per second does not depend on the frame rate.
        /// </summary>
        public static void Gravity(ObjectView objectView)
        {
            // Surface returned by MoveToSurface; stays null when nothing lies below, which turns
            // off surface scaling, bounce and interactions.
            DHObject r;
            DHObject obj = objectView.Object;
            ObjectView balloon = null;
            ObjectView passenger = null;
            ObjectView objectbb = null;
            bool balloonPresent = false;
            bool addedSpeed = false;


            if (objectView.Object.IsType("aerostat"))
            {
                objectbb = objectView;
                balloonPresent = true;
                // Object held in the "vert_position" slot; its subview is found in the loop below
                // by reference equality.
                DHObject suspended = objectbb.Object.GetObjectOn("vert_position");
                ObjectView suspendedView = null;
                foreach (ObjectView o in (objectbb.GetSubviewList()))
                {
                    if (o == null)
                    {
                        continue;
                    }

                    // A match moves to the next subview so the suspended object is never also
                    // taken for a rope by its name.
                    if (o.Object == suspended)
                    {
                        suspendedView = o;
                        continue;
                    }
                    else if (o.Object.Name.Equals("aerostat_rope"))
                    {
                        balloon = o;
                    }
                    else if (o.Object.Name.Equals("aerostat_horizontal_rope"))
                    {
                        passenger = o;
                    }
                }
                if (suspendedView != null)
                {
                    suspendedView.Object.Position_state = "on_a_rope_" + objectbb.Object.StringValue("vert_position");
                    suspendedView.UpdateImage();
                }

                // The sign of Vector_x picks the facing; at exactly zero State keeps its last
                // value, so a stopped aerostat keeps facing the same way.
                if (objectbb.Object.Vector_x < 0.0)
                {
                    objectbb.Object.State = "from_right";
                }
                if (objectbb.Object.Vector_x > 0.0)
                {
                    objectbb.Object.State = "";
                }
                // Empty State is the default layout: offset 99 from the left edge, rider tilted
                // -12, rope anchors at fixed points.
                if (objectbb.Object.State.Equals(""))
                {
                    objectbb.Object.StringValue("vert_position", "left");
                    objectbb.Object.NumberValue("horizontal_offset", 99.0);
                    if (suspended != null)
                    {
                        suspended.Position_state = "horse_rear";
                        suspendedView?.SetRotationValue((float)-12);
                        if (suspendedView != null && (suspendedView.Object.PersonType.Equals("child") || suspendedView.Object.PersonType.Equals("child_fat")))
                        {
                            // Persons of type "child" or "child_fat" sit further in, at offset 124
                            // instead of 99.
                            objectbb.Object.NumberValue("horizontal_offset", 124.0);
                        }
                    }
                    balloon.Object.Center = new CCPoint(55, 131);
                    passenger.Object.Center = new CCPoint(89, 102);
                }
                else
                {
                    objectbb.Object.StringValue("vert_position", "from_right");
                    // Mirrored layout measured from the right edge; for Width 300 the offset
                    // becomes 201, or 176 for a child.
                    objectbb.Object.NumberValue("horizontal_offset", (float)objectbb.Object.Width - 99);
                    if (suspended != null)
                    {
                        suspended.Position_state = "horse_head";
                        if (suspendedView != null && (suspendedView.Object.PersonType.Equals("child") || suspendedView.Object.PersonType.Equals("child_fat")))
                        {
                            objectbb.Object.NumberValue("horizontal_offset", (float)objectbb.Object.Width - 124);
                        }
                        suspendedView?.SetRotationValue((float)12);
                    }
                    // Rope anchors mirrored across the width, e.g. Width 300 gives (245,131) and
                    // (211,102).
                    balloon.Object.Center = new CCPoint(objectbb.Object.Width - 55, 131);
                    passenger.Object.Center = new CCPoint(objectbb.Object.Width - 89, 102);
                }
                if (suspendedView != null)
                {
                    // Only X comes from horizontal_offset; the suspended object keeps its own Y.
                    suspendedView.Object.Center = new CCPoint((float)objectbb.Object.NumberValue("horizontal_offset"), suspendedView.Object.Center.Y);
                    suspendedView.ApplyPosition(suspendedView.Object.Center);
                    suspendedView.UpdateImage();
                    suspendedView.attachment.SetZOrder(0);
                }
                objectbb.UpdateImage();
                balloon.ApplyPosition(balloon.Object.Center);
                passenger.ApplyPosition(passenger.Object.Center);
                // Z-orders put the horizontal rope behind the basket (-10) and the vertical rope
                // in front of everything at 1000; the suspended view is set to 0.
                passenger.SetScaleXValue(0.85f);
                passenger.attachment.SetZOrder(-10);
                balloon.attachment.SetZOrder(1000);

                // Checks sibling views for tall floor objects the aerostat overlaps, so a moving
                // floor can carry it or an immovable one can knock it back.
                foreach (ObjectView other in objectView.FindSuperview().GetSubviewList())
                {
                    // Only floor objects taller than 100 count, and "jump" floors are skipped.
                    if (other != objectView && other.Object.Height > 100 && other.Object.IsType("floor"))
                    {
                        if (other.Object.IsType("jump"))
                        {
                            continue;
                        }
                        if (other.IntersectsWith(objectView))
                        {
                            float e1 = objectView.GetFrameRect().origin.Y + objectView.GetFrameRect().size.Height;
                            float e2 = other.GetFrameRect().origin.Y + other.GetFrameRect().size.Height;
                            // A jump_tolerance of zero means unset and falls back to 27.
                            int f = (int)other.Object.NumberValue("jump_tolerance");
                            int g = 80;
                            if (f == 0)
                            {
                                f = 27;
                            }
                            // The bottom edges must be close: e1 at most 80 past e2 and e2 less
                            // than f past e1. With e2 = 500 and f = 27, e1 must lie strictly
                            // between 473 and 580.
                            if ((e1 - e2 < g) && (e2 - e1 < f))
                            {
                                if (!objectbb.Object.State.Equals(""))
                                {
                                }
                                else if (objectView.GetFrameRect().origin.X > other.GetFrameRect().origin.X + other.GetFrameRect().size.Width / 2)
                                {
                                    // Reached only with empty State and the aerostat's left edge
                                    // right of the floor's midpoint. Moving left into an immovable
                                    // floor reverses at half speed, e.g. -4 becomes 2.
                                    if (!other.Object.Movable && obj.Vector_x < 0)
                                    {
                                        obj.Vector_x = (float)-0.5f * obj.Vector_x;
                                    }
                                    // A forward-moving floor boosts a slower aerostat to 1.5 times
                                    // its own speed. Floor 4 and aerostat 3 give 6, and addedSpeed
                                    // later permits a tile change at the room edge.
                                    if (other.Object.Vector_x >= 0 && obj.Vector_x >= 0 && obj.Vector_x < other.Object.Vector_x * 0.9)
                                    {
                                        obj.Vector_x = (float)other.Object.Vector_x * 1.5f;
                                        addedSpeed = true;
                                    }
                                    if (other.Object.Vector_x >= 0 && obj.Vector_x < 0)
                                    {
                                        // Moving against the floor blends four parts own speed
                                        // with one part floor speed: -5 against 5 gives (-20+5)/5
                                        // = -3.
                                        obj.Vector_x = (float)((4f * obj.Vector_x + other.Object.Vector_x) / 5);
                                    }
                                }
                                // Mirror of the case above for "from_right", when the aerostat's
                                // centre lies left of the floor's left edge.
                                if (objectbb.Object.State.Equals("from_right"))
                                {
                                    if (objectView.GetFrameRect().origin.X + objectView.GetFrameRect().size.Width / 2 < other.GetFrameRect().origin.X)
                                    {
                                        if (other.Object.Vector_x <= 0 && obj.Vector_x <= 0 && obj.Vector_x > other.Object.Vector_x * 0.9)
                                        {
                                            obj.Vector_x = (float)other.Object.Vector_x * 1.5f;
                                            addedSpeed = true;
                                        }
                                        if (other.Object.Vector_x <= 0 && obj.Vector_x > 0)
                                        {
                                            obj.Vector_x = (float)((4f * obj.Vector_x + other.Object.Vector_x) / 5);
                                        }
                                        // Runs after the blend, so it reverses the already blended
                                        // speed.
                                        if (!other.Object.Movable && obj.Vector_x > 0)
                                        {
                                            obj.Vector_x = (float)-0.5f * obj.Vector_x;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }



            // The aerostat layout above still runs for objects that are moving, held or hidden;
            // only the physics is skipped.
            if ((obj.Moving || obj.IsHeld || obj.Hidden))
            {
                return;
            }

            // Equals 1 at 60 frames per second and 2 at a 1/30 s frame.
            double deltaTimeFactor = AnimationQueue.GetDeltaTime() / (double)(1f / 60f);

            if (balloonPresent)
            {
                // Both ropes rotate by the integer X position modulo 360, e.g. X 725 gives 5
                // degrees.
                balloon.SetRotationValue((int)objectbb.GetPositionValue().X % 360);
                passenger.SetRotationValue((int)objectbb.GetPositionValue().X % 360);
            }


            // Center is changed temporarily by the surface searches below and restored from
            // oldPosition before the velocity step.
            CCPoint oldPosition = obj.Center;
            if (balloonPresent)
            {
                //hack, so the balloon can be higher than the floor
                obj.Center = new CCPoint(obj.Center.X, obj.Center.Y - 30);
            }
            // The Y that MoveToSurface leaves in Center is read below as the landing height newY.
            r = obj.MoveToSurface();
            if (balloonPresent)
            {
                // Removes the 30-unit lift so newY is measured at the balloon's real position.
                obj.Center = new CCPoint(obj.Center.X, obj.Center.Y + 30);
            }
            float newY = obj.Center.Y;
            // Stored height used as the landing height when no surface is found.
            float previousHeight = (float)obj.NumberValue("suspended_location");

            // With the "falling" flag set and a surface found above the current Y, underwater
            // objects stay where they are and skip the rest of the frame.
            if (newY < oldPosition.Y && obj.BoolValue("falling"))
            {
                if (obj.IsType("underwater"))
                {
                    obj.Center = oldPosition;
                    return;
                }
            }

            float scale = 1;


            //surfaces
            int roomHeight = objectView.RoomView.ReturnRoomHeight(objectView.GetPositionValue());
            // An object without the flag is lifted to the floor of the nearest room above when its
            // Z is below that room's height plus 2.
            if (!obj.BoolValue("falling") && roomHeight != 0)
            {
                //move from ground to height of room (floor of nearest room above)
                if (obj.Z < roomHeight + 2)
                {
                    if (balloonPresent)
                    {
                        obj.Center = new CCPoint(obj.Center.X, obj.Center.Y - 30);
                    }
                    obj.MoveToSurface(roomHeight);
                    if (balloonPresent)
                    {
                        obj.Center = new CCPoint(obj.Center.X, obj.Center.Y + 30);
                    }
                    // newY sits 3 past the surface and Z sits 2 above the room height. Z-order is
                    // Z*200, so room height 5 gives Z 7 and order 1400.
                    newY = obj.Center.Y + 3;
                    obj.Z = roomHeight + 2;
                    objectView.attachment.SetZOrder((int)(obj.Z * 200));
                }
            }
            if (r != null && r.NumberValue("scale_under") != 0)
            {
                float scaleUnder = (float)r.NumberValue("scale_under");
                float scaleOver = (float)r.NumberValue("scale_over");
                float distance = r.Center.Y - r.Height/2;
                // Scale is interpolated across the surface by Z. With scale_under 0.8, scale_over
                // 1.2, a surface of centre Y 300 and height 200, and Z 300: distance = 200, so
                // scale = 0.8 + 0.5*0.4 = 1.0.
                scale = scaleUnder + ((obj.Z - distance) / r.Height) * (scaleOver - scaleUnder);
            }
            objectView.SetScaleXValue(scale);
            obj.NumberValue("scale", scale);

            // No surface: a stored suspended_location greater than newY becomes the landing height
            // and Z.
            if (r == null)
            {
                if (previousHeight > 0 && previousHeight > newY){
                    newY = previousHeight;
                    obj.Z = newY;
                }
            }
            // On a movable surface the object is kept one Z level above it.
            if (r != null && r.Movable)
            {
                obj.Z = r.Z + 1;
            }

            obj.Center = oldPosition;

            // Air drag of 0.95 per 60 fps frame; at factor 2 this is 0.9025. Speeds under 0.1
            // either way then snap to 0.
            obj.Vector_x = (float)(obj.Vector_x * Math.Pow(0.95, deltaTimeFactor));
            if (obj.Vector_x < 0.1 && obj.Vector_x > -0.1)
            {
                obj.Vector_x = 0;
            }
            // A slow downward speed under 2 that would end within 2 units short of newY snaps
            // straight onto the surface.
            if (obj.Vector_y >= 0 && obj.Vector_y < 2 && obj.Center.Y + obj.Vector_y < newY && obj.Center.Y + obj.Vector_y > (newY - 2))
            {
                obj.Vector_y = 0;
                obj.Center = new CCPoint(obj.Center.X, newY);
            }
            // Reaching or passing newY this frame counts as contact.
            if (obj.Center.Y + obj.Vector_y >= newY)
            {
                // Bounces only off "bounceable" surfaces and only when the downward speed exceeds
                // 13.
                if (r != null && r.BoolValue("bounceable") && obj.Vector_y > 13)
                {
                    float bounceAmount = (float)r.NumberValue("bounce_amount");
                    if (bounceAmount == 0)
                    {
                        // A bounce_amount of zero means unset and falls back to 0.9, so a speed of
                        // 20 becomes -18.
                        bounceAmount = 0.9f;
                    }
                    obj.Vector_y = -obj.Vector_y * bounceAmount;
                    // New horizontal speed is the random number modulo 10 minus 5, e.g. 7 gives 2.
                    obj.Vector_x = AppUtilities.NextRandomNumber() % 10 - 5f;
                    AudioPlayer sb = objectView.RoomView.PlaySound("assets/수박.wav", false);
                    // Volume grows with speed: a squared speed of 400 gives 20/50 = 0.4.
                    sb.Volume = (float)Math.Sqrt(obj.Vector_squared) / 50;
                    sb.Position = 0.85f + (float)(AppUtilities.NextRandomNumber() % 10 / 200d);
                    foreach (ProfileRecord i in r.Interactions)
                    {
                        if (i.GetIsSelected())
                        {
                            // Each selected interaction's identifier, with its first letter
                            // upper-cased, is looked up as a public method on Interactions. It is
                            // invoked statically with this view and the surface's view and must
                            // return bool.
                            MethodInfo qt = typeof(Interactions).GetMethod(i.GetIdentifier().Substring(0, 1).ToUpper() + i.GetIdentifier().Substring(1));
                            if (qt != null)
                            {
                                bool c = (bool)qt.Invoke(null, new ObjectView[] { objectView, objectView.RoomView.ViewForObject(r) });
                            }
                        }
                    }
                    objectView.Object.OnSurface = r;
                }
                else
                {
                    // Lands on the surface and keeps the landing speed for the drop-sound check.
                    obj.Center = new CCPoint(obj.Center.X, newY);
                    float landingSpeed = obj.Vector_y;
                    obj.Vector_y = 0;
                    // Runs only on the first frame of contact, because the flag is set right after
                    // and cleared again only while airborne.
                    if (!obj.BoolValue("falling"))
                    {
                        // Drop sound needs a "drop_sound" value and a landing speed above 5.
                        if (obj.StringValue("drop_sound") != null && Math.Abs(landingSpeed) > 5)
                        {
                            objectView.PlayDropSound();
                        }
                        obj.BoolValue("falling", true);
                        if (r != null)
                        {
                            foreach (ProfileRecord i in r.Interactions)
                            {
                                if (!i.GetIsSelected())
                                {
                                    continue;
                                }
                                MethodInfo qt = typeof(Interactions).GetMethod(i.GetIdentifier().Substring(0, 1).ToUpper() + i.GetIdentifier().Substring(1));
                                if (qt != null)
                                {
                                    bool c = (bool)qt.Invoke(null, new ObjectView[] { objectView, objectView.RoomView.ViewForObject(r) });
                                    // An interaction returning true that leaves the object held
                                    // ends the frame after recalculating surfaces; otherwise the
                                    // next interaction is tried.
                                    if (c)
                                    {
                                        if (objectView.Object.IsHeld)
                                        {
                                            if (obj.Surface)
                                            {
                                                obj.Room.RecalculateSurfaces(obj);
                                            }
                                            return;
                                        }
                                        continue;
                                    }
                                }
                            }
                            // Set after all interactions have run.
                            objectView.Object.OnSurface = r;


                        }
                        else
                        {
                            objectView.Object.OnSurface = null;
                        }

                    }
                }
                // Ground friction is 0.8 per 60 fps frame, 0.98 for an aerostat, and a nonzero
                // "friction_factor" overrides both.
                float resistence = 0.8f;
                if (balloonPresent)
                {
                    resistence = 0.98f;
                }
                if (obj.NumberValue("friction_factor") != 0)
                {
                    resistence = (float)obj.NumberValue("friction_factor");
                }
                obj.Vector_x = (float)(obj.Vector_x * Math.Pow(resistence, deltaTimeFactor));
            }
            else
            {
                // Gravity adds 1.3 at factor 1, or 1.69 at factor 2. Clearing the flag lets the
                // next landing count as a first contact.
                obj.Vector_y += (float)Math.Pow(1.3f, deltaTimeFactor);
                obj.BoolValue("falling", false);
                objectView.Object.OnSurface = null;
            }

            // Past the right edge, a boosted object moving right is handed to the tile at index
            // width/1024 (2 for width 2048), when such a tile exists.
            if (obj.Center.X + obj.Width / 2 > obj.Room.GetWidth())
            {
                if (addedSpeed && obj.Vector_x > 0 && ResourceCache.GetInstance().GetTileAt(obj.Room, (int)(obj.Room.GetWidth() / 1024), 0) != null)
                {
                    // Disables interaction and drops queued animations before the room change; the
                    // scheduled callbacks show the object again and end the transition.
                    objectView.SetUserInteractionEnabled(false);
                    AnimationQueue.GetInstance().RemoveEntriesFor(objectView);
                    UiView.Schedule(1, 0, AnimationOptions.EaseType.Linear, 
                        () =>
                        {
                            objectView.ObjectVisible();
                        },
                        (bool a) =>
                        {
                            objectView.TransitioningStopped();
                        });
                    obj.Room.MoveObjectTo(obj, ResourceCache.GetInstance().GetTileAt(obj.Room, (int)(obj.Room.GetWidth() / 1024), 0));
                    // Enters the new room near its left edge, at X equal to its own width.
                    obj.Center = new CCPoint(obj.Width, obj.Center.Y);
                    return;
                }
                else if (obj.Center.X > obj.Room.GetWidth()+1)
                {
                    // Without a tile change, an object beyond width+1 is pushed back by 3 each
                    // frame.
                    obj.Vector_x = obj.Vector_x - 3.0f;
                }
            }
            // Mirror of the right edge, using the tile at index -1 and entering near the new
            // room's right edge.
            if (obj.Center.X < obj.Width / 2)
            {
                if (addedSpeed && obj.Vector_x < 0)
                {
                    if (ResourceCache.GetInstance().GetTileAt(obj.Room, -1, 0) != null)
                    {
                        objectView.SetUserInteractionEnabled(false);
                        AnimationQueue.GetInstance().RemoveEntriesFor(objectView);
                        UiView.Schedule(1, 0, AnimationOptions.EaseType.Linear, 
                            () =>
                            {
                                objectView.ObjectVisible();
                            },
                            (bool a) =>
                            {
                                objectView.TransitioningStopped();
                            });
                        obj.Room.MoveObjectTo(obj, ResourceCache.GetInstance().GetTileAt(obj.Room, -1, 0));
                        obj.Center = new CCPoint(obj.Room.GetWidth() - obj.Width, obj.Center.Y);
                        return;
                    }
                }
                // Without a tile change, an object left of X 1 is pushed back by 3 each frame.
                if (obj.Center.X < 1.0)
                {
                    obj.Vector_x = obj.Vector_x + 3.0f;
                }
            }
            // Below the room's height the object gets an upward push of 2 each frame.
            if (obj.Center.Y > obj.Room.GetHeight())
            {
                obj.Vector_y = obj.Vector_y - 2.0f;
            }
            // With "change_direction", the sprite faces the sign of Vector_x; a speed of zero
            // keeps the last facing.
            if (obj.BoolValue("change_direction"))
            {
                if (obj.Vector_x < 0)
                {
                    ((CCNode)objectView).ScaleX = (float)(-Math.Abs(((CCNode)objectView).ScaleX));
                }
                else if (obj.Vector_x != 0)
                {
                    ((CCNode)objectView).ScaleX = (float)(Math.Abs(((CCNode)objectView).ScaleX));
                }
            }
            float oldX = obj.Center.X;
            // Moves by the velocity scaled by deltaTimeFactor.
            obj.Center = new CCPoint((float)(obj.Center.X + obj.Vector_x * deltaTimeFactor), (float)(obj.Center.Y + obj.Vector_y * deltaTimeFactor));
            // A NaN X is replaced by the previous X so the object stays in the room.
            if (Single.IsNaN(obj.Center.X))
            {
                obj.Center = new CCPoint(oldX, obj.Center.Y);
            }

            // At rest the centre snaps to the pixel grid, with .5 for an odd size so the edges
            // fall on whole pixels: width 31 at X 100.7 gives 100.5.
            if (obj.Vector_squared == 0)
            {
                float addX = 0;
                float addY = 0;
                if (((int)obj.Width) % 2 == 1)
                {
                    addX = 0.5f;
                }
                if (((int)obj.Height) % 2 == 1)
                {
                    addY = 0.5f;
                }
                obj.Center = new CCPoint((float)Math.Floor(obj.Center.X) + addX, (float)Math.Floor(obj.Center.Y) + addY);
            }
            // Counts as moving if the object or any object it holds is moving; z-order and surface
            // recalculation wait until all have stopped.
            bool moving = obj.Moving;
            if (!moving)
            {
                foreach (DHObject item in obj.AllHeldObjects())
                {
                    if (item.Moving)
                    {
                        moving = true;
                        continue;
                    }
                }
            }
            if (!moving)
            {
                objectView.attachment.SetZOrder((int)(obj.Z * 200));
            }

            // icon_offset_y shifts only the displayed position, not obj.Center.
            objectView.ApplyPosition(new CCPoint(obj.Center.X, obj.Center.Y + obj.Value("icon_offset_y")));
            // After a change of position, the object's own surfaces and those of its "on_left" and
            // "on_right" neighbours are recalculated.
            if (!oldPosition.Equals(obj.Center))
            {
                //not moving anymore = recalculate
                if (!moving)
                {
                    if (obj.Surface)
                    {
                        obj.Room.RecalculateSurfaces(obj);
                    }
                }
                

                if (obj.GetObjectOn("on_left")?.Surface ?? false)
                {
                    obj.Room.RecalculateSurfaces(obj.GetObjectOn("on_left"));
                }
                if (obj.GetObjectOn("on_right")?.Surface ?? false)
                {
                    obj.Room.RecalculateSurfaces(obj.GetObjectOn("on_right"));
                }
                
            }



        }


        /// <summary>
        /// Moves the "icon_on" view into this view; does nothing if that view is not found.
        /// </summary>
        public static void Blanket_init_purple(ObjectView view)
        {
            ObjectView blanket = view.RoomView.FindObjectView("icon_on");
            if (blanket == null)
            {
                return;
            }
            view.AddSubview(blanket);

            // Places the icon so its right edge meets the view's right edge, centred vertically.
            blanket.ApplyPosition(new CCPoint(view.GetContentRect().size.Width - blanket.GetFrameRect().size.Width / 2, view.GetContentRect().size.Height / 2));
            
            // Anchors the view at its top centre and moves its position by half the content height
            // to match the new anchor.
            view.attachment.SetAnchor(new CCPoint(0.5f, 1));
            view.ApplyPosition(new CCPoint(view.GetPositionValue().X, view.GetPositionValue().Y + view.GetContentRect().size.Height/2));
        }

        /// <summary>
        /// Same layout as Blanket_init_purple.
        /// </summary>
        public static void Blanket_init_blue(ObjectView view)
        {
            ObjectView blanket = view.RoomView.FindObjectView("icon_on");
            if (blanket == null)
            {
                return;
            }
            view.AddSubview(blanket);
            blanket.ApplyPosition(new CCPoint(view.GetContentRect().size.Width - blanket.GetFrameRect().size.Width / 2, view.GetContentRect().size.Height / 2));

            view.attachment.SetAnchor(new CCPoint(0.5f, 1));
            view.ApplyPosition(new CCPoint(view.GetPositionValue().X, view.GetPositionValue().Y + view.GetContentRect().size.Height/2));
        }
    }
}
