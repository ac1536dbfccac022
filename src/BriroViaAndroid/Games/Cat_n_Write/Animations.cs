/*
 * Advances one object's behaviour by one step on each call to Dog, using string keys fetched with
 * ResourceStrings.DecryptResourceString and its counters, flags, strings and timestamps stored on
 * dog.Object. The step first handles an early-return pose loop driven by the value under key
 * 14760. It then runs a small scheduler: an empty action string (key 26278) gets an action and a
 * due time (key 26370), and once that time passes the action is turned into a Position_state. It
 * then drives the walk states toward the targets under keys 26758 and 26774, picks facing and an
 * occasional sound, and applies Gravity. Most timing comes from the fractional part of the current
 * UTC second and from AppUtilities.NextRandomNumber.
 */
using CocosSharp;
using GameData;
using ExtensionMethods;
using Localization;
using Randomness;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BriroVia
{
    partial class Animations
    {


        /// <summary>
        /// Mutates dog.Object in place and calls UpdateImage before most exits; the early return at
        /// 101 exits without any image update or gravity.
        /// </summary>
        public static void Dog(ObjectView dog)
        {
            var r = ResourceCache.Shared();

            // Keeps only the fractional second (0 to under 1), so (int)(time * n) % 2 flips n
            // times per second; for example time 0.3 gives (int)3.6 = 3, which is odd.
            double time = DateTime.UtcNow.Ticks / (double)TimeSpan.TicksPerSecond;
            time = time - Math.Floor(time);
            // Center is captured before anything moves so the restore step near the end can put
            // the object back exactly here.
            var p = dog.Object.Center;

            // The room-level flag is read once per call and reused at 278 to suppress the action
            // under key 13778.
            var console = dog.Object.Room.Properties().Get(ResourceStrings.DecryptResourceString(5512)).BoolValue();
            if (console)
            {
                // While the room flag is set, this counter is pinned to 100 each call, so
                // tmp_time_cat_sat reads 100 below and the faster (≥50) timing branches apply.
                dog.Object.ValueValue(ResourceStrings.DecryptResourceString(26420), 100);
            }

            // The counter counts down by one per call and stops at zero; the pre-decrement value
            // is what later comparisons against 50 use.
            var tmp_time_cat_sat = (int)dog.Object.Value(ResourceStrings.DecryptResourceString(26420));
            if (tmp_time_cat_sat > 0)
            {
                dog.Object.ValueValue(ResourceStrings.DecryptResourceString(26420), tmp_time_cat_sat - 1);
            }



            // The value under key 14760 gates the early branch below; it is compared with 86 and
            // 11 as a double.
            var food = dog.Object.Value(ResourceStrings.DecryptResourceString(14760));
            if (dog.Object.Held)
            {
                // NOTHING
            }
            else if (!dog.Object.Moving && food < 86 & food > 11)
            {
                var tmp_sleep_count = dog.Object.Value(ResourceStrings.DecryptResourceString(26438));
                // Alternates the two poses every twelfth of a second.
                if ((int)(time * 12) % 2 > 0)
                {
                    dog.Object.Position_state = ResourceStrings.DecryptResourceString(26450);
                }
                else
                {
                    dog.Object.Position_state = ResourceStrings.DecryptResourceString(26466);
                }
                dog.UpdateImage();
                dog.Object.ValueValue(ResourceStrings.DecryptResourceString(14760), food - 0.5);
                dog.Object.BoolValue(ResourceStrings.DecryptResourceString(26484), true);


                // The count under key 26438 is read before this branch and only lowered while
                // above 5, so it never goes below 5 here.
                if (tmp_sleep_count > 5)
                {
                    dog.Object.ValueValue(ResourceStrings.DecryptResourceString(26438), tmp_sleep_count - 1);
                }


                // Gravity still runs on this early path, but nothing after this point does.
                Gravity(dog);
                return;
            }



            // Seeds the idle timestamp on first use so the DateTime cast at 209 always has a value
            // to read.
            if (dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26336)).Unwrap() == null)
            {
                dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26336), new Timestamps.TimeStamp(DateTime.UtcNow));
            }

            if (dog.Object.Bool(ResourceStrings.DecryptResourceString(26484)))
            {
                dog.Object.BoolValue(ResourceStrings.DecryptResourceString(26484), false);
                dog.Object.Position_state = "";
            }
            // Read before the decrement; the pre-decrement value raises the sound chance at 535.
            var count_play_awake = (int)dog.Object.Value(ResourceStrings.DecryptResourceString(26400));
            if (count_play_awake > 0)
            {
                dog.Object.ValueValue(ResourceStrings.DecryptResourceString(26400), count_play_awake - 1);
            }

            // The state set at 528 lasts only until the start of the next call, where it is
            // cleared here.
            if (dog.Object.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(26504)))
            {
                dog.Object.Position_state = "";
            }

            // States containing the fragment under key 26514 are held for 0.3 s after the sound
            // timestamp written at 560; during that window the call returns at once.
            if (!dog.Object.Position_state.Contains(ResourceStrings.DecryptResourceString(26514)))
            {

            }
            else
            {
                if (DateTime.UtcNow.Subtract((DateTime)(dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26526)).Unwrap())).TotalSeconds < 0.3)
                {
                    return;
                }
            }

            if (!dog.Object.Moving)
            {
                if (dog.Object.Position_state.Contains(ResourceStrings.DecryptResourceString(5942)))
                {
                    dog.Object.Position_state = "";
                }
            }



            if (dog.Object.Held)
            {
                // Being held by an object of either listed type leaves the state alone; any other
                // holder forces the 26318 state unless it already contains it.
                if (!dog.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(5042)))
                    if (!dog.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(26546)))
                        if (!dog.Object.Position_state.Contains(ResourceStrings.DecryptResourceString(26318)))
                        {
                            dog.Object.Position_state = ResourceStrings.DecryptResourceString(26318);
                        }
            }


            // Any state containing 26318 is replaced by 13414 when it also contains 13322,
            // otherwise by 13362, so the raw 26318 state never survives to the rest of the call.
            if (dog.Object.Position_state.Contains(ResourceStrings.DecryptResourceString(26318)))
            {
                if (!dog.Object.Position_state.Contains(ResourceStrings.DecryptResourceString(13322)))
                {
                    dog.Object.Position_state = ResourceStrings.DecryptResourceString(13362);
                }
                else
                {
                    dog.Object.Position_state = ResourceStrings.DecryptResourceString(13414);
                }
            }

            if (!dog.Object.Held)
            {
                dog.attachment.SetLayer(dog.attachment.GetLayer() - 100);
            }

            // While moving, the idle timestamp is refreshed and both action strings are cleared,
            // so no scheduled action can fire until the object has been still for more than 2 s.
            if (dog.Object.Moving)
            {
                dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26336), new Timestamps.TimeStamp(DateTime.UtcNow));
                dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), "");
                dog.Object.StringValue(ResourceStrings.DecryptResourceString(26300), "");
                if (dog.GetPositionValue().Y < 560)
                {
                    if (dog.Object.Position_state.Contains(ResourceStrings.DecryptResourceString(26358)))
                    {
                        dog.Object.Position_state = ResourceStrings.DecryptResourceString(5942);
                    }
                }
                else
                {
                    if (dog.Object.Position_state.Contains(ResourceStrings.DecryptResourceString(26358))
                        || dog.Object.Position_state.Contains(ResourceStrings.DecryptResourceString(5942)))
                    {
                        dog.Object.Position_state = ((int)(dog.GetPositionValue().X / 80) % 2) == 0 ? ResourceStrings.DecryptResourceString(26568) : ResourceStrings.DecryptResourceString(26358);
                    }
                }

                // Facing under key 26582 only changes when horizontal speed exceeds 4 in either
                // direction; speeds from -4 to 4 keep the previous facing.
                if (dog.Object.Vector_x < -4)
                {
                    dog.Object.BoolValue(ResourceStrings.DecryptResourceString(26582), true);
                }
                else if (dog.Object.Vector_x > 4)
                {
                    dog.Object.BoolValue(ResourceStrings.DecryptResourceString(26582), false);
                }

                if (dog.Object.Bool(ResourceStrings.DecryptResourceString(26582)))
                {
                    dog.Object.State = ResourceStrings.DecryptResourceString(26602);
                }
                else
                {
                    dog.Object.State = ResourceStrings.DecryptResourceString(26616);
                }
                dog.UpdateImage();
                return;
            }
            else if ((dog.Object.String(ResourceStrings.DecryptResourceString(26300)) ?? string.Empty).IsEqualToString(ResourceStrings.DecryptResourceString(26632)))
            {
                if (DateTime.UtcNow.Subtract((DateTime)(dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26652)).Unwrap())).TotalSeconds > 5)
                {
                    dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), "");
                    dog.Object.StringValue(ResourceStrings.DecryptResourceString(26300), "");
                    dog.Object.Position_state = "";
                }
            }

            // The scheduling block runs only when the action under key 26278 is null or empty;
            // otherwise the due-time branch at 262 runs instead.
            if (!(dog.Object.String(ResourceStrings.DecryptResourceString(26278))?.Length > 0))
            {
                // Held by a 26678-type object while in state 13414, the action 13778 is scheduled
                // for 3 to 7 s ahead (assuming a non-negative random number).
                if ((dog.Object.Held) && (dog.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(26678))) && (dog.Object.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(13414))))
                {
                    dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26370), new Timestamps.TimeStamp(DateTime.UtcNow.AddSeconds(3 + AppUtilities.NextRandomNumber() % 5)));
                    dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), ResourceStrings.DecryptResourceString(13778));
                    dog.Object.StringValue(ResourceStrings.DecryptResourceString(26300), ResourceStrings.DecryptResourceString(13778));
                }

                if (dog.Object.Held)
                {

                }
                else if (dog.Object.Vector_squared == 0f && dog.Object.Position_state.IsEqualToString(""))
                {
                    if (DateTime.UtcNow.Subtract((DateTime)(dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26336)).Unwrap())).TotalSeconds > 2)
                    {
                        // When muted, random % 10 above 5 (6 to 9, four values in ten) picks
                        // 26702, otherwise 26358; when not muted only 8 and 9 pick 26702,
                        // otherwise 13778.
                        if (ResourceCache.GetIsMuted())
                        {
                            if (AppUtilities.NextRandomNumber() % 10 > 5)
                            {
                                dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), ResourceStrings.DecryptResourceString(26702));
                            }
                            else
                            {
                                dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), ResourceStrings.DecryptResourceString(26358));
                            }
                        }
                        else if (AppUtilities.NextRandomNumber() % 10 > 7)
                        {
                            dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), ResourceStrings.DecryptResourceString(26702));
                        }
                        else
                        {
                            dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), ResourceStrings.DecryptResourceString(13778));
                        }
                        if (dog.Object.String(ResourceStrings.DecryptResourceString(26300)).IsEqualToString(ResourceStrings.DecryptResourceString(26632)))
                        {
                            dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26370), new Timestamps.TimeStamp(DateTime.UtcNow));
                        }
                        else if (tmp_time_cat_sat < 50)
                        {
                            // % and / group left to right, so (r % 90) / 30 gives 0 to 2 and the
                            // delay is 2 to 4 s; with tmp_time_cat_sat at 50 or more the delay is
                            // a fixed 0.4 s.
                            dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26370), new Timestamps.TimeStamp(DateTime.UtcNow.AddSeconds(2 + AppUtilities.NextRandomNumber() % 90 / 30)));
                        }
                        else
                        {
                            dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26370), new Timestamps.TimeStamp(DateTime.UtcNow.AddSeconds(.4)));
                        }
                    }
                }
                if (dog.Object.Held)
                {

                }
                else if (((dog.Object.Vector_squared) == 0) && ((dog.Object.Position_state).IsEqualToString(ResourceStrings.DecryptResourceString(13414))))
                {
                    dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), ResourceStrings.DecryptResourceString(26358));
                    dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26370), tmp_time_cat_sat <= 50
                        ? new Timestamps.TimeStamp(DateTime.UtcNow.AddSeconds(3 + AppUtilities.NextRandomNumber() % 5))
                        : new Timestamps.TimeStamp(DateTime.UtcNow.AddSeconds(1)));
                }

                // The secondary string under key 26300 is filled from the action only when empty,
                // and its timestamp under 26652 marks when that happened.
                if ((dog.Object.String(ResourceStrings.DecryptResourceString(26300))).IsEqualToString(""))
                {
                    dog.Object.StringValue(ResourceStrings.DecryptResourceString(26300), dog.Object.String(ResourceStrings.DecryptResourceString(26278)));
                    dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26652), new Timestamps.TimeStamp(DateTime.UtcNow));
                }
            }
            else if ((dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26370)).Unwrap() as DateTime?) < DateTime.UtcNow)
            {
                if (dog.Object.String(ResourceStrings.DecryptResourceString(26278)).IsEqualToString(ResourceStrings.DecryptResourceString(26702)))
                {
                    dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), "");
                    dog.Object.Position_state = ResourceStrings.DecryptResourceString(13414);
                }


                if ((dog.Object.String(ResourceStrings.DecryptResourceString(26278))).IsEqualToString(ResourceStrings.DecryptResourceString(13778)))
                {
                    // When held, the state is applied once and the action cleared; when muted or
                    // the room flag is set it is dropped; otherwise the action stays and is
                    // rescheduled 3 to 7 s later, so it repeats.
                    if (dog.Object.Held)
                    {
                        dog.Object.Position_state = ResourceStrings.DecryptResourceString(13778);
                        dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), "");
                    }
                    else if ((ResourceCache.GetIsMuted()) || console)
                    {
                        dog.Object.Position_state = "";
                        dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), "");
                    }
                    else
                    {
                        dog.Object.Position_state = ResourceStrings.DecryptResourceString(13778);
                        dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26370), new Timestamps.TimeStamp(DateTime.UtcNow.AddSeconds(3 + AppUtilities.NextRandomNumber() % 5)));
                    }
                }

                // A due 26358 action is consumed here only when not held; when held it stays
                // pending.
                if ((!dog.Object.Held) && ((dog.Object.String(ResourceStrings.DecryptResourceString(26278))).IsEqualToString(ResourceStrings.DecryptResourceString(26358))))
                {
                    dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), "");
                    dog.Object.Position_state = ResourceStrings.DecryptResourceString(26358);


                    dog.Object.Position_state = ((dog.Object.String(ResourceStrings.DecryptResourceString(26300)).IsEqualToString(ResourceStrings.DecryptResourceString(23170)))) ? ResourceStrings.DecryptResourceString(23170) : ResourceStrings.DecryptResourceString(26358);

                    // A null result means the random wander branch at 352 runs instead.
                    ObjectView food1 = FindFoodFor(ResourceStrings.DecryptResourceString(26712), dog);
                    if (!(food1 is null))
                    {

                        var food_1 = food1.Object;
                        // The found object's position is converted into its room view's
                        // coordinates so it can be compared with dog.Object.Center.
                        var food_2 = food1.GetSuperview().ConvertPointBetweenViews(food1.GetPositionValue(), food1.RoomView);
                        // The reference point sits 20 units inside the facing edge; for Center.X
                        // 300 and Width 100 it is 270 when the 26582 flag is set and 330 when it
                        // is not.
                        var cat_x_food = dog.Object.Center.X
                            + (dog.Object.Bool(ResourceStrings.DecryptResourceString(26582)) ? -dog.Object.Width / 2 + 20
                            : dog.Object.Width / 2 - 20);

                        // Close enough means within half the other object's width horizontally and
                        // less than 7 apart in Z.
                        if ((Math.Abs(cat_x_food - food_2.X) < food_1.Width / 2) && ((Math.Abs(dog.Object.Z - food_1.Z) < 7)))
                        {
                            AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(26730));
                            // The call returns whether or not Eat succeeds; on success the 26450
                            // pose and its timestamp feed the 2 s pose loop at 387.
                            if (Interactions.Eat(dog, dog.RoomView.ViewFor(food_1)))
                            {
                                dog.Object.Position_state = ResourceStrings.DecryptResourceString(26450);
                                dog.UpdateImage();
                                dog.Object.StringValue(ResourceStrings.DecryptResourceString(26300), ResourceStrings.DecryptResourceString(26450));
                                dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26652), new Timestamps.TimeStamp(DateTime.UtcNow));
                            }
                            return;
                        }

                        var target_x2 = food_2.X;
                        // When the reference point is already within 20 units but not close enough
                        // in Z, the target is moved 20 to 49 units further in the facing
                        // direction.
                        if ((Math.Abs(cat_x_food - food_2.X) < 20))
                        {
                            target_x2 = (dog.Object.Bool(ResourceStrings.DecryptResourceString(26582))) ? (cat_x_food - 20 - (AppUtilities.NextRandomNumber() % 30)) : (cat_x_food + 20 + (AppUtilities.NextRandomNumber() % 30));

                        }
                        else
                        {
                            if (target_x2 > dog.Object.Center.X)
                            {
                                // Otherwise the target stops short by Width / 2 - 30, 20 units for
                                // Width 100, and facing is turned toward it.
                                target_x2 = target_x2 - (dog.Object.Width / 2 - 30);
                            }
                            else
                            {
                                target_x2 = target_x2 + (dog.Object.Width / 2 - 30);
                            }
                            dog.Object.BoolValue(ResourceStrings.DecryptResourceString(26582), target_x2 < dog.Object.Center.X);
                        }
                        dog.Object.ValueValue(ResourceStrings.DecryptResourceString(26758), target_x2);
                        // The value under key 26774 is compared against Center.Y at 436 and 441,
                        // so this is the vertical target, based on the other object's Z.
                        dog.Object.ValueValue(ResourceStrings.DecryptResourceString(26774), food_1.Z - dog.Object.Height / 2 - 5);


                        // The 26632 marker and its timestamp are set only on the first approach
                        // step, so the 5 s timeout at 184 counts from when the approach started.
                        if (!dog.Object.String(ResourceStrings.DecryptResourceString(26300)).IsEqualToString(ResourceStrings.DecryptResourceString(26632)))
                        {
                            dog.Object.StringValue(ResourceStrings.DecryptResourceString(26300), (ResourceStrings.DecryptResourceString(26632)));
                            dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26652), new Timestamps.TimeStamp(DateTime.UtcNow));
                        }

                    }
                    else
                    {
                        // With no target the walk speed string depends on tmp_time_cat_sat: below
                        // 50 it is 26358, otherwise 23170.
                        if (tmp_time_cat_sat < 50)
                        {
                            dog.Object.StringValue(ResourceStrings.DecryptResourceString(26300), ResourceStrings.DecryptResourceString(26358));
                        }
                        else
                        {
                            dog.Object.StringValue(ResourceStrings.DecryptResourceString(26300), ResourceStrings.DecryptResourceString(23170));
                        }
                        dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26652), new Timestamps.TimeStamp(DateTime.UtcNow));


                        // Forty values of 100 flip the facing before choosing a direction.
                        if (AppUtilities.NextRandomNumber() % 100 < 40)
                        {
                            dog.Object.BoolValue(ResourceStrings.DecryptResourceString(26582), !dog.Object.Bool(ResourceStrings.DecryptResourceString(26582)));
                        }

                        // The wander distance is 50 to 249 units, and the target is kept at least
                        // 100 units inside each side of the room.
                        float distnce = AppUtilities.NextRandomNumber() % 200 + 50;
                        dog.Object.ValueValue(ResourceStrings.DecryptResourceString(26758), dog.Object.Center.Y);
                        // Below 50 the vertical target is 0, which disables the vertical drift at
                        // 441 and 493; otherwise it is -5 to 4, and only positive values take
                        // effect.
                        dog.Object.ValueValue(ResourceStrings.DecryptResourceString(26774), (tmp_time_cat_sat < 50 ? 0 : AppUtilities.NextRandomNumber() % 10 - 5));

                        if (!(dog.Object.Bool(ResourceStrings.DecryptResourceString(26582))))
                        {
                            var target_x = dog.Object.Center.X + distnce;
                            target_x = Math.Min(dog.Object.Room.GetWidth() - 100, target_x);
                            dog.Object.ValueValue(ResourceStrings.DecryptResourceString(26758), target_x);
                        }
                        else
                        {
                            var target_x = dog.Object.Center.X - distnce;
                            target_x = Math.Max(100, target_x);
                            dog.Object.ValueValue(ResourceStrings.DecryptResourceString(26758), target_x);
                        }
                    }
                }
            }
            // These two poses alternate three times per second and end 2 s after the timestamp
            // under key 26652, which also clears the secondary string.
            if (dog.Object.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(26450))
                || dog.Object.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(26466)))
            {
                if ((int)(time * 3) % 2 > 0)
                {
                    dog.Object.Position_state = ResourceStrings.DecryptResourceString(26450);
                }
                else
                {
                    dog.Object.Position_state = ResourceStrings.DecryptResourceString(26466);
                }

                if (DateTime.UtcNow.Subtract((DateTime)(dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26652)).Unwrap())).TotalSeconds > 2)
                {
                    dog.Object.Position_state = "";
                    dog.Object.StringValue(ResourceStrings.DecryptResourceString(26300), "");
                }
            }

            // Walking at speed 2 alternates poses every 25 units of X; passing the target in the
            // facing direction clears the state and stops horizontal motion.
            if (dog.Object.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(26358))
                || dog.Object.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(26568)))
            {
                if ((int)(dog.GetPositionValue().X / 25) % 2 == 0)
                {
                    dog.Object.Position_state = ResourceStrings.DecryptResourceString(26358);
                }
                else
                {
                    dog.Object.Position_state = ResourceStrings.DecryptResourceString(26568);
                }
                var targetX = dog.Object.Value(ResourceStrings.DecryptResourceString(26758));
                if (dog.Object.Bool(ResourceStrings.DecryptResourceString(26582)))
                {
                    dog.Object.Vector_x = -2;
                    if (dog.Object.Center.X < targetX)
                    {
                        dog.Object.Position_state = "";
                        dog.Object.Vector_x = 0;
                    }
                }
                else
                {
                    dog.Object.Vector_x = 2;
                    if (dog.Object.Center.X > targetX)
                    {
                        dog.Object.Position_state = "";
                        dog.Object.Vector_x = 0;
                    }
                }
                // When the walk ends short of the vertical target by more than 2 units, a new
                // 26358 action is set, which fires at the next due time.
                if ((dog.Object.Position_state).IsEqualToString("") && dog.Object.Value(ResourceStrings.DecryptResourceString(26774)) > 0 && Math.Abs(dog.Object.Center.Y - dog.Object.Value(ResourceStrings.DecryptResourceString(26774))) > 2)
                {
                    dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), ResourceStrings.DecryptResourceString(26358));
                }

                // With the flag under key 13484 set, Y moves 1 unit per call toward the vertical
                // target, so closing a 30-unit gap takes 30 calls.
                if (dog.Object.Bool(ResourceStrings.DecryptResourceString(13484)) && dog.Object.Value(ResourceStrings.DecryptResourceString(26774)) > 0)
                {
                    if (dog.Object.Value(ResourceStrings.DecryptResourceString(26774)) < dog.Object.Center.Y)
                    {
                        dog.Object.Center = new CCPoint(dog.Object.Center.X, dog.Object.Center.Y - 1);
                    }
                    else
                    {
                        dog.Object.Center = new CCPoint(dog.Object.Center.X, dog.Object.Center.Y + 1);
                    }
                }


            }

            if (dog.Object.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(23170))
                || dog.Object.Position_state.IsEqualToString(ResourceStrings.DecryptResourceString(26792)))
            {
                if ((int)(dog.GetPositionValue().X / 35) % 2 == 0)
                {
                    dog.Object.Position_state = ResourceStrings.DecryptResourceString(23170);
                }
                else
                {
                    dog.Object.Position_state = ResourceStrings.DecryptResourceString(26792);
                }
                var targetX = dog.Object.Value(ResourceStrings.DecryptResourceString(26758));

                if (dog.Object.Bool(ResourceStrings.DecryptResourceString(26582)))
                {
                    dog.Object.Vector_x = -5;
                    if (dog.Object.Center.X < targetX)
                    {
                        dog.Object.Position_state = "";
                        dog.Object.Vector_x = 0;
                    }
                }
                else
                {
                    dog.Object.Vector_x = 5;
                    if (dog.Object.Center.X > targetX)
                    {
                        dog.Object.Position_state = "";
                        dog.Object.Vector_x = 0;
                    }
                }
                if ((dog.Object.Position_state).IsEqualToString(""))
                    if (dog.Object.Value(ResourceStrings.DecryptResourceString(26774)) > 0 && Math.Abs(dog.Object.Center.Y - dog.Object.Value(ResourceStrings.DecryptResourceString(26774))) > 2)
                    {
                        dog.Object.StringValue(ResourceStrings.DecryptResourceString(26278), ResourceStrings.DecryptResourceString(26358));
                    }

                if (dog.Object.Bool(ResourceStrings.DecryptResourceString(13484)) && dog.Object.Value(ResourceStrings.DecryptResourceString(26774)) > 0)
                {
                    if (dog.Object.Value(ResourceStrings.DecryptResourceString(26774)) < dog.Object.Center.Y)
                    {
                        dog.Object.Center = new CCPoint(dog.Object.Center.X, dog.Object.Center.Y - 1);
                    }
                    else
                    {
                        dog.Object.Center = new CCPoint(dog.Object.Center.X, dog.Object.Center.Y + 1);
                    }
                }
            }



            if (dog.Object.Vector_x < -4)
            {
                dog.Object.BoolValue(ResourceStrings.DecryptResourceString(26582), true);
            }
            else if (dog.Object.Vector_x > 4)
            {
                dog.Object.BoolValue(ResourceStrings.DecryptResourceString(26582), false);
            }

            if (dog.Object.Bool(ResourceStrings.DecryptResourceString(26582)))
            {
                dog.Object.State = (ResourceStrings.DecryptResourceString(26602));
            }
            else
            {
                dog.Object.State = (ResourceStrings.DecryptResourceString(26616));
            }

            // In alternate sixths of a second an idle state becomes 26504 for this call only.
            if ((dog.Object.Position_state).IsEqualToString("") && (int)(time * 6) % 2 > 0)
            {
                dog.Object.Position_state = (ResourceStrings.DecryptResourceString(26504));
            }





            // The sound triggers when random % 1000 exceeds 990 - 2 × count_play_awake: nine
            // values in a thousand at count 0, twenty-nine at count 10.
            var change_sound = !dog.SoundPlaying && AppUtilities.NextRandomNumber() % 1000 > 990 - count_play_awake * 2;
            var change_sound2 = change_sound;
            // Poses 13414 and 13362 get an alternate variant in odd quarter-seconds, with a
            // different variant when a sound is about to play.
            if ((!dog.Object.Moving) && ((dog.Object.Position_state).IsEqualToString(ResourceStrings.DecryptResourceString(13414))))
                if ((int)(time * 4) % 2 > 0)
                {
                    dog.Object.Position_state = (change_sound2) ? (ResourceStrings.DecryptResourceString(26834)) : (ResourceStrings.DecryptResourceString(26804));
                }


            if ((!dog.Object.Moving) && ((dog.Object.Position_state).IsEqualToString(ResourceStrings.DecryptResourceString(13362))))
                if ((int)(time * 4) % 2 > 0)
                {
                    dog.Object.Position_state = (change_sound2) ? (ResourceStrings.DecryptResourceString(26902)) : (ResourceStrings.DecryptResourceString(26870));
                }





            if (change_sound2)
            {
                if (dog.Object.Position_state.Contains(ResourceStrings.DecryptResourceString(26514)))
                {
                    dog.ChangeSound(ResourceStrings.DecryptResourceString(26514) + (AppUtilities.NextRandomNumber() % 3 + 1));
                    dog.PlaySound();
                    dog.Object.ObjectValue(ResourceStrings.DecryptResourceString(26526), (new Timestamps.TimeStamp(DateTime.UtcNow)));
                }
            }


            // Z, X scale and surface are saved before Gravity so they can be restored if Gravity
            // moves the object off a surface whose 26940 flag is set.
            var reset_vectors = false;
            var dog_z_s = dog.Object.Z;
            var dog_ar = dog.GetScaleXValue();
            var surface = dog.Object.OnSurface;
            if (!(dog.Object.OnSurface is null) && (dog.Object.OnSurface.Bool(ResourceStrings.DecryptResourceString(26940))))
            {
                reset_vectors = true;
            }

            // simulate gravity
            Gravity(dog);

            // Restoring only when the surface no longer carries the flag puts the object back at
            // its position from the start of the call, with zero velocity and the 13484 flag set.
            if (reset_vectors)
            {
                if (!(dog.Object.OnSurface is null) && (dog.Object.OnSurface.Bool(ResourceStrings.DecryptResourceString(26940))))
                {

                }
                else
                {
                    // return dog to original z value
                    dog.Object.Z = dog_z_s;
                    dog.Object.Center = p;
                    dog.ApplyPosition(dog.Object.Center);
                    dog.attachment.SetLayer(((int)dog_z_s) * 200);
                    dog.Object.Position_state = "";
                    dog.Object.Vector_x = 0f;
                    dog.Object.Vector_y = 0f;
                    dog.Object.OnSurface = surface;
                    dog.Object.BoolValue(ResourceStrings.DecryptResourceString(13484), true);
                    dog.SetScaleXValue(dog_ar);
                }

            }
            // A positive value under key 26960 sets Z and layer (Z × 200) only while the state
            // contains 13778.
            var new_z = (int)dog.Object.Value(ResourceStrings.DecryptResourceString(26960));
            if (new_z > 0)
            {
                if (dog.Object.Position_state.Contains(ResourceStrings.DecryptResourceString(13778)))
                {
                    dog.attachment.SetLayer(new_z * 200);
                    dog.Object.Z = new_z;
                }
            }

            // The final UpdateImage applies whatever state and facing this call settled on.
            dog.UpdateImage();
        }
    }
}
