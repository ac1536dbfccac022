/*
 * Static handlers for drag-and-drop interactions between two objects. Each handler gets the
 * dragged object's view and the target's view, and returns a bool saying whether the interaction
 * applied. Methods ending in _test make the same kind of decision from the plain DHObject models,
 * and methods ending in _stop undo a hover effect. Handlers first change model fields such as
 * Center, Z, State, Position_state or named values. They then call UpdateImage, UpdatePosition or
 * ApplyPosition so the view shows those changes.
 */
using CocosSharp;
using ExtensionMethods;
using Localization;
using BriroVia;
using Randomness;
using System;
using System.Numerics;

namespace BriroVia {
    partial class Interactions {
        
        /// <summary>
        /// Drops a small item onto a tray. It is refused when the tray is not interactive, when the
        /// item is of an excluded type, or when either side of the item is larger than 100.
        /// </summary>
        public static bool Hold_on_round_tray(ObjectView thing, ObjectView trayView) {
            if (!trayView.GetUserInteractionEnabled())
                return false;
            
            if (thing.Object.IsType(ResourceStrings.DecryptResourceString(28360))) {
                return false;
            }
            if (thing.Object.Height > 100f || thing.Object.Width > 100f) {
                return false; //Dont come to default layout
            }
            DHObject holder = trayView.Object;
            Collections2.ObjectList oldHolding = null;
            // Follows the first entry of each holder's list under a fixed key, down to the last
            // item in the chain. The drop then goes onto that item's view and not the tray itself.
            if (holder.Holding != null) {
                oldHolding = holder.Holding.ObjectForKey(ResourceStrings.DecryptResourceString(27472)) as Collections2.ObjectList;
                while (oldHolding != null && oldHolding.Count > 0) {
                    holder = oldHolding[0] as DHObject;
                    oldHolding = holder.Holding?.ObjectForKey(ResourceStrings.DecryptResourceString(27472)) as Collections2.ObjectList;
                }
            }
            if (!ReferenceEquals(holder, trayView.Object))
                trayView = trayView.FindObjectView(holder);

            /* Avoid warping outside view */
            CCPoint viewLocation = trayView.RoomView.ConvertPointFromView(trayView.GetPositionValue(), trayView.GetSuperview());
            CCPoint thingLocation = trayView.RoomView.ConvertPointFromView(thing.GetPositionValue(), thing.GetSuperview());
            // Refuses a drop more than 40 beyond either tray edge. For example, a tray at X 300
            // with width 200 has a limit of 400 + 40 = 440, so an item at X 430 with width 40
            // (right edge 450) is refused.
            if (viewLocation.X + trayView.GetFrameRect().Size.Width / 2f + 40f < thingLocation.X + thing.GetFrameRect().Size.Width / 2f) {
                return false;
            }
            if (viewLocation.X - trayView.GetFrameRect().Size.Width / 2f - 40f > thingLocation.X - thing.GetFrameRect().Size.Width / 2f) {
                return false;
            }

            // The item's top-centre point is taken in tray coordinates before the hold and the
            // clamping below move the item.
            CCPoint thingTop = trayView.ConvertPointFromView(new CCPoint(thing.Object.Width / 2f, thing.Object.Height), thing);
            trayView.Hold(thing, ResourceStrings.DecryptResourceString(30578));
            // Keeps the item inside the tray's width. With tray width 200 and item width 40, a
            // centre X of 190 becomes 180. The Y set here is replaced just below.
            if (thing.Object.Center.X + thing.Object.Width / 2f > trayView.Object.Width)
                thing.Object.Center = new CCPoint(trayView.Object.Width - thing.Object.Width / 2f, 0f);
            if (thing.Object.Center.X < thing.Object.Width / 2f)
                thing.Object.Center = new CCPoint(thing.Object.Width / 2f, 0f);

            // If the top point fell inside the tray, the item is placed so its top stays at that
            // height. Otherwise it sits 24 below the tray height, shifted by NextRandomNumber() %
            // 20.
            if (CGRect.ContainsPoint(trayView.GetContentRect(), thingTop)) {
                thing.Object.Center = new CCPoint(thing.Object.Center.X, thingTop.Y - thing.Object.Height / 2f);
            }
            else {
                thing.Object.Center = new CCPoint(thing.Object.Center.X, trayView.Object.Height - 24f - thing.Object.Height / 2f + AppUtilities.NextRandomNumber() % 20);
            }

            // The draw order comes from the final centre Y plus 50.
            thing.attachment.SetZOrder((int)thing.Object.Center.Y + 50);
            // Items of this type are turned -90 degrees, given a new state and image, and passed
            // to Holders.Fork. Their Y is then reset to 15 below the tray height.
            if (thing.Object.IsType(ResourceStrings.DecryptResourceString(28414))) {
                thing.SetRotationValue(-90f);
                thing.Object.State = ResourceStrings.DecryptResourceString(20132);
                thing.UpdateImage();
                Holders.Fork(thing);
                thing.Object.Center = new CCPoint(thing.Object.Center.X, trayView.Object.Height - 15f);
            }
            if (thing.Object.IsType(ResourceStrings.DecryptResourceString(16966))) {
                thing.Object.Center = new CCPoint(thing.Object.Center.X, 2f);
            }
            // Pushes all the model changes above to the view at once, then plays the drop sound.
            thing.UpdatePosition();
            thing.PlayDropSound();
            return true;
        }
        /// <summary>
        /// True only for the two floor-related types when the height is over 190.
        /// </summary>
        public static bool Floor_test_test(DHObject Object, DHObject subject) {
            if (Object.IsType(ResourceStrings.DecryptResourceString(5042)) || Object.IsType(ResourceStrings.DecryptResourceString(10768)))
                return Object.Height > 190f;
            return false;
        }
        /// <summary>
        /// Returns false for any input. Addfishtest just forwards to it.
        /// </summary>
        public static bool Addfish(ObjectView bag, ObjectView tank) {
            return false;
        }
        public static bool Addfishtest(ObjectView bag, ObjectView subject) {
            return Addfish(bag, subject);
        }
        /// <summary>
        /// Matches by exact name, not by type.
        /// </summary>
        public static bool Addfishtest_test(DHObject Object, DHObject subject) {
            return Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(30600));
        }
        /// <summary>
        /// For the two types at a height of at most 190, moves the object so its top edge sits 2
        /// above the subject's top edge. For example, a subject with centre 100 and height 200 and
        /// an object of height 50 give centre 177. It returns false even after moving the object.
        /// </summary>
        public static bool Floor_test(ObjectView Object, ObjectView subject) {
            if (!Object.Object.IsType(ResourceStrings.DecryptResourceString(5042)) && !Object.Object.IsType(ResourceStrings.DecryptResourceString(10768))) {
                return false;
            } else if (Object.Object.Height > 190f) {
                return false;
            } else {
                Object.Object.Center = new CCPoint(Object.Object.Center.X, subject.Object.Center.Y + subject.Object.Height / 2f - Object.Object.Height / 2f + 2f);
                Object.ApplyPosition(Object.Object.Center);
                return false;
            }
        }
        /// <summary>
        /// Accepts the two types only when shorter than 260.
        /// </summary>
        public static bool Floor_test_no_parents_test(DHObject Object, DHObject subject) {
            if (Object.IsType(ResourceStrings.DecryptResourceString(5042)) || Object.IsType(ResourceStrings.DecryptResourceString(10768))) {
                if (Object.Height < 260f)
                    return true;
            }
            return false;
        }
        public static bool Floor_test_pets_test(DHObject Object, DHObject subject) {
            return true;
        }
        /// <summary>
        /// Every object except one type is snapped 2 above the subject's top edge, using the same
        /// formula as Floor_test. The result is always false.
        /// </summary>
        public static bool Floor_test_pets(ObjectView Object, ObjectView subject) {
            if (!Object.Object.IsType(ResourceStrings.DecryptResourceString(5718))) {
                Object.Object.Center = new CCPoint(Object.Object.Center.X, subject.Object.Center.Y + subject.Object.Height / 2f - Object.Object.Height / 2f + 2f);
                Object.ApplyPosition(Object.Object.Center);
            }
            return false;
        }
        /// <summary>
        /// Applies the same top-edge snap, but only to the two types at a height of 260 or more.
        /// </summary>
        public static bool Floor_test_no_parents(ObjectView Object, ObjectView subject) {
            if (Object.Object.IsType(ResourceStrings.DecryptResourceString(5042)) || Object.Object.IsType(ResourceStrings.DecryptResourceString(10768))) {
                if (Object.Object.Height >= 260f) {
                    Object.Object.Center = new CCPoint(Object.Object.Center.X, subject.Object.Center.Y + subject.Object.Height / 2f - Object.Object.Height / 2f + 2f);
                    Object.ApplyPosition(Object.Object.Center);
                }
            }

            return false;
        }

        /// <summary>
        /// Projects the point half a frame height from the person's position into floor
        /// coordinates. The named string value is set only when that point lies inside the floor's
        /// content rect.
        /// </summary>
        public static bool Drag_perspective(ObjectView person, ObjectView floor) {
            if (person.Object.IsType(ResourceStrings.DecryptResourceString(30620))) {
                return false;
            }
            CCPoint feetLocation = person.GetSuperview().ConvertPointBetweenViews(new CCPoint(person.GetPositionValue().X, person.GetPositionValue().Y + person.GetFrameRect().Size.Height / 2f), floor);
            if (!CGRect.ContainsPoint(floor.GetContentRect(), feetLocation)) {
                return false;
            }
            person.Object.StringValue(ResourceStrings.DecryptResourceString(10756), ResourceStrings.DecryptResourceString(30636));
            return true;
        }
        /// <summary>
        /// Writes the other value under the same key and moves the view to Z order 200000.
        /// </summary>
        public static bool Drag_perspective_stop(ObjectView Object) {
            Object.Object.StringValue(ResourceStrings.DecryptResourceString(10756), ResourceStrings.DecryptResourceString(30650));
            Object.attachment.SetZOrder(200000);
            return true;
        }
        /// <summary>
        /// num is a named value plus half the drawer height. With value 30 and height 40, num is
        /// 50, so a drawer with centre Y 55 gives 5, which is under 10, and the drop is refused.
        /// The checks after that require the item to fit the drawer's width, lie in X from 0 to the
        /// width, be at most 20 taller than the drawer, and have its top no higher than the
        /// drawer's height.
        /// </summary>
        public static bool Principal_drawer(ObjectView thing, ObjectView drawer) {
            int num = (int)(drawer.Object.Value(ResourceStrings.DecryptResourceString(30064)) + drawer.Object.Height / 2f);
            if (drawer.Object.Center.Y - num < 10f) {
                return false;
            }
            if (thing.Object.Width > drawer.Object.Width) {
                return false;
            }
            CCPoint thingLocation = drawer.ConvertPointFromView(thing.GetPositionValue(), thing.GetSuperview());
            if (thingLocation.X > drawer.Object.Width) {
                return false;
            }
            if (thing.Object.Height > drawer.Object.Height + 20f) {
                return false;
            }
            if (thingLocation.X < 0f) {
                return false;
            }
            if (thingLocation.Y + thing.Object.Height / 2f > drawer.Object.Height) {
                return false;
            }
            drawer.Hold(thing, ResourceStrings.DecryptResourceString(30674));
            thing.PlayDropSound();
            return true;
        }
        /// <summary>
        /// Accepts only an object with one exact name. It refuses once the inbox view has more than
        /// 10 subviews.
        /// </summary>
        public static bool Intray(ObjectView paper, ObjectView inbox) {
            if (!paper.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(30708)))
                return false;

            if (inbox.GetSubviewList().Count > 10)
                return false;
            CCPoint center = paper.GetPositionValue();
            CCPoint paperLocation = paper.GetSuperview().ConvertPointBetweenViews(center, inbox);
            // The X position must lie from 0 to the inbox width and the Y position must not exceed
            // its height. No lower Y limit is checked.
            if (paperLocation.X < 0f) {
                return false;
            }
            if (paperLocation.Y > inbox.Object.Height) {
                return false;
            }
            if (paperLocation.X > inbox.Object.Width) {
                return false;
            }
            inbox.Hold(paper, ResourceStrings.DecryptResourceString(30730));
            paper.PlayDropSound();
            return true;
        }

        /// <summary>
        /// Accepts any object of the lollipop type, whatever the basket is.
        /// </summary>
        public static bool Return_lollipop_test(DHObject lollipop, DHObject basket) {
            if (lollipop.IsType(ResourceStrings.DecryptResourceString(20588)))
                return true;
            return false;
        }
        /// <summary>
        /// Moves the lollipop to the basket's lower edge with Z 10 below the basket, narrows it to
        /// 0.7, and plays the basket sound. The lollipop is destroyed 0.25 seconds later.
        /// </summary>
        public static bool Return_lollipop(ObjectView lollipop, ObjectView basket)
        {
            lollipop.Object.Position_state = ResourceStrings.DecryptResourceString(5942);
            lollipop.UpdateImage();
            CCPoint boxLocation = basket.GetPositionValue(); //Box Location
            lollipop.Object.Center = new CCPoint(boxLocation.X, boxLocation.Y - basket.Object.Height / 2f);
            lollipop.Object.Z = basket.Object.Z - 10f;
            lollipop.SetScaleXValue(0.7f);
            basket.PlaySound();
            lollipop.ScheduleOnce(lollipop.Destroy, 0.25f);
            return true;
        }

        /// <summary>
        /// Accepts three book types. The first type must also be in one of three position states.
        /// </summary>
        public static bool Scribble(ObjectView book, ObjectView pencil) {
            if (!book.Object.IsType(ResourceStrings.DecryptResourceString(29988))
                && !book.Object.IsType(ResourceStrings.DecryptResourceString(30744))
                && !book.Object.IsType(ResourceStrings.DecryptResourceString(30758))) {
                return false;
            }
            if (book.Object.IsType(ResourceStrings.DecryptResourceString(29988))) {
                var position = book.Object.Position_state;
                if (!position.IsEqualToString(ResourceStrings.DecryptResourceString(21956))
                    && !position.IsEqualToString(ResourceStrings.DecryptResourceString(21988))
                    && !position.IsEqualToString(ResourceStrings.DecryptResourceString(21968))) {
                    return false;
                }
            }
            // The point 2 below the pencil's top edge, in pencil coordinates, must fall inside the
            // book's content rect.
            CCPoint paper_correction = new CCPoint(0f, pencil.Object.Height - 2f);
            CCPoint org = book.ConvertPointFromView(paper_correction, pencil);
            if (!CGRect.ContainsPoint(book.GetContentRect(), org)) {
                return false;
            }
            // Each call adds 0.3 to a stored counter. Going over 100 resets it to 0, so 99.9
            // becomes 100.2 and then 0. On that reset the first book type also stops the pencil
            // sound and deactivates a room object.
            float parameter = book.Object.Value(ResourceStrings.DecryptResourceString(22102));
            parameter += 0.3f;
            if (parameter > 100f) {
                parameter = 0f;
                if (book.Object.IsType(ResourceStrings.DecryptResourceString(29988))) {
                    pencil.StopSound();
                    pencil.RoomView.SetObjectActive(ResourceStrings.DecryptResourceString(30786), false);
                }
            }
            book.Object.ValueValue(ResourceStrings.DecryptResourceString(22102), parameter);
            // The sound starts only after the counter passes 5. From 0 that takes 17 calls,
            // reaching 5.1.
            if (parameter > 5f) {
                pencil.PlaySound();
            }
            return true;
        }
        /// <summary>
        /// Only stops the pencil sound. The stored counter is left unchanged.
        /// </summary>
        public static void Scribble_stop(ObjectView pencil) {
            pencil.StopSound();
        }

        /// <summary>
        /// Applies only to a person who is not being held and is within 25 horizontally and 45
        /// vertically of the slide.
        /// </summary>
        public static bool Yellow_slide_hover(ObjectView person, ObjectView slide) {
            if (!person.Object.Held) {
                if (Math.Abs(slide.GetPositionValue().X - person.GetPositionValue().X) > 25f) {
                    return false;
                } else
                if (Math.Abs(slide.GetPositionValue().Y - person.GetPositionValue().Y) > 45f) {
                    return false;
                } else {
                    // Tilts the person -35 degrees, narrows them to 0.8 and sets Z order 19800.
                    // The person's Y is 225 plus the horizontal offset divided by 1.5, so a person
                    // 15 right of the slide gets Y 235.
                    person.Object.Position_state = ResourceStrings.DecryptResourceString(13362);
                    person.UpdateImage();
                    person.SetScaleXValue(0.8f);
                    person.attachment.SetZOrder(19800);
                    person.SetRotationValue(-35f);
                    person.ApplyPosition(new CCPoint(person.GetPositionValue().X, 225f + (person.GetPositionValue().X - slide.GetPositionValue().X) / 1.5f));
                    return true;
                }
            } else {
                return false;
            }
        }

        /// <summary>
        /// If interaction is disabled, it returns true without resetting anything. Otherwise it
        /// clears the state, draws the person at Z order 200000 and turns them upright again.
        /// </summary>
        public static bool Yellow_slide_hover_stop(ObjectView person) {
            if (!person.GetUserInteractionEnabled())
                return true;
            person.Object.Position_state = "";
            person.UpdateImage();
            person.attachment.SetZOrder(200000);
            person.SetRotationValue(0f);
            return true;
        }
    }
}
