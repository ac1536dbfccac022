/*
 * Game interaction handlers that run when one object is used on another. Most take the acting view
 * first and the target second, and return true when the interaction is accepted. A false return
 * rejects it, and some handlers first change the thing's Z or clear a flag. The handlers that
 * carry a _test suffix apply the same acceptance rules to plain data objects before any view
 * exists. The _stop handlers undo what their partner started. That can be a Z order or a flag, so
 * the two must run as a pair.
 */
using CocosSharp;
using ExtensionMethods;
using System;
using Nodes;
using Bags;
using GameData;
using Timestamps;

using Randomness;
using Dictionaries;
using Localization;

namespace BriroVia
{
	partial class Interactions
	{

		/// <summary>
		/// Looks up the ride named by the surface's "surface_name" and reads its "infant" bag,
		/// keyed by person type. A ride with no bag accepts everyone. A ride with a bag accepts
		/// only the person types whose entry is true.
		/// </summary>
		public static bool Sit_in_ride_test(DHObject person, DHObject surface)
		{
			DHObject ride = ResourceCache.GetCachedObject(surface.String("surface_name"));
			PropertyBag infant = ride.ObjectValue("infant") as PropertyBag;

			return infant == null || infant.ValueForKey(person.PersonType).BoolValue();
		}

		/// <summary>
		/// Applies the same infant rule as Sit_in_ride_test, but on the ride's view in the person's
		/// room, and seats the person only when that rule allows it.
		/// </summary>
		public static bool Sit_in_ride(ObjectView person, ObjectView surface)
		{
			ObjectView otherObject = person.RoomView.FindViewForObject(ResourceCache.GetCachedObject(surface.Object.String("surface_name")));

			PropertyBag infant = otherObject.Object.ObjectValue("infant") as PropertyBag;

			bool preferredRide = true;
			if(infant != null)
				preferredRide = infant.ValueForKey(person.Object.PersonType).BoolValue();

			if(preferredRide)
				person.Sit(otherObject);
			else
			    return false;
			return true;
		}

		public static bool Return_pump(ObjectView pump, ObjectView holder)
		{
			// Centre is reset to the origin once the pump is held at "pump_holder". Insert_pump
			// does the same at "waterpump".
			holder.Hold(pump, "pump_holder");
			pump.Object.Center = new CCPoint(0.0f, 0.0f);

			return true;
		}

		public static bool Insert_pump(ObjectView pump, ObjectView tank)
		{
			tank.Hold(pump, "waterpump");
			pump.Object.Center = new CCPoint(0.0f, 0.0f);
			return true;
		}

		public static bool Put_on_car_seat(ObjectView file, ObjectView bed)
		{
			bed.Hold(file, "in_car");
			return true;
		}

		public static bool Place_mop(ObjectView xobject, ObjectView subject)
		{
		    xobject.PlayDropSound();

		    // The drop sound plays for every mop placement, but only the object with this exact
		    // name switches to its rack image.
		    if (xobject.Object.Name == "1__bucket__mop_rack")
		    {
		      xobject.Object.Position_state = "mop_rack";
		      xobject.UpdateImage();
		    }

		    return true;
		}

		public static bool Drinking_fountain_z(ObjectView person, ObjectView fountain)
		{
		    ParticleEmitter emitter = null;
		    ObjectView particle = fountain.RoomView.GetViewByName("particle_view");
		    // If several emitters are present, the last one in the subview list wins.
		    foreach (var view in particle.GetSubviewList())
		    {
		        if (view is ParticleEmitter)
		        {
		            emitter = (ParticleEmitter)view;
		        }
		    }

		    if (emitter == null)
		        return false;

		    if (emitter.Stopped())
		        return false;

		    // Putting the person one Z step below the fountain draws them behind it while the
		    // emitter runs. Drinking_fountain_z_stop later restores a fixed high order.
		    person.attachment.SetZOrder(fountain.attachment.GetZOrder() - 1);

		    return true;
		}

		public static bool Drinking_fountain_z_stop(ObjectView xobject)
		{
			xobject.attachment.SetZOrder(200000);

			return true;
		}

		public static bool Hairdryer(ObjectView person, ObjectView dryer)
		{
			float r = person.Object.Value("hair_red"), g = person.Object.Value("hair_green");

			// Each channel drops by 0.5, and anything that ends below 1 snaps to 0. For example,
			// 1.2 becomes 0.7 and then 0, while 2.0 becomes 1.5 and is kept.
			r -= 0.5f;
			g -= 0.5f;

			if(r < 1f)
				r = 0f;

			if(g < 1f)
				g = 0f;

			person.Object.ValueValue("hair_red", r);
			person.Object.ValueValue("hair_green", g);
			person.Object.BoolValue("hairdrying", true);
			return true;
		}

		public static bool Hairdryer_stop(ObjectView Object)
		{
		    // Clears the flag on the object being dried rather than on the dryer view passed in.
		    Object.InteractingWith.Object.BoolValue("hairdrying", false);

			return true;
		}

		public static bool Snuff_candle(ObjectView candle, ObjectView dryer)
		{
			candle.Object.BoolValue("lit", false);
			// The candle's holder is unlit along with the candle.
			candle.Object.GetObjectOn("candleholder_99").BoolValue("lit", false);

			return true;
		}

		public static bool Trampoline_bounce(ObjectView Object, ObjectView trampoline)
		{
		    foreach (ObjectView objectOn in Object.RoomView.GetSubviewList())
		    {
		        // Only movable objects other than the bouncer, resting at or below the
		        // trampoline's top and not already moving vertically, receive an impulse.
		        if (objectOn != Object
		            && objectOn.Object.Movable
		            && objectOn.Object.Z <= trampoline.Object.Z + trampoline.Object.Height)
		        {
		            if (CGRect.GetMaxX(objectOn.GetFrameRect()) < CGRect.GetMaxX(trampoline.GetFrameRect())
		                && objectOn.Object.Vector_y == 0)
				{
		            // The impulse scales with the bouncer's speed, inversely with the object's
		            // height, and falls off linearly with horizontal distance. A speed of 10, a
		            // height of 90 and a distance of 150 give 10·180/90·(1−150/600) = 15. At a
		            // distance of 600 the impulse is zero.
		            objectOn.Object.Vector_y = Object.Object.Vector_y * 180f / objectOn.Object.Height *
		                                       (1f - Math.Abs(objectOn.Object.Center.X - Object.Object.Center.X) / 600f);
				}
		        }
		    }

            return true;
        }

		public static bool Car_junction(ObjectView car, ObjectView road) { return true; }

		public static bool Car_junction_stop(ObjectView car) { return true; }

		public static bool Car_road(ObjectView car, ObjectView road) { return true; }

		public static bool Car_road_stop(ObjectView car) { return true; }

		public static bool Return_mask_test(DHObject Object, DHObject subject)
		{
			if(Object.IsType("surgery_mask_0"))
				return true;

			return false;
		}

		/// <summary>
		/// Drops the mask into the box. The mask is placed just above the box centre and behind it,
		/// shrunk and faded if it is wide, and destroyed a quarter second later.
		/// </summary>
		public static bool Return_mask(ObjectView syringe, ObjectView box)
		{
			float scaleFactor = 0.5f;

			syringe.Object.Position_state = "";
			syringe.UpdateImage();

			// Reset
			syringe.Object.Center = new CCPoint(box.GetPositionValue().X, box.GetPositionValue().Y+10f);
			syringe.Object.Z = box.Object.Z - 1f;
			// The Z order is derived from Z. For example, Z 3 gives order 600.
			syringe.attachment.SetZOrder((int) (syringe.Object.Z*200f));

			if(syringe.Object.Width > 50f)
			{
				// Widths over 50 are squeezed horizontally to 50. A width of 100 gives a scale of
				// 0.5.
				scaleFactor = 50f / syringe.Object.Width;
				syringe.SetScaleXValue(scaleFactor);
				syringe.SetOpacityValue(0.5f);
			}

			box.PlaySound();
			syringe.ScheduleOnce(syringe.Destroy, 0.25f);

			return true;
		}

		public static bool Put_in_mall_lift(ObjectView thing, ObjectView box)
		{
			DHObject boxBucket = ResourceCache.GetCachedObject(box.Object.String("lift_name") + "_1");

			bool attachedToBucket = thing.Object.Room == boxBucket.Room;

			// The thing is rejected, and its Z set to 590, if it is in a different room from the
			// lift's "_1" bucket or that bucket is of the excluded type.
			if (!attachedToBucket
				|| boxBucket.String("bucket_type") == ResourceStrings.DecryptResourceString(32164))
			{
				thing.Object.Z = 590f;
                System.Console.WriteLine("foo");
				return false;
			}

			// Converts the thing's point raised by half its frame height into box coordinates, and
			// accepts only when that point lies inside the box's content rect.
			CCPoint r = box.ConvertPointFromView(new CCPoint(thing.GetPositionValue().X,
                thing.GetPositionValue().Y + thing.GetFrameRect().Size.Height / 2.0f), thing.GetSuperview());

			if (!CGRect.ContainsPoint(box.GetContentRect(), r))
			{
				return false;
			}

			DHObject heldBucket = ResourceCache.GetCachedObject(box.Object.String("lift_name") + ResourceStrings.DecryptResourceString(32214));
			ObjectView bucketView = box.RoomView.FindViewForObject(heldBucket);

			bucketView.Hold(thing, "floor");
			// The holder of the bucket is marked held until three seconds from now, in UTC.
			heldBucket.Held_by.ObjectValue("held_till", new TimeStamp(DateTime.UtcNow.AddSeconds(3.0)));

			return true;
		}

		public static bool Pizzapie_subview_check(ObjectView pizza, CCPoint pv)
		{
			// A pizza passes only while it is held by a pizza plate.
			if(pizza.Object.IsHeld)
				if(pizza.Object.Held_by.IsType("pizza_plate"))
					return true;

			return false;
		}

		public static bool Null_subview_check(ObjectView obj, CCPoint pv)
		{
			return false;
		}

		public static bool Surface(ObjectView thing, ObjectView surface)
		{
			// Turtles are handled differently. They may be accepted while animated if the surface
			// carries a certain flag, are refused when they land at or above the surface top, and
			// keep their landing height.
			var runAgainOnFloor = thing.Object.IsType("turtle");

			if (thing.Object.Animator_method != null
				&& !thing.Object.Bool(ResourceStrings.DecryptResourceString(8174))
				&& !(runAgainOnFloor && surface.Object.Bool(ResourceStrings.DecryptResourceString(5766))))
			{
				return false;
			}

			var _leftSide = surface.ConvertPointFromView(new CCPoint(0, 0f), thing);
			var _rightSide = surface.ConvertPointFromView(new CCPoint(thing.Object.Width, 0), thing);

			// Not close enough to left of surface
			if (_leftSide.X < -50f)
			{
				return false;
			}

			// Not close enough to right of surface
			if (_rightSide.X > surface.Object.Width + 50f)
			{
				return false;
			}

			int topOfSurface = (int)surface.Object.Value("placement_height");
			int hole = (int)surface.Object.Value("hole_size");

			var _bottomOfThingOnNewSurface = surface.ConvertPointFromView(new CCPoint(thing.Object.Width / 2, thing.Object.Height), thing);

			if (runAgainOnFloor && _bottomOfThingOnNewSurface.Y >= topOfSurface)
			{
				return false;
			}

			surface.Hold(thing, "floor");

			thing.Object.Position_state = "";
			thing.UpdateImage();

			if (!runAgainOnFloor)
			{
				// Non-turtles get their bottom clamped into the band from hole to hole plus
				// placement height. With hole 20 and top 100, a bottom at 10 lands at 20 plus a
				// random offset below 100, a bottom at 150 lands at 120, and a bottom at 60 stays
				// where it is.
				if (_bottomOfThingOnNewSurface.Y < hole)
					thing.Object.Center = new CCPoint(thing.Object.Center.X, -(thing.Object.Height / 2) + hole + (AppUtilities.NextRandomNumber() % (int)surface.Object.Value("placement_height")));
				else if (_bottomOfThingOnNewSurface.Y >= hole + topOfSurface)
					thing.Object.Center = new CCPoint(thing.Object.Center.X, -(thing.Object.Height / 2) + hole + topOfSurface);
				else
					thing.Object.Center = new CCPoint(thing.Object.Center.X, _bottomOfThingOnNewSurface.Y - thing.Object.Height / 2);
			}

			// Any tolerated overhang is then pulled back so the thing sits fully within the
			// surface width.
			if (_leftSide.X < 0)
			{
				thing.Object.Center = new CCPoint(thing.Object.Width / 2, thing.Object.Center.Y);
			}

			if (_rightSide.X > surface.Object.Width)
			{
				thing.Object.Center = new CCPoint(surface.Object.Width - thing.Object.Width / 2, thing.Object.Center.Y);
			}

			// The per-object _z_disparity offset is applied last, after all clamping.
			thing.Object.Center = new CCPoint(thing.Object.Center.X, thing.Object.Center.Y + thing.Object.Value("_z_disparity"));
			thing.UpdatePosition();
			thing.PlayDropSound();
			// Lets the surface update itself after gaining the new item.
			Holders.Surface(surface);

			return true;
		}

		public static bool Sausage_in_bun(ObjectView bun, ObjectView sausage)
		{
			// Only a plain, untoasted bun and a plain sausage can combine.
			if (bun.Object.State != "")
				return false;

			if (bun.Object.Position_state == "toast")
				return false;

			if (sausage.Object.State != "")
				return false;

			int margin = sausage.Object.Moving ? 5 : 10;

			// The sausage's position must fall in a square centred on the bun: 10×10 while the
			// sausage is being moved, otherwise 20×20.
			CGRect target = CGRect.Make(bun.Object.Width/2 - margin, bun.Object.Height/2 - margin, margin + margin, margin + margin);

			if (!CGRect.ContainsPoint(target, bun.ConvertPointFromView(sausage.GetPositionValue(), sausage.GetSuperview())))
				return false;

			sausage.Destroy();

			DHObject sausObj = ResourceCache.GetCachedObject("hotdog").Copy();
			bun.RoomView.Model.AddObject(sausObj);

			ObjectView sausageView = new ObjectView(sausObj);
			CCPoint pos = bun.GetPositionValue();
			ObjectView holderView = null;
			string hold_position = null;
			// Position, Z, z order, moving state and holder are all read before the bun is
			// destroyed, so the hotdog takes them from the bun as it was.
			float z_val = bun.Object.Z;
			float zOrder = bun.attachment.GetZOrder();
			bool wasMoving = bun.Object.Moving;
			PlayfieldLayer roomView = bun.RoomView;

			if (bun.Object.Held)
			{
				holderView = (ObjectView)bun.GetSuperview();
				hold_position = bun.Object.Held_by.WhereHolding(bun.Object);
			}

			bun.Destroy();

			// A held bun's hotdog is held at the same spot by the same holder, while a free bun's
			// hotdog goes straight into the room.
			if (holderView != null)
			{
				holderView.Object.HoldOn(sausageView.Object, hold_position);
				holderView.AddSubview(sausageView);
			}
			else
			{
				roomView.AddChildView(sausageView);
			}

			sausageView.ApplyPosition(pos);
			sausageView.Object.Center = pos;
			sausObj.Z = z_val;
			sausageView.attachment.SetZOrder((int)zOrder);

			// A bun that was being carried hands off by putting the new hotdog down.
			if (wasMoving)
				sausageView.PutDown();

			return true;
		}

	}
	
}
