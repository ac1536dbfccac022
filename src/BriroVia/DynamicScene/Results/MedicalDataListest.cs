/*
 * Static handlers for a hospital scene decide whether a dragged object may be dropped on or used
 * with another object, and apply the result. Each bool handler refuses with false after checks on
 * position, type or state. On success it usually moves the object into a named slot with Hold,
 * updates state strings and images, and plays a drop sound. The hover handlers set the "Zoomed"
 * flag, and the two bed-placement handlers require it, so a hover must come before the drop.
 */
using System;
using CocosSharp;
using Collections2;
using ExtensionMethods;
using Nodes;
using Randomness;
using Scheduling;

namespace BriroVia
{
	partial class Interactions
	{
		/// <summary>
		/// Resets the x scale to 1.1 only while the person is moving, and always clears "Zoomed",
		/// so a later bed drop is refused.
		/// </summary>
		public static void Hospital_bed_hover_stop(ObjectView person)
		{
			if (person.Object.Moving)
			{
				person.SetScaleXValue(1.1f);
			}
			person.Object.BoolValue("Zoomed", false);
		}

		public static bool Hospital_room_bed_hover(ObjectView person, ObjectView bed)
		{
			var context = new HoverContext();
			context.Target = person;
			// A held person is never treated as hovering over the bed.
			if (person.Object.Held)
				return false;
			// Converts the person's position into the bed's coordinate space so it can be tested
			// against the bed's content rect.
			var point = bed.ConvertPointFromView(person.GetPositionValue(), person.GetSuperview());
			if (!CGRect.ContainsPoint(bed.GetContentRect(), point))
				return false;
			person.Object.BoolValue("Zoomed", true);
			// Doctors are marked "Zoomed" but skip the shrink animation.
			if (person.Object.PersonType.IsEqualToString("doctor"))
				return true;
			// Runs the context's Shrink over 0.3 seconds, with the context's Target set to the
			// person.
			UiView.Animate(0.3, new Action(context.Shrink));
			return true;
		}

		/// <summary>
		/// Same behaviour as Hospital_bed_hover_stop.
		/// </summary>
		public static void Hospital_room_bed_hover_stop(ObjectView person)
		{
			if (person.Object.Moving)
			{
				person.SetScaleXValue(1.1f);
			}
			person.Object.BoolValue("Zoomed", false);
		}

		public static bool Mask(ObjectView person, ObjectView mask)
		{
			if (person.Object.PersonType.IsEqualToString("doctor"))
				return false;

			if (person.Object.IsType("Patient"))
				return false;

			// Accepts only when the mask is within 40 horizontally and 20 vertically of the centre
			// of the person's "dest" rect. For example, a centre of (100,50) and a mask at
			// (130,65) give dx 30 and dy 15, so the mask is worn.
			var point = person.ConvertPointFromView(mask.GetPositionValue(), mask.GetSuperview());
			var rect = person.Object.GetRectFor("dest").Absolute();
			if (Math.Abs(CGRect.GetMidY(rect) - point.Y) > 20f)
				return false;
			if (Math.Abs(CGRect.GetMidX(rect) - point.X) > 40f)
				return false;
			mask.Object.Position_state = "worn";
			mask.UpdateImage();
			person.Hold(mask, "dest");
			mask.Object.Position_state = "worn";
			mask.UpdatePosition();
			return true;
		}

		public static bool Oxygen_mask(ObjectView person, ObjectView mask)
		{
			var point = person.ConvertPointFromView(mask.GetPositionValue(), mask.GetSuperview());
			// Accepts x within 10 of the person's horizontal middle and y between 20 and 90. A
			// width of 80 allows x from 30 to 50.
			if (point.X < person.Object.Width / 2f - 10f)
				return false;
			if (point.X > person.Object.Width / 2f + 10f)
				return false;
			if (point.Y < 20f)
				return false;
			if (point.Y > 90f)
				return false;
			person.Hold(mask, "dest");
			mask.Object.Position_state = "worn";
			mask.UpdateImage();
			mask.UpdatePosition();
			return true;
		}

		public static bool Put_file_on_bed(ObjectView file, ObjectView bed)
		{
			// Unconditional: any file is accepted into the "content" slot.
			bed.Hold(file, "content");
			file.PlayDropSound();
			return true;
		}

		public static bool Put_in_hospital_bed(ObjectView person, ObjectView bed)
		{
			// Requires the "Zoomed" flag from the hover handler.
			if (!person.Object.Bool("Zoomed"))
				return false;
			// Takes the first object in the "dest" slot, if there is one, as the mattress. It is
			// dropped and shifted 50 to the right so the person can take the slot.
			var innerObjects = (ObjectList)bed.Object.GetObjectsOn("dest");
			var mattress = innerObjects.Count > 0 ? innerObjects[0] as DHObject : null;
			if (mattress != null)
			{
				var subView = bed.FindObjectView(mattress);
				bed.Drop(subView);
				subView.Object.Center = new CCPoint(subView.Object.Center.X + 50f, subView.Object.Center.Y);
			}
			bed.Hold(person, "dest");
			// For a non-negative random number the result is 45 to 64. For example, 73 % 20 = 13,
			// and 13 + 45 = 58.
			bed.Object.ValueValue("mattress_state", AppUtilities.NextRandomNumber() % 20 + 45);
			return true;
		}

		public static bool Put_in_hospital_room_bed(ObjectView person, ObjectView bed)
		{
			// Same steps as Put_in_hospital_bed.
			if (person.Object.Bool("Zoomed"))
			{
				var innerObjects = (ObjectList)bed.Object.GetObjectsOn("dest");
				var mattress = innerObjects.Count > 0 ? innerObjects[0] as DHObject : null;
				if (mattress != null)
				{
					var subView = bed.FindObjectView(mattress);
					bed.Drop(subView);
					subView.Object.Center = new CCPoint(subView.Object.Center.X + 50f, subView.Object.Center.Y);
				}
				bed.Hold(person, "dest");
				bed.Object.ValueValue("mattress_state", AppUtilities.NextRandomNumber() % 20 + 45);
				return true;
			}
			return false;
		}

		public static bool Hold_patient_file(ObjectView file, ObjectView holder)
		{
			// Only one file is allowed per holder.
			if (holder.Object.GetObjectOn("person_file") != null)
				return false;
			holder.Hold(file, "person_file");
			file.PlayDropSound();
			return true;
		}

		public static bool Stamp_prescription(ObjectView paper, ObjectView stamp)
		{
			// Stamps only paper with an empty Position_state, and only when the stamp's Vector_y
			// is at least 5. The room is then flagged "stamped".
			if (!paper.Object.Position_state.IsEqualToString(""))
				return false;
			if (stamp.Object.Vector_y < 5f)
				return false;
			paper.Object.State = "stamped";
			paper.UpdateImage();
			stamp.RoomView.BoolValue("stamped", true);
			return true;
		}

		public static bool Inject(ObjectView person, ObjectView syringe)
		{
			if (!syringe.Object.State.IsEqualToString(""))
				return false;
			// Maps the syringe's local point (0, Height) into the person's space for the
			// transparency test.
			var point = person.ConvertPointFromView(new CCPoint(0f, syringe.Object.Height), syringe);
			// Moving at speed 100 or more, or over a transparent pixel, resets the medicine level
			// to 0, so progress starts again.
			if (!(syringe.Object.MovingSpeed() < 100d) || person.IsTransparentAtXAndY((int)point.X, (int)point.Y))
			{
				syringe.Object.ValueValue("medicine_level", 0);
				return false;
			}
			var medicineLevel = (int)syringe.Object.Value("medicine_level");

			// Each accepted call adds one and returns true. Levels up to 50 are stored, and the
			// call that reaches 51 marks the syringe "injected".
			medicineLevel++;
			if (medicineLevel <= 50)
			{
				syringe.Object.ValueValue("medicine_level", medicineLevel);
				return true;
			}
			syringe.Object.State = "injected";
			syringe.UpdateImage();
			return true;
		}

		public static bool Hold_balloon(ObjectView file, ObjectView bed)
		{
			bed.Hold(file, "helium");
			// Puts the balloon's vertical centre at half the holder's height.
			file.Object.Center = new CCPoint(file.Object.Center.X, bed.Object.Height / 2f);
			return true;
		}

		public static bool Put_baby_in_crib(ObjectView person, ObjectView bed)
		{
			// Accepts only persons whose type is "doctor", and only inside the crib's frame.
			if (!person.Object.PersonType.IsEqualToString("doctor"))
				return false;
			if (!CGRect.ContainsPoint(bed.RoomView.ConvertRectToView(bed.GetFrameRect(), bed.GetSuperview()), person.GetPositionValue()))
				return false;
			var innerObjects = (ObjectList)bed.Object.GetObjectsOn(null);
			var mattress = innerObjects[0] as DHObject;
			if (mattress != null)
			{
				var subView = bed.FindObjectView(mattress);
				// The current occupant's Position_state is cleared, then it is dropped and shifted
				// 50 to the right.
				subView.Object.Position_state = "";
				bed.Drop(subView);
				subView.Object.Center = new CCPoint(subView.Object.Center.X + 50f, subView.Object.Center.Y);
			}
			bed.Hold(person, null);
			person.Object.Position_state = "in_crib";
			person.UpdateImage();
			return true;
		}

		public static bool Hang_on_hook(ObjectView Object, ObjectView hook)
		{
			ObjectList innerObjects = null;
			// Only tubes and clothes can hang on the hook.
			if (Object.Object.IsType("tube") || Object.Object.IsType("clothes"))
				innerObjects = hook.Object.GetObjectsOn("holding") as ObjectList;
			else
				return false;
			if (innerObjects != null && innerObjects.Count > 0)
			{
				// Iterates over a copy so that dropping items does not alter the sequence being
				// enumerated.
				foreach (var o in new ObjectList(innerObjects))
				{
					var dh = o as DHObject;
					if (dh == null)
						continue;
					// An item of the same kind already on the hook is moved to room coordinates,
					// dropped and placed at minimum z, which replaces it.
					if ((dh.IsType("clothes") && Object.Object.IsType("clothes")) || (dh.IsType("tube") && Object.Object.IsType("tube")))
					{
						var subview = hook.FindObjectView(dh);
						subview.ApplyPosition(subview.RoomView.ConvertPointFromView(subview.GetPositionValue(), subview.GetSuperview()));
						hook.Drop(subview);
						subview.Object.PlaceAtMinz(subview.GetPositionValue(), 0f);
						subview.UpdatePosition();
					}
				}
			}
			hook.Hold(Object, "holding");
			// Hanging anything clears the room's "prescription_done" flag.
			hook.RoomView.BoolValue("prescription_done", false);
			return true;
		}

		public static bool Hospital_bed_tray_place_test(DHObject item, DHObject bag)
		{
			if (item.IsType("fruit"))
				return false;
			return true;
		}
		public static bool Hospital_bed_tray_place(ObjectView item, ObjectView bag)
		{
			// Stops horizontal motion, then sets the centre y to -Height/2 + 35 + table_offset.
			// For example, height 40 and offset 0 give a centre y of 15.
			item.Object.Vector_x = 0;
			bag.Hold(item, "content");
			item.Object.Position_state = "";
			item.UpdateImage();
			item.PlayDropSound();
			item.Object.Center = new CCPoint(item.Object.Center.X, -item.Object.Height / 2f + 35f + item.Object.Value("table_offset"));
			item.UpdatePosition();
			return true;
		}

		public static bool Hospital_place_in_basket_test(DHObject fruit, DHObject basket)
		{
			// Matches when the fruit's name equals the basket's "name_test" string.
			if (fruit.Name.IsEqualToString(basket.String("name_test")))
				return true;
			return false;
		}

		public static bool Hospital_place_in_basket(ObjectView fruit, ObjectView basket)
		{
			if (!fruit.Object.Name.IsEqualToString(basket.Object.String("name_test")))
				return false;
			// Places the fruit at the basket's top edge, behind the basket in z and scaled to
			// 0.85, then destroys it after 0.25 seconds.
			fruit.Object.Center = new CCPoint(basket.GetPositionValue().X, basket.GetPositionValue().Y - basket.Object.Height / 2f);
			fruit.Object.Z = basket.Object.Z - 1;
			fruit.SetScaleXValue(0.85f);
			fruit.PlayDropSound();
			new DelayedInvoker<ObjectView>(new Action(fruit.Destroy), 0.25f);

			return true;
		}

		public static bool Hold_coffee_vend_cup(ObjectView cup, ObjectView vend)
		{
			// Accepts a cup or a lid only when the "cup" slot is empty.
			if (!cup.Object.IsType("cup") && !cup.Object.IsType("cup_lid"))
				return false;
			if (vend.Object.GetObjectOn("cup") != null)
				return false;
			vend.Hold(cup, "cup");
			if (cup.Object.IsType("cup_lid"))
			{
				// A lid is raised by 4 and the new position is applied to the view.
				cup.Object.Center = new CCPoint(cup.Object.Center.X, cup.Object.Center.Y + 4f);
				cup.ApplyPosition(cup.Object.Center);
			}
			cup.PlayDropSound();
			return true;
		}

		public static bool Return_tray(ObjectView tray, ObjectView holder)
		{
			if (!tray.Object.IsType("tray"))
				return false;
			holder.Hold(tray, "tray");
			tray.PlayDropSound();
			// Copies the view's position back into Center after the Hold.
			tray.Object.Center = tray.GetPositionValue();
			return true;
		}
	}
}
