/*
 * Updates a car view for one step. It fetches wheel, part and light subviews stored on the car
 * object, then sets an engine flag and shakes the body while either of two parts has something on
 * it. It keeps a 30-entry history of X positions to pick a facing. The facing flips the scale
 * signs of the car and its parts and drives wheel rotation, and Car_init runs again when the
 * stored facing changes. The engine loop's pitch and volume ease toward values taken from recent
 * movement, and a car that is not Moving also gets a depth, friction, room-edge handling and
 * motion by its X velocity.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using ExtensionMethods;
using App.Animation;
using Randomness;
using Nodes;
using Audio;
using Localization;
using GameData;

namespace BriroVia
{
    partial class Animations
    {
		static public void Car(ObjectView car)
		{
			// car init
			var c = car;
			
			var wheel_back = (ObjectView)c.Object.TempObject(ResourceStrings.DecryptResourceString(15150));
			// The car's update is skipped entirely when the back wheel lookup yields null, and the
			// later lookups are used as found.
			if (wheel_back == null)
			{
				return;
			}
			var wheel_front = (ObjectView)c.Object.TempObject(ResourceStrings.DecryptResourceString(15192));
			var part1 = (ObjectView)c.Object.TempObject(ResourceStrings.DecryptResourceString(14806));
			var part2 = (ObjectView)c.Object.TempObject(ResourceStrings.DecryptResourceString(14900));
			var part3 = (ObjectView)c.Object.TempObject(ResourceStrings.DecryptResourceString(14938));
			var part4 = (ObjectView)c.Object.TempObject(ResourceStrings.DecryptResourceString(14976));
			var part7 = (ObjectView)c.Object.TempObject(ResourceStrings.DecryptResourceString(15106));
			var part5 = (ObjectView)c.Object.TempObject(ResourceStrings.DecryptResourceString(15020));
			var part6 = (ObjectView)c.Object.TempObject(ResourceStrings.DecryptResourceString(15068));
			var lights = (ObjectView)c.Object.TempObject(ResourceStrings.DecryptResourceString(15276));
			
			// The speed is captured before any friction in this call, for the light check further
			// down.
			float start_speed = Math.Abs(c.Object.Vector_x);
			
			// engine on while someone sits in the car
			var engine_on = c.Object.Bool(ResourceStrings.DecryptResourceString(12152));
			if (part1.Object.GetObjectOn(ResourceStrings.DecryptResourceString(10792)) != null
				|| part3.Object.GetObjectOn(ResourceStrings.DecryptResourceString(10792)) != null)
			{
				if (engine_on == false)
				{
					c.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), true);
					c.RoomView.PlaySound(ResourceStrings.DecryptResourceString(15366), true);
				}
				
				// shake
				float shake = AppUtilities.NextRandomNumber() % 2 / 2.5f;
				c.ApplyPosition(new CCPoint(c.GetPositionValue().X, c.Object.Center.Y + shake));
				wheel_back.ApplyPosition(new CCPoint(wheel_back.GetPositionValue().X, wheel_back.Object.Center.Y - shake));
				wheel_front.ApplyPosition(new CCPoint(wheel_front.GetPositionValue().X, wheel_front.Object.Center.Y - shake));
			}
			else if (engine_on)
			{
				c.Object.BoolValue(ResourceStrings.DecryptResourceString(12152), false);
			}
			
			
			// position history decides the direction
			object stored = c.Object.ObjectValue(ResourceStrings.DecryptResourceString(14820));
			Collections2.ObjectList history = null;
			// History grows only when an ObjectList is already stored; otherwise history stays
			// null, the facing flag keeps its previous value and the pitch target below stays 1.
			if (stored is Collections2.ObjectList)
			{
				history = (Collections2.ObjectList)stored;
				history.Insert(0, GameItems.ValueFactory.FromInt((int)c.GetPositionValue().X));
				// The newest X is at index 0, and trimming keeps 30 entries. Travelled is current
				// X minus the oldest kept X: for example, 350 - 100 = 250 > 200 clears the flag,
				// and -250 sets it. The flag is changed only while Moving.
				if (history.Count > 30)
				{
					history.RemoveAt(history.Count - 1);
					int travelled = (int)c.GetPositionValue().X - history[history.Count - 1].IntValue();
					if (c.Object.Moving)
					{
						if (travelled > 200)
						{
							c.Object.BoolValue(ResourceStrings.DecryptResourceString(13322), false);
						}
						else if (travelled < -200)
						{
							c.Object.BoolValue(ResourceStrings.DecryptResourceString(13322), true);
						}
					}
				}
			}
			
			var reverse = c.Object.Bool(ResourceStrings.DecryptResourceString(13322));
			
			
			// Wheel animation
			float rotation;
			if (reverse)
			{
				c.ScaleX = -Math.Abs(c.ScaleX);
				c.ScaleY = -c.ScaleX;
				// Unary minus binds before %, so X = 1000 with ScaleY = 2 gives -500 % 360 = -140
				// degrees; dividing by ScaleY ties wheel turn per unit distance to the car's size.
				rotation = -(int)(c.GetPositionValue().X / c.ScaleY) % 360;
				wheel_front.SetRotationValue(rotation);
				wheel_back.SetRotationValue(rotation);
			}
			else
			{
				c.ScaleX = Math.Abs(c.ScaleX);
				rotation = (int)(c.GetPositionValue().X / c.ScaleY) % 360;
				wheel_front.SetRotationValue(rotation);
				wheel_back.SetRotationValue(rotation);
				c.ScaleY = c.ScaleX;
			}
			
			var image_state = reverse
				? ResourceStrings.DecryptResourceString(13322)
				: ResourceStrings.DecryptResourceString(13334);
			var position_state = reverse
				? ResourceStrings.DecryptResourceString(13414)
				: ResourceStrings.DecryptResourceString(13362);
			
			var list = new List<ObjectView>
			{
				part1
				, part2
				, part3
				, part4
				, part5
				, part6
				, part7
			};
			
			foreach (var v in list)
			{
				// Every part gets the same state string and a horizontal flip matching the facing,
				// with ScaleY kept positive. Only its first subview receives position_state and
				// redraws.
				v.Object.StringValue(ResourceStrings.DecryptResourceString(10792), image_state);
				v.ScaleX = reverse ? -Math.Abs(v.ScaleX) : Math.Abs(v.ScaleX);
				v.ScaleY = Math.Abs(v.ScaleX);
				if (v.GetSubviewList().Count > 0)
				{
					var child = (ObjectView)v.GetSubviewList()[0];
					child.Object.Position_state = position_state;
					child.UpdateImage();
				}
			}
			
			// Comparing with the stored flag makes Car_init run once per change of facing rather
			// than every step.
			if (c.Object.Bool(ResourceStrings.DecryptResourceString(15394)) != reverse)
			{
				c.Object.BoolValue(ResourceStrings.DecryptResourceString(15394), reverse);
				Car_init(c);
			}
			
			
			// engine sound
			float turn = 0f;
			if (history != null && history.Count > 5)
			{
				for (var i = 1; i < 5; i++)
				{
					// The loop telescopes to history[0] - history[4], the net move over the last
					// four steps; 40 units gives a target pitch of 40 / 50 + 1 = 1.8.
					turn += history[i - 1].IntValue() - history[i].IntValue();
				}
			}
			
			var engine = c.RoomView.PlaySound(ResourceStrings.DecryptResourceString(12708), true);
			float pitch = c.Object.Value(ResourceStrings.DecryptResourceString(15352));
			engine.SetLooping(true);
			float target_pitch = Math.Abs(turn) / 50f + 1f;
			// Pitch moves at most 0.01 per call toward the target, with a dead band of ±0.01.
			if (pitch < target_pitch - 0.01)
			{
				pitch += 0.01f;
			}
			else if (pitch > target_pitch + 0.01)
			{
				pitch -= 0.01f;
			}
			c.Object.ValueValue(ResourceStrings.DecryptResourceString(15352), pitch);
			
			float volume = engine.Volume;
			if (c.Object.Bool(ResourceStrings.DecryptResourceString(12152)))
			{
				// Volume can fall straight to pitch - 0.5 but rises by at most 0.05 per call; with
				// the flag off it fades by 0.01 and pitch follows it.
				volume = pitch - 0.5f;
				if (volume > engine.Volume)
				{
					volume = engine.Volume + 0.05f;
				}
			}
			else
			{
				volume -= 0.01f;
				pitch = volume + 0.5f;
			}
			// Volume is clamped to the range 0 to 1.
			volume = Math.Min(volume, 1f);
			volume = Math.Max(volume, 0f);
			engine.Volume = volume;
			engine.Position = pitch;
			
			lights.SetHidden(Math.Abs(c.Object.Vector_x) > start_speed || Math.Abs(c.Object.Vector_x) < 0.1);
			
			// The rest of the method runs only for a car that is not Moving.
			if (c.Object.Moving)
			{
				return;
			}
			
			//bottom
			c.Object.Z = c.Object.Center.Y + c.Object.Height * c.ScaleY / 2f;
			// Depth is the bottom edge of the scaled body, and draw order scales it by 200.
			c.attachment.SetDrawOrder(200 * (int)c.Object.Z);
			
			// Friction is defined per 0.02 s, so a 0.04 s step applies 0.95² = 0.9025.
			var frames = AnimationQueue.GetDeltaTime() / 0.02;
			float friction = 0.95f;
			bool braking = false;
			
			// left edge
			if (c.Object.Center.X < 0f)
			{
				// Past the left edge, an upright car with a neighbouring tile may drive on, and it
				// is stopped only beyond -500 while moving left faster than 1. Otherwise it brakes
				// if moving left, or is pushed right at 6.
				if (c.ScaleY > 0.99
					&& ResourceCache.GetInstance().GetTileAt(c.Object.Room, -1, 0) != null)
				{
					if (c.Object.Vector_x < -1d && c.GetPositionValue().X < -500f)
					{
						c.Object.Vector_x = 0f;
					}
				}
				else
				{
					if (c.Object.Vector_x < 0f)
					{
						braking = true;
					}
					else
					{
						c.Object.Vector_x = 6f;
					}
				}
			}
			
			// right edge
			if (c.Object.Center.X > c.Object.Room.GetWidth())
			{
				// This mirrors the left edge without the ScaleY check, using 1524 as the limit and
				// -6 as the push.
				if (ResourceCache.GetInstance().GetTileAt(c.Object.Room, 1, 0) != null)
				{
					if (c.Object.Vector_x > 1d && c.GetPositionValue().X > 1524f)
					{
						c.Object.Vector_x = 0f;
					}
				}
				else
				{
					if (c.Object.Vector_x > 0f)
					{
						braking = true;
					}
					if (c.Object.Vector_x <= 0f)
					{
						c.Object.Vector_x = -6f;
					}
				}
			}
			
			if (braking)
			{
				friction = 0.8f;
			}
			
			c.Object.Vector_x = c.Object.Vector_x * (float)Math.Pow(friction, frames);
			// Velocities below 0.01 snap to zero so the decay ends.
			if (Math.Abs(c.Object.Vector_x) < 0.01)
			{
				c.Object.Vector_x = 0f;
			}
			
			c.Object.Center = new CCPoint(c.Object.Center.X + c.Object.Vector_x, c.Object.Center.Y);
			// Only X follows the object's center, so the view keeps its current Y, including any
			// shake.
			c.ApplyPosition(new CCPoint(c.Object.Center.X, c.GetPositionValue().Y));
			
			// After friction, the lights show only while speed stays at least 0.1.
			lights.SetHidden(Math.Abs(c.Object.Vector_x) < 0.1);
		}
    }
}
