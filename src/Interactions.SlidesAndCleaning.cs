/*
 * Interaction handlers that take an object view (usually a pair) and return a bool. Each checks
 * whether the interaction applies, then changes the view's position, rotation, scale, z-order and
 * image state, or attaches one view to another under a key. Both slide handlers use the same
 * closeness window (25 across, 45 up or down). They lock the person with StartMoving and disabled
 * user interaction, then pass follow-up steps to small context objects whose methods serve as
 * animation and completion callbacks. The completion callbacks stop the movement and re-enable
 * interaction. The cleaning handlers fade footprints under a mop and spawn puffs on glass from a
 * spray, using a countdown stored in the spray's heat value.
 */
using System;
using ExtensionMethods;
using Nodes;

namespace BriroVia
{
    partial class Interactions
    {
        public static bool Yellow_slide(ObjectView person, ObjectView slide)
        {
            // The context is made before the checks so its callbacks can reach the person.
            // Yellow_slide returns false on every path, including after a slide starts.
            var context = new SlideContext();
            context.Target = person;
            if (person.Object.Animator_method == null)
            {
                return false;
            }
            // A person already moving is rejected, so a second slide cannot start while one is
            // animating; UpdateTargetSeating's StopMoving clears this.
            if (person.Object.Bool(Strings.moving))
            {
                return false;
            }
            // Closeness window: with the slide at X 100, a person at X 120 passes (20 ≤ 25) but
            // one at X 130 does not.
            if (Math.Abs(slide.GetPositionValue().X - person.GetPositionValue().X) > 25)
            {
                return false;
            }
            if (Math.Abs(slide.GetPositionValue().Y - person.GetPositionValue().Y) > 45)
            {
                return false;
            }
            person.Object.StartMoving();
            person.StopRotateAnimation();
            person.SetUserInteractionEnabled(false);
            person.Object.Position_state = Strings.ongoingslide;
            person.UpdateImage();
            // The cast applies to Z before the multiplication, so a Z of 2.7 becomes 2 and gives
            // z-order 400.
            person.attachment.SetZOrder((int)slide.Object.Z * 200);
            slide.PlaySound();
            // The person leans back and is narrowed to 0.8 width; a "balla" object is instead set
            // upright and then turned by a further 30 degrees.
            person.SetRotationValue(-35);
            person.SetScaleXValue(0.8f);
            if (person.Object.IsType("balla"))
            {
                person.SetRotationValue(0);
                UiView.AnimateInternal(1.4, 0, AnimationOptions.EaseType.CurveEaseIn, context.NudgeTargetValue, null);
            }
            else
            {
                UiView.AnimateInternal(0.7, 0.7, AnimationOptions.EaseType.CurveEaseInOut, context.ResetTargetValue, null);
            }
            // A second view, looked up from the cache, is placed at the origin and then animated
            // to its own half-size point; when that finishes, SeatTargetInRoom clears the person's
            // Position_state.
            context.SecondaryTarget = person.RoomView.ObjectViewForDHObject(ResourceCache.GetCachedObject(Localization.ResourceStrings.DecryptResourceString(30806)));
            context.SecondaryTarget.ApplyPosition(new CocosSharp.CCPoint(0, 0));
            UiView.AnimateInternal(0.1, 0.7, AnimationOptions.EaseType.CurveEaseInOut, context.MoveSecondaryToCorner, context.SeatTargetInRoom);
            // The main move shifts the person by (+120, +90), with the easing matching the "balla"
            // choice above. Its completion restores full width, re-enables interaction and copies
            // the view position into the model's Center, so the model agrees with where the
            // animation ended.
            UiView.AnimateInternal(1.4, 0, person.Object.IsType("balla") ? AnimationOptions.EaseType.CurveEaseIn : AnimationOptions.EaseType.CurveEaseInOut, context.MoveTargetToScreenPosition, context.UpdateTargetSeating);
            return false;
        }


        public static bool Tube_slide_hover(ObjectView person, ObjectView slide)
        {
            // Held people get no hover pose.
            if(person.Object.Held)
            {
                return false;
            }
            if(Math.Abs(slide.GetPositionValue().X - person.GetPositionValue().X) > 25)
            {
                return false;
            }
            if (Math.Abs(slide.GetPositionValue().Y - person.GetPositionValue().Y) > 45)
            {
                return false;
            }
            // Hover only previews the slide pose and returns true; nothing is animated or locked
            // here.
            person.Object.Position_state = Strings.ontubeslide;
            person.UpdateImage();
            person.SetScaleXValue(0.8f);
            person.attachment.SetZOrder(19800);
            person.SetRotationValue(65);
            // Places the person on the slope: slide at X 100 and person at X 130 give Y = 215 −
            // 30/2 = 200, so the further right the person is, the lower it sits.
            person.ApplyPosition(new CocosSharp.CCPoint(person.GetPositionValue().X, 215 - (person.GetPositionValue().X - slide.GetPositionValue().X) / 2));
            return true;
        }


        public static bool Tube_slide_hover_stop(ObjectView person)
        {
            // Disabled interaction means a Tube_slide is running, so the pose is left as is rather
            // than undoing that animation.
            if(!person.GetUserInteractionEnabled())
            {
                return true;
            }
            person.Object.Position_state = "";
            person.UpdateImage();
            person.attachment.SetZOrder(200000);
            person.SetRotationValue(0);
            if(!person.Object.Held)
            {
                // A released person is set down at Y 160, the same height
                // TubeSlideContext.MoveTargetToCorner ends at.
                person.ApplyPosition(new CocosSharp.CCPoint(person.GetPositionValue().X, 160));
            }
            return true;
        }


        public static bool Tube_slide(ObjectView person, ObjectView slide)
        {
            var context = new TubeSlideContext();
            context.Target = person;
            if(person.Object.Animator_method == null)
            {
                return false;
            }
            if(person.Object.Bool(Strings.moving))
            {
                return false;
            }
            if (Math.Abs(slide.GetPositionValue().X - person.GetPositionValue().X) > 25)
            {
                return false;
            }
            if (Math.Abs(slide.GetPositionValue().Y - person.GetPositionValue().Y) > 45)
            {
                return false;
            }
            // Same locking as the yellow slide: moving and interaction-disabled until
            // TweenTargetInPlace runs.
            person.Object.StartMoving();
            person.SetUserInteractionEnabled(false);
            person.Object.Position_state = Strings.ontubeslide;
            person.StopRotateAnimation();
            person.UpdateImage();
            slide.PlaySound();
            person.attachment.SetZOrder(19800);
            person.SetRotationValue(65);
            person.SetScaleXValue(0.8f);
            // Same slope pose as the hover.
            person.ApplyPosition(new CocosSharp.CCPoint(person.GetPositionValue().X, 215 - (person.GetPositionValue().X - slide.GetPositionValue().X) / 2));
            // Slides the person 120 to the right and down to Y 160; the completion unlocks it and
            // then eases its transform back over 0.3.
            UiView.AnimateInternal(0.7, 0, AnimationOptions.EaseType.CurveEaseIn, context.MoveTargetToCorner, context.TweenTargetInPlace);
            return false;
        }

        public static bool Hold_hat(ObjectView subject, ObjectView Object)
        {
            // Only one hat is kept: if the holder already has something on hats, its first subview
            // is dropped at the holder's position and put down before the new one is held.
            var prechildren = Object.Object.GetObjectsOn(Strings.hats) as Collections2.ObjectList;
            if (prechildren != null && prechildren.Count > 0)
            {
                var child = Object.GetSubviewList()[0] as ObjectView;
                Object.Drop(child);
                child.ApplyPosition(Object.GetPositionValue());
                child.PutDown();
            }
            Object.Hold(subject, Strings.hats);
            // Centres the hat on the holder, e.g. a 40×60 holder gives (20, 30).
            subject.Object.Center = new CocosSharp.CCPoint(Object.Object.Width / 2, Object.Object.Height / 2);
            subject.UpdatePosition();
            return true;
        }

        public static bool Hold_mop(ObjectView mop, ObjectView bucket)
        {
            // Takes a point on the mop, e.g. (15, 80) for a 100-high mop, and converts it into the
            // bucket's space; only if that point falls in the bucket's content rect is the mop
            // held and the room object "dirtymop" removed.
            CocosSharp.CCPoint center = new CocosSharp.CCPoint(15, mop.Object.Height-20);
            CocosSharp.CCPoint point = bucket.ConvertPointFromView(center, mop);
            if(CGRect.ContainsPoint(bucket.GetContentRect(), point))
            {
                bucket.Hold(mop, "mopbucket");
                bucket.RoomView.RemoveRoomObject("dirtymop", false);
                return true;
            }
            return false;
        }

        public static bool Clean_footprint(ObjectView footprint, ObjectView mop)
        {
            // Uses the mop point (Width/2, Height−10), converted into the footprint's space.
            CocosSharp.CCPoint a = footprint.ConvertPointFromView(new CocosSharp.CCPoint(mop.Object.Width / 2, mop.Object.Height-10), mop);
            if(CGRect.ContainsPoint(footprint.GetContentRect(), a))
            {
                // Each call with the mop over the footprint lowers opacity by 0.01 and stores it
                // under "opacity". From 1.0 it takes roughly 99 such calls to fall below 0.02 and
                // destroy the footprint.
                footprint.SetOpacityValue(footprint.GetOpacityValue() - 0.01f);
                footprint.Object.ValueValue("opacity", (double)footprint.GetOpacityValue());

                if (footprint.GetOpacityValue() < 0.02)
                {
                    footprint.Destroy();
                }
            }
            return true;
        }

        public static bool Spray_clean_stop(ObjectView spray)
        {
            return false;
        }

        public static bool Spray_clean(ObjectView spray, ObjectView glass)
        {
            var context = new SprayContext();
            // Without draintaken, puffs come from a countdown in heat. A fast move (speed over
            // 800) or a spent count resets heat to 30. Each later call lowers it by one and
            // returns until it reaches 1, so the 29th call after a reset goes on to make a puff.
            if (!spray.Object.Bool(Strings.draintaken))
            {
                spray.Object.StoreMovingPosition(spray.GetPositionValue());
                int heat = (int)spray.Object.Value(Strings.heat);
                if (spray.Object.MovingSpeed() > 800 || heat < 1)
                {
                    spray.Object.ValueValue(Strings.heat, 30d);
                    return true;
                }
                heat--;
                spray.Object.ValueValue(Strings.heat, (double)heat);
                if (heat > 1)
                {
                    return true;
                }
            }
            // Once the glass has more than three subviews, no further puffs are added.
            var width = (uint)glass.GetSubviewList().Count;
            if (width > 3)
            {
                return true;
            }
            if (!spray.Object.Bool(Strings.draintaken))
            {
                spray.PlaySound();
            }
            // After a puff, heat 100 delays the next one, and draintaken is cleared, so only a
            // draintaken spray skips the countdown and the sound.
            spray.Object.ValueValue(Strings.heat, 100d);
            spray.Object.BoolValue(Strings.draintaken, false);
            // The smoke puff's view is made 85% opaque and given the "cloud40" state.
            var sprite = Animations.CreateSmokePuff(spray);
            spray.RoomView.ObjectViewForDHObject(sprite).SetOpacityValue(.85f);
            sprite.StringValue(Strings.state, "cloud40");
            var properties = new Dictionaries.PropertyBag();
            // The spray position is converted into the glass's space, then moved 50 to the
            // interior side (+50) or the other side (−50) and 30 down in Y; the puff drifts the
            // same way via Vector_x ±5.
            var center = glass.ConvertPointFromView(spray.GetPositionValue(), spray.GetSuperview());
            if (spray.Object.Position_state.IsEqualToString("interior"))
            {
                sprite.Vector_x = 5;
                center.X += 50;
            }
            else
            {
                sprite.Vector_x = -5;
                center.X -= 50;
            }
            center.Y -= 30;
            properties.SetObjectForKey("CloudPuff1.png", "whalapineapplewhal");
            properties.SetObjectForKey("CloudPuff1.png", "ball");
            properties.SetObjectForKey("whalapineapplewhal", "c_name");
            properties.SetObjectForKey(DateTime.UtcNow, "time");
            // A new object built from the property bag is added in the glass's room as a subview
            // of the glass. It starts faint at 0.1 opacity, half width and at a random rotation,
            // then narrows to 0.3 over 0.1.
            var dirtybox = new DHObject(properties, glass.Object.Room);
            context.Target = new ObjectView(dirtybox);
            glass.AddSubview(context.Target);
            context.Target.SetOpacityValue(0.1f);
            dirtybox.Center = center;
            context.Target.ApplyPosition(center);
            context.Target.SetScaleXValue(0.5f);
            context.Target.SetRotationValue(Randomness.AppUtilities.NextRandomNumber() % 360);
            UiView.Animate(0.1, context.ScaleTargetDown);
            return true;
        }

        public static bool Put_in_closet(ObjectView thing, ObjectView surface)
        {
            // Rejects a thing whose frame extends past the surface frame's max Y, or one flagged
            // leftcloset.
            if(CGRect.GetMaxY(surface.GetFrameRect()) < CGRect.GetMaxY(thing.GetFrameRect()))
            {
                return false;
            }
            if(thing.Object.Bool(Strings.leftcloset))
            {
                return false;
            }
            // The thing's position in the surface's space must lie within 0…Width, e.g. a surface
            // 80 wide rejects X 85 or X −1. The thing must also be no taller than the surface.
            var a = surface.ConvertPointFromView(thing.GetPositionValue(), thing.GetSuperview());
            if (a.X > surface.Object.Width)
            {
                return false;
            }
            if (a.X < 0)
            {
                return false;
            }
            if (thing.Object.Height > surface.Object.Height)
            {
                return false;
            }
            surface.Hold(thing, Localization.ResourceStrings.DecryptResourceString(30978));
            thing.PlayDropSound();
            return true;
        }

        public static bool Put_in_microwave_test(DHObject fruit, DHObject surface)
        {
            if (!fruit.IsType(Strings.fruit))
            {
                return false;
            }
            // Accepts only fruit, and only when the surface has no food list or an empty one, so
            // it holds at most one item under food.
            var fruits = surface.GetObjectsOn(Strings.food) as Collections2.ObjectList;
            if (fruits == null)
            {
                return true;
            }
            if (fruits.Count == 0)
            {
                return true;
            }
            return false;
        }

        public static bool Put_in_microwave(ObjectView thing, ObjectView surface)
        {
            // Performs no checks of its own; Put_in_microwave_test holds the conditions. The item
            // is centred at (Width/2, 0), e.g. (30, 0) for a 60-wide surface.
            surface.Hold(thing, Strings.food);
            thing.PlayDropSound();
            thing.Object.Center = new CocosSharp.CCPoint(surface.Object.Width / 2, 0);
            return true;
        }

        public static bool Toy_box(ObjectView Object, ObjectView subject)
        {
            // The drop sound plays even when the toy is not taken.
            Object.PlayDropSound();
            // Returns true without holding when there is no animator method or it is empty, or
            // when the toy moves too fast. For example, a vector of (6, 8) has a squared speed of
            // 100 and is refused, as is any |Vector_x| of 10 or more.
            if (Object.Object.Animator_method == null)
            {
                return true;
            }
            if (Object.Object.Animator_method.IsEqualToString(""))
            {
                return true;
            }
            if (Object.Object.Vector_squared >= 100)
            {
                return true;
            }
            if (Math.Abs(Object.Object.Vector_x) >= 10)
            {
                return true;
            }
            // A slow toy is held under toys. It is placed at Y = −Height/2 with its X kept, its
            // Center is synced, and its vertical velocity is zeroed; this path returns false.
            subject.Hold(Object, Strings.toys);
            Object.ApplyPosition(new CocosSharp.CCPoint(Object.Object.Center.X, -Object.Object.Height / 2));
            Object.Object.Center = Object.GetPositionValue();
            Object.Object.Vector_y = 0;
            return false;
        }

        /// <summary>The person going down the yellow slide: leans back or (a ball) rolls, slides down to its foot, and sits up there.</summary>
        private sealed class SlideContext
        {
            public ObjectView Target;
            public ObjectView SecondaryTarget;

            internal void NudgeTargetValue()
            {
                Target.SetRotationValue(Target.GetRotationValue() + 30f);
            }

            internal void ResetTargetValue()
            {
                Target.SetRotationValue(0f);
            }

            internal void MoveSecondaryToCorner()
            {
                SecondaryTarget.ApplyPosition(new CocosSharp.CCPoint(SecondaryTarget.Object.Width / 2f, SecondaryTarget.Object.Height / 2f));
            }

            internal void SeatTargetInRoom(bool f)
            {
                Target.Object.Position_state = "";
                Target.UpdateImage();
            }

            internal void MoveTargetToScreenPosition()
            {
                Target.ApplyPosition(new CocosSharp.CCPoint(Target.GetPositionValue().X + 120f, Target.GetPositionValue().Y + 90f));
            }

            internal void UpdateTargetSeating(bool f)
            {
                Target.Object.StopMoving();
                Target.SetScaleXValue(1f);
                Target.SetUserInteractionEnabled(true);
                Target.Object.Center = Target.GetPositionValue();
            }
        }

        /// <summary>The person going down the tube slide: slides out at its end and settles there upright.</summary>
        private sealed class TubeSlideContext
        {
            public ObjectView Target;

            internal void MoveTargetToCorner()
            {
                Target.ApplyPosition(new CocosSharp.CCPoint(Target.GetPositionValue().X + 120f, 160));
            }

            internal void TweenTargetInPlace(bool f)
            {
                Target.Object.StopMoving();
                Target.Object.Position_state = "";
                Target.UpdateImage();
                Target.SetUserInteractionEnabled(true);
                Target.Object.Center = Target.GetPositionValue();
                UiView.Animate(0.3, Target.ResetTransform);
            }
        }

        /// <summary>A puff of spray on the glass shrinks as it settles.</summary>
        private sealed class SprayContext
        {
            public ObjectView Target;

            internal void ScaleTargetDown()
            {
                Target.SetScaleXValue(0.3f);
            }
        }
    }
}
