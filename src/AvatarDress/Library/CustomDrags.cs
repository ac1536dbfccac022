/*
 * Touch-drag handlers for three kinds of room object, each called with a TouchTracker for one
 * touch phase and returning true or false for that phase. Tray slides an object along a tray, sets
 * its State in five bands by horizontal place, and drops it into the room when the finger strays.
 * Mop picks a position state from height and horizontal velocity, playing a sound when that state
 * changes. Ic_scoop makes a view trail the finger, with depth and damped motion chosen by flags
 * and by strings matched between it, the view it interacts with and its first subview. Per-object
 * values set through StringValue and BoolValue carry state from one call to the next, so Began
 * must arrive before Moved, Ended or Cancelled.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using Audio;
using Input.Touch;
using Localization;
using Nodes;


namespace BriroVia
{
	partial class CustomDrags
	{
		
		/// <summary>
		/// Handles only objects whose holder's Name matches resource string 20288; any other
		/// object, or one with no holder, returns false.
		/// </summary>
		public static bool Tray(TouchTracker touch)
		{
			DragContext context = new DragContext ();
			context.View = (ObjectView) touch.TargetNode;
			ObjectView moving = context.View;

			DHObject tray = moving.Object.Held_by;
			if (tray == null || !ExtensionMethods.MyExtensions.IsEqualToString (tray.Name, ResourceStrings.DecryptResourceString (20288))) {
				return false;
			}

			context.Point = touch.GetLocalTouchPoint (moving.RoomView);
			CCPoint previous = touch.GetPreviousLocalPoint (moving.RoomView);

			if (touch.State () == TouchPhase.TouchPhase.Began) {
				// On Began the value under key 34502 is copied to key 13666; Ended or Cancelled
				// copies it back and clears 13666, so the value survives the drag.
				string sFolder = moving.Object.String (ResourceStrings.DecryptResourceString (34502));
				if (sFolder != null) {
					moving.Object.StringValue (ResourceStrings.DecryptResourceString (13666), sFolder);
				}
				moving.Object.StartMoving ();
				return true;
			} else if (touch.State () == TouchPhase.TouchPhase.Moved) {
				// Only the horizontal finger delta is applied, so the object keeps its Y and
				// slides along the tray.
				float shift = context.Point.X - previous.X;
				moving.Object.Center = new CCPoint (moving.Object.Center.X + shift, moving.Object.Center.Y);
				moving.ApplyPosition (moving.Object.Center);

				// The object leaves the tray when it is more than 50 units from the finger
				// vertically, or its X falls below 0 or past tray.Width. Its position is converted
				// into room-view coordinates before reparenting so it keeps its place on screen.
				// It is then raised and animated for 0.3 seconds.
				if (Math.Abs (moving.GetPositionValue ().Y - touch.GetLocalTouchPoint (moving.GetSuperview ()).Y) > 50
					|| moving.GetPositionValue ().X < 0
					|| moving.GetPositionValue ().X > tray.Width) {
					moving.Object.Held_by.Drop (moving.Object);
					moving.ApplyPosition (moving.RoomView.ConvertPointFromView (moving.GetPositionValue (), moving.GetSuperview ()));
					moving.RoomView.AddSubview (moving);
					moving.attachment.SetZOrder (200000);
					UiView.Animate (0.3, context.MoveAndScale);
					return false;
				}

				// Fraction of room width at the object's X. For example, x 300 in a width of 1000
				// gives 0.3, which selects the second band (13322), while 0.5 gives an empty
				// State.
				float scale = moving.GetSuperview ().ConvertPointBetweenViews (moving.GetPositionValue (), moving.RoomView).X/moving.RoomView.GetFrameRect().Size.Width;
				if (scale < 0.2) {
					moving.Object.State = ResourceStrings.DecryptResourceString (20344);
				} else if (scale < 0.4) {
					moving.Object.State = ResourceStrings.DecryptResourceString (13322);
				} else if (scale < 0.6) {
					moving.Object.State = "";
				} else if (scale < 0.8) {
					moving.Object.State = ResourceStrings.DecryptResourceString (13334);
				} else {
					moving.Object.State = ResourceStrings.DecryptResourceString (20360);
				}
				moving.UpdateImage ();
				return true;
			} else if (touch.State () == TouchPhase.TouchPhase.Ended || touch.State () == TouchPhase.TouchPhase.Cancelled) {
				string stored = moving.Object.String (ResourceStrings.DecryptResourceString (13666));
				if (stored != null) {
					moving.Object.StringValue (ResourceStrings.DecryptResourceString (34502), stored);
				}
				moving.Object.StringValue (ResourceStrings.DecryptResourceString (13666), null);
				return false;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Acts only on Moved; every call returns false. Vector_x is read here but never set.
		/// </summary>
		public static bool Mop(TouchTracker touch)
		{
			ObjectView moving = (ObjectView)touch.TargetNode;

			if (touch.State () != TouchPhase.TouchPhase.Moved) {
				return false;
			}

			// A copy keeps the old state so it can be compared after reassignment.
			string previous = ExtensionMethods.MyExtensions.Copy (moving.Object.Position_state);

			if (moving.GetPositionValue ().Y > 450 && moving.Object.Vector_x > 3) {
				moving.Object.Position_state = ResourceStrings.DecryptResourceString (13334);
			} else if (moving.GetPositionValue ().Y > 450 && moving.Object.Vector_x < -3) {
				moving.Object.Position_state = ResourceStrings.DecryptResourceString (13322);
			} else {
				moving.Object.Position_state = ResourceStrings.DecryptResourceString (5942);
			}

			// Sounds only when speed exceeds 3, no sound is playing, and the state changed. Flag
			// 34532 toggles on each sound, alternating the player's Position between 1 and 0.7.
			if (Math.Abs (moving.Object.Vector_x) > 3 && !moving.SoundPlaying
				&& !ExtensionMethods.MyExtensions.IsEqualToString (previous, moving.Object.Position_state)) {
				AudioPlayer player = moving.PlaySound ();
				player.Position = 1f;

				bool s = !moving.Object.Bool (ResourceStrings.DecryptResourceString (34532));
				if (s) {
					player.Position = 0.7f;
				}
				moving.Object.BoolValue (ResourceStrings.DecryptResourceString (34532), s);
			}

			moving.UpdateImage ();

			return false;
		}


		public static bool Ic_scoop(TouchTracker touch)
		{
			MoveContext context = new MoveContext ();
			context.View = (ObjectView) touch.TargetNode;
			// When a Ghost exists, all work is done on the ghost view instead.
			if (context.View.Ghost != null) {
				context.View = context.View.Ghost;
			}
			ObjectView moving = context.View;

			string held = null;
			if (moving.InteractingWith != null) {
				held = moving.InteractingWith.Object.String (ResourceStrings.DecryptResourceString (31042));
			}

			string inserted = null;
			if (moving.GetSubviewList().Count > 0) {
				ObjectView temp = moving.GetSubviewList()[0] as ObjectView;
				inserted = temp.Object.String (ResourceStrings.DecryptResourceString (31042));
			}

			CCPoint scaled = moving.GetSuperview ().ConvertPointBetweenViews (moving.GetPositionValue (), moving.RoomView);

			// Vector_y here is the delta stored by the previous call.
			if (held != null && ExtensionMethods.MyExtensions.IsEqualToString (held, inserted) && moving.Object.Vector_y > 0) {
				moving.Object.BoolValue (ResourceStrings.DecryptResourceString (28642), false);
			}

			// Z 621 gives z order 124200, while Z 2000 gives 400000.
			bool grounded = false;
			if (!moving.Object.Bool (ResourceStrings.DecryptResourceString (28642))
				&& scaled.X < 500 && scaled.Y < 451
				&& (inserted == null || ExtensionMethods.MyExtensions.IsEqualToString (held, inserted))) {
				moving.Object.Z = 621;
				grounded = true;
			} else {
				moving.Object.Z = 2000;
			}
			moving.attachment.SetZOrder ((int)moving.Object.Z*200);

			if (touch.State () == TouchPhase.TouchPhase.Began) {
				moving.StartMoving ();
				moving.SetScaleXValue (1.2f);
			}

			if (touch.State () == TouchPhase.TouchPhase.Moved || touch.State () == TouchPhase.TouchPhase.Began) {
				CCPoint current = touch.GetLocalTouchPoint (moving.RoomView);
				CCPoint last = touch.GetPreviousLocalPoint (moving.RoomView);
				bool stop = false;
				float vy = current.Y - last.Y;
				float vx = current.X - last.X;
				moving.Object.Vector_x = vx;
				moving.Object.Vector_y = vy;

				// Inside the 420–500 band, an upward move sets flag 30418. Once the flag is set,
				// motion is damped: above 440 both divisions apply, so vy becomes vy/12 and vx
				// becomes vx/6 (vy 12 becomes 1). A downward move with the finger at y 600 or
				// above zeroes vy.
				if (grounded && scaled.Y > 420 && scaled.Y < 500 && held != null
					&& (inserted == null || ExtensionMethods.MyExtensions.IsEqualToString (held, inserted))) {
					if (vy > 0) {
						moving.Object.BoolValue (ResourceStrings.DecryptResourceString (30418), true);
					}
					if (moving.Object.Bool (ResourceStrings.DecryptResourceString (30418))) {
						if (vy > 0 || touch.GetLocalTouchPoint (moving.RoomView).Y < 600) {
							if (scaled.Y > 420) {
								vy /= 3;
								vx /= 2;
							}
							if (scaled.Y > 440) {
								vy /= 4;
								vx /= 3;
							}
						} else {
							vy = 0;
						}
						stop = true;
					}
				}

				moving.ApplyPosition (new CCPoint (moving.GetPositionValue ().X + vx, moving.GetPositionValue ().Y + vy));

				// Clamps Y to 450 when a stopped, grounded view sits between 450 and 500 with x
				// under 500.
				if (grounded && stop && moving.GetPositionValue ().Y > 450 && moving.GetPositionValue ().Y < 500 && moving.GetPositionValue ().X < 500) {
					moving.ApplyPosition (new CCPoint (moving.GetPositionValue ().X, 450));
				}

				// Damped drags return here and do not follow the finger.
				if (stop) {
					return true;
				}

				context.Point = touch.GetLocalTouchPoint (moving.GetSuperview ());

				int offset = 90;

				// The target is the finger point lowered by 90 plus half the object's height.
				context.Point = new CCPoint (context.Point.X, context.Point.Y - offset - moving.Object.Height / 2f);

				// Squared distance. The view moves only outside the ring from 8100 to 8200,
				// animating for 0.2 seconds on Began and jumping otherwise.
				float distance = (float)(Math.Pow (context.Point.X - moving.GetPositionValue ().X, 2) + Math.Pow (context.Point.Y - moving.GetPositionValue ().Y, 2));
				if (distance > offset*offset+100 || distance < offset*offset) {
					if (touch.State () == TouchPhase.TouchPhase.Began) {
						UiView.AnimateInternal (0.2, 0, AnimationOptions.EaseType.Once, context.MoveToPoint, null);
					} else {
						moving.ApplyPosition (context.Point);
					}
				}
				return true;
			}

			// Ended and Cancelled return false; any other phase returns true.
			if (touch.State () == TouchPhase.TouchPhase.Cancelled || touch.State () == TouchPhase.TouchPhase.Ended) {
				return false;
			}
			return true;
		}
	}
}
