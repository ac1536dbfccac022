/*
 * Animation and setup handlers for room objects, each taking an ObjectView and reading or writing
 * values on its Object model. Several handlers keep their state on that model between calls, such
 * as the spray gesture step with its timestamp or a footprint's creation time, so each call
 * continues from the last. Create_footprints adds a trail of footprint objects to the room, and
 * Init_footprint sets each one's opacity and mirroring and removes it once it is old. Spraycleaner
 * counts side-to-side shakes before spawning a smoke puff, and Spraypuff grows, fades and drifts a
 * smoke view on each call.
 */
using System;
using System.IO;

using CocosSharp;
using GameData;
using Dictionaries;
using Frames;
using GameItems;
using GameObjects;
using Localization;
using Nodes;
using Randomness;
using Sprites2;

namespace BriroVia
{
	internal partial class Animations
	{
        /// <summary>
        /// Shows the arrow only when the referenced direction object is not up and its state is
        /// "left"; every other case hides it.
        /// </summary>
        public static void Lift_signal_up(ObjectView arrow)
        {
            var direction = ResourceCache.GetCachedObject(arrow.Object.String("direction"));
			if (direction.Bool("is_up"))
			{
				arrow.SetHidden(true);
				return;
			}
			else if (ExtensionMethods.MyExtensions.IsEqualToString(direction.String("state"), "left"))
			{
				var now = DateTime.UtcNow;
				// Millisecond runs 0–999 within each second, so the arrow shows for 0–400 and
				// hides for 401–999, blinking once a second.
				if (now.Millisecond > 400)
				{
                    arrow.SetHidden(true);
					return;
				}
				arrow.SetHidden(false);
				return;
			}

			arrow.SetHidden(true);
        }

        public static void Init_closet(ObjectView closet)
        {
            closet.SetCascade(true);
        }

		public static void Init_footprint(ObjectView footprint)
		{
			footprint.SetOpacityValue(footprint.Object.Value(ResourceStrings.DecryptResourceString(21702)));

			if (footprint.Object.Bool("is_right_foot"))
			{
				// A negative X scale mirrors the sprite, so the same footprint image serves as the
				// right foot.
				footprint.ScaleX = -1;
			}

			var date = footprint.Object.ObjectValue("time").ToObject() as DateTime?;
			var now = DateTime.UtcNow;
            var ago = now.Subtract(date.Value);
			// Footprints older than 300 seconds are destroyed when initialised.
			if (ago.TotalSeconds > 300)
			{
				footprint.Destroy();
			}
		}

		public static void Create_footprints(ObjectView view)
		{
			// For a non-negative random number, only remainders 0 through 10 continue, so roughly
			// 11 calls in 100 go on to spawn.
			if (AppUtilities.NextRandomNumber() % 100 > 10)
			{
				return;
			}

			var count = view.Object.Room.ObjectsWithType(ResourceStrings.DecryptResourceString(21738)).Count;
			// Caps the room at five objects of this type before another trail is added.
			if (count > 5)
			{
				return;
			}

			var config = new PropertyBag();
			ExtensionMethods.MyExtensions.SetObjectForKey(config, ResourceStrings.DecryptResourceString(21738), ResourceStrings.DecryptResourceString(14232));
			ExtensionMethods.MyExtensions.SetObjectForKey(config, ResourceStrings.DecryptResourceString(21738), ResourceStrings.DecryptResourceString(2658));
			ExtensionMethods.MyExtensions.SetObjectForKey(config, ResourceStrings.DecryptResourceString(21760), ResourceStrings.DecryptResourceString(5206));
			if (AppUtilities.NextRandomNumber() % 100 > 50)
			{
				ExtensionMethods.MyExtensions.SetObjectForKey(config, ResourceStrings.DecryptResourceString(21792), ResourceStrings.DecryptResourceString(5206));
			}
			ExtensionMethods.MyExtensions.SetObjectForKey(config, ResourceStrings.DecryptResourceString(21824), ResourceStrings.DecryptResourceString(21856));
			ExtensionMethods.MyExtensions.SetValueForKey(config, ValueFactory.FromLong(0L), "cur_frame");
			// For a non-negative random number this gives a height from 580 to 739.
			ExtensionMethods.MyExtensions.SetValueForKey(config, ValueFactory.FromLong(580 + AppUtilities.NextRandomNumber() % 160), "height");
			ExtensionMethods.MyExtensions.SetValueForKey(config, ValueFactory.FromLong(1L), ResourceStrings.DecryptResourceString(5174));
			ExtensionMethods.MyExtensions.SetValueForKey(config, ValueFactory.FromDouble(0.07), ResourceStrings.DecryptResourceString(21702));
			// Remainders 5 through 9 mark a right foot, so about half the trails start on that
			// side.
			ExtensionMethods.MyExtensions.SetValueForKey(config, ValueFactory.FromBool(AppUtilities.NextRandomNumber() % 10 > 4), "is_right_foot");
			ExtensionMethods.MyExtensions.SetObjectForKey(config, DateTime.UtcNow, "time");

			var model = new DHObject(config, view.Object.Room);
			view.Object.Room.Add(model);
			float x = (int)model.Center.X;
			var y = (int)model.Center.Y;
			var angle = model.Value(ResourceStrings.DecryptResourceString(21702));

			// Each step moves x by 1.2 times the model width, so a width of 50 gives 60-point
			// steps, and jitters y by -10 to +9. The value under the key Init_footprint reads as
			// opacity rises by 0.08 per step left of the room's centre and falls by 0.08 past it.
			while (x < view.Object.Room.GetWidth() - 150)
			{
				x += model.Width * 1.2f;
				var img = model.Copy();
				view.Object.Room.Add(img);
				y += AppUtilities.NextRandomNumber() % 20 - 10;
				img.Center = new CCPoint(x, y);
				if (x > view.Object.Room.GetWidth() / 2)
				{
					angle -= 0.08f;
				}
				else
				{
					angle += 0.08f;
				}
				img.ValueValue(ResourceStrings.DecryptResourceString(21702), angle);
			}

			view.RoomView.removeFromParent();
		}

        public static void Spraycleaner(ObjectView spray)
        {
			// Gesture steps 0 to 3 advance on alternating right, left, right and left motion.
			// Reaching 4 fires a puff and returns to 0.
			var state = (int)spray.Object.Value("state");
			var previous = state;
			var ago = DateTimeOffset.UtcNow - DateTimeOffset.FromUnixTimeMilliseconds((long)spray.Object.NumberValue("puff_time"));

			// More than a second since the last step change restarts the gesture.
			if (ago.TotalMilliseconds / 1000 > 1)
			{
				state = 0;
			}

			if (state < 3 && ago.TotalMilliseconds / 1000 < 0.1)
			{
				spray.Object.BoolValue("is_smoked", false);
			}

			// Only counts motion whose squared vector exceeds 100, so the speed must be above 10.
			if (spray.Object.Vector_squared > 100)
			{
				switch (state)
				{
					case 0:
						// The first rightward move counts only after half a second at step 0.
						if (ago.TotalMilliseconds / 1000 > 0.5)
						{
							if (spray.Object.Vector_x > 0)
							{
								state = 1;
							}
						}
						break;
					case 1:
						if (spray.Object.Vector_x < 0)
						{
							state = 2;
						}
						break;
					case 2:
						if (spray.Object.Vector_x > 0)
						{
							state = 3;
						}
						break;
					case 3:
						if (spray.Object.Vector_x < 0)
						{
							state = 4;
						}
						break;
				}
			}

			if (state == 4)
			{
				state = 0;
				spray.Object.BoolValue("is_smoked", true);
				spray.PlaySound();
				var puff = CreateSmokePuff(spray);
				// Gives the new puff a leftward velocity of 5 per update.
				puff.Vector_x = -5;
				spray.RoomView.ViewForObject(puff).SetOpacityValue(0.85f);
				puff.StringValue(ResourceStrings.DecryptResourceString(11404), ResourceStrings.DecryptResourceString(21934));
			}

			// puff_time is only stamped on a step change, so the elapsed time measures the time
			// since the last transition.
			if (state != previous)
			{
				spray.Object.ValueValue("state", state);
				spray.Object.NumberValue("puff_time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			}
        }

		public static void Spraypuff(ObjectView smoke)
		{
			var model = smoke.Object;
			if (smoke.GetOpacityValue() < 0.001)
			{
                smoke.Destroy();
			}

			// Clamps opacity to 0.6, so the fade below takes about 20 calls at 0.03 each before
			// the 0.001 cutoff removes the view.
			if (smoke.GetOpacityValue() > 0.6)
			{
				smoke.SetOpacityValue(0.6f);
			}
            smoke.SetScaleXValue(smoke.GetScaleXValue() + 0.04f);
			smoke.SetOpacityValue(smoke.GetOpacityValue() - 0.03f);

            model.Center = new CCPoint(model.Center.X + model.Vector_x, model.Center.Y + model.Vector_y);
			// The layer is the model's integer Z times 200, so the puff keeps its depth as it
			// moves.
			smoke.attachment.SetLayer((int)model.Z * 200);
            smoke.ApplyPosition(model.Center);
		}

		public static void Glass_surface(ObjectView glass)
		{
            foreach (var view in glass.GetSubviewList())
            {
                // Only subviews at X scale 1 fade, losing 0.002 per call, so going from 1.0 to
                // below 0.05 takes about 475 calls.
                if (view.GetScaleXValue() == 1)
                {
					view.SetOpacityValue(view.GetOpacityValue() - 0.002f);
				}
				if (view.GetOpacityValue() < 0.05)
				{
					((ObjectView)view).Destroy();
				}
            }
		}

		public static void Ceiling_fan_switch(ObjectView fan)
		{
			var is_on = fan.Object.Bool("is_on");
			// Flips is_on and turns off the room's "fan" animation.
			fan.Object.BoolValue("is_on", !is_on);
			fan.RoomView.SetAnimationEnabled("fan", false);
		}

		public static void Ceiling_fan(ObjectView fan)
		{
            fan.SetHidden(true);
		}

		public void MPC_book_write(ObjectView book)
		{
			Book_write(book);
		}

        public static void Book_write(ObjectView book)
		{
			var state = book.Object.Position_state;
			// Text is drawn only for three position states; any other state hides every child and
			// stops.
			if (!ExtensionMethods.MyExtensions.IsEqualToString(state, ResourceStrings.DecryptResourceString(21956))
				&& !ExtensionMethods.MyExtensions.IsEqualToString(state, "right")
				&& !ExtensionMethods.MyExtensions.IsEqualToString(state, ResourceStrings.DecryptResourceString(21988)))
			{
				foreach (var child in book.GetSubviewList())
				{
					child.SetHidden(true);
				}
				return;
			}

			UiView text;

			// The first call builds a root view holding the text sprite, with a frame as its
			// master frame. Later calls reach the text as the first child of the book's first
			// subview, which depends on this nesting.
			if (book.GetSubviewList().Count == 0)
			{
				text = new SequenceSprite(SpriteCache.Create("obj_book_write"));
				var root = new UiView(text.GetFrameRect());
				root.ApplyPosition(new CCPoint(book.Object.Width / 2, book.Object.Height / 2));
				book.AddSubview(root);
				root.AddSubview(text);

				var sprite = SpriteCache.Create(ResourceStrings.DecryptResourceString(22058));
				var frame = new FrameNode();
				frame.SetBoundingBox(CGRect.Make(0f, 0f, sprite.GetContentSize().Width, sprite.GetContentSize().Height));
				frame.SetContent(sprite.GetSprite());
				root.attachment.SetMasterFrame(frame);
			}
			else
			{
                text = book.GetSubviewList()[0].GetSubviewList()[0];
			}

			var angle = book.Object.Value("angle");
			text.GetSuperview().SetHidden(angle == 0);
			// An angle of 0 hides the root. Otherwise angle 80 maps to 0.9, and x = -(1 - 0.9) ×
			// width, so a width of 100 gives -10, negated for "right".
			angle = angle / 160 + 0.4f;
			var x = -((1 - angle) * book.Object.Width);
			if (ExtensionMethods.MyExtensions.IsEqualToString(state, "right"))
			{
				x = -x;
			}

			var position = new CCPoint(book.Object.Width / 2 + x, book.Object.Height / 2);
            // Root and text are shifted by x in opposite directions, and only when the root's
            // position has changed.
            if (!position.Equals(text.GetSuperview().GetPositionValue()))
            {
                text.GetSuperview().ApplyPosition(position);
				text.ApplyPosition(new CCPoint(book.Object.Width / 2 - x, book.Object.Height / 2));
			}

			if (text.GetHidden())
			{
				text.SetHidden(false);
			}

			// Both views are mirrored for "right" and the third state, and the third state also
			// rotates the book 52 degrees.
			if (ExtensionMethods.MyExtensions.IsEqualToString(state, "right")
				|| ExtensionMethods.MyExtensions.IsEqualToString(state, ResourceStrings.DecryptResourceString(21988)))
			{
				text.GetSuperview().ScaleX = -1;
				text.ScaleX = -1;
				if (ExtensionMethods.MyExtensions.IsEqualToString(state, ResourceStrings.DecryptResourceString(21988)))
				{
					book.SetRotationValue(52f);
				}
			}
			else
			{
				text.GetSuperview().ScaleX = 1;
				text.ScaleX = 1;
			}
        }
	}
}
