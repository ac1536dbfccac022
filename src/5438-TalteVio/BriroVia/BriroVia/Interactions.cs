/*
 * Static interaction handlers decide whether a person view eats a food view, and move a bottle
 * through a pour into a cup or bowl. Eat runs a chain of guards that return false. It may swap the
 * food for a related view (parent, first subview or holder view). It then either counts down
 * bites, clears the state, advances a numbered state or ends the food. Finally it plays the
 * person's sound and updates hunger. Pour_into_cup and Pour_into_cup_stop share state through the
 * bottle's flag 12152 and the cup stored as its temp object 24780.
 */
using System;
using CocosSharp;
using System.Linq;
using App.Animation;
using Collections2;
using ExtensionMethods;
using Localization;
using Nodes;
using Randomness;
using Timestamps;

namespace BriroVia
{
    partial class Interactions
    {

        /// <summary>
        /// Returns true only when a bite happened; every false return leaves the food unchanged
        /// except the cooldown stamp and the bite counter noted below.
        /// </summary>
        public static bool Eat(ObjectView person, ObjectView food)
        {
            if (food.Object.MovingSpeed() > 80d)
            {
                return false;
            }

            if (food.Object.IsType(ResourceStrings.DecryptResourceString(24780))
                && !food.Object.IsType(ResourceStrings.DecryptResourceString(16966))
                && food.Object.State.IsEqualToString(""))
            {
                return false;
            }

            if (food.Object.IsHeld && food.Object.held_by.IsType(ResourceStrings.DecryptResourceString(28360)))
            {
                return false;
            }

            if (food.Object.Bool(ResourceStrings.DecryptResourceString(17394)))
            {
                return false;
            }

            if (person.Object.GetObjectOn(ResourceStrings.DecryptResourceString(13804)) != null)
            {
                return false;
            }

            // A stored value of zero counts as unset, so the mouth falls back to y 65.
            int mouthY = (int)person.Object.Value(ResourceStrings.DecryptResourceString(28372));
            if (mouthY == 0)
            {
                mouthY = 65;
            }

            // The mouth is a 2x2 square in the person's own coordinates, centred horizontally; for
            // a width of 100 and the default height it spans x 49 to 51 and y 65 to 67.
            CGRect mouthRect = CGRect.Make(person.Object.Width / 2f - 1f, mouthY, 2f, 2f);

            // For type 14770 the mouth becomes a strip 5 wide over the upper-y half of the height,
            // placed at a third or two thirds of the width by flag 26582. For width 90 and height
            // 120 that is x 30 or x 60, from y 60 to 120.
            if (person.Object.IsType(ResourceStrings.DecryptResourceString(14770)))
            {
                if (person.Object.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(13778)))
                {
                    return false;
                }

                if (person.Object.Bool(ResourceStrings.DecryptResourceString(26582)))
                {
                    mouthRect = CGRect.Make(person.Object.Width / 3f, person.Object.Height / 2f, 5f, person.Object.Height / 2f);
                }
                else
                {
                    mouthRect = CGRect.Make(person.Object.Width / 3f * 2f, person.Object.Height / 2f, 5f, person.Object.Height / 2f);
                }
            }

            // The food's frame is converted into the person's coordinate space so it can be
            // compared with the person-local mouth rectangle.
            var foodRect = food.GetSuperview().ConvertRectBetweenViews(food.GetFrameRect(), person);
            if (!CGRect.IntersectsRect(foodRect, mouthRect))
            {
                return false;
            }

            // An item named 28388 is only eaten while held by a type-16966 object, and that holder
            // (its superview) then becomes the food.
            if (food.Object.Name.IsEqualToString(ResourceStrings.DecryptResourceString(28388)))
            {
                if (!food.Object.Held)
                {
                    return false;
                }
                if (!food.Object.held_by.IsType(ResourceStrings.DecryptResourceString(16966)))
                {
                    return false;
                }
                food = (ObjectView)food.GetSuperview();
            }

            if (food.Object.IsType(ResourceStrings.DecryptResourceString(16966)))
            {
                // Type 16966 keeps a counter under key 13792 that this check and the decrement
                // manage; a value of 2 is stored back as 1, and below 1 nothing is eaten. This
                // happens before the later guards, so the counter drops even if a later check
                // refuses the bite.
                float bitesLeft = food.Object.Value(ResourceStrings.DecryptResourceString(13792));
                if (bitesLeft < 1f)
                {
                    return false;
                }
                bitesLeft--;
                food.Object.ValueValue(ResourceStrings.DecryptResourceString(13792), bitesLeft);
            }

            if (food.Object.IsType(ResourceStrings.DecryptResourceString(28402)))
            {
                // Food of type 28402 can't be eaten while anything sits on it.
                ObjectList itemsOn = (ObjectList)food.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(28402));
                if (itemsOn.Count > 0)
                {
                    return false;
                }
            }

            if (food.Object.IsType(ResourceStrings.DecryptResourceString(28414)))
            {
                ObjectList contents = (ObjectList)food.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(28432));
                if (contents == null || contents.Count == 0)
                {
                    return false;
                }

                // Types 28414 and 28464 allow one bite per 3 seconds, tracked by the timestamp
                // under 28444. The stamp is refreshed on each accepted attempt, and the food then
                // becomes the first subview.
                var now = DateTime.UtcNow;
                if (food.Object.ObjectValue(ResourceStrings.DecryptResourceString(28444)) is TimeStamp)
                {
                    TimeSpan elapsed = now.Subtract(((TimeStamp)food.Object.ObjectValue(ResourceStrings.DecryptResourceString(28444))).ToDateTime());
                    if (elapsed.TotalSeconds < 3d)
                    {
                        return false;
                    }
                }

                food.Object.ObjectValue(ResourceStrings.DecryptResourceString(28444), DateTime.UtcNow);
                food = (ObjectView)food.GetSubviewList()[0];
            }

            if (food.Object.IsType(ResourceStrings.DecryptResourceString(28464)))
            {
                if (food.GetSubviewList().Count == 0)
                {
                    return false;
                }

                var now = DateTime.UtcNow;
                if (food.Object.ObjectValue(ResourceStrings.DecryptResourceString(28444)) is TimeStamp)
                {
                    TimeSpan elapsed = now.Subtract(((TimeStamp)food.Object.ObjectValue(ResourceStrings.DecryptResourceString(28444))).ToDateTime());
                    if (elapsed.TotalSeconds < 3d)
                    {
                        return false;
                    }
                }

                food.Object.ObjectValue(ResourceStrings.DecryptResourceString(28444), DateTime.UtcNow);
                // Indexing subview 0 relies on the count check above; the 28414 branch checks the
                // object list 28432 instead of the subview list.
                food = (ObjectView)food.GetSubviewList()[0];
            }

            if (food.Object.IsType(ResourceStrings.DecryptResourceString(28478)))
            {
                // Type 28478 uses a stricter speed limit of 30 than the general 80, and the bite
                // goes to the view of its holder under 10792.
                if (food.Object.MovingSpeed() > 30d)
                {
                    return false;
                }

                DHObject holder = food.Object.GetObjectOn(ResourceStrings.DecryptResourceString(10792));
                if (holder == null)
                {
                    return false;
                }
                food = food.FindObjectView(holder);
            }

            if (food.Object.IsType(ResourceStrings.DecryptResourceString(28496)))
            {
                ObjectView parent = (ObjectView)food.GetSuperview();
                ObjectList stack = (ObjectList)parent.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(28402));
                // Only the last object in the parent's 28402 list, the top of the stack, may be
                // eaten.
                DHObject top = (DHObject)stack.LastObject();
                if (top != food.Object)
                {
                    return false;
                }
            }

            // A new bite can't start while the person's sound is still playing.
            if (person.SoundPlaying)
            {
                return false;
            }

            // Type 16966 already used its counter above, so it has no state change here.
            if (food.Object.IsType(ResourceStrings.DecryptResourceString(16966)))
            {
            }
            else if (food.Object.IsType(ResourceStrings.DecryptResourceString(24780)))
            {
                food.Object.State = "";
            }
            else
            {
                // The bite count defaults to 3 when the value is zero.
                int biteCount = (int)food.Object.Value(ResourceStrings.DecryptResourceString(23066));
                if (biteCount == 0)
                {
                    biteCount = 3;
                }

                // The state holds a 5-character prefix (23430) followed by one stage digit. With a
                // count of 3, a state starting with that prefix plus "3" is the final bite.
                if (food.Object.State.Length > 5
                    && food.Object.State.Substring(0, 6).IsEqualToString(ResourceStrings.DecryptResourceString(23430) + biteCount))
                {
                    // Last bite: the food is gone
                    if (food.Object.Bool(ResourceStrings.DecryptResourceString(28526)))
                    {
                        // Flag 28526 blocks the final bite entirely.
                        return false;
                    }

                    person.ChangeSound(food.Object.SoundFile);
                    person.Object.BoolValue(ResourceStrings.DecryptResourceString(28568), true);
                    person.Object.BoolValue(ResourceStrings.DecryptResourceString(10714), true);
                    person.PlaySound();

                    // Flag 28606 together with setting 6482 resets the food instead of destroying
                    // it.
                    bool resetInstead = AppUtilities.GetBoolSetting(ResourceStrings.DecryptResourceString(6482));
                    if (food.Object.GetHolderOfType(ResourceStrings.DecryptResourceString(5042)) != null)
                    {
                        food.Object.GetHolderOfType(ResourceStrings.DecryptResourceString(5042)).NeedsFetcherUpdate = true;
                    }

                    if (food.Object.Bool(ResourceStrings.DecryptResourceString(28606)) && resetInstead)
                    {
                        food.Reset();
                    }
                    else
                    {
                        // Before destruction, a type-28478 holder gets flag 28642 cleared.
                        if (food.Object.Held && food.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(28478)))
                        {
                            food.Object.Held_by.BoolValue(ResourceStrings.DecryptResourceString(28642), false);
                        }

                        // Queued animations for the food are dropped and it is moved off to x 500
                        // before Destroy. Hunger is still updated from its object afterwards.
                        AnimationQueue.GetInstance().RemoveEntriesFor(food);
                        food.ApplyPosition(new CCPoint(500f, 0f));
                        food.Destroy();
                    }

                    person.Object.UpdateHunger(food.Object);
                    return true;
                }

                // Flag 28660 keeps the state from advancing, so such food never reaches its final
                // stage.
                if (!food.Object.Bool(ResourceStrings.DecryptResourceString(28660)))
                {
                    if (food.Object.State.Length > 5
                        && food.Object.State.Substring(0, 5).IsEqualToString(ResourceStrings.DecryptResourceString(23430)))
                    {
                        // The digit after the prefix is incremented and the rest of the state is
                        // kept; "2" becomes "3", ready for the final-bite match next time. This
                        // only handles one digit.
                        int stage = int.Parse(food.Object.State.Substring(5, 1));
                        stage++;
                        food.Object.State = ResourceStrings.DecryptResourceString(23430) + stage + food.Object.State.Substring(6);
                    }
                    else
                    {
                        // A state without the prefix gets resource 23094 put in front of it.
                        food.Object.State = ResourceStrings.DecryptResourceString(23094) + food.Object.State;
                    }
                }
            }

            // The image is refreshed after any state change so the bitten stage shows.
            food.UpdateImage();

            if (food.Object.IsType(ResourceStrings.DecryptResourceString(28688)))
            {
                // Type 28688 switches its sound between two resources depending on whether its
                // state contains 28700.
                if (food.Object.State.Contains(ResourceStrings.DecryptResourceString(28700)))
                {
                    food.ChangeSound(ResourceStrings.DecryptResourceString(28712));
                }
                else
                {
                    food.ChangeSound(ResourceStrings.DecryptResourceString(19120));
                }
            }

            person.ChangeSound(food.Object.SoundFile);
            person.Object.BoolValue(ResourceStrings.DecryptResourceString(28568), true);
            person.Object.BoolValue(ResourceStrings.DecryptResourceString(10714), true);
            person.PlaySound();

            // A type-5042 holder of the food is flagged for a fetcher update, as on the final
            // bite.
            if (food.Object.GetHolderOfType(ResourceStrings.DecryptResourceString(5042)) != null)
            {
                food.Object.GetHolderOfType(ResourceStrings.DecryptResourceString(5042)).NeedsFetcherUpdate = true;
            }

            person.Object.UpdateHunger(food.Object);

            return true;
        }

        /// <summary>
        /// Returns false when the cup is over 98 or the bottle is placed badly; otherwise it runs
        /// the fill animation on every call.
        /// </summary>
        public static bool Pour_into_cup(ObjectView bottle, ObjectView cup)
        {
            PourSession session = new PourSession();
            session.TargetView = bottle;

            // Cup is already full
            if (cup.Object.Value(ResourceStrings.DecryptResourceString(13792)) > 98f)
            {
                return false;
            }

            // A held bottle can only pour when its holder is of type 5042.
            if (session.TargetView.Object.Held && !session.TargetView.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(5042)))
            {
                return false;
            }

            // The bottle's bottom centre (half its width, 5 up) is converted into cup coordinates.
            // A loose bottle left of the cup's origin (X below 0) can't pour.
            session.ConvertedPoint = cup.ConvertPointFromView(new CCPoint(session.TargetView.Object.Width / 2f, 5f), session.TargetView);
            if (!session.TargetView.Object.Held && session.ConvertedPoint.X < 0f)
            {
                return false;
            }

            // Flag 12152 makes the swing, the background sound and the cup link run once per pour
            // until Pour_into_cup_stop clears it.
            if (!session.TargetView.Object.Bool(ResourceStrings.DecryptResourceString(12152)))
            {
                UiView.Animate(0.2, session.SwingLeftRight);
                session.TargetView.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), true);
                cup.PlayBackgroundSound(ResourceStrings.DecryptResourceString(28732));
                // The cup is stored on the bottle so Pour_into_cup_stop can later stop its sound.
                session.TargetView.Object.TempObject(ResourceStrings.DecryptResourceString(24780), cup);
            }

            Animations.Ic_slurpee_fillFrom(cup, session.TargetView);
            return true;
        }

        public static void Pour_into_cup_stop(ObjectView bottle)
        {
            PourStopSession session = new PourStopSession();
            session.TargetView = bottle;
            // Clearing the flag lets the next Pour_into_cup swing the bottle and start the sound
            // again.
            session.TargetView.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), false);
            UiView.Animate(0.2, session.ResetRotation);

            // When no cup was linked, only the rotation is reset.
            var cup = (ObjectView)session.TargetView.Object.TempObject(ResourceStrings.DecryptResourceString(24780));
            if (cup != null)
            {
                cup.StopBackgroundSound();
            }
        }

        public static bool Pour_dogfood_to_bowl(ObjectView milk, ObjectView bowl)
        {
            // Pour, elsewhere in this class, is called with the bowl first; the sound and string
            // value 26224 change only if it succeeds.
            if (!Pour(bowl, milk))
            {
                return false;
            }

            bowl.ChangeSound(ResourceStrings.DecryptResourceString(28752));
            bowl.Object.StringValue(ResourceStrings.DecryptResourceString(26224), ResourceStrings.DecryptResourceString(26712));

            return true;
        }

        /// <summary>The bottle pouring into a cup: it swings towards the cup, to the right when it is left of the cup, else to the left.</summary>
        private sealed class PourSession
        {
            public ObjectView TargetView;
            /// <summary>
            /// ConvertedPoint must be set before SwingLeftRight runs, since its sign picks the
            /// rotation direction.
            /// </summary>
            public CCPoint ConvertedPoint;

            /// <summary>
            /// A negative X gives +90 degrees, otherwise -90, and this is animated over 0.2 by
            /// UiView.Animate.
            /// </summary>
            internal void SwingLeftRight()
            {
                if (ConvertedPoint.X < 0f)
                {
                    TargetView.SetRotationValue(90f);
                }
                else
                {
                    TargetView.SetRotationValue(-90f);
                }
            }
        }

        /// <summary>The bottle, done pouring, stands up again.</summary>
        private sealed class PourStopSession
        {
            public ObjectView TargetView;

            /// <summary>
            /// The rotation goes back to 0, undoing either swing direction.
            /// </summary>
            internal void ResetRotation()
            {
                TargetView.SetRotationValue(0f);
            }
        }
    }
}
