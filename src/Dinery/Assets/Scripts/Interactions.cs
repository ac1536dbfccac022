/*
 * Static interaction handlers for a CocosSharp scene, each receiving the ObjectViews involved and
 * returning a bool; most return false when their guard checks fail. The guards read the model
 * behind each view (held flag, state string, type, name, speed, vertical direction) before
 * anything changes. Accepted interactions update that model, reparent views through Hold or
 * HoldOn, refresh images or positions, and end with a sound, a room event or an animation. Each
 * "_stop" handler undoes something its counterpart set, either the bottle tilt or a boolean flag,
 * so both must be wired to the same interaction.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using Nodes;

namespace BriroVia
{
    internal partial class Interactions
    {

        /// <summary>
	/// moves a quantity of mustard on hotdog
	/// </summary>
	/// <returns><c>true</c>, if move was moustarded, <c>false</c> otherwise.</returns>
	public static bool Mustard_on_hotdog(ObjectView hotdog, ObjectView bottle)
		{	
			//hold object
			if (bottle.Object.Held)
				return false;

			// The bottle is tilted to -110 before the collision test, so it tilts even when no
			// drop lands; Mustard_on_hotdog_stop sets it back to -90.
			bottle.SetRotationValue(-110f);

			int value;
			// The stored mustard count is a float and is truncated to int here before being
			// incremented.
			value = (int)hotdog.Object.Value(DHGameConstants.kSCENDEMO_ATTR_MUSTARD);

			//check collisions
			if (hotdog.ConvertPointFromView(new CCPoint(0,0), bottle).X > 5f && hotdog.Object.Value (bottle.Object.Name) == 0f) {
				
				// A drop is added only when the bottle's origin, converted into hotdog space, has
				// X > 5 and the hotdog's value keyed by the bottle's name is still 0. For example,
				// with mustard at 2 the count becomes 3 and both keys store 3, and the nonzero
				// bottle key then blocks further drops from that bottle.
				value++;

				//drop quantity
				hotdog.Object.ValueValue(bottle.Object.Name, value);
				hotdog.Object.ValueValue(DHGameConstants.kSCENDEMO_ATTR_MUSTARD, value);

				bottle.PlaySound();
			}
			
			// Once the held check passes, the result is true whether or not a drop was added.
			return true;
		}


		

		/// <summary>
		/// a quantity of ketchup on fries
		/// </summary>
		public static bool Ketchup_on_fries (ObjectView fries, ObjectView bottle)
		{	
            if (bottle.Object.Held)
				return false;
			
			//do not interact with moving objects
            if (fries.Object.Position_state.IsEqualToString(DHGameConstants.kSCENDEMO_VALUE_POSITION_MOVING))
				return false;

			bottle.SetRotationValue(-110f);

			// Ketchup is applied once: if the state string already contains the ketchup attribute,
			// the call succeeds without changing anything.
			if (fries.Object.State.Contains (DHGameConstants.kSCENDEMO_ATTR_KETCHUP))
				return true;

			//collision
			CCPoint point = fries.ConvertPointFromView(new CCPoint(0, 0), bottle);
			// Both coordinates of the bottle origin in fries space are tested. For example, (10,
			// 20) adds ketchup, while (10, 30) or (3, 20) does not.
			if (point.X > 5f)
			{
				//add a drop
				if (point.Y < 25)
				{
					// The attribute is appended to the existing state string, which is what the
					// Contains check above later detects.
					fries.Object.State = fries.Object.State + DHGameConstants.kSCENDEMO_ATTR_KETCHUP;

					fries.UpdateImage();

					bottle.PlaySound();
				}
			}

            return true;
		}

        
        
		/// <summary>
		/// interaction with ketchup and fries
		/// </summary>
		public static bool Ketchup_on_fries_stop(ObjectView bottle)
		{
			// The tilt is reset only while the bottle is still moving, and the method returns true
			// either way.
			if (bottle.Object.Moving)
			{
				bottle.SetRotationValue(-90f);
			}
			
			return true;
		}	

		/// <summary>
		/// stop mustard on hotdog
		/// </summary>
		/// <returns><c>true</c>, if On hotdog stop was mustarded, <c>false</c> otherwise.</returns>
		public static bool Mustard_on_hotdog_stop(ObjectView bottle)
		{	
			if (bottle.Object.Moving)
			{
				bottle.SetRotationValue(-90f);
			}
			
			return true;
		}

		/// <summary>
		/// The cake is accepted only when its name equals the basket's string attribute; the 0.25 s
		/// Lift animation and the Destroy scheduled after 0.25 s use the same duration, so removal
		/// follows the end of the lift.
		/// </summary>
		public static bool Mall_return_cake(ObjectView cake, ObjectView basket){
			CakeReturnState state = new CakeReturnState();
			state.Target = cake;
			if (state.Target.Object.Name.IsEqualToString(basket.Object.String(DHGameConstants.kSCENDEMO_ATTR_BASKET))) {				
				UiView.Animate(0.25, state.Lift);
				((CCNode)state.Target).ScheduleOnce(state.Target.Destroy, 0.25f);
				return true;
			}
			return false;
		}
	
		
		public static bool Return_bowl(ObjectView carton, ObjectView holder){
            // Both checks must pass: the state must equal the held attribute exactly, and the type
            // must be bowl.
            if (!carton.Object.State.IsEqualToString(DHGameConstants.kSCENDEMO_ATTR_HELD))
				return false;

            if (!carton.Object.IsType(DHGameConstants.kSCENDEMO_ATTR_BOWL))
                return false;



            holder.Hold(carton, DHGameConstants.kBOWL_NODE);




            // Center is copied from the view's position after Hold, keeping the model's stored
            // center in step with the view.
            carton.Object.Center = carton.GetPositionValue();

            holder.PlaySound();
			return true;
		}
		

		/// <summary>
		/// Return the container to its place.
		/// </summary>
		public static bool Return_carton(ObjectView carton, ObjectView holder){
			if (!carton.Object.State.IsEqualToString(DHGameConstants.kSCENDEMO_ATTR_HELD))
				return false;


			// The carton is matched by the carton type and then held under the bowl resource key.
			if (!carton.Object.IsType(DHGameConstants.kCARTON_NODE))
                return false;
            holder.Hold(carton, DHGameConstants.kSCENDEMO_RESOURCE_KEY_BOWL);



			carton.Object.Center = carton.GetPositionValue();

            holder.PlaySound();
			return true;
		}
        
		public static bool Return_paper_cup(ObjectView cup, ObjectView holder)
		{
			// Only the type is checked here; there is no held-state test as in the bowl and carton
			// handlers.
			if (!cup.Object.IsType(DHGameConstants.kSCENDEMO_RESOURCE_KEY_JAR))
                return false;

			holder.Hold(cup, DHGameConstants.kSCENDEMO_RESOURCE_KEY_PAPER);
			cup.Object.Center = cup.GetPositionValue();

			
			//play
			holder.PlaySound();

			return true;
		}
		
		/// <summary>
        /// Returns the sushi to its place.
		/// </summary>
		public static bool Return_sushi(ObjectView sushi, ObjectView holder)
		{
			// The ScaleSequence keeps the sushi as its target so that its animation and destroy
			// callbacks act on that view.
			ScaleSequence state = new ScaleSequence();
			state.Target = sushi;

			if (!state.Target.Object.IsType(DHGameConstants.kSCENDEMO_ATTR_SUSHI))
				return false;

			//check for a box.
			var plates = holder.Object.GetObjectsOn (DHGameConstants.kSCENDEMO_ATTR_BOX_NODE) as Collections2.ObjectList;
			
			// If a plate in the box carries the same sushi value as the incoming piece, the piece
			// animates out and is destroyed instead of being stored.
			for (int k = 1; k < plates.Count; k++)
			{
				if  ((int)((DHObject)(object)plates[k]).Value (DHGameConstants.kSCENDEMO_ATTR_SUSHI) == state.Target.Object.Value (DHGameConstants.kSCENDEMO_ATTR_SUSHI))
				{
					// The 0.3 s ease-in-out animation runs state.Animate and then calls
					// DestroyTarget on completion.
					UiView.AnimateInternal(0.3, 0d, AnimationOptions.EaseType.EaseInOut, state.Animate, state.DestroyTarget);
					return true;
				}
			}

			// With no match, the piece is registered on the box node in the model, added as a
			// subview, and then the holder's pieces are laid out again.
			holder.Object.HoldOn (state.Target.Object, DHGameConstants.kSCENDEMO_ATTR_BOX_NODE);

			holder.AddSubview (state.Target);

			Animations.Arrange_sushi (holder);

			return true;
		}


		public static bool Chopstick_return(ObjectView sticks, ObjectView box)
		{
			ChopstickReturnState state = new ChopstickReturnState();
			state.Target = sticks;
			state.Anchor = box;

			// Chopsticks that still have subviews attached are refused.
			if (state.Target.GetSubviewList().Count > 0)
				return false;

			state.Target.Object.Position_state = DHGameConstants.kSCENDEMO_VALUE_POSITION_BACK;

			state.Target.UpdateImage();

			state.Target.SetRotationValue(-90f);

			// After the chopsticks are set to the back position state, re-imaged and rotated to
			// -90, they are squashed over 0.3 s and then destroyed; the sound plays from the box.
			UiView.AnimateInternal(0.3, 0d, AnimationOptions.EaseType.EaseInOut, state.Squash, state.DestroyTarget);

			//play
			state.Anchor.PlaySound();

			return true;
		}
		

		/// <summary>
		/// places the sushitray on its holder.
		/// </summary>
		public static bool Return_sushitray(ObjectView tray, ObjectView holder)
		{
			// The tray is matched by exact name rather than by type.
			if (!tray.Object.Name.IsEqualToString (DHGameConstants.kSUSHIO_NODE))
				return false;

			holder.Hold (tray, DHGameConstants.kTRAY_NODE);

			//updates position
			tray.Object.Center = tray.GetPositionValue();

			tray.PlayDropSound ();

			return true;
		}
		

		/// <summary>
		/// regresse o pires
		/// </summary>
		public static bool Return_saucer(ObjectView tray, ObjectView holder)
		{
			if (!tray.Object.IsType(DHGameConstants.kSCENDEMO_VALUE_PLATE) )
				return false;

			//plate
			holder.Hold(tray, DHGameConstants.kSAUCER_NODE);

			//updates position
			tray.Object.Center = tray.GetPositionValue();

			// The count is read after Hold. With at most 2 objects on the saucer node only the
			// drop sound plays; with 3 or more, the tray event fires instead.
			if ((holder.Object.GetObjectsOn(DHGameConstants.kSAUCER_NODE) as Collections2.ObjectList).Count <= 2) {
				tray.PlayDropSound();
			} else {
				tray.RoomView.TriggerEvent (DHGameConstants.kTRAY_NODE, false);	
			}
			
			return true;
		}
		

		/// <summary>
		/// holds something on the saucer
		/// </summary>
		/// <returns><c>true</c>, if on saucer was held, <c>false</c> otherwise.</returns>
		public static bool Hold_on_saucer(ObjectView thing, ObjectView plateView)
		{

			// The plate must accept interaction and have nothing on its saucer node, so only one
			// item can rest there.
			if (!plateView.GetUserInteractionEnabled())
				return false;

			//check for more plates
			if ((plateView.Object.GetObjectsOn(DHGameConstants.kSAUCER_NODE) as Collections2.ObjectList).Count > 0)
				return false;

			if (!thing.Object.IsType(DHGameConstants.kSCENDEMO_ATTR_NOODLE))
				return false;
			
			//hold
			plateView.Hold(thing, DHGameConstants.kSAUCER_NODE);

			// Knife and fork types raise the tray event; any other accepted item just plays the
			// drop sound.
			if (thing.Object.IsType(DHGameConstants.kSCENDEMO_ATTR_KNIFE) || thing.Object.IsType(DHGameConstants.kSCENDEMO_ATTR_FORK))
				thing.RoomView.TriggerEvent(DHGameConstants.kTRAY_NODE, false);
            else
                thing.PlayDropSound();

			return true;
		}
		

		/// <summary>
		/// places sushi on the tray, in the first free slot.
		/// </summary>
		public static bool Hold_on_sushitray(ObjectView thing, ObjectView plateView)
		{
			if (!thing.Object.IsType(DHGameConstants.kSCENDEMO_ATTR_SUSHI))
				return false;

			if (!plateView.GetUserInteractionEnabled())
				return false;

			// The tray has six slots, so six or more pieces already on it means it is full.
			if ((plateView.Object.GetObjectsOn(DHGameConstants.kSUSHIO_NODE) as Collections2.ObjectList).Count > 5)
				return false;

			//check position
			bool[] a = new bool[6];

			for (int k = 0; k < 6; k++)
				a [k] = false;
				
			foreach (var item in (plateView.Object.GetObjectsOn(DHGameConstants.kSUSHIO_NODE) as Collections2.ObjectList)) 
			{
				DHObject j = (DHObject)(object)item;
				// A piece's slot is recovered from its center: the upper row (Y > 4) adds 59
				// before dividing by 18. For example, a piece at (13, 8) gives 13+59=72, and
				// 72/18-1 gives slot 3.
				int x = (int)j.Center.X;

				if  (j.Center.Y > 4)
					x += 59;
				
				a [x / 18 - 1] = true;
			}

			//hold
			plateView.Hold(thing, DHGameConstants.kSUSHIO_NODE);			

			//update position
			for (int i = 0; i < 6; i++) {
				
				if (a [i] == false) {
					
					// This formula is the inverse of the one above. Slots 0 to 2 land at X 18, 36,
					// 54 with Y 4, and slots 3 to 5 land at X 13, 31, 49 with Y 8.
					thing.Object.Center = new CCPoint (i * 18 + (i > 2 ? -41 : 18), i > 2 ? 8 : 4);
					
					break;
				}
			}

			//free
			thing.UpdatePosition ();
			
			//play
			thing.PlayDropSound ();
			
			return true;
		}


	
		
		/// <summary>
		/// inmediate action
		/// </summary>
		public static bool Fill_noodle_box(ObjectView box, ObjectView spatula)
		{
			// The spatula must be slow (at most 90) and have a positive Vector_y. The box is
			// refused when it is held while fillable, or when it already holds noodles.
			if (spatula.Object.MovingSpeed() > 90d)
				return false;

			if (spatula.Object.Vector_y <= 0)
				return false;

			if (box.Object.Held && box.Object.State.IsEqualToString(DHGameConstants.kSCENDEMO_ATTR_FILLABLE))
				return false;

			if (box.Object.State.IsEqualToString(DHGameConstants.kNOODLES_NODE))
				return false;

			DHObject n;

			n = spatula.Object.GetObjectOn (DHGameConstants.kSPATULA_NODE);


			if (n == null)
			    return false;

			// The spatula's first subview is taken as the noodle view, and its center is converted
			// into box space.
			var partial = spatula.GetSubviewList () [0] as ObjectView;

			//collides
			var f = box.ConvertPointFromView (new CCPoint (partial.Object.Width / 2f, partial.Object.Height / 2f), partial);

			// The noodle center must fall in a band 20 units high starting at y = 5 across the box
			// width. For example, (30, 12) in a box 60 wide passes.
			if (!CGRect.ContainsPoint (CGRect.Make (0, 5, box.GetContentRect ().Size.Width, 20), f))
				return false;

			// The noodle is removed from both the model and the view tree, and the spatula's flag
			// is cleared before the box takes the noodles state.
			spatula.Object.DropFrom(n, DHGameConstants.kSPATULA_NODE);

			partial.RemoveFromSuperview ();

			spatula.Object.BoolValue (DHGameConstants.kSPATULA_GOTONE, false);

			//puts the noodles in the box
			box.Object.State = DHGameConstants.kNOODLES_NODE;

			box.UpdateImage ();

			box.RoomView.TriggerEvent (DHGameConstants.kBOX_NODE, false);		
			
			return true;
		}



		/// <summary>
		/// action by type
		/// </summary>
		public static bool Sushi_in_soy(ObjectView soy, ObjectView sushi)
		{
			// The dip needs a speed of at most 50 and a Vector_y that is not negative.
			if (sushi.Object.MovingSpeed() > 50d)
				return false;
			
			if (sushi.Object.Vector_y < 0)
				return false;

			// The consumed flag lets the soy event fire once per dip; Sushi_in_soy_stop clears the
			// flag so the next dip fires again.
			if (sushi.Object.Bool(DHGameConstants.kSOY_CONSUMED))
				return true;

			sushi.Object.BoolValue(DHGameConstants.kSOY_CONSUMED, true);

			sushi.RoomView.TriggerEvent (DHGameConstants.kSCENDEMO_ATTR_SOY, true);

			return true;
		}


		/// <summary>
		/// interacts with sushi and soy
		/// </summary>
		public static bool Sushi_in_soy_stop(ObjectView sushi)
		{
			sushi.Object.BoolValue(DHGameConstants.kSOY_CONSUMED, false);

			return true;
		}

		/// <summary>
		/// The object is held and the car is also being held it is positioned in front of the car.
		/// </summary>
		public static bool Wheelchair_in_front_of_vehicle(ObjectView car, ObjectView chair)
		{
			// The front flag is set without any checks, and Wheelchair_in_front_of_vehicle_stop
			// clears it.
			chair.Object.BoolValue (DHGameConstants.kSCENDEMO_ATTR_FRONT, true);
			
			return true;
		}


		/// <summary>
		/// The car is stopped, shifts drawing order.
		/// </summary>
		public static bool Wheelchair_in_front_of_vehicle_stop(ObjectView chair)
		{
			chair.Object.BoolValue (DHGameConstants.kSCENDEMO_ATTR_FRONT, false);
			
			return true;
		}
    }
}
