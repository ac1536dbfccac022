/*
 * Drives an imaging-machine scene. One routine steps a camera view and two companion views toward
 * clamped target coordinates, fading a looping sound in while they move and playing one-shot
 * sounds when motion starts and stops. The screen routines set up a skewed, narrowed view and
 * store the "Monitor" and "Xray_monitor" room subviews in its temp slots. On each update the
 * screen picks an image from the single object on the tray, rebuilds the sprite only when that
 * image changes, and offsets it by the machine's position. Xray_screen_init must run first, since
 * Xray_screen reads its slots and adds sprites to the first subview.
 */
using System;

using Audio2;
using CocosSharp;
using Collections2;
using ExtensionMethods;
using GameItems;
using GameObjects;
using Localization;
using Nodes;
using Randomness;
using Sprites2;

namespace BriroVia
{
	partial class Animations
	{
		/// <summary>
		/// Each call moves at most one unit per axis, so reaching a target takes repeated calls.
		/// </summary>
		public static void Xray_machine_position(ObjectView camera)
		{
			// Records whether any axis moved this call; it drives the sound fade and the idle
			// countdown.
			var moveBack = false;

			SoundPlayer soundObj = camera.BackgroundSound;
			// With no existing background sound, one is started at zero volume so the fade-in
			// below begins from silence.
			if (soundObj == null)
			{
				soundObj = camera.PlayBackgroundSound("CT_liquid");
				soundObj.SetVolume(0f);
			}

			float maxX = camera.Object.Value(ResourceStrings.DecryptResourceString(25588));

			// Without a positive first value nothing moves and moveBack stays false.
			if (maxX > 0)
			{
				float maxZ = camera.Object.Value(ResourceStrings.DecryptResourceString(25606));
				maxX -= camera.Object.Value(ResourceStrings.DecryptResourceString(25624));
				maxZ -= camera.Object.Value(ResourceStrings.DecryptResourceString(25650));

				// X is clamped to 320..590, e.g. 700 - 50 = 650 becomes 590. Z is capped at 425
				// but raised to 390 only when positive, so a zero or negative Z skips the vertical
				// axis.
				if (maxX > 590.0f)
					maxX = 590.0f;
				if (maxX < 320.0f)
					maxX = 320.0f;
				if (maxZ > 425.0f)
					maxZ = 425.0f;
				if (maxZ < 390.0f && maxZ > 0)
					maxZ = 390.0f;

				ObjectView temp = camera.Object.TempObject("CT_Table") as ObjectView;
				ObjectView temp2 = camera.Object.TempObject("CT_Front_tray") as ObjectView;

				float speed = 1;

				if (maxX > 0)
				{
					// The one-unit dead band stops the views jittering around the target, e.g.
					// target 400 with the camera at 400.5 does not move.
					if (maxX < camera.GetPositionValue().X - 1)
					{
						camera.ApplyPosition(new CCPoint(camera.GetPositionValue().X - speed, camera.GetPositionValue().Y));
						temp.ApplyPosition(new CCPoint(temp.GetPositionValue().X - speed, temp.GetPositionValue().Y));
						temp2.ApplyPosition(new CCPoint(temp2.GetPositionValue().X - speed, temp2.GetPositionValue().Y));
						moveBack = true;
					}
					else if (maxX > camera.GetPositionValue().X + 1)
					{
						temp.ApplyPosition(new CCPoint(temp.GetPositionValue().X + speed, temp.GetPositionValue().Y));
						camera.ApplyPosition(new CCPoint(camera.GetPositionValue().X + speed, camera.GetPositionValue().Y));
						temp2.ApplyPosition(new CCPoint(temp2.GetPositionValue().X + speed, temp2.GetPositionValue().Y));
						moveBack = true;
					}
				}

				if (maxZ > 0)
				{
					// Vertically the tray moves half the camera's step and the table stays put.
					if (maxZ < camera.GetPositionValue().Y - 1)
					{
						camera.ApplyPosition(new CCPoint(camera.GetPositionValue().X, camera.GetPositionValue().Y - speed));
						temp2.ApplyPosition(new CCPoint(temp2.GetPositionValue().X, temp2.GetPositionValue().Y - speed / 2));
						moveBack = true;
					}
					else if (maxZ > camera.GetPositionValue().Y + 1)
					{
						camera.ApplyPosition(new CCPoint(camera.GetPositionValue().X, camera.GetPositionValue().Y + speed));
						temp2.ApplyPosition(new CCPoint(temp2.GetPositionValue().X, temp2.GetPositionValue().Y + speed / 2));
						moveBack = true;
					}
				}

				// Positions are copied back to each object's Center so code reading Center sees
				// where the views now are.
				camera.Object.Center = camera.GetPositionValue();
				temp2.Object.Center = temp2.GetPositionValue();
				temp.Object.Center = temp.GetPositionValue();
			}

			// The "x_speed" slot holds an idle countdown, not a speed.
			int idleFrames = (int)camera.Object.Value("x_speed");

			if (moveBack)
			{
				// While moving, the countdown resets to 30 and volume rises 0.02 per call up to
				// 0.5, so 25 calls from silence. The start sound plays only when volume is exactly
				// zero.
				idleFrames = 30;

				if (soundObj.GetVolume() == 0f)
					camera.RoomView.PlaySound(ResourceStrings.DecryptResourceString(25732), true).SetVolume(0.5f);

				soundObj.SetVolume(soundObj.GetVolume() + 0.02f);
				if (soundObj.GetVolume() > 0.5f)
					soundObj.SetVolume(0.5f);
			}
			else
			{
				// Once stopped, 30 idle calls bring the countdown to zero, which mutes the loop
				// and plays the stop sound once.
				if (idleFrames > 0)
					idleFrames--;

				if (idleFrames == 0 && soundObj.GetVolume() > 0f)
				{
					soundObj.SetVolume(0f);
					camera.RoomView.PlaySound(ResourceStrings.DecryptResourceString(25700), true).SetVolume(0.5f);
				}
			}

			camera.Object.ValueValue("x_speed", idleFrames);
		}

		public static void Xray_screen_init(ObjectView xray)
		{
			// Sprites are later added to the view's first subview, which this container is
			// expected to be.
			var monitorBack = new UiView(xray.GetContentRect());
			xray.AddSubview(monitorBack);
			monitorBack.SetCascade(true);

			xray.Object.StringValue("monitorFrontImage", "");
			xray.Object.TempObject("monitorFrontObject", null);

			xray.SkewY = 0.25f;
			xray.SetScaleXValue(0.6f);

			if (xray.Object.Name.IsEqualToString("Xray_Front"))
			{
				xray.SkewY = -0.23f;
				xray.SetScaleXValue(0.6f);
			}

			// The chosen factor is scaled by half the object height, e.g. 0.25 with height 100
			// gives 12.5.
			xray.SkewY = xray.SkewY * xray.Object.Height / 2;

			var monitorFront = xray.RoomView.Subview("Monitor");
			xray.Object.TempObject("monitorFront", monitorFront);

			var monitor2 = xray.RoomView.Subview("Xray_monitor");
			xray.Object.TempObject("Xray_monitor", monitor2);
		}

		public static void MPC_xray_screen(ObjectView xray)
		{
			Xray_screen(xray);
		}

		public static void Xray_screen(ObjectView xray)
		{
			var front = xray.Object.TempObject("monitorFrontObject") as SequenceSprite;
			ObjectView machine = xray.Object.TempObject("monitorFront") as ObjectView;
			ObjectView tray = xray.Object.TempObject("Xray_monitor") as ObjectView;

			ValueFactory objectsOn = null;
			if (tray != null)
				objectsOn = tray.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(25332));

			var patients = objectsOn as ObjectList;

			// Only exactly one object on the tray shows an image; none or several hide the sprite.
			if (patients != null && patients.Count == 1)
			{
				var patient = patients[0] as DHObject;

				if (front != null)
					front.FindSuperview().SetHidden(false);

				// The first matching type hides the sprite; other types select one of three
				// images, the second needing a flag on a worn item.
				if (patient.PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(16088)))
				{
					if (front != null)
						front.FindSuperview().SetHidden(true);
				}
				else if (patient.PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(13392))
					|| patient.PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(13402)))
				{
					_setXrayScreenTo(xray, ResourceStrings.DecryptResourceString(25860));
				}
				else if (patient.PersonType.IsEqualToString(ResourceStrings.DecryptResourceString(25126))
					&& ((DHObject)patient.Wearing[ResourceStrings.DecryptResourceString(25934)]).BoolValue(ResourceStrings.DecryptResourceString(25950)))
				{
					_setXrayScreenTo(xray, ResourceStrings.DecryptResourceString(25972));
				}
				else
				{
					_setXrayScreenTo(xray, ResourceStrings.DecryptResourceString(26052));
				}

				// Re-read because _setXrayScreenTo may have replaced the sprite.
				front = xray.Object.TempObject("monitorFrontObject") as SequenceSprite;
			}
			else
			{
				if (front == null)
					return;

				front.FindSuperview().SetHidden(true);
			}

			if (front == null)
				return;

			var screenHeight = front.GetFrameRect().Size.Height;
			var screenWidth = front.GetFrameRect().Size.Width;

			// Machine Center Y over 390..425 and X over 320..590, the clamp ranges above, map to
			// 0..1 offsets. E.g. Y 390, screen width 200, object width 100 gives x = -(200-100) +
			// 100 = 0.
			front.ApplyPosition(new CCPoint(
				(1 - (machine.Object.Center.Y - 390.0f) / 35.0f) * -(screenWidth - xray.Object.Width) + screenWidth / 2,
				(machine.Object.Center.X - 320.0f) / (590 - 320) * -(screenHeight - xray.Object.Height) + screenHeight / 2
				));

			// For a non-negative random number the modulo yields 0..14, so opacity ranges 0.85 to
			// 2.25.
			xray.SetOpacityValue(0.85f + AppUtilities.NextRandomNumber() % 15 / 10f);
		}

		public static void _setXrayScreenTo(ObjectView screen, string img)
		{
			// The sprite is rebuilt only on a new image name, so repeated calls with the same
			// image keep the existing sprite.
			if (!screen.Object.String("monitorFrontImage").IsEqualToString(img))
			{
				var front = (SequenceSprite)screen.Object.TempObject("monitorFrontObject");
				if (front != null)
				{
					front.RemoveFromSuperview();
				}

				screen.Object.StringValue("monitorFrontImage", img);

				front = new SequenceSprite(SpriteCache.Create(img));

				screen.Object.TempObject("monitorFrontObject", front);

				screen.GetSubviewList()[0].AddSubview(front);

				front.attachment.SetZOrder(10);
			}
		}
	}
}
