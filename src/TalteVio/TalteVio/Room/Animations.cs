/*
 * Static room behaviours for stacks, a sushi counter, chopsticks, burgers, hotdogs and a slurpee
 * dispenser. The stack, sushi and chopstick set-ups treat the first object on a named slot as a
 * template, hide it and make it non-interactive, then fill the slot with copies of it. Those
 * set-ups skip all of this when the shared EventRelay exists and reports it can handle.
 * Take_chopsticks calls Init_chopsticks to refill its stack after a stick is taken. Restock_sushi
 * calls Init_sushi_counter every 34 seconds, using the object's "timestamp" value, and
 * Init_sushi_counter ends by calling Arrange_sushi to place every piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using ExtensionMethods;
using Nodes;
using Notifications;
using FallingParticles2;

namespace BriroVia
{
	internal partial class Animations
	{
		public static void Init_stack(ObjectView view)
		{
			EventRelay relay = EventRelay.GetSharedInstance();
			if (relay != null && relay.CanHandle())
				return;

			string name = view.Object.String("stack object");
			var subviews = view.Object.GetObjectsOn(name) as Collections2.ObjectList;
			DHObject obj = subviews[0] as DHObject;
			ObjectView templateView = view.FindObjectView(obj);
			templateView.SetHidden(true);
			templateView.SetUserInteractionEnabled(false);

			// A quantity of zero falls back to 10.
			int count = (int)view.Object.Value("Object_qty");
			if (count == 0)
				count = 10;
			ObjectView newView;
			// The upper bound is inclusive. With 3 objects and a quantity of 10, copies are added
			// for 3 through 10, which is 8 copies, so the slot ends with 11 objects.
			for (int num = subviews.Count; num <= count; num++)
			{
				DHObject copy = obj.Copy();
				newView = new ObjectView(copy);
				view.Hold(newView, name);
			}
		}

		public static void Hotdog(ObjectView hotdog)
		{
			foreach (ObjectView item in hotdog.GetSubviewList())
			{
				if (!item.GetHidden())
				{
					item.ApplyPosition(new CCPoint(hotdog.Object.Width / 2f, hotdog.Object.Height / 2f));
					item.Object.State = hotdog.Object.State;
					item.UpdateImage();
				}

				if (item.GetLayerIndex() != 0)
				{
					continue;
				}

				int value;
				if (item.Object.Name.IsEqualToString("hotdog_bun"))
				{
					value = (int)hotdog.Object.Value("cook_time");
				}
				else if (item.Object.Name.IsEqualToString("hotdog"))
				{
					value = (int)hotdog.Object.Value("ready_time");
				}
				else
				{
					continue;
				}

				if (value <= 0)
				{
					item.SetHidden(true);
					continue;
				}

				item.SetHidden(false);
				// The timing is the stored value times 100, so a cook_time of 5 gives 500.
				item.attachment.SetTiming(value * 100);
				item.SetLayerIndex(1);
			}
		}

		public static void Take_burger(ObjectView burger)
		{
			if (!burger.Object.Held)
				return;
			// A held burger only reacts when its holder is named "Burger Slide".
			if (!burger.Object.Held_by.Name.IsEqualToString("Burger Slide"))
				return;

			burger.Object.State = "";
			burger.Object.StartMoving();
			burger.Object.ObjectValue("timestamp", new Timestamps.TimeStamp(DateTime.UtcNow));
			RemoveOldestObjectsMax(burger, 20);
			Burgerchute(burger);
		}

		public static void Take_chopsticks(ObjectView straw)
		{
			if (!straw.Object.Held)
				return;
			ObjectView straw_stack = (ObjectView)straw.GetSuperview();
			if (!straw_stack.Object.Name.IsEqualToString("chopsticks_stack"))
				return;

			straw.Object.StartMoving();
			DHObject stackObject = straw_stack.Object;
			Init_chopsticks((ObjectView)straw.GetSuperview());

			var sticks = stackObject.GetObjectsOn("chopsticks_stack") as Collections2.ObjectList;
			if (sticks.Count < 2)
				return;

			ObjectView direction = null;
			// The loop starts at 1 to skip the hidden template. It stops at the taken stick, so
			// direction ends as the stick just below it, and that stick becomes interactive.
			for (int num = 1; num < sticks.Count; num++)
			{
				DHObject obj = sticks[num] as DHObject;
				if (obj == straw.Object)
					break;
				direction = straw_stack.FindObjectView(obj);
			}

			if (direction != null)
				direction.SetUserInteractionEnabled(true);

			List<DHObject> source = straw.RoomView.Player().OfObjectName(straw.Object.Name)
												   .OrderBy<DHObject, object>(SortKeys.Shared.GetObjectValueI)
												   .ToList();
			// The player's objects with this name are sorted ascending by the shared sort key, and
			// the first ones are removed until 20 remain. A removed object that has a view fades
			// out over 0.5 seconds and is then removed; one without a view is destroyed at once.
			while (source.Count > 20)
			{
				ChopstickSequence sequence = new ChopstickSequence();
				DHObject oldest = source[0];
				sequence.View = straw.RoomView.FindObjectView(oldest);
				if (sequence.View != null)
					UiView.RunTween(0.5, sequence.FadeAndRemove, sequence.Remove);
				else
					oldest.Destroy();
				source.RemoveAt(0);
			}
		}

		public static void Init_sushi_counter(ObjectView view)
		{
			ShowAction show = new ShowAction();
			EventRelay relay = EventRelay.GetSharedInstance();
			if (relay != null && relay.CanHandle())
				return;

			var sushi = (Collections2.ObjectList)view.Object.GetObjectsOn("sushi");
			DHObject template = (DHObject)sushi[0];
			ObjectView templateView = view.FindObjectView(template);
			templateView.SetHidden(true);
			templateView.SetUserInteractionEnabled(false);
			show.View = null;

			int slots = 24;
			// Slots 0 to 23 start free. Each existing non-template piece marks its counter_pos as
			// taken, and every slot still free gets a new copy that fades in from zero opacity.
			Dictionary<int, bool> array = new Dictionary<int, bool>(28);
			for (int num = 0; num < slots; num++)
			{
				array[num] = true;
			}

			for (int num = 1; num < sushi.Count; num++)
			{
				array[(int)((DHObject)sushi[num]).Value("counter_pos")] = false;
			}

			for (int num2 = 0; num2 < slots; num2++)
			{
				if (!array[num2])
					continue;

				DHObject dhobject = template.Copy();
				show.View = new ObjectView(dhobject);
				view.Hold(show.View, "sushi");
				dhobject.ValueValue("counter_pos", (double)num2);
				show.View.SetOpacityValue(0f);
				UiView.Animate(0.5, show.Show);
			}

			Arrange_sushi(view);
		}

		public static void Arrange_sushi(ObjectView view)
		{
			foreach (ObjectView item in view.GetSubviewList())
			{
				int num = (int)item.Object.Value("counter_pos");
				// Four positions share one image state: positions 0 to 3 give "id1", and positions
				// 20 to 23 give "id6".
				item.Object.State = "id" + (num / 4 + 1).ToString();
				item.UpdateImage();
				// Each pair of positions shares a 24-wide column. Odd positions sit at x offset 0
				// and y -6 with timing 40. Even positions sit 9 further right at y -14 with timing
				// 20. For example, 5 gives (48, -6) and 4 gives (57, -14).
				item.ApplyPosition(new CCPoint(num / 2 * 24 + ((num % 2 > 0) ? 0 : 9), num % 2 > 0 ? -6f : -14f));
				item.Object.Center = item.GetPositionValue();
				item.attachment.SetTiming(num % 2 > 0 ? 40 : 20);
			}
		}

		public static void Restock_sushi(ObjectView view)
		{
			var dateTime = view.Object.ObjectValue("timestamp") as Timestamps.TimeStamp;
			// The first call only schedules a restock 34 seconds ahead and does not refill.
			if (dateTime == null)
			{
				dateTime = new Timestamps.TimeStamp(DateTime.UtcNow.AddSeconds(34.0));
				view.Object.ObjectValue("timestamp", dateTime);
				return;
			}

			var utcNow = new Timestamps.TimeStamp(DateTime.UtcNow);
			// A restock runs only once the stored time has passed. The next one is then scheduled
			// 34 seconds later.
			if (utcNow.GetTime() < dateTime.GetTime())
				return;

			var dateTime2 = new Timestamps.TimeStamp(DateTime.UtcNow.AddSeconds(34.0));
			view.Object.ObjectValue("timestamp", dateTime2);
			Init_sushi_counter(view);
		}

		public static void Init_chopsticks(ObjectView view)
		{
			EventRelay relay = EventRelay.GetSharedInstance();
			if (relay != null && relay.CanHandle())
				return;

			var sticks = (Collections2.ObjectList)view.Object.GetObjectsOn("chopsticks_stack");
			DHObject template = (DHObject)sticks[0];
			ObjectView objectView = view.FindObjectView(template);
			objectView.SetHidden(true);
			objectView.SetUserInteractionEnabled(false);

			// The stack is topped up to 10 objects including the hidden template, so at most 9
			// visible sticks. Each new stick is centred across the width at a quarter of the
			// height.
			for (int num = sticks.Count; num < 10; num++)
			{
				DHObject dhobject = template.Copy();
				ObjectView objectView3 = new ObjectView(dhobject);
				view.Hold(objectView3, "chopsticks_stack");
				dhobject.Position_state = "Center";
				objectView3.UpdateImage();
				objectView3.Object.Center = new CCPoint(view.Object.Width / 2f, view.Object.Height / 4f);
				objectView3.ApplyPosition(objectView3.Object.Center);
			}
		}

		public static void Mall_slurpee_init(ObjectView view)
		{
			ParticleEmitter particleEmitter2 = null;
			// If there are several emitters, the last one found is reused, so a new emitter is
			// created only when none exists yet.
			foreach (object subview in view.GetSubviewList())
			{
				if (subview is ParticleEmitter particleEmitter)
					particleEmitter2 = particleEmitter;
			}

			if (particleEmitter2 == null)
			{
				particleEmitter2 = new ParticleEmitter(CGRect.Make(0f, 0f, view.Object.Width, view.Object.Height - 5f));
				view.AddSubview(particleEmitter2);
				particleEmitter2.StartAtParticle(new CCPoint(view.Object.Width / 2f, 0f), typeof(FallingParticle), 10, 1f, "WaterExplosionPC");
			}

			// The object's "state" flag switches the falling particles on and off on every call.
			if (!view.Object.Bool("state"))
			{
				particleEmitter2.Stop();
				return;
			}

			particleEmitter2.Start();
		}
	}
}
