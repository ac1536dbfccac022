/*
 * Drop handlers that decide whether a dragged object view may attach to a target view. On success
 * they reparent it with Hold, adjust its model Center or Position_state, refresh the view and
 * return true; on false nothing visible has changed. Where a handler validates, all its checks run
 * before any view or model is altered. Some handlers put their views into small state objects
 * (BagHolder2, BagTransfer, BagDispenseState, BedHoverState) and pass those objects' methods as
 * animation and completion callbacks, so the same targets are still reachable when the animation
 * finishes.
 */
using CocosSharp;
using System;
using System.Linq;
using Nodes;
using Randomness;
using Scheduling;
using Localization;
using ExtensionMethods;

namespace BriroVia
{
    partial class Interactions
    {
		/// <summary>
		/// Validates the item and drop point, seats the item in the bag's "Bags" slot with a
		/// clamped, jittered position, then may start a transfer animation once the bag holds
		/// enough.
		/// </summary>
		public static bool Fs_put_in_bag(ObjectView item, ObjectView bag)
		{
			var holder = new BagHolder2();

			holder.Target = bag;
			// Items that are neither of these two types are refused.
			if (!item.Object.IsType("backpack") && !item.Object.IsType("inside_opening"))
			{
				return false;
			}
			if (item.Object.Bool("is_closed"))
			{
				return false;
			}
			if (holder.Target.Object.Held)
			{
				if (holder.Target.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(16396)))
				{
					return false;
				}
			}
			CCPoint local = item.GetPositionValue();
			// The item's position is converted into the bag's coordinates so that it can be
			// compared with the bag's height: with a bag height of 80, a point at Y 50 is above 40
			// and is refused.
			CCPoint touchPoint = item.GetSuperview().ConvertPointBetweenViews(local, holder.Target);
			if (touchPoint.Y > holder.Target.Object.Height / 2f)
			{
				return false;
			}
			holder.Target.Hold(item, "Bags");
			item.SetScaleXValue(0.8f);
			// Keeps the item's right edge 5 units inside the bag: bag width 100, item width 30,
			// center X 90 gives 105 > 95, so X becomes 80. The Y of 0 set here is replaced further
			// down.
			if (item.Object.Center.X + item.Object.Width / 2f > holder.Target.Object.Width - 5f)
			{
				item.Object.Center = new CCPoint(holder.Target.Object.Width - item.Object.Width / 2f - 5f, 0f);
			}
			// Left clamp, with a larger margin: item width 30 and center X 10 is below 20, so X
			// becomes 25.
			if (item.Object.Center.X < item.Object.Width / 2f + 5f)
			{
				item.Object.Center = new CCPoint(item.Object.Width / 2f + 10f, 0f);
			}
			item.RoomView.PlaySound(ResourceStrings.DecryptResourceString(28174), false);
			// Y is 25 minus half the item height, plus NextRandomNumber() % 6 as jitter; an item
			// 40 high lands at 5 plus jitter.
			item.Object.Center = new CCPoint(item.Object.Center.X, 25f - item.Object.Height / 2f + AppUtilities.NextRandomNumber() % 6);
			// If the bottom edge would fall below -15, Y is recomputed from the view's frame
			// height instead of the model height.
			if (item.Object.Center.Y - item.Object.Height / 2f < -15f)
			{
				item.Object.Center = new CCPoint(item.Object.Center.X, item.GetFrameRect().Size.Height / 2f - 12f + AppUtilities.NextRandomNumber() % 6);
			}
			// Tall items are lowered by 15 and short items by 5; items between 20 and 100 high
			// stay where they are.
			if (item.Object.Height > 100f)
			{
				item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Center.Y - 15f);
			}
			else if (item.Object.Height < 20f)
			{
				item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Center.Y - 5f);
			}
			item.UpdatePosition();
			// The transfer starts only when the bag's contents reach the bag's stored limit, the
			// bag is not moving, and it is held by an object of the named type. Interaction stays
			// disabled while the 1.5 s animation runs, and Execute runs on completion.
			if (holder.Target.Object.GetObjectsOn("Bags").Count >= holder.Target.Object.Value(ResourceStrings.DecryptResourceString(28194))
				&& !holder.Target.Object.Moving
				&& holder.Target.Object.Held
				&& holder.Target.Object.Held_by.IsType(ResourceStrings.DecryptResourceString(5042)))
			{
				var transfer = new BagTransfer();
				transfer.Center = holder;
				transfer.Center.Target.SetUserInteractionEnabled(false);
				transfer.Source = transfer.Center.Target.RoomView.ViewForObject(transfer.Center.Target.Object.Held_by);
				UiView.AnimateInternal(1.5, 0d, AnimationOptions.EaseType.EaseOut, new Action(transfer.Center.NudgeTargetAboveAnchor), new Action<bool>(transfer.Execute));
			}
			return true;
		}

		public static bool Gumball(ObjectView money, ObjectView gumball)
		{
			// Always succeeds: the money view is destroyed before the dispense animation starts.
			money.Destroy();
			Animations.Ps_gumball_dispense(gumball);
			return true;
		}

		public static bool Fs_put_in_bucket(ObjectView flower, ObjectView bucket)
		{
			if (!flower.Object.IsType("flowers"))
			{
				return false;
			}
			// A bucket takes at most three flowers, because a count of 3 or more is refused.
			if (bucket.Object.Holding["Bags"].Count > 2)
			{
				return false;
			}
			bucket.Hold(flower, "Bags");
			flower.Object.StopMoving();
			// Position_state is cleared before UpdateImage so that the image is chosen with no
			// position state.
			flower.Object.Position_state = "";
			flower.UpdateImage();
			flower.UpdatePosition();
			bucket.PlaySound();
			flower.attachment.SetZOrder(1);
			return true;
		}

		public static bool Fs_put_bag_back(ObjectView bag, ObjectView dispenser)
		{
			var state = new BagDispenseState();
			state.Target = bag;
			state.Anchor = dispenser;
			if (state.Target.Object.GetObjectsOn("Bags").Count > 0)
			{
				return false;
			}
			// The vertical tolerance comes from a value stored on the dispenser; horizontally the
			// bag must be within a third of its own width (a bag 60 wide allows 20).
			if (Math.Abs(state.Target.GetPositionValue().Y - state.Anchor.GetPositionValue().Y) > state.Anchor.Object.Value(ResourceStrings.DecryptResourceString(31416)))
			{
				return false;
			}
			if (Math.Abs(state.Target.GetPositionValue().X - state.Anchor.GetPositionValue().X) > state.Target.Object.Width / 3f)
			{
				return false;
			}
			// The bag is destroyed only in the completion callback of the 0.3 s pulse.
			UiView.AnimateWithCompletion(0.3, new Action(state.Pulse), new Action<bool>(state.DestroyTarget));
			return true;
		}

		public static bool Fs_put_on_scales(ObjectView item, ObjectView scales)
		{
			scales.Hold(item, "Scales");
			item.RoomView.PlaySound("Fs_put_on_scales", false);
			// Keeps X and puts the item's bottom at 18 minus its full height plus half; an item 30
			// high gets Y 3.
			item.Object.Center = new CCPoint(item.Object.Center.X, 18f - item.Object.Height / 2f);
			item.Object.Position_state = "";
			item.UpdateImage();
			item.UpdatePosition();
			return true;
		}

		/// <summary>
		/// The first parameter is the holder; it holds one subject at a time and refuses while its
		/// own state is "backpack".
		/// </summary>
		public static bool Hold_money(ObjectView Object, ObjectView subject)
		{
			if (Object.Object.Position_state.IsEqualToString("backpack"))
			{
				return false;
			}
			if (Object.Object.GetObjectsOn("Objects").Count > 0)
			{
				return false;
			}
			Object.Hold(subject, "Objects");
			// Centers the subject with up to a few units of random offset on each axis.
			subject.Object.Center = new CCPoint(subject.Object.Width / 2f + 3f - AppUtilities.NextRandomNumber() % 6, subject.Object.Height / 2f + 3f - AppUtilities.NextRandomNumber() % 6);
			subject.ApplyPosition(subject.Object.Center);
			return true;
		}

		public static bool Hold_xray(ObjectView xray, ObjectView holder)
		{
			CCPoint touchPoint = xray.GetSuperview().ConvertPointBetweenViews(xray.GetPositionValue(), holder);
			// Only a drop whose converted X lies between 0 and the holder's width is accepted.
			if (touchPoint.X < 0f)
			{
				return false;
			}
			if (touchPoint.X > holder.Object.Width)
			{
				return false;
			}
			holder.Hold(xray, ResourceStrings.DecryptResourceString(31474));
			xray.RoomView.PlaySound("Hold_xray", false);
			xray.Object.BoolValue("enable_scroll", false);
			// Every branch sets Y to half the height plus 1; X is pushed right when it is too far
			// left, kept as it is when it fits, or clamped 5 units inside the right edge.
			if (xray.Object.Center.X < xray.Object.Width / 2f - 3f)
			{
				xray.Object.Center = new CCPoint(xray.Object.Width / 2f + 3f, xray.Object.Height / 2f + 1f);
			}
			else if (!(xray.Object.Center.X + xray.Object.Width / 2f + 5f > holder.Object.Width))
			{
				xray.Object.Center = new CCPoint(xray.Object.Center.X, xray.Object.Height / 2f + 1f);
			}
			else
			{
				xray.Object.Center = new CCPoint(holder.Object.Width - xray.Object.Width / 2f - 5f, xray.Object.Height / 2f + 1f);
			}
			xray.UpdatePosition();
			return true;
		}

		public static bool Return_phone(ObjectView phone, ObjectView view)
		{
			// The holder is looked up by name in the room; the view argument only supplies that
			// room.
			ObjectView objectView = view.RoomView.FindObject(ResourceStrings.DecryptResourceString(24172));
			objectView.Hold(phone, "Return_phone");
			view.RoomView.PlaySound("Return_phone", false);
			phone.StopSound();
			// Clearing the phone_call flag and stopping the phone's sound end the call state.
			view.RoomView.ClearFlag("phone_call");
			return true;
		}

		public static bool Return_payphone(ObjectView phone, ObjectView holder)
		{
			holder.Hold(phone, "Return_phone");
			phone.RoomView.PlaySound("Return_phone", false);
			phone.StopSound();
			phone.RoomView.ClearFlag("phone_call");
			return true;
		}

		public static bool Return_balloon(ObjectView balloon, ObjectView holder)
		{
			if (balloon.Object.IsType("string_balloon"))
			{
				holder.Hold(balloon, "balloon");
				return true;
			}
			if (balloon.Object.IsType("balloon_on_a_string"))
			{
				// A balloon on a string is not held itself; the object named by its string
				// property is held instead.
				holder.Hold(balloon.RoomView.FindObject(balloon.Object.String(ResourceStrings.DecryptResourceString(17924))), "balloon");
				return true;
			}
			return false;
		}

		public static bool Return_stethoscope(ObjectView phone, ObjectView holder)
		{
			holder.Hold(phone, "Stethoscope");
			return true;
		}

		public static bool Return_oxygen_mask(ObjectView phone, ObjectView holder)
		{
			holder.Hold(phone, "Oxygen_mask");
			return true;
		}

		public static bool Replace_iv_bag(ObjectView bag, ObjectView holder)
		{
			// Takes the holder's first subview as the bag currently hanging there. It is dropped
			// before the new bag is held, then moved to the holder's position and put down.
			var iv_bag = holder.GetSubviewList().FirstOrDefault() as ObjectView;
			if (iv_bag != null)
			{
				holder.Drop(iv_bag);
			}
			holder.Hold(bag, "Iv_bag");
			if (iv_bag != null)
			{
				iv_bag.ApplyPosition(holder.GetPositionValue());
				iv_bag.Object.Center = iv_bag.GetPositionValue();
				iv_bag.PutDown();
			}
			return true;
		}

		public static bool Stethoscope(ObjectView person, ObjectView stethoscope)
		{
			if (stethoscope.GetHidden())
			{
				return false;
			}
			CCPoint touchPoint = person.ConvertPointFromView(stethoscope.GetPositionValue(), stethoscope.GetSuperview());
			// A 40 by 40 area centred horizontally on the person, from Y 90 to 130; a person 100
			// wide gives X 30 to 70.
			CGRect area = CGRect.Make(person.Object.Width / 2f - 20f, 90f, 40f, 40f);
			if (CGRect.ContainsPoint(area, touchPoint))
			{
				stethoscope.RoomView.PlaySound("Heart_beat", true);
				return true;
			}
			if (!person.Object.PersonType.IsEqualToString("adult"))
			{
				return false;
			}
			// The second, lower area is checked only for adults whose Front item has the
			// stethoscope flag set.
			if (!((DHObject)person.Object.Wearing["Front"]).BoolValue("stethoscope"))
			{
				return false;
			}
			area = CGRect.Make(person.Object.Width / 2f - 20f, 120f, 40f, 40f);
			if (!CGRect.ContainsPoint(area, touchPoint))
			{
				return false;
			}
			stethoscope.RoomView.PlaySound("Heart_beat", true);
			return true;
		}

		public static void Stethoscope_stop(ObjectView stethoscope)
		{
			// Stops whatever PlaySound returns for the heartbeat called with the same arguments.
			stethoscope.RoomView.PlaySound("Heart_beat", true).Stop();
		}

		public static bool Return_syringe_test(DHObject Object, DHObject subject)
		{
			if (!Object.IsType("syringe"))
			{
				return false;
			}
			return true;
		}

		public static bool Return_syringe(ObjectView syringe, ObjectView box)
		{
			if (!syringe.Object.IsType("syringe"))
			{
				return false;
			}
			syringe.Object.Position_state = "backpack";
			syringe.UpdateImage();
			syringe.Object.Center = new CCPoint(box.GetPositionValue().X, box.GetPositionValue().Y + 10f);
			syringe.Object.Z = box.Object.Z - 1f;
			// The cast applies to Z before the multiplication, so Z 2.5 gives a z-order of 400.
			syringe.attachment.SetZOrder((int)syringe.Object.Z * 200);
			if (syringe.Object.Width > 50f)
			{
				// A syringe wider than 50 is scaled to 50 in X only (width 80 gives 0.625) and
				// made half transparent.
				float scale = 50f / syringe.Object.Width;
				syringe.SetScaleXValue(scale);
				syringe.SetOpacityValue(0.5f);
			}
			box.PlaySound();
			// Destroys the syringe after 0.25 s; the invoker is not kept anywhere.
			new DelayedInvoker<ObjectView>(new Action(syringe.Destroy), 0.25f);
			return true;
		}

		public static bool Hospital_bed_hover(ObjectView person, ObjectView bed)
		{
			var hover = new BedHoverState();

			hover.Target = person;
			if (hover.Target.Object.Held)
			{
				return false;
			}
			if (hover.Target.Object.IsType("machine"))
			{
				return false;
			}
			// The person's position is converted into bed coordinates and must fall inside the
			// bed's content rectangle.
			CCPoint local = bed.ConvertPointFromView(hover.Target.GetPositionValue(), hover.Target.GetSuperview());
			if (!CGRect.ContainsPoint(bed.GetContentRect(), local))
			{
				return false;
			}
			hover.Target.Object.BoolValue("is_in", true);
			UiView.Animate(0.3, new Action(hover.Shrink));
			return true;
		}
	}
}
