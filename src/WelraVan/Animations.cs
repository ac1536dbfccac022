/*
 * Animation handlers that each take an ObjectView and update its object's state, image, scale,
 * position or sound. The blanket handlers read the view's first subview as the figure, scan the
 * room for settled mattresses at specific Z values, set the figure's state from what they find,
 * and refresh the image only when that state changes. MPC_blanket and Blanket_bottom_bunk copy the
 * figure's current image into the view's master frame as a mask, and they track it through the
 * "Mask image file" string. The bubble handlers move a drifting bubble and later pop it. The
 * candle handlers flip a lit flag that Candle reads to flicker or to puff smoke.
 */
using Audio;
using CocosSharp;
using ExtensionMethods;
using Frames;
using GameObjects;
using Nodes;
using Randomness;
using System;

namespace BriroVia
{
    internal partial class Animations
    {
        /// <summary>
        /// Sets the figure's state from two mattress slots. A mattress at Z 489 alone gives "Held",
        /// one at 554 alone gives "Over", both give "Pilled", and neither gives an empty state.
        /// </summary>
        public static void Parents_blanket(ObjectView view)
        {
            if (view.GetSubviewList().Count == 0)
            {
                return;
            }
            ObjectView figure = (ObjectView)view.GetSubviewList()[0];
            if (figure == null)
            {
                return;
            }
            bool held = false;
            bool over = false;
            foreach (DHObject o in figure.Object.Room.Objects)
            {
                // A mattress counts only when it is not moving, is "Mounted" and has a Vector_y of
                // exactly 0, so one that is still falling is ignored until it settles.
                if (o.IsType("Matress") && !o.Moving && o.Position_state.IsEqualToString("Mounted") && o.Vector_y == 0)
                {
                    if (o.Z == 489)
                    {
                        held = true;
                    }
                    else if (o.Z == 554)
                    {
                        over = true;
                    }
                }
            }
            // The old state is copied before it is overwritten so the check below can detect a
            // change; UpdateImage then runs only on a real transition.
            string previous = figure.Object.State.Copy();
            // The case with both flags must be tested before the single ones, or "Pilled" could
            // never be reached.
            if (held & over)
            {
                figure.Object.State = "Pilled";
            }
            else if (held)
            {
                figure.Object.State = "Held";
            }
            else if (over)
            {
                figure.Object.State = "Over";
            }
            else
            {
                figure.Object.State = "";
            }
            if (!previous.IsEqualToString(figure.Object.State))
            {
                figure.UpdateImage();
            }
        }

        /// <summary>
        /// Either slot (Z 585 or 586) gives "Blanket". When only the 586 slot is filled, the view
        /// is squashed vertically to 0.8.
        /// </summary>
        public static void Blanket_nextdoor(ObjectView view)
        {
            if (view.GetSubviewList().Count == 0)
            {
                return;
            }
            ObjectView figure = (ObjectView)view.GetSubviewList()[0];
            if (figure == null)
            {
                return;
            }
            bool held = false;
            bool over = false;
            foreach (DHObject o in figure.Object.Room.Objects)
            {
                if (o.IsType("Matress") && !o.Moving && o.Position_state.IsEqualToString("Mounted") && o.Vector_y == 0)
                {
                    if (o.Z == 585)
                    {
                        held = true;
                    }
                    else if (o.Z == 586)
                    {
                        over = true;
                    }
                }
            }
            string previous = figure.Object.State.Copy();
            if (held || over)
            {
                figure.Object.State = "Blanket";
            }
            else
            {
                figure.Object.State = "";
            }
            // The scale is set on every call, not only when the state changes, so it goes back to
            // 1.0 as soon as the 585 slot fills or the 586 mattress leaves.
            if (over && !held)
            {
                ((CCNode)view).ScaleY = 0.8f;
            }
            else
            {
                ((CCNode)view).ScaleY = 1.0f;
            }
            if (!previous.IsEqualToString(figure.Object.State))
            {
                figure.UpdateImage();
            }
        }

        /// <summary>
        /// These three wrappers all delegate to MPC_blanket, so each named object gets the same
        /// mask behaviour.
        /// </summary>
        public static void MPC_blanket_nextdoor(ObjectView view)
        {
            MPC_blanket(view);
        }

        public static void MPC_blanket_top_bunk(ObjectView view)
        {
            MPC_blanket(view);
        }

        public static void MPC_blanket_bottom_bunk(ObjectView view)
        {
            MPC_blanket(view);
        }

        /// <summary>
        /// Uses the figure's current image as the view's mask frame. The stored "Mask image file"
        /// name acts as a cache, so the sprite and frame are rebuilt only when the figure's image
        /// file differs from it.
        /// </summary>
        public static void MPC_blanket(ObjectView view)
        {
            if (view.GetSubviewList().Count == 0)
            {
                return;
            }
            ObjectView figure = (ObjectView)view.GetSubviewList()[0];
            if (figure == null)
            {
                return;
            }
            string imageFile = view.Object.String("Mask image file");
            string curr = figure.Object.CurrentImageFile();
            if (imageFile.IsEqualToString(curr))
            {
                return;
            }
            // The name is recorded before the frame is built, so the next call with the same image
            // returns at the comparison above.
            view.Object.StringValue("Mask image file", curr);
            SpriteCache mask = SpriteCache.Create(curr);
            FrameNode frame = new FrameNode();
            // The frame starts at the origin and takes the mask sprite's content size.
            frame.SetBoundingBox(CGRect.Make(0f, 0f, mask.GetContentSize().Width, mask.GetContentSize().Height));
            frame.SetContent(mask.GetSprite());
            view.attachment.SetMasterFrame(frame);
        }

        /// <summary>
        /// Only the Z 479 slot sets "Blanket". A mattress at 480 alone stretches the view to 1.14
        /// instead. A state change refreshes both the image and the mask.
        /// </summary>
        public static void Blanket_bottom_bunk(ObjectView view)
        {
            if (view.GetSubviewList().Count == 0)
            {
                return;
            }
            ObjectView figure = (ObjectView)view.GetSubviewList()[0];
            if (figure == null)
            {
                return;
            }
            bool held = false;
            bool over = false;
            foreach (DHObject o in figure.Object.Room.Objects)
            {
                if (o.IsType("Matress") && !o.Moving && o.Position_state.IsEqualToString("Mounted") && o.Vector_y == 0)
                {
                    if (o.Z == 479)
                    {
                        held = true;
                    }
                    else if (o.Z == 480)
                    {
                        over = true;
                    }
                }
            }
            string previous = figure.Object.State.Copy();
            if (held)
            {
                figure.Object.State = "Blanket";
            }
            else
            {
                figure.Object.State = "";
            }
            if (over && !held)
            {
                ((CCNode)view).ScaleY = 1.14f;
            }
            else
            {
                ((CCNode)view).ScaleY = 1.0f;
            }
            // Returning here skips both the image refresh and the mask rebuild; the scale has
            // already been applied above either way.
            if (previous.IsEqualToString(figure.Object.State))
            {
                return;
            }
            figure.UpdateImage();
            // Storing the name keeps "Mask image file" in step with the new image, so MPC_blanket
            // would treat the mask as current.
            view.Object.StringValue("Mask image file", figure.Object.CurrentImageFile());
            SpriteCache sprite = SpriteCache.Create(figure.Object.CurrentImageFile());
            FrameNode frame = new FrameNode();
            frame.SetBoundingBox(CGRect.Make(0f, 0f, sprite.GetContentSize().Width, sprite.GetContentSize().Height));
            frame.SetContent(sprite.GetSprite());
            view.attachment.SetMasterFrame(frame);
        }

        /// <summary>
        /// Returns while the sound is already playing, so repeated calls neither restart it nor
        /// stack shakes.
        /// </summary>
        public static void Alarm(ObjectView objectView)
        {
            AlarmState alarm = new AlarmState();
            alarm.Target = objectView;
            if (objectView.SoundPlaying)
            {
                return;
            }
            objectView.PlaySound();
            // The sound still plays when the resource cache's default count is zero; only the
            // shake and Bother_dog are skipped.
            if (GameData.ResourceCache.GetDefaultCount() == 0)
            {
                return;
            }
            // The AlarmState's ShakeAndHide and OnShakeFinished are passed as the step and
            // completion callbacks of a scheduled Shake animation.
            UiView.Schedule(0.1, 0, AnimationOptions.EaseType.Shake, alarm.ShakeAndHide, alarm.OnShakeFinished);
            Bother_dog(objectView);
        }

        /// <summary>
        /// Until the bubble is popped ("Animate sprite" false), its x scale follows "Move speed".
        /// It pops once "Expire" has passed or its centre leaves 0..1024 horizontally, or, with a
        /// Height/8 offset, goes above 768.
        /// </summary>
        public static void Blowbubble(ObjectView objectView)
        {
            DHObject d1 = objectView.Object;
            if (!d1.Bool("Animate sprite"))
            {
                objectView.SetScaleXValue(d1.Value("Move speed"));
                if ((DateTime)d1.ObjectValue("Expire").Unwrap() < DateTime.UtcNow)
                {
                    Bubblepop(objectView);
                }
                if (d1.Center.X + d1.Width / 2 > 1024)
                {
                    Bubblepop(objectView);
                }
                if (d1.Center.X < d1.Width / 2)
                {
                    Bubblepop(objectView);
                }
                if (d1.Center.Y + d1.Height / 8 > 768)
                {
                    Bubblepop(objectView);
                }
                if (d1.Center.Y + d1.Height / 8 < 0)
                {
                    Bubblepop(objectView);
                }
                if (d1.Center.Y + d1.Height / 8 < 0)
                {
                    Bubblepop(objectView);
                }
            }
            // Velocity is damped by 5% and then gets a random nudge. With a non-negative random
            // value r, x gains r%100/200 - 0.2, a range of -0.2..0.295. For example, Vector_x 1.0
            // with r=40 gives 0.95 + 0.2 - 0.2 = 0.95.
            d1.Vector_x *= 0.95f;
            d1.Vector_x += AppUtilities.NextRandomNumber() % 100 / 200f - 0.2f;
            d1.Vector_y *= 0.95f;
            // The y offset is 0.02 larger than the x offset, giving -0.22..0.275 and a slight
            // downward bias.
            d1.Vector_y += AppUtilities.NextRandomNumber() % 100 / 200f - 0.22f;
            d1.Center = new CCPoint(d1.Center.X + d1.Vector_x, d1.Center.Y + d1.Vector_y);
            // The layer is Z scaled by 200 and truncated; Z 1.5 gives layer 300.
            objectView.attachment.SetLayer((int)(d1.Z * 200));
            // Movement continues after the pop flag is set, so a popping bubble keeps drifting.
            objectView.ApplyPosition(d1.Center);
        }

        public static void Bubblepop(ObjectView objectView)
        {
            BubbleState bubble = new BubbleState();
            bubble.Target = objectView;
            // Setting "Animate sprite" stops Blowbubble's scale and bounds checks for this bubble.
            objectView.Object.BoolValue("Animate sprite", true);
            UiView.Schedule(0.05, 0, AnimationOptions.EaseType.EaseOut, bubble.ScaleAndDestroy, bubble.DestroyTarget);
            AudioPlayer sound = objectView.RoomView.GetSound("Bubble_sprite", true);
            // An expired bubble plays at volume 0.3 with a Position of 0.5 + r%50/50, which is
            // 0.5..1.48 for non-negative r. Otherwise the sound plays at volume 1 with Position 1.
            if ((DateTime)objectView.Object.ObjectValue("Expire").Unwrap() < DateTime.UtcNow)
            {
                sound.Volume = 0.3f;
                sound.Position = 0.5f + AppUtilities.NextRandomNumber() % 50 / 50f;
            }
            else
            {
                sound.Volume = 1f;
                sound.Position = 1f;
            }
        }

        /// <summary>
        /// Does nothing while the resource cache's default count is zero. It compares the stored
        /// "Is held" with the current "Candle" flag to catch the moment the candle goes out.
        /// </summary>
        public static void Candle(ObjectView candle)
        {
            if (GameData.ResourceCache.GetDefaultCount() == 0)
            {
                return;
            }
            bool prev = candle.Object.Bool("Is held");
            bool held = candle.Object.Bool("Candle");
            if (held != prev)
            {
                candle.Object.BoolValue("Is held", held);
            }
            if (prev && !held)
            {
                candle.Object.State = "";
                candle.UpdateImage();
                // Each call creates a separate puff, and the returned puff's vertical speed is
                // halved.
                CreateSmokePuff(candle).Vector_y /= 2;
                CreateSmokePuff(candle).Vector_y /= 2;
            }
            if (!held)
            {
                return;
            }
            // While lit, Heat runs each call and "Burn" counts down. Once Burn is below 1, a new
            // random state is chosen and Burn resets to 5. From 5 it takes five decrements to
            // reach 0, so the image changes every sixth call.
            Heat(candle);
            if (candle.Object.Value("Burn") < 1)
            {
                int state = (int)candle.Object.Value("Candle state number");
                // % 4 + 1 gives 1..4 for a non-negative random value. The loop retries until the
                // new state differs from the current one, so the image always visibly changes.
                int newState = AppUtilities.NextRandomNumber() % 4 + 1;
                while (newState == state)
                {
                    newState = AppUtilities.NextRandomNumber() % 4 + 1;
                }
                candle.Object.ValueValue("Candle state number", newState);
                candle.Object.ValueValue("Burn", 5);
                candle.Object.State = newState.ToString();
                candle.UpdateImage();
            }
            else
            {
                candle.Object.ValueValue("Burn", candle.Object.Value("Burn") - 1);
            }
        }

        /// <summary>
        /// Flips "Candle" and, when the object is held, copies the new value onto the holder so
        /// both flags match.
        /// </summary>
        public static void Candle_toggle(ObjectView flag)
        {
            flag.Object.BoolValue("Candle", !flag.Object.Bool("Candle"));
            if (flag.Object.Held)
            {
                flag.Object.Held_by.BoolValue("Candle", flag.Object.Bool("Candle"));
            }
        }
    }
}
