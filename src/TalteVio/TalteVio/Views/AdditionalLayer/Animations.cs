/*
 * Per-frame and one-shot behaviours for room objects, written as static methods that each take an
 * ObjectView. Hopscotch_marker steps a small physics model: gravity, sideways drift, and bounces
 * off the floor, walls and top edge. On landing it runs the selected interactions of the object
 * beneath it by reflection, then pushes the new position, sort order and sound to the view.
 * Fountain_init attaches a particle emitter, while Fountain_soak and Soak walk the room's subviews
 * to wet "wearing" objects and deactivate "water" objects. Keyboard randomizes a sound,
 * Change_monitor cycles monitor states, and Init_lift positions a lift and arrow under the floor
 * view.
 */
using System;
using CocosSharp;
using Microsoft.Xna.Framework;
using App.Animation;
using ExtensionMethods;
using FallingParticles;
using Game.Rooms;
using Nodes;
using Randomness;
using GameData;

namespace BriroVia
{
	internal partial class Animations
	{
		
		//////////////////////////////////////////////////////////
		///////////////// Others      ////////////////////////////
		//////////////////////////////////////////////////////////

		//Hopscotch_marker
		public static void Hopscotch_marker(ObjectView objectView)
		{
			DHObject o = objectView.Object;
			
			// Physics runs only while the marker is free: not moving, held or hidden.
			if (o.Moving) return;
			if (o.Held) return;
			if (o.Hidden) return;

			// Scales per-frame amounts to elapsed time against a 0.02 s step; a delta of 0.04
			// gives coeff 2, so the marker moves twice as far and decay factors are squared.
			float coeff = (float)AnimationQueue.GetDeltaTime() / 0.02f; 

			// MoveToSurface is called for its collision result, and the center is restored
			// afterwards so this probe leaves the position unchanged.
			CCPoint previousCenter = o.Center;

			DHObject collisionObject = o.MoveToSurface(o.Value("floor"));
			float bottom = o.Value("room");

			o.Center = previousCenter;

			float bounce_coeff = 0.5f;
			bool playSound = false;

			double drift = ResourceCache.GetInstance().GetOffsetY() / 2d;

			// Drift within ±0.1 is treated as zero, so tiny offsets do not push the marker
			// sideways.
			if (drift > 0 && drift < 0.1)
				drift = 0;
			if (drift < 0 && drift > -0.1)
				drift = 0;

			o.Vector_x += (float)(drift * coeff);
			
			//Collide with bottom, floor items and walls
			if (o.Center.Y + o.Vector_y >= bottom) 
			{
				// Floor friction: horizontal speed is multiplied by 0.8 per 0.02 s step, so coeff
				// 2 gives 0.64.
				o.Vector_x*=(float)Math.Pow(0.8, coeff);
			}

			if (o.Center.Y + o.Vector_y >= bottom && o.Vector_y > 0) 
			{
				//Collide with object surface
				if (collisionObject != null || o.Center.Y + o.Vector_y < bottom + o.Vector_y*2) 
				{
					// Reverses at half speed and adds 2, damping the rebound; Vector_y 10 becomes
					// -3, and 8 becomes -2, which the next check zeroes when coeff is 1.
					o.Vector_y = -o.Vector_y * bounce_coeff + 2f;

					if (o.Vector_y < 3f * coeff && o.Vector_y > -3f * coeff)
						o.Vector_y = 0;

					o.Center = new CCPoint(o.Center.X, bottom + o.Vector_y);

					playSound = true;
				}
				else
					o.Vector_y*=(float)Math.Pow(0.9, coeff);

				if (collisionObject != null) 
				{
					//Interactions
					foreach (var interaction in collisionObject.Interactions)
					{
						if (interaction.GetIsSelected())
						{
							// Maps the identifier to a method on Interactions by capitalizing its
							// first letter, so "jump" finds "Jump". Identifiers with no such
							// method are skipped.
							var type = typeof(Interactions).GetMethod(
								interaction.GetIdentifier().Substring(0, 1).ToUpper() + 
								interaction.GetIdentifier().Substring(1));

							if (type != null)
							{
								type.Invoke(null, new object[]{objectView, objectView.RoomView.GetObjectView(collisionObject)});
							}
						}
					}

					// Stores the landed object's Z as "floor", read by MoveToSurface on the next
					// frame.
					o.ValueValue("floor", collisionObject.Z);
				}
			}
			else if (o.Center.Y >= bottom && o.Vector_y <= 0)
			{
				// At or below bottom while rising or still: vertical speed halves per step.
				o.Vector_y = o.Vector_y * (float)Math.Pow(bounce_coeff, coeff); //Collide with bottom

				if (collisionObject != null)
				{
					o.Center = new CCPoint(o.Center.X, bottom);

					o.ValueValue("floor", collisionObject.Z);
				}
			}
			else
				o.Vector_y += (float)Math.Pow(1.3, coeff);
			
			if (o.Center.X + o.Width / 2 >= o.Room.GetWidth())
			{
				// Right wall: reflect with damping and put the edge back inside the room width.
				o.Vector_x = -o.Vector_x * (float)Math.Pow(bounce_coeff, coeff);

				o.Center = new CCPoint(o.Room.GetWidth() - o.Width / 2 + o.Vector_x * coeff, o.Center.Y);

				playSound = true;
			} 

			// The left limit is x = 20, not 0.
			if (o.Center.X < 20f)
			{
				o.Vector_x = -o.Vector_x * (float)Math.Pow(bounce_coeff, coeff);

				o.Center = new CCPoint(20f + o.Vector_x * coeff, o.Center.Y);

				playSound = true;
			}
			
			// Y grows downward here, so Y < 0 with negative speed means the marker is leaving
			// through the top.
			if (o.Center.Y < 0 && o.Vector_y < 0) 
			{
				o.Vector_y = -o.Vector_y * (float)Math.Pow(bounce_coeff, coeff);

				o.Center = new CCPoint(o.Center.X, o.Vector_y);

				playSound = true;
			} 
			
			if (o.Center.Y > 750)
				o.Vector_y = -1f;
			
			if (o.Vector_x < 0.1 * coeff && o.Vector_x > -0.1 * coeff) 
			{
				o.Vector_x = 0f;
			}
			
			o.Center = new CCPoint(o.Center.X + o.Vector_x * coeff, o.Center.Y + o.Vector_y * coeff);

			objectView.ApplyPosition(o.Center);

			// Sort order is Z × 200; Fountain_soak divides by 200 to recover Z.
			objectView.attachment.SetZOrder((int)o.Z * 200);

			if (playSound)
			{
				var sound = objectView.PlaySound();

				// Volume follows speed; a Vector_squared of 2500 gives 1.0.
				if (sound != null) sound.Volume = (float)Math.Sqrt(o.Vector_squared) / 50f; 		
			} 
		}
		
		public static void Fountain_init(ObjectView view) 
		{
			var emitter = new ParticleEmitter(view.GetContentRect());
			
			view.AddSubview(emitter);
			
			emitter.ApplyPosition(new CCPoint(view.Object.Width / 2, view.Object.Height / 2));
			
			// Particles start 10 left of center and 20 above the bottom edge of the object's
			// height.
			emitter.StartAtParticle(
				new CCPoint(view.Object.Width / 2 - 10, view.Object.Height - 20), 
				typeof(FallingParticle),
				350,
				5f,
				"waterDrop");
			
			emitter.Start();
		}
		
		public static void Fountain_soak(ObjectView shower) 
		{
			foreach (UiView node in shower.RoomView.GetSubviewList())
			{
				if (shower == node) continue;

				// Assumes every other subview is an ObjectView; the cast throws otherwise.
				var objectView = (ObjectView)node;
				
				if (!objectView.Object.IsType("wearing")) continue;
				// Skips objects whose Z, recovered from sort order, exceeds the shower's.
				if (objectView.attachment.GetZOrder() / 200 > shower.Object.Z) continue;
				// Only objects whose bottom-center point, converted into shower coordinates, falls
				// inside the shower's rect are soaked.
				if (!CGRect.ContainsPoint (shower.GetContentRect(), 
					shower.ConvertPointFromView(new CCPoint(objectView.Object.Width / 2,objectView.Object.Height), objectView)))continue;
				
				objectView.Object.ValueValue("water", 40);
				
				foreach (UiView otherNode in objectView.CollectDescendants())
				{
					var otherObjectView = otherNode as ObjectView;
					
					if (otherObjectView == null) continue;
					
					if (otherObjectView.Object.Name.IsEqualToString("water"))
					{
						otherObjectView.Object.BoolValue("active", false);
						// The object on a water object's "floor" is deactivated too.
						otherObjectView.Object.GetObjectOn("floor").BoolValue("active", false);						
					}					
				}					
			}	
		}
		
		public static void Soak(ObjectView shower) 
		{
			// Unlike Fountain_soak, there is no position or Z test, and every wearing descendant
			// gets 100.
			if (shower.Object.Bool("active")) 
			{
				foreach (UiView node in shower.RoomView.GetSubviewList())
				{
					if (shower == node) continue;
					
					foreach (UiView node2 in node.CollectDescendants())
					{
						var objectView = node2 as ObjectView;
						
						if (objectView == null) continue;
						if (objectView.Object.IsType("wearing")) 
						{	
							objectView.Object.ValueValue("water", 100);	
						}

						if (!objectView.Object.Name.IsEqualToString("water")) continue;
						
						objectView.Object.BoolValue("active", false);						
						objectView.Object.GetObjectOn("floor").BoolValue("active", false);
					}						
				}	
			}
		}
		
		
		//Keyboard
		public static void Keyboard(ObjectView keyboard) 
		{
			var sound = keyboard.PlaySound();

			// For a non-negative random number, volume falls in 0.25–0.70 and position in
			// 1.000–1.045.
			sound.Volume = AppUtilities.NextRandomNumber() % 10 / 20f + 0.25f;
				
			sound.Position = AppUtilities.NextRandomNumber() % 10 / 200f + 1f;
		}
		
		//Change_monitor
		public static void Change_monitor(ObjectView view)
		{
			ObjectView monitor = view;
			
			// Called from another object, it finds the room's MonitorView.
			if (!view.Object.Name.IsEqualToString("MonitorView"))
				monitor = view.RoomView.FindObjectView("MonitorView");
			
			// Cycles DesktopOn → DesktopOff → TurnOn → "" → DesktopOn; any other state is left as
			// is, but the image is still refreshed.
			if (monitor.Object.State.IsEqualToString("DesktopOn"))
			{
				monitor.Object.State = "DesktopOff";
			}
			else
			if (monitor.Object.State.IsEqualToString("DesktopOff"))
			{
				monitor.Object.State = "TurnOn";
			}
			else
			if (monitor.Object.State.IsEqualToString("")) 
			{
				monitor.Object.State = "DesktopOn";
			} else 
			if (monitor.Object.State.IsEqualToString("TurnOn")) 
			{
				monitor.Object.State = "";
			}
			
			monitor.UpdateImage();
		}
		
		//Init_lift
		public static void Init_lift(ObjectView view) 
		{
			DHObject variables = ResourceCache.GetCachedObject(view.Object.String("variables"));
			
			int direction = (int)view.Object.Value("direction");
			
			ObjectView floor = view.RoomView.FindObjectView("Floor");
			ObjectView lift = view.RoomView.FindObjectView("LiftFloor");
			ObjectView arrow = view.RoomView.FindObjectView("LiftArrow");
			
			// Reparenting makes centers floor-local: the lift sits at the floor's corner and the
			// arrow just right of it.
			floor.AddSubview(lift);
			floor.AddSubview(arrow);
			
			lift.Object.Center = new CCPoint(lift.Object.Width / 2, lift.Object.Height / 2);
			
			arrow.Object.Center = new CCPoint(arrow.Object.Width / 2 + lift.Object.Width, 
				arrow.Object.Height / 2);
			
			bool arrowRight = variables.Bool("arrowPointsRight");
			
			if (arrowRight) 
			{
				direction = (int)variables.Value("direction");
				
				Room2 platforms = ResourceCache.GetInstance().FindContainerByCoords(
					(int)variables.Value("width"), (int)variables.Value("height"));
				
				// The stored direction must be 1 outside the room found by width/height coords and
				// 0 inside it, or the arrow does not point right.
				int expectedDirection = view.RoomView.GetRoom() != platforms ? 1 : 0;
				
				if (direction != expectedDirection)
					arrowRight = false;
			}
			
			if (arrowRight)
			{
				// Pointing right shifts the lift left by its width and the arrow right by its
				// width.
				lift.Object.Center = new CCPoint(lift.Object.Center.X - lift.Object.Width, lift.Object.Center.Y);
				arrow.Object.Center = new CCPoint(arrow.Object.Center.X + arrow.Object.Width, arrow.Object.Center.Y);
			}
			
			//Update
			lift.ApplyPosition(lift.Object.Center);
			arrow.ApplyPosition(arrow.Object.Center);
		}
		
		
	}
}
