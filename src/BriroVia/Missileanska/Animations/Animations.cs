using System;
using CocosSharp;
using ExtensionMethods;
using Audio2;
using App.Animation;
using Randomness;
using GameObjects;
using Frames;
using Nodes;

namespace BriroVia
{
	partial class Animations
	{
		/// <summary>
		/// This function makes image of object of egg animation.
		/// </summary>
		/// <param name="egg">Egg.</param>
		public static void Egg_cook(ObjectView egg)
		{
			// A cooked egg is left alone and Cook is not run for it.
			if(egg.Object.State.IsEqualToString("cooked"))
			{
				return;
			}
			Cook(egg);

			float cookingValue = egg.Object.Value("cooking_value");
			// At 40 the cooking flag is cleared and the value stops growing.
			if(cookingValue >= 40)
			{
				egg.Object.BoolValue("cooking", false);
				return;
			}
			// The value only advances while the temperature is exactly 300.
			if(egg.Object.Value("temperature") != 300)
			{
				return;
			}
			
			cookingValue++;
			egg.Object.ValueValue("cooking_value", (double)cookingValue);
		}
		
		/// <summary>
		/// This function makes image of object of frozen_meal animation.
		/// </summary>
		/// <param name="egg">Egg.</param>
		public static void Frozen_meal_cook(ObjectView egg)
		{
			Cook(egg);

			float cookingValue = egg.Object.Value("cooking_value");
			// The state check makes the switch and image update happen once, not on every call
			// after 70.
			if(cookingValue >= 70 && !egg.Object.State.IsEqualToString("cooking_value"))
			{
				egg.Object.State = "cooking_value";
				egg.UpdateImage();
				return;
			}
			if(egg.Object.Value("temperature") != 300)
			{
				return;
			}	
			
			cookingValue++;
			egg.Object.ValueValue("cooking_value", (double)cookingValue);
		}
		
		/// <summary>
		/// This function makes image of object of light_switch_back animation.
		/// </summary>
		/// <param name="objectView">Object view.</param>
		public static void Lightswitch_back_init(ObjectView objectView) {
			
			ObjectView obj = objectView.RoomView.FindObjectView("light_switch_back");
			objectView.SetOpacityValue(0f);
			if(obj.Object.Bool("on")) {
				objectView.SetOpacityValue(1f);
				obj.Object.State = "back";
			} else {
				obj.Object.State = "";
			}
			obj.UpdateImage();
		}
		
		/// <summary>
		/// This function switches the light_switch_back and the lights of the room.
		/// </summary>
		/// <param name="objectView">Object view.</param>
		public static void Lightswitch_back(ObjectView objectView) {
			ObjectView obj = objectView.RoomView.FindObjectView("light_switch_back");
			// Toggles first, so every branch below reads the new value.
			obj.Object.BoolValue("on", !obj.Object.Bool("on"));
			ObjectView switchedOn = objectView.RoomView.FindObjectView("back_switched_on");
			if(obj.Object.Bool("on")) {
			 	objectView.SetOpacityValue(1f);
			 	obj.Object.State = "back";
			} else  {
			 	objectView.SetOpacityValue(0f);
			 	obj.Object.State = "";
			 	// When this switch is off, its image still shows the other switch if that one is
			 	// on.
			 	if(switchedOn != null && switchedOn.Object.Bool("on")) {
			 		obj.Object.State = "back_switched_on";
			 	}
			}
			// Every object tagged turn_on_on_night follows this switch's on state.
			foreach(DHObject o in objectView.RoomView.GetRoom().ObjectsWithTag("turn_on_on_night")) {
 				if(obj.Object.Bool("on")) {
 					o.State = "on";
 				} else {
 					o.State = "";
 				}
 				objectView.RoomView.FindObject(o).UpdateImage();
 			}
			obj.UpdateImage();
		}
		
		/// <summary>
		/// This function switches the light_switch_back through the light_switch_on_7 object.
		/// </summary>
		/// <param name="objectView">Object view.</param>
		public static void Lightswitch_back2(ObjectView objectView) {
			// The opacity changes apply to the light_switch_on_7 view, not the caller's view.
			Lightswitch_back(objectView.RoomView.FindObjectView("light_switch_on_7"));
		}
		
		/// <summary>
		/// Ship wheel function.
		/// 
		/// It makes the wheel of ship sound and smooth decreasing if it is released.
		/// </summary>
		/// <param name="objectView">Object view.</param>
		public static void Ship_wheel(ObjectView objectView) {
			float speed = objectView.Object.Value("moving_speed");
			if(speed == 0)
			{
				return;
			}
			// Scales the step to a 0.02 s frame, so a 0.04 s frame gives val 2 and the speed
			// decays by 0.99^2 ≈ 0.98 in one call, matching two 0.02 s calls.
			double val = AnimationQueue.GetDeltaTime() / 0.02;
			DHObject obj = objectView.Object;
			SoundPlayer source = objectView.BackgroundSound;
			if(source == null)
			{
				source = objectView.PlayBackgroundSound("moving_slow");
			}
			
			speed *= (float) Math.Pow(0.99, val);
			// Snaps tiny speeds to zero so the early return above stops the wheel instead of
			// decaying forever.
			if(speed > -0.001 && speed < 0.001)
			{
				speed = 0f;
			}
			
			// Rotation is kept in radians and converted to degrees only for the view.
			obj.ValueValue("rotation", obj.Value("rotation") + speed * val);
			obj.ValueValue("moving_speed", (double)speed);
			
			// Volume follows speed, so a speed of 0.03 gives 0.12, which is below 0.15 and is
			// halved to 0.06, fading the sound faster near rest.
			source.SetVolume(Math.Abs(speed) * 4f);
			if(source.GetVolume() < 0.15)
			{
				source.SetVolume(source.GetVolume() / 2f);
			}
			
			objectView.SetRotationValue(obj.Value("rotation") * 180f / 3.1415927f);
		}
		
		
		/// <summary>
		/// This function makes image of object of flag animation.
		/// </summary>
		/// <param name="flag">Flag.</param>
		public static void Flag(ObjectView flag)
		{
			// Counts down once per call; with the reset to 15 below, a new flag state is picked on
			// every sixteenth call.
			if(!(flag.Object.Value("changing_value") < 1))
			{
				flag.Object.ValueValue("changing_value", (double)(flag.Object.Value("changing_value") - 1));
				return;
			}
			int previousState = (int)flag.Object.Value("flag_state");
			int flag_state = AppUtilities.NextRandomNumber() % 4;
			// Re-rolls until the state differs from the previous one, so the flag always visibly
			// changes.
			while(flag_state == previousState)
			{
				flag_state = AppUtilities.NextRandomNumber() % 4;
			}
			flag.Object.ValueValue("flag_state", (double)flag_state);
			flag.Object.ValueValue("changing_value", 15);
			flag.Object.State = flag_state.ToString();
			flag.UpdateImage();
		}
		
		/// <summary>
		/// This function makes image of object of wateringcan animation.
		/// </summary>
		/// <param name="view">Watering can view.</param>
		public static void Wateringcan(ObjectView view)
		{
			ObjectView obj = view;
			ParticleEmitter particles = null;
			// Reuses an existing emitter so repeated calls don't stack emitters.
			foreach(UiView node in obj.GetSubviewList())
			{
				if(node is ParticleEmitter)
				{
					particles = node as ParticleEmitter;
				}
			}
			if(particles == null)
			{
				particles = new ParticleEmitter(obj.GetContentRect());
				obj.AddSubview(particles);
				particles.StartAtParticle(new CCPoint(10, 10), typeof(ParticleView), 20, 1.0f, "tear.png");
			}
			
			// Clears "on" on every call.
			obj.Object.BoolValue("on", false);
		}
		
		/// <summary>
		/// This function makes image of  object of wateringcangrow animation.
		/// </summary>
		/// <param name="shower">Watering can to grow (flower).</param>
		public static void Wateringcangrow(ObjectView shower)
		{
			if(!(shower.Object.Bool("on")))
			{
				return;
			}
			ParticleEmitter particles = null;
			foreach(UiView n in shower.GetSubviewList())
			{
				if(n is ParticleEmitter)
				{
					particles = n as ParticleEmitter;
				}
			}
			if(particles == null)
			{
				return;
			}
			
			// Only other flowers lying on the floor and overlapping the can's frame are watered.
			foreach(UiView n in shower.RoomView.GetSubviewList())
			{
				if(n == shower)
				{
					continue;
				}
				ObjectView obj = n as ObjectView;
				if(obj == null || !(obj.Object.IsType("Flowers")))
				{
					continue;
				}
				if(!obj.Object.Position_state.IsEqualToString("on_floor"))
				{
					continue;
				}
				if(CGRect.IntersectsRect(obj.GetFrameRect(), shower.GetFrameRect()))
				{
					obj.Object.ValueValue("watered", 100);
				}
				
			}
			
		}
		
		/// <summary>
		/// This function makes image of object of blanket animation.
		/// </summary>
		/// <param name="view">Blanket view.</param>
		public static void Blanket(ObjectView view)
		{
			if(view.GetSubviewList().Count == 0)
			{
				return;
			}
			
			ObjectView obj = (ObjectView)(view.GetSubviewList()[0]);
			if(obj == null)
			{
				return;
			}
			bool fromCabinet = false;
			bool toCabinet = false;
			// Counts only floor objects resting in the cabinet, not moving and with no vertical
			// motion.
			foreach(DHObject o in obj.Object.Room.Objects)
			{
				if(!o.IsType("normal_floor_view") || o.Moving)
				{
					continue;
				}
				if(!o.Position_state.IsEqualToString("cabinet") || o.Vector_y != 0)
				{
					continue;
				}
				if(o.Z == 489)
				{
					fromCabinet = true;
				}
				else if(o.Z == 554)
				{
					toCabinet = true;
				}
			}
			// The old state is copied before it is overwritten so a change can be detected.
			string state = obj.Object.State.Copy();
			
			if(fromCabinet && toCabinet)
			{
				obj.Object.State = "blanket_full";
			}
			else if(fromCabinet)
			{
				obj.Object.State = "blanket";
			}
			else if(toCabinet)
			{
				obj.Object.State = "blanket_on";
			}
			else
			{
				obj.Object.State = "";
			}
			
			// The image and master frame are rebuilt only when the state changed.
			if(state.IsEqualToString(obj.Object.State))
			{
				return;
			}
			obj.UpdateImage();
			view.Object.StringValue("original_state", obj.Object.CurrentImageFile());
			
			SpriteCache sprite = SpriteCache.Create(obj.Object.CurrentImageFile());
			FrameNode rect = new FrameNode();
			rect.SetBoundingBox(CGRect.Make(0, 0, sprite.GetTextureSize().Width, sprite.GetTextureSize().Height));
			rect.SetContent(sprite.GetSprite());
			view.attachment.SetMasterFrame(rect);
		}
	}
}
