/*
 * Animation handlers that each take an ObjectView, read and change its game object, then push the
 * result back into the view. Moving_chair steps chair physics scaled by the queue's elapsed time,
 * bouncing off room edges and playing a sound on impact. Xray builds a clipped image subview on
 * its first call and then sets skew and scale from the object's position state. Stethoscope pins
 * the objects on its hooks, makes one follow the holder and passes the holder view to Rope.
 * Balloon_init moves a cached balloon into the holder's room.
 */
using System;
using App.Animation;
using Audio;
using GameData;
using CocosSharp;
using Collections2;
using ExtensionMethods;
using Frames;
using GameObjects;
using Localization;
using Nodes;
using Sprites2;

namespace BriroVia {
	partial class Animations {
		public static void Moving_chair(ObjectView objectView) {
			DHObject chairObject = objectView.Object;
			float previousXVelocity = chairObject.Vector_x;

			if (chairObject.Moving) { return; }
			if (chairObject.Held) { return; }
			if (chairObject.Hidden) { return; }

			// Elapsed time is counted in 0.02 s units, so a 0.04 s frame gives delta 2, and
			// friction becomes 0.96^2, about 0.92.
			float delta = (float)AnimationQueue.GetDeltaTime() / 0.02f;
			CCPoint prevCenter = chairObject.Center;
			// MoveToSurface is called only to read the floor Y, and the center is then restored; Y
			// grows downward, so the floor is the larger value.
			chairObject.MoveToSurface();
			float floorY = chairObject.Center.Y;
			chairObject.Center = prevCenter;

			float bounce = 0.5f;
			double friction = 0.96;
			chairObject.Vector_x = chairObject.Vector_x * (float)Math.Pow(friction, delta);
			bool bounced = false;

			// At or past the floor, vertical speed decays by 0.86 per unit and snaps to zero below
			// 0.5. Otherwise gravity adds 1.3^delta, which is 1.3 when delta is 1.
			if (chairObject.Center.Y + chairObject.Vector_y >= floorY) {
				chairObject.Vector_y *= (float)Math.Pow(0.86, delta);
				if (Math.Abs(chairObject.Vector_y) < 0.5) { chairObject.Vector_y = 0f; }
			} else {
				// More than 5 above the floor, any upward speed is cancelled so the chair falls.
				if (chairObject.Center.Y + 5f < floorY && chairObject.Vector_y < 0f) { chairObject.Vector_y = 0f; }
				chairObject.Vector_y += (float)Math.Pow(1.3, delta);
			}

			// bounce off right edge
			if (chairObject.Center.X + chairObject.Width / 2 >= chairObject.Room.GetWidth()) {
				// Horizontal speed reverses and is scaled by 0.5^delta, and the chair is placed
				// just inside the edge, offset by the new speed.
				chairObject.Vector_x = -chairObject.Vector_x * (float)Math.Pow(bounce, delta);
				chairObject.Center = new CCPoint(chairObject.Room.GetWidth() - chairObject.Width / 2 + chairObject.Vector_x * delta, chairObject.Center.Y);
				bounced = true;
			}
			// bounce off left edge
			if (chairObject.Center.X < chairObject.Width / 2) {
				chairObject.Vector_x = -chairObject.Vector_x * (float)Math.Pow(bounce, delta);
				chairObject.Center = new CCPoint(chairObject.Width / 2 + chairObject.Vector_x * delta, chairObject.Center.Y);
				bounced = true;
			}
			// bounce off the ceiling
			if (chairObject.Center.Y < 0 && chairObject.Vector_y < 0f) {
				chairObject.Vector_y = -chairObject.Vector_y * (float)Math.Pow(bounce, delta);
				// Y is set to the reflected speed, which leaves the chair just below the top.
				chairObject.Center = new CCPoint(chairObject.Center.X, chairObject.Vector_y);
				bounced = true;
			}

			// Below Y 750, the chair gets an upward speed of -1.
			if (chairObject.Center.Y > 750) {
				chairObject.Vector_y = -1f;
			}

			// Dead zone: with delta 1, a speed of 0.08 becomes 0, which stops endless creeping.
			if (chairObject.Vector_x < 0.1 * delta && chairObject.Vector_x > -0.1 * delta) {
				chairObject.Vector_x = 0.0f;
			}

			chairObject.Center = new CCPoint(chairObject.Center.X + chairObject.Vector_x * delta, chairObject.Center.Y + chairObject.Vector_y * delta);
			objectView.ApplyPosition(chairObject.Center);
			chairObject.Z = chairObject.Center.Y + chairObject.Height / 2;
			// Z is the bottom edge, and the layer is the truncated Z times 200, so objects lower
			// in the room draw above higher ones.
			objectView.attachment.SetLayer((int)chairObject.Z * 200);

			if (bounced) {
				AudioPlayer wheelSound = objectView.PlaySound();
				if (wheelSound != null) {
					// Volume tracks the change in speed: going from 10 to -5 gives 15/40 = 0.375.
					wheelSound.Volume = Math.Abs(chairObject.Vector_x - previousXVelocity) / 40.0f;
				}
			}

			// The room is told about the drop only when the position actually changed this step.
			if (prevCenter.Equals(chairObject.Center)) { return; }
			chairObject.Room.DropOnRoomboard(chairObject);
		}


		public static void Xray(ObjectView xray) {
			// The clipping view and image are built only once; later calls reuse subview 0 as the
			// overlay.
			if (xray.GetSubviewList().Count == 0) {
				var clippingNodeTwo = new UiView(CGRect.Make(1f, 1f, xray.Object.Width - 3f, xray.Object.Height - 3f));
				clippingNodeTwo.SetCascade(true);
				xray.AddSubview(clippingNodeTwo);

				var image = xray.Object.String("image_first");
				if (image == null) {
					// Fallback image when the object has no "image_first" string.
					image = ResourceStrings.DecryptResourceString(23728);
				}
				var popOutView = new SequenceSprite(SpriteCache.Create(image));
				clippingNodeTwo.AddSubview(popOutView);
				clippingNodeTwo.attachment.SetLayer(-10);
				xray.SetOpacityValue(0.9f);
				popOutView.ApplyPosition(new CCPoint(xray.Object.Value("x"), xray.Object.Value("y")));
			}

			// Each position state picks a skew and scale; the "mover" state also sets no_tap_drop
			// on the object.
			if (xray.Object.Position_state == null || ExtensionMethods.MyExtensions.IsEqualToString(xray.Object.Position_state, "")) {
				((CCNode)xray).SkewX = -1.5f;
				((CCNode)xray).ScaleY = 0.4f;
			}
			else if (ExtensionMethods.MyExtensions.IsEqualToString(xray.Object.Position_state, "mover")) {
				((CCNode)xray).SkewX = 0f;
				xray.SetScaleXValue(1.2f);
				xray.Object.BoolValue("no_tap_drop", true);
			}
			else if (ExtensionMethods.MyExtensions.IsEqualToString(xray.Object.Position_state, ResourceStrings.DecryptResourceString(23800))) {
				((CCNode)xray).SkewX = -1.35f;
				((CCNode)xray).ScaleY = 0.45f;
				((CCNode)xray).ScaleX = 0.95f;
			}
			else {
				((CCNode)xray).SkewX = 0f;
				xray.SetScaleXValue(1f);
			}

			((CCNode)xray).SkewX = ((CCNode)xray).SkewX * xray.Object.Width * 0.5f;

			var overlayView = xray.GetSubviewList()[0];
			// A light frame is attached only while the skew is positive. Otherwise any frame is
			// removed and the opacity goes back to 0.9.
			if (((CCNode)xray).SkewX > 0f) {
				if (overlayView.attachment.GetMasterFrame() == null) {
					var frame = new FrameNode();
					var lightSprite = SpriteCache.Create(ResourceStrings.DecryptResourceString(23818));
					frame.SetBoundingBox(CGRect.Make(0f, 0f, lightSprite.GetSize().Width, lightSprite.GetSize().Height));
					frame.SetContent(lightSprite.GetSprite());
					overlayView.attachment.SetMasterFrame(frame);
					xray.SetOpacityValue(0.5f);
					overlayView.SetCascade(false);
					xray.SetCascade(false);
				}
			}
			else if (overlayView.attachment.GetMasterFrame() != null) {
				xray.SetOpacityValue(0.9f);
				overlayView.attachment.SetMasterFrame(null);
			}

			// State resets every call and becomes "idle" only when the holder is idle; UpdateImage
			// then shows the image for that state.
			xray.Object.State = "";
			if (xray.Object.Held && ExtensionMethods.MyExtensions.IsEqualToString(xray.Object.Held_by.State, "idle")) {
				xray.Object.State = "idle";
			}
			xray.UpdateImage();
		}

		public static void Toggle_lightbox(ObjectView box) {
			// Flips between "idle" and the empty state.
			if (ExtensionMethods.MyExtensions.IsEqualToString(box.Object.State, "idle")) {
				box.Object.State = "";
			} else {
				box.Object.State = "idle";
			}
			box.UpdateImage();
		}

		public static void Otoscope(ObjectView scope) {
			if (scope.Object.Held) return;
			if (scope.Object.Moving) return;
			// When free, the scope is put into the "eye" slot of the view tagged "eye".
			var eyeNode = scope.RoomView.FindObjectViewByTag ("eye");
			eyeNode.Hold (scope, "eye");
		}

		public static void Return_payphone_to_holder(ObjectView phone) {
			if (phone.Object.Moving) { return; }
			if (!phone.Object.Held) { return; }
		}

		public static void Return_deskphone_to_holder(ObjectView phone) {
			if (phone.Object.Moving) { return; }
			if (!phone.Object.Held) { return; }
		}

		public static void Wheelchair_init(ObjectView wheelchair) {}

		public static void Stethoscope(ObjectView stethoscope) {
			// The first object on "hook" is pinned to (46, 302) on every call.
			DHObject holderObject = (stethoscope.Object.GetObjectsOn("hook") as ObjectList)[0] as DHObject;
			ObjectView holderView = stethoscope.FindObjectView(holderObject);
			holderObject.Center = new CCPoint(46, 302);

			// When not held, or held in a different slot, the subviews are hidden and nothing else
			// moves.
			if (!stethoscope.Object.Held
				|| !ExtensionMethods.MyExtensions.IsEqualToString(stethoscope.Object.Held_by.WhereHolding(stethoscope.Object), ResourceStrings.DecryptResourceString(17670))) {
				foreach (ObjectView subview in stethoscope.GetSubviewList())
					subview.SetHidden(true);
				return;
			}

			// A patient holder makes the superview drop the stethoscope at its current center.
			if (ExtensionMethods.MyExtensions.IsEqualToString(stethoscope.Object.Held_by.PersonType, "patient")) {
				((ObjectView)stethoscope.GetSuperview()).Drop(stethoscope);
				stethoscope.ApplyPosition(stethoscope.Object.Center);
				return;
			}

			foreach (UiView subview in stethoscope.GetSubviewList())
				subview.SetHidden(false);

			DHObject dropOnObject = (stethoscope.Object.GetObjectsOn("hook2") as ObjectList)[0] as DHObject;
			// While not being dragged, the "hook2" object follows the center of one of two holder
			// rects, picked by a bool flag and converted into superview coordinates.
			if (!dropOnObject.Moving) {
				CGRect stethRect;
				if (stethoscope.Object.Bool(ResourceStrings.DecryptResourceString(11362))) {
					stethRect = stethoscope.Object.Held_by.GetRectFor(ResourceStrings.DecryptResourceString(11362)).ForPad();
				} else {
					stethRect = stethoscope.Object.Held_by.GetRectFor(ResourceStrings.DecryptResourceString(11382)).ForPad();
				}
				CCPoint newCenter = new CCPoint(CGRect.GetMidX(stethRect), CGRect.GetMidY(stethRect));
				newCenter = stethoscope.ConvertPointFromView(newCenter, stethoscope.GetSuperview());
				dropOnObject.Center = newCenter;
			}
			Rope(holderView);
		}

		public static void Balloon_init(ObjectView holder) {
			string string_value = holder.Object.String ("balloon");
			DHObject balloonObject = ResourceCache.GetCachedObject (string_value);
			// Only a balloon in another room is moved. It lands 150 above the holder, and an
			// unheld holder is set to Y 600 first.
			if (balloonObject.Room != holder.Object.Room) {
				balloonObject.Room.MoveObject(balloonObject, holder.Object.Room);
				if (!holder.Object.Held) {
					holder.Object.Center = new CCPoint(holder.Object.Center.X, 600);
				}
				balloonObject.Center = holder.GetSuperview().ConvertPointBetweenViews(new CCPoint(holder.Object.Center.X, holder.Object.Center.Y - 150f), holder.RoomView);
				holder.RoomView.Refresh ();
			}
			// spx is set to 30 on every call.
			balloonObject.ValueValue("spx", 30);
		}
	}
}
