/*
 * Advances one frame of bouncing motion for a single object view and writes the new velocity,
 * rotation, position and z-order back to its DHObject. Vector_x and Vector_y live on the object
 * and carry over between calls, so each call reads last frame's velocity and leaves the next one.
 * The object is first checked against its sibling views in the same superview, where contact with
 * certain types reflects or steers its velocity. It then settles onto or bounces off the surface
 * found by MoveToSurface, runs that surface's selected interactions, and keeps the object inside
 * the screen. Any bounce plays a sound whose volume follows the speed.
 */
using System;
using System.Reflection;
using App.Animation;
using GameData;
using CocosSharp;
using Interactive;
using Localization;
using Nodes;

namespace BriroVia
{
    partial class Animations
    {
        public static void Bouncer(ObjectView objectView)
        {
            DHObject block = objectView.Object;
            // Objects that are moving, held or hidden are left completely untouched this frame,
            // velocity included.
            if (block.Moving)
            {
                return;
            }
            if (block.IsHeld)
            {
                return;
            }
            if (block.Hidden)
            {
                return;
            }

            // Every step is scaled by b, the elapsed time in units of 0.02, so a 0.02 delta gives
            // b = 1 and 0.04 gives b = 2. Damping uses Math.Pow(x, b) so that two short frames
            // decay the same as one long one.
            double b = AnimationQueue.GetDeltaTime() / 0.02;
            // krai is the center one velocity step back. The collision tests below move the view
            // there to see whether an overlap already existed before this frame's move.
            CCPoint krai = new CCPoint(block.Center.X - block.Vector_x, block.Center.Y - block.Vector_y);
            CCPoint center = block.Center;

            // The Y that MoveToSurface leaves in Center becomes dip_to, the resting height, and
            // Center is then restored. The stored "Surface" value is the Z written at the end of
            // the previous landing.
            DHObject surfaceEither = block.MoveToSurface(block.Value("Surface"));

            float dip_to = block.Center.Y;
            block.Center = center;
            float n = 0.8f;
            // Horizontal friction of 1% per unit of b; with b = 2 the factor is 0.9801.
            block.Vector_x = block.Vector_x * (float)Math.Pow(0.99, b);

            bool push_distance_avoid = false;

            // Half the cache's Y offset becomes a sideways push, with values inside ±0.1 zeroed.
            // An offset of 0.15 halves to 0.075 and is dropped, while 0.4 halves to 0.2 and adds
            // 0.2 * b.
            double drift = ResourceCache.GetCurrent().GetOffsetY();
            drift /= 2;
            if (drift > 0 && drift < 0.1)
            {
                drift = 0;
            }
            if (drift < 0 && drift > -0.1)
            {
                drift = 0;
            }
            block.Vector_x += (float)(drift * b);

            foreach (ObjectView view in objectView.GetSuperview().GetSubviewList())
            {
                if (view == objectView) continue;

                // Every contact check below follows one pattern. The view is moved back to krai;
                // if it still overlaps, the contact predates this move, so the position is
                // restored and velocity left alone. Otherwise the move caused the contact, and the
                // velocity is reflected. This type reflects Vector_x with damping n plus the other
                // object's Vector_x, and turns positive Vector_y back, adding the other's
                // Vector_y.
                if (view.Object.IsType(ResourceStrings.DecryptResourceString(5042)) && view.IntersectsWith(objectView))
                {
                    objectView.ApplyPosition(krai);
                    if (view.IntersectsWith(objectView))
                    {
                        objectView.ApplyPosition(center);
                    }
                    else
                    {
                        objectView.ApplyPosition(center);
                        block.Vector_x = -block.Vector_x * n + view.Object.Vector_x;
                        push_distance_avoid = true;
                        if (block.Vector_y > 0)
                        {
                            block.Vector_y = -block.Vector_y + view.Object.Vector_y;
                        }
                    }
                }

                // Same pattern, but only positive Vector_y is reflected; Vector_x is kept.
                if (view.Object.IsType(ResourceStrings.DecryptResourceString(16336)) && view.IntersectsWith(objectView))
                {
                    objectView.ApplyPosition(krai);
                    if (view.IntersectsWith(objectView))
                    {
                        objectView.ApplyPosition(center);
                    }
                    else
                    {
                        objectView.ApplyPosition(center);
                        push_distance_avoid = true;
                        if (block.Vector_y > 0)
                        {
                            block.Vector_y = -block.Vector_y + view.Object.Vector_y;
                        }
                    }
                }

                // Reflects only positive Vector_x, so it blocks motion from one side only.
                if (view.Object.IsType(ResourceStrings.DecryptResourceString(16350)) && view.IntersectsWith(objectView))
                {
                    objectView.ApplyPosition(krai);
                    if (view.IntersectsWith(objectView))
                    {
                        objectView.ApplyPosition(center);
                    }
                    else
                    {
                        objectView.ApplyPosition(center);
                        push_distance_avoid = true;
                        if (block.Vector_x > 0)
                        {
                            block.Vector_x = -block.Vector_x;
                        }
                    }
                }

                // Mirror of the previous case: reflects only negative Vector_x.
                if (view.Object.IsType(ResourceStrings.DecryptResourceString(16372)) && view.IntersectsWith(objectView))
                {
                    objectView.ApplyPosition(krai);
                    if (view.IntersectsWith(objectView))
                    {
                        objectView.ApplyPosition(center);
                    }
                    else
                    {
                        objectView.ApplyPosition(center);
                        push_distance_avoid = true;
                        if (block.Vector_x < 0)
                        {
                            block.Vector_x = -block.Vector_x;
                        }
                    }
                }

                if (view.Object.IsType(ResourceStrings.DecryptResourceString(16396)))
                {
                    // While moving toward positive Y and overlapping, the object is pulled
                    // sideways by a tenth of the gap. Vector_y eases halfway toward 1, so 5
                    // becomes 3. Z is raised to 600, and the marker view is anchored at its bottom
                    // edge so it stretches.
                    if (block.Vector_y > 0 && view.IntersectsWith(objectView))
                    {
                        block.Vector_x = (view.GetPositionValue().X - objectView.GetPositionValue().X) / 10f;
                        block.Vector_y += (1f - block.Vector_y) / 2f;
                        block.Z = 600f;
                        ObjectView markerView = objectView.RoomView.FindView(ResourceStrings.DecryptResourceString(16412));
                        markerView.attachment.SetAnchorPoint(new CCPoint(0.5f, 0f));
                        markerView.ApplyPosition(new CCPoint(markerView.GetPositionValue().X, markerView.Object.Center.Y - markerView.Object.Height / 2f));
                        if (block.Center.Y > view.GetPositionValue().Y)
                        {
                            // Only runs when the block is past the view, so the subtracted term is
                            // negative. A block 60 beyond the view gives ScaleY 1.1.
                            markerView.ScaleY = 1f - (view.GetPositionValue().Y - block.Center.Y) / 600f;
                        }
                        view.Object.BoolValue(ResourceStrings.DecryptResourceString(16444), true);
                    }
                    else if (view.Object.Bool(ResourceStrings.DecryptResourceString(16444)))
                    {
                        AnimationState2 resetState = new AnimationState2();
                        resetState.Target = objectView.RoomView.FindView(ResourceStrings.DecryptResourceString(16412));
                        view.Object.BoolValue(ResourceStrings.DecryptResourceString(16444), false);
                        UiView.Animate(0.1, new Action(resetState.ResetScaleY));
                    }
                }

                // Circle test using half the object's width as the radius, measured between view
                // positions. The flag on the object suppresses repeated bounces while it stays
                // inside. The flag is cleared whenever this test fails for any sibling.
                if (block.Vector_y > 0 && view.Object.IsType(ResourceStrings.DecryptResourceString(16458)) && view.IntersectsWith(objectView))
                {
                    double dx = objectView.GetPositionValue().X - view.GetPositionValue().X;
                    double dy = objectView.GetPositionValue().Y - view.GetPositionValue().Y;
                    float radius = objectView.Object.Width / 2f;
                    if (dx * dx + dy * dy < radius * radius)
                    {
                        if (objectView.Object.Bool(ResourceStrings.DecryptResourceString(16482)))
                        {
                            continue;
                        }
                        // dx becomes the slope dx/dy. When dy is 0 the slope is set to ±1, and it
                        // stays 0 when dx is also 0. With dx = dy the slope is 1 and the angle is
                        // -π/4. Vector_y becomes -0.707 of itself, and Vector_x is scaled by
                        // -0.707 and then gets about -3.54 more.
                        if (dy != 0)
                        {
                            dx /= dy;
                        }
                        else if (dx > 0)
                        {
                            dx = 1;
                        }
                        else if (dx < 0)
                        {
                            dx = -1;
                        }
                        double angle = -Math.Atan(dx);
                        block.Vector_y = -(float)Math.Cos(angle) * block.Vector_y;
                        block.Vector_x = (float)Math.Sin(angle) * block.Vector_x;
                        block.Vector_x += (float)Math.Sin(angle) * 5f;
                        push_distance_avoid = true;
                        objectView.Object.BoolValue(ResourceStrings.DecryptResourceString(16482), true);
                    }
                    else
                    {
                        objectView.Object.BoolValue(ResourceStrings.DecryptResourceString(16482), false);
                    }
                }
                else
                {
                    objectView.Object.BoolValue(ResourceStrings.DecryptResourceString(16482), false);
                }
            }

            // Rotation follows horizontal speed, so the object appears to roll.
            block.Rotation += block.Vector_x * 1.45f * (float)b;
            objectView.SetRotationValue(block.Rotation);

            // Landing case: the object is moving toward dip_to and this step reaches it. It
            // bounces if a surface was found or if Center.Y lies within one step of dip_to;
            // otherwise Vector_y is only damped by 0.9^b.
            if (block.Center.Y + block.Vector_y >= dip_to && block.Vector_y > 0)
            {
                if (surfaceEither != null || block.Center.Y + block.Vector_y < dip_to + block.Vector_y * 2f)
                {
                    // Reflect with damping and add 2. A Vector_y of 10 becomes -6, while 2 becomes
                    // 0.4, which falls inside ±3b and is zeroed so the object comes to rest.
                    block.Vector_y = -block.Vector_y * n + 2f;
                    if (block.Vector_y < 3d * b && block.Vector_y > -3d * b)
                    {
                        block.Vector_y = 0f;
                    }
                    block.Center = new CCPoint(block.Center.X, dip_to + block.Vector_y);
                    push_distance_avoid = true;
                }
                else
                {
                    block.Vector_y *= (float)Math.Pow(0.9, b);
                }

                if (surfaceEither != null)
                {
                    MethodInfo method;
                    foreach (ProfileRecord interactionInstance in surfaceEither.Interactions)
                    {
                        if (!interactionInstance.GetIsSelected())
                        {
                            continue;
                        }
                        // An interaction's identifier with its first letter upper-cased names a
                        // public static method on Interactions. That method gets this view and the
                        // surface's view; identifiers with no matching method are skipped.
                        string interactionName = interactionInstance.GetIdentifier().Substring(0, 1).ToUpper() + interactionInstance.GetIdentifier().Substring(1);
                        method = typeof(Interactions).GetMethod(interactionName);
                        if (method != null)
                        {
                            method.Invoke(null, new object[] { objectView, objectView.RoomView.GetViewFor(surfaceEither) });
                        }
                    }

                    // Saves the surface's Z for MoveToSurface to read on the next frame.
                    block.ValueValue("Surface", (double)surfaceEither.Z);
                }
            }
            else if (block.Center.Y >= dip_to && block.Vector_y <= 0)
            {
                // At or below rest and not moving toward it: Vector_y decays by n^b, and with a
                // surface the object snaps to dip_to.
                block.Vector_y = block.Vector_y * (float)Math.Pow(n, b);
                if (surfaceEither != null)
                {
                    block.Center = new CCPoint(block.Center.X, dip_to);
                    block.ValueValue("Surface", (double)surfaceEither.Z);
                }
            }
            else
            {
                // Otherwise the object falls: Vector_y grows by 1.3^b, which is 1.3 at b = 1 and
                // 1.69 at b = 2.
                block.Vector_y += (float)Math.Pow(1.3, b);
            }

            // The right limit is the screen width minus half the object's width. The reflected
            // velocity then pulls the object one step back inside.
            if (block.Center.X + block.Width / 2f >= block.Room.ScreenWidth())
            {
                block.Vector_x = -block.Vector_x * (float)Math.Pow(n, b);
                block.Center = new CCPoint(block.Room.ScreenWidth() - block.Width / 2f + block.Vector_x * (float)b, block.Center.Y);
                push_distance_avoid = true;
            }
            // The left limit is a fixed 20 on the center, not on the edge.
            if (block.Center.X < 20f)
            {
                block.Vector_x = -block.Vector_x * (float)Math.Pow(n, b);
                block.Center = new CCPoint(20f + block.Vector_x * (float)b, block.Center.Y);
                push_distance_avoid = true;
            }

            // Reflects off Y = 0, placing the object at the new Vector_y.
            if (block.Center.Y < 0f && block.Vector_y < 0f)
            {
                block.Vector_y = -block.Vector_y * (float)Math.Pow(n, b);
                block.Center = new CCPoint(block.Center.X, block.Vector_y);
                push_distance_avoid = true;
            }
            if (block.Center.Y > 750f)
            {
                // Beyond Y 750 the velocity is forced to -1, whatever it was.
                block.Vector_y = -1f;
            }
            // Horizontal dead zone of ±0.1 * b, so slow drift stops completely.
            if (block.Vector_x < 0.1 * b && block.Vector_x > -0.1 * b)
            {
                block.Vector_x = 0f;
            }

            block.Center = new CCPoint(block.Center.X + block.Vector_x * (float)b, block.Center.Y + block.Vector_y * (float)b);
            objectView.ApplyPosition(block.Center);
            // Z is cast to int before multiplying, so a Z of 600 gives z-order 120000.
            objectView.attachment.SetZOrder((int)block.Z * 200);

            if (push_distance_avoid)
            {
                var sound = objectView.PlaySound();
                if (sound != null)
                {
                    // Volume is the square root of Vector_squared divided by 50, so a value of
                    // 2500 gives volume 1.
                    sound.Volume = (float)Math.Sqrt(block.Vector_squared) / 50f;
                }
            }
        }
    }

}
