/*
 * Per-call animation handlers for room objects, each taking an ObjectView and reading or writing
 * named values on its model object. Ecg accumulates frame time across calls and, on every fifth
 * call, draws a scrolling trace into a sketch layer from a 250-sample ring buffer. The mask and
 * ophthalmoscope handlers put an idle object back into a named holder's hand. Xray_bed fades
 * panels, blinks a lamp and reorders drawing depending on whether exactly one occupant lies on the
 * bed, and Xray_machine_init links a camera with two named views through temporary values.
 */
using System;
using App.Animation;
using Audio;
using CocosSharp;
using Localization;
using Models;
using Nodes;
using Randomness;

namespace BriroVia
{
	internal partial class Animations
	{
		public static void Ecg(ObjectView view)
		{
			// Frame time becomes 0.02-second steps, e.g. a delta of 0.05 gives Math.Round(2.5),
			// which rounds to even, so 2.
			int steps = (int)Math.Round(AnimationQueue.GetDeltaTime() / 0.02);
			int countdown = (int)view.Object.Value(ResourceStrings.DecryptResourceString(25000));
			countdown--;
			steps += (int)view.Object.Value(ResourceStrings.DecryptResourceString(25022));
			// The counter is set back to 5 after each drawing pass, so the four calls that follow
			// only store the summed steps. The fifth call reaches zero and draws every step
			// gathered so far.
			if (countdown > 0)
			{
				view.Object.ValueValue(ResourceStrings.DecryptResourceString(25022), (double)steps);
				view.Object.ValueValue(ResourceStrings.DecryptResourceString(25000), (double)countdown);
				return;
			}
			view.Object.ValueValue(ResourceStrings.DecryptResourceString(25000), 5d);
			view.Object.ValueValue(ResourceStrings.DecryptResourceString(25022), 0d);

			CCPoint screenPoint = view.GetSuperview().ConvertPointBetweenViews(view.GetPositionValue(), view.RoomView.GetSuperview().GetSuperview());
			// Off-screen views skip drawing, but the counter and step sum are already reset, so
			// the steps gathered in this pass are dropped.
			if (screenPoint.X < 0f || screenPoint.X > 1024f)
			{
				return;
			}

			SketchLayer sketch = view.Object.ObjectValue(ResourceStrings.DecryptResourceString(14280)) as SketchLayer;
			string monitorName = view.Object.String(ResourceStrings.DecryptResourceString(15686));
			ObjectView monitor = view.RoomView.FindViewByName(monitorName);
			DHObject patient = monitor.Object.GetObjectOn(ResourceStrings.DecryptResourceString(24880));
			int period = (int)monitor.Object.Value(ResourceStrings.DecryptResourceString(25046));
			string lightName = view.Object.String(ResourceStrings.DecryptResourceString(25074));
			ObjectView light = view.RoomView.FindViewByName(lightName);
			float[] history = view.Object.TempObject(ResourceStrings.DecryptResourceString(24976)) as float[];

			for (int i = 0; i < steps; i++)
			{
				int tick = (int)view.Object.Value(ResourceStrings.DecryptResourceString(13034));
				// The tick grows without bound while the index wraps into the 250-slot history
				// buffer, which doubles as the x position once divided by 4.
				int index = tick % 250;
				float previous = view.Object.Value(ResourceStrings.DecryptResourceString(25088));
				// Each sample starts from a random baseline 10 above the random remainder. The
				// phases below overwrite it to form a spike.
				float level = AppUtilities.NextRandomNumber() % 10 + 10f;
				if (patient != null)
				{
					// The beat period is the monitor's value plus the patient's. Phase 0 raises
					// the spike, flashes the light and plays the sound unless a flag is set, phase
					// 3 drops low and phase 11 rises to a middle level.
					int phase = tick % (period + (int)patient.Value(ResourceStrings.DecryptResourceString(25100)));
					if (phase == 0)
					{
						light.SetOpacityValue(1f);
						level = AppUtilities.NextRandomNumber() % 10 + 60f;
						if (!view.Object.Bool(ResourceStrings.DecryptResourceString(24990)))
						{
							view.PlaySound();
						}
					}
					else if (phase == 3)
					{
						level = AppUtilities.NextRandomNumber() % 5;
					}
					else if (phase == 11)
					{
						level = AppUtilities.NextRandomNumber() % 10 + 30f;
					}
					// After each flash the light loses 0.05 opacity per step and settles once it
					// is no longer above 0.5.
					if (light.GetOpacityValue() > 0.5)
					{
						light.SetOpacityValue(light.GetOpacityValue() - 0.05f);
					}
				}
				else
				{
					// Without a patient the trace is flat at 10 and the light stays dim.
					level = 10f;
					light.SetOpacityValue(0.4f);
				}

				history[index] = level;
				view.Object.ValueValue(ResourceStrings.DecryptResourceString(25088), (double)level);
				view.Object.ValueValue(ResourceStrings.DecryptResourceString(13034), (double)(tick + 1));

				// When the cache count is zero the layer is only prepared, with no erasing or
				// trail redraw, though the current segment below is still drawn.
				if (ResourceCache.GetDefaultCount() == 0)
				{
					sketch.PrepareRenderTexture();
				}
				else
				{
					// A 5-pixel-wide column is erased at the write position. Two older segments
					// are then redrawn: green at 120 slots ahead (130 behind), and black at 234
					// ahead (16 behind). For index 10 those are slots 130 and 244.
					sketch.ClearRect(index / 4, 0, 5, 25);
					int trail = (index + 120) % 250;
					sketch.SetPenColor(new CCColor4F(0f, 0.5f, 0f, 1f));
					sketch.DrawLineWithWidth(trail / 4, history[trail] / 4f, (trail + 1) / 4, history[(trail + 1) % 250] / 4f, 1f);
					trail = (index + 234) % 250;
					sketch.SetPenColorFromBytes(Display2.Colors.Black());
					sketch.DrawLineWithWidth(trail / 4, history[trail] / 4f, (trail + 1) / 4, history[(trail + 1) % 250] / 4f, 1f);
					sketch.SetPenColorFromBytes(Display2.Colors.White());
				}
				// Integer division maps index 0 to x 0 for both ends, since -1/4 truncates to 0 in
				// C#.
				sketch.DrawLineWithWidth((index - 1) / 4, previous / 4f, index / 4, level / 4f, 1f);
			}

			// The finished sketch texture is shown through the view's first subview.
			view.GetSubviewList()[0].attachment.SetTexture(sketch.GetTexture());
		}

		public static bool _return_to_mask_holderHolder(ObjectView mask, string holder)
		{
			// Every path returns false. A moving object is left alone.
			if (mask.Object.Moving)
			{
				return false;
			}
			DHObject heldBy = mask.Object.Held_by;
			if (heldBy != null)
			{
				if (ExtensionMethods.MyExtensions.IsEqualToString(heldBy.Name, holder))
				{
					return false;
				}
				// When the current holder matches this type, the mask stays where it is and only a
				// sound plays, at most once at a time. Its Position is 1.5, or 1.2 or 0.9 for two
				// person types.
				if (heldBy.IsType(ResourceStrings.DecryptResourceString(5042)))
				{
					if (mask.SoundPlaying)
					{
						return false;
					}
					AudioPlayer soundInstance = mask.PlaySound();
					soundInstance.Position = 1.5f;
					if (ExtensionMethods.MyExtensions.IsEqualToString(heldBy.PersonType, ResourceStrings.DecryptResourceString(25126)))
					{
						soundInstance.Position = 1.2f;
					}
					else if (ExtensionMethods.MyExtensions.IsEqualToString(heldBy.PersonType, ResourceStrings.DecryptResourceString(25140)))
					{
						soundInstance.Position = 0.9f;
					}
					return false;
				}
				// Any other holder drops the object first, so the named holder can take it.
				mask.Object.Held_by.Drop(mask.Object);
			}
			ObjectView objectView = mask.RoomView.FindViewByName(holder);
			objectView.Hold(mask, ResourceStrings.DecryptResourceString(23882));
			return false;
		}

		public static void Return_to_mask_holder(ObjectView mask)
		{
			_return_to_mask_holderHolder(mask, ResourceStrings.DecryptResourceString(25154));
		}

		public static void Return_to_mask_holder2(ObjectView mask)
		{
			_return_to_mask_holderHolder(mask, ResourceStrings.DecryptResourceString(25194));
		}

		public static void Opthalmoscope(ObjectView scope)
		{
			// The named view takes the scope only while it is neither held nor moving. The method
			// runs on every call, so it keeps pulling the scope back.
			if (scope.Object.Held || scope.Object.Moving)
			{
				return;
			}
			ObjectView objectView = scope.RoomView.FindViewByName(ResourceStrings.DecryptResourceString(25238));
			objectView.Hold(scope, ResourceStrings.DecryptResourceString(23882));
		}

		public static void Xray_bed(ObjectView bed)
		{
			// The overlay is the first object in the bed's first list, and that list must not be
			// empty.
			ObjectView overlay = bed.FindObjectView((DHObject)bed.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(15734))[0]);
			ObjectView panel = bed.RoomView.FindViewByName(ResourceStrings.DecryptResourceString(12510));
			ObjectView lamp = bed.RoomView.FindViewByName(ResourceStrings.DecryptResourceString(25282));
			ObjectView screen = bed.RoomView.FindViewByName(ResourceStrings.DecryptResourceString(25310));
			Collections2.ObjectList occupants = bed.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(25332)) as Collections2.ObjectList;
			DHObject occupant = null;
			// Zero occupants or more than one both count as empty.
			if (occupants != null && occupants.Count == 1)
			{
				occupant = occupants[0] as DHObject;
			}

			if (occupant == null || ExtensionMethods.MyExtensions.IsEqualToString(occupant.PersonType, ResourceStrings.DecryptResourceString(16088)))
			{
				overlay.Object.State = "";
				// Panel opacity moves by 0.01 per call, so a full fade takes about 100 calls.
				if (panel.GetOpacityValue() > 0d)
				{
					panel.SetOpacityValue(panel.GetOpacityValue() - 0.01f);
				}
				lamp.SetHidden(true);
				overlay.attachment.SetDrawOrder(1);
				if (occupant != null)
				{
					ObjectView occupantView = bed.FindObjectView(occupant);
					// With an occupant of the excluded type, the overlay is sent behind at order 1
					// and the occupant drawn in front at 1000.
					occupantView.attachment.SetDrawOrder(1000);
				}
				screen.SetOpacityValue(0f);
			}
			else
			{
				overlay.attachment.SetDrawOrder(1000);
				if (ExtensionMethods.MyExtensions.IsEqualToString(occupant.PersonType, ResourceStrings.DecryptResourceString(13392)) || ExtensionMethods.MyExtensions.IsEqualToString(occupant.PersonType, ResourceStrings.DecryptResourceString(13402)))
				{
					overlay.Object.State = ResourceStrings.DecryptResourceString(13792);
				}
				else
				{
					overlay.Object.State = ResourceStrings.DecryptResourceString(25350);
				}
				if (panel.GetOpacityValue() < 1d)
				{
					panel.SetOpacityValue(panel.GetOpacityValue() + 0.01f);
				}

				DateTime utcNow = DateTime.UtcNow;
				int seconds = utcNow.Second * 1000;
				utcNow = DateTime.UtcNow;
				// Milliseconds within the current minute, e.g. 12.2 s gives 12200. That is 200
				// into its second, so the lamp shows. It is also 1000 into a 1600 cycle, so the
				// screen brightens.
				int millis = seconds + utcNow.Millisecond;
				lamp.SetHidden(millis % 1000 > 500);
				if (millis % 1600 <= 800)
				{
					screen.SetOpacityValue(screen.GetOpacityValue() - 0.02f);
				}
				else
				{
					screen.SetOpacityValue(screen.GetOpacityValue() + 0.02f);
				}
				// The screen opacity is clamped to 0–1 after each step of 0.02.
				if (screen.GetOpacityValue() > 1d)
				{
					screen.SetOpacityValue(1f);
				}
				else if (screen.GetOpacityValue() < 0f)
				{
					screen.SetOpacityValue(0f);
				}

				ObjectView tray = bed.RoomView.FindViewByName(ResourceStrings.DecryptResourceString(23800));
				if (tray.Object.GetObjectsOn(ResourceStrings.DecryptResourceString(25364)).Count > 0)
				{
					lamp.SetHidden(true);
				}

				ObjectView patientView = bed.FindObjectView(occupant);
				// Every subview of the occupant is made fully transparent.
				foreach (UiView item in patientView.GetSubviewList())
				{
					item.SetOpacityValue(0f);
				}
			}

			overlay.UpdateImage();
			// The overlay is placed at half the bed size plus half the size difference plus 8 on
			// each axis, e.g. bed width 200 and overlay 100 give x = 100 + 50 + 8 = 158.
			overlay.ApplyPosition(new CCPoint(bed.Object.Width / 2f + (bed.Object.Width - overlay.Object.Width) / 2f + 8f, bed.Object.Height / 2f + (bed.Object.Height - overlay.Object.Height) / 2f + 8f));
			overlay.Object.Center = overlay.GetPositionValue();

			if (!bed.Object.Bool(ResourceStrings.DecryptResourceString(25390)))
			{
				return;
			}
			float bedY = bed.Object.Center.Y;
			// When the first flag is set, the bed drifts 0.5 per call, down or up depending on the
			// second flag, and is clamped to y 550–570.
			if (!bed.Object.Bool(ResourceStrings.DecryptResourceString(25412)))
			{
				bedY += 0.5f;
			}
			else
			{
				bedY -= 0.5f;
			}
			if (bedY < 550f)
			{
				bedY = 550f;
			}
			if (bedY > 570f)
			{
				bedY = 570f;
			}
			bed.Object.Center = new CCPoint(bed.Object.Center.X, bedY);
			bed.ApplyPosition(bed.Object.Center);
		}

		public static void Move_bed_tray(ObjectView table)
		{
		}

		public static void Xray_machine_init(ObjectView camera)
		{
			ObjectView upView = camera.RoomView.FindViewByName(ResourceStrings.DecryptResourceString(25426));
			ObjectView downView = camera.RoomView.FindViewByName(ResourceStrings.DecryptResourceString(25460));
			// The camera keeps both named views, and the first view keeps the camera, so handlers
			// can reach each one from the other.
			camera.Object.TempObject(ResourceStrings.DecryptResourceString(25500), (object)upView);
			camera.Object.TempObject(ResourceStrings.DecryptResourceString(25516), (object)downView);
			upView.Object.TempObject(ResourceStrings.DecryptResourceString(25538), (object)camera);
		}
	}
}
