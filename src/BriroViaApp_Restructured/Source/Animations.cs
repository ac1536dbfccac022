/*
 * Animation handlers for a pizza-cooking scene: each static method takes an ObjectView and updates
 * its opacity, visibility, state image, position or scale from values stored on its DHObject, such
 * as "pizza_seconds", "fire_frame" and "fire_wait_time". Cook_pizza advances the cooking counter
 * and marks the pizza burnt, while Pizza, Pizzascreen_pizza and the flame, tick and chevron
 * methods read that counter or the state of the object on the "pizza" spot. Several methods derive
 * blink phases from the wall clock, so their output depends on when they run. MPC_ methods forward
 * to their counterparts unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using ExtensionMethods;
using Frames;
using GameObjects;
using Localization;
using Nodes;
using Randomness;
using GameData;

namespace BriroVia
{
	internal partial class Animations
	{
		/// <summary>
		/// Sorts every room object sharing thing's name by SortKeys.Shared.GetObjectValueH and
		/// removes from the front until at most max remain; with 5 objects and max 3, the first two
		/// in sort order go. Objects without a view are destroyed at once, the rest through a
		/// 0.5-second animation whose completion removes them.
		/// </summary>
		private static void RemoveOldestObjectsMax(ObjectView thing, int max)
		{
			List<DHObject> list = thing.RoomView.GetRoom().GetAllObjectsByName(thing.Object.Name).OrderBy<DHObject, object>(SortKeys.Shared.GetObjectValueH).ToList<DHObject>();
			while (list.Count > max)
			{
				DelayedDestroyContext context = new DelayedDestroyContext();
				DHObject oldest = list[0];
				context.View = thing.RoomView.GetObjectView(oldest);
				if (context.View == null)
				{
					oldest.Destroy();
				}
				else
				{
					UiView.AnimateWithCompletion(0.5, context.ApplyDestroy, context.Remove);
				}
				// The loop counts only this list, so it ends even while animated objects are still
				// in the room.
				list.RemoveAt(0);
			}
		}

		public static void MPC_pizza(ObjectView pizza)
		{
			Pizza(pizza);
		}

		public static void Pizza(ObjectView pizza)
		{
			// Truncated to int; 0..1000 maps onto opacity, e.g. 500 gives 500/1000*255 = 127.5,
			// stored as 127.
			int sec = (int)pizza.Object.Value("pizza_seconds");
			CCSprite overlaySprite = pizza.Overlaysprite;
			// The last subview that is not an ObjectView replaces Overlaysprite as the overlay.
			for (int i = 0; i < pizza.GetSubviewList().Count; i++)
			{
				if (!(pizza.GetSubviewList()[i] is ObjectView))
				{
					overlaySprite = pizza.GetSubviewList()[i];
				}
			}
			if (overlaySprite == null)
			{
				return;
			}
			if (!(overlaySprite is ObjectView))
			{
				if (pizza.Object.State.IsEqualToString("raw"))
				{
					overlaySprite.Opacity = (byte)((float)sec / 1000f * 255f);
					return;
				}
				// Any state other than "raw" hides the overlay fully.
				overlaySprite.Opacity = (byte)0;
			}
		}

		public static void Cook_pizza(ObjectView oven)
		{
			if (oven.GetSubviewList().Count == 0)
			{
				return;
			}
			// The first subview is treated as the held pizza; interaction is re-enabled before the
			// raw check, so cooked pizzas become touchable too.
			ObjectView objectView = oven.GetSubviewList()[0] as ObjectView;
			objectView.SetUserInteractionEnabled(true);
			if (!objectView.Object.State.IsEqualToString("raw"))
			{
				return;
			}
			// Adds 2 per call, so from 0 it takes 501 calls to pass 1000 (1002).
			objectView.Object.ValueValue("pizza_seconds", (double)(objectView.Object.Value("pizza_seconds") + 2f));
			if (objectView.Object.Value("pizza_seconds") > 1000f)
			{
				// The empty state is what Pizzascreen_pizza_tick shows as finished.
				objectView.Object.State = "";
				objectView.UpdateImage();
				objectView.RoomView.PlaySystem("burnt_overcooked", false);
			}
		}

		public static void MPC_pizzafire(ObjectView fire)
		{
			Pizzafire(fire);
		}

		public static void Pizzafire(ObjectView fire)
		{
			// fire_wait_time counts down by 1 per call; after a reset to 5 it reaches 0 on the
			// fifth call, so the frame changes on every sixth call.
			if (fire.Object.Value("fire_wait_time") < 1f)
			{
				int frame = (int)fire.Object.Value("fire_frame");
				int next = AppUtilities.NextRandomNumber() % 4;
				// Re-rolls until the new frame differs from the current one, so consecutive frames
				// never repeat.
				while (next == frame)
				{
					next = AppUtilities.NextRandomNumber() % 4;
				}
				fire.Object.ValueValue("fire_frame", (double)next);
				fire.Object.ValueValue("fire_wait_time", 5.0);
				// The image is chosen by state, the frame number as a string.
				fire.Object.State = next.ToString();
				fire.UpdateImage();
				return;
			}
			fire.Object.ValueValue("fire_wait_time", (double)(fire.Object.Value("fire_wait_time") - 1f));
		}

		/// <summary>
		/// Does nothing while v is moving, already holds something, or the "pizza" spot is
		/// occupied.
		/// </summary>
		public static void Peel_add_raw_pizza(ObjectView v)
		{
			if (v.Object.Moving)
			{
				return;
			}
			if (v.Object.GetObjectOn("@") != null)
			{
				return;
			}
			DHObject pizzaSpot = v.Object.Room.GetObject("pizza");
			if (pizzaSpot.GetObjectOn("@") != null)
			{
				return;
			}
			List<string> list = new List<string>(new string[]
			{
				"raw-pizza-3",
				"raw-pizza-2",
				"raw-pizza-1"
			});
			bool flag = false;
			DHObject source = null;
			// All three slots are checked and the last match wins, so a pizza with bite 0 on
			// "raw-pizza-1" is preferred.
			foreach (string name in list)
			{
				DHObject dhobject = v.Object.Room.GetObject(name);
				DHObject dhobject2 = dhobject.GetObjectOn("@");
				if (dhobject2 != null && dhobject2.Value("bite") == 0f)
				{
					flag = true;
					source = dhobject2;
				}
			}
			if (flag)
			{
				// Any moving "raw-pizza-small" object aborts the whole step.
				foreach (DHObject dhobject3 in v.RoomView.GetRoom().GetAllObjectsByName("raw-pizza-small"))
				{
					if (dhobject3.Moving)
					{
						return;
					}
				}
			}
			if (!flag)
			{
				return;
			}
			// A copy of the source is placed in v's "@" hold, made transparent, shifted by (-10,
			// -10), then animated for 2 seconds by mover.Nudge; the source itself is left in
			// place.
			NudgeMover mover = new NudgeMover();
			DHObject value = source.Copy();
			value.BoolValue(ResourceStrings.DecryptResourceString(27416), false);
			mover.View = new ObjectView(value);
			v.RoomView.AddView(mover.View);
			v.Hold(mover.View, "@");
			mover.View.SetOpacityValue(0f);
			mover.View.ApplyPosition(new CCPoint(mover.View.GetPositionValue().X - 10f, mover.View.GetPositionValue().Y - 10f));
			UiView.Animate(2.0, mover.Nudge);
		}

		public static void Pizzascreen_pizza_flame(ObjectView flame)
		{
			DHObject objectInSpot = ResourceCache.GetCachedObject("pizza");
			DHObject objectOn = objectInSpot.GetObjectOn("@");
			if (objectOn == null || !objectOn.State.IsEqualToString("raw"))
			{
				flame.SetHidden(true);
				return;
			}
			flame.SetHidden(false);
			// Time in seconds times 10, mod 10, cycles once per second; for the 0.6 s where it
			// exceeds 4, opacity drops by 0.1 per call, otherwise it snaps back to 1.
			double num = (double)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 * 10.0 % 10.0;
			if (num > 4.0)
			{
				flame.SetOpacityValue(flame.GetOpacityValue() - 0.1f);
				return;
			}
			flame.SetOpacityValue(1f);
		}

		public static void Pizzascreen_pizza_tick(ObjectView tick)
		{
			DHObject objectInSpot = ResourceCache.GetCachedObject("pizza");
			DHObject objectOn = objectInSpot.GetObjectOn("@");
			if (objectOn == null || !objectOn.State.IsEqualToString(""))
			{
				tick.SetHidden(true);
				return;
			}
			tick.SetHidden(false);
			// Two-second cycle: the first 0.6 s shows full opacity, the remaining 1.4 s shows 0.6.
			double num = (double)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 * 5.0 % 10.0;
			if (num > 3.0)
			{
				tick.SetOpacityValue(0.6f);
				return;
			}
			else
			{
				tick.SetOpacityValue(1f);
				return;
			}
		}

		public static void Pizzascreen_pizza_chevron(ObjectView arrow)
		{
			DHObject objectInSpot = ResourceCache.GetCachedObject("pizza");
			DHObject objectOn = objectInSpot.GetObjectOn("@");
			if (objectOn == null || !objectOn.State.IsEqualToString("raw"))
			{
				arrow.SetHidden(true);
				return;
			}
			arrow.SetHidden(false);
			// 1.8-second cycle; for 0.8 s of it (values between 2 and 6) the chevron points down.
			double num = (double)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 * 5.0 % 9.0;
			if (num > 2.0 && num < 6.0)
			{
				arrow.Object.State = "state_down";
			}
			else
			{
				arrow.Object.State = "state_up";
			}
			arrow.UpdateImage();
		}

		public static void MPC_pizzascreen_pizza(ObjectView iconholder)
		{
			Pizzascreen_pizza(iconholder);
		}

		public static void Pizzascreen_pizza(ObjectView iconholder)
		{
			DHObject objectInSpot = ResourceCache.GetCachedObject("pizza");
			DHObject objectOn = objectInSpot.GetObjectOn("@");
			// With the pizza spot empty, falls back to whatever sits on the cached "@" object and
			// shows the icon centred only if it is raw.
			if (objectOn == null)
			{
				DHObject spotObject = ResourceCache.GetCachedObject("@");
				objectOn = spotObject.GetObjectOn("@");
				if (objectOn == null || !objectOn.State.IsEqualToString("raw"))
				{
					iconholder.SetHidden(true);
					return;
				}
				iconholder.SetCascade(false);
				iconholder.SetHidden(false);
				ObjectView objectView2 = iconholder.GetSubviewList()[0] as ObjectView;
				objectView2.ApplyPosition(new CCPoint(iconholder.Object.Width / 2f, iconholder.Object.Height / 2f));
				return;
			}
			iconholder.SetHidden(false);
			// The master frame is built once, on the first call that finds a pizza on the spot.
			if (iconholder.attachment.GetMasterFrame() == null)
			{
				SpriteCache spriteCache = SpriteCache.Create(ResourceStrings.DecryptResourceString(27430));
				FrameNode frame = new FrameNode();
				frame.SetBoundingBox(CGRect.Make(0f, 0f, spriteCache.GetSize().Width, spriteCache.GetSize().Height));
				frame.SetContent(spriteCache.GetSprite());
				iconholder.attachment.SetMasterFrame(frame);
			}
			// Progress fraction; at 0.25 the child moves 0.75*Height down inside the holder while
			// the holder moves the same distance up, so at unit scale the child keeps its
			// on-screen spot while the holder slides.
			float num = objectOn.Value("pizza_seconds") / 1000f;
			ObjectView objectView = iconholder.GetSubviewList()[0] as ObjectView;
			objectView.ApplyPosition(new CCPoint(iconholder.Object.Width / 2f, iconholder.Object.Height / 2f - (1f - num) * iconholder.Object.Height));
			iconholder.ApplyPosition(new CCPoint(iconholder.GetPositionValue().X, iconholder.Object.Center.Y + (1f - num) * iconholder.Object.Height));
		}

		public static void Pizzascreen_pizza_raw(ObjectView pizzaicon)
		{
			DHObject dhobject = ResourceCache.GetCachedObject("pizza");
			DHObject objectOn = dhobject.GetObjectOn("@");
			// Fades 0.01 per call toward 0.3 when the spot is empty and toward 0.8 when occupied,
			// stopping once past the bound.
			if (objectOn == null)
			{
				if (pizzaicon.GetOpacityValue() > 0.3)
				{
					pizzaicon.SetOpacityValue(pizzaicon.GetOpacityValue() - 0.01f);
					return;
				}
			}
			else if (pizzaicon.GetOpacityValue() < 0.8)
			{
				pizzaicon.SetOpacityValue(pizzaicon.GetOpacityValue() + 0.01f);
			}
		}

		public static void MPC_rolling_hotdog(ObjectView hotdog)
		{
			Rolling_hotdog(hotdog);
		}

		public static void Rolling_hotdog(ObjectView hotdog)
		{
			hotdog.Object.BoolValue("no_cook_pizza", true);
			// Millisecond/200 spans 0..4.995, so with Z = 0 the phase never exceeds 4; Z offsets
			// each hotdog. Example: 700 ms and Z = 3 give 6.5, phase 6, flipping X only.
			int num = (int)(DateTime.UtcNow.Millisecond / 200.0 + (double)hotdog.Object.Z) % 10;
			if (num >= 3)
			{
				if (num >= 6)
				{
					if (num >= 8)
					{
						hotdog.ScaleX = 1f;
						hotdog.ScaleY = -1f;
						return;
					}
					hotdog.ScaleX = -1f;
					hotdog.ScaleY = 1f;
					return;
				}
				else
				{
					hotdog.ScaleX = -1f;
					hotdog.ScaleY = -1f;
					return;
				}
			}
			else
			{
				// Phases 0–2 set only the X scale, so Y keeps the value left by the previous
				// phase.
				hotdog.SetScaleXValue(1f);
				return;
			}
		}
	}
}
