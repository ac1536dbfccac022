/*
 * Per-frame and event handlers for room objects. They toggle a switch, spin a carousel and place
 * its animals in pseudo-3D, spin an icon, hide an ad, and set arrow objects' state from cached
 * flags. Handlers share data only through named values on the objects. Cot_mobile advances the
 * "Rotation" value that Cot_mobile_animal reads from the found carousel object. The arrow handlers
 * follow one pattern: they pick a state from flag lookups and return early when it is unchanged,
 * so the image, position and layout refresh only when the state changes.
 */
using System;
using App.Animation;
using GameData;
using CocosSharp;
using ExtensionMethods;
using Localization;
using Nodes;
using Randomness;
using Scheduling;

namespace BriroVia
{
	internal partial class Animations
	{
		public static void Toggle_mobile(ObjectView v)
		{
			// Toggled is read from the room's found object, but CurrentState is written on a
			// separately cached object; the two must stay in step, since the branch flips both
			// together.
			DHObject r = ((DHObject)v.Object.Room.GetFoundObject("FoundTemplateHash:SwitchMobileToggle"));
			DHObject rr = ((DHObject)ResourceCache.GetCachedObject("FoundTemplateHash:SwitchMobile"));
			if (r.Bool("Toggled"))
			{
				rr.StringValue("CurrentState", "off");
				r.BoolValue("Toggled", false);
			}
			else
			{
				rr.StringValue("CurrentState", "on");
				r.BoolValue("Toggled", true);
			}
			Roomsound(v.RoomView.ImageView(rr));
		}
		/// <summary>
		/// Eases a speed value up toward 114 while toggled and back down to 0 otherwise, one unit
		/// per call, then spins Rotation backwards by that speed.
		/// </summary>
		public static void Cot_mobile(ObjectView carousel)
		{
			double cdegrees = carousel.Object.Value("TargetRotation");
			double sett = carousel.Object.Value("Rotation");
			if (carousel.Object.Bool("Toggled"))
			{
				if (cdegrees < 114)
				{
					cdegrees++;
				}
			}
			else if (cdegrees > 0)
			{
				cdegrees--;
			}
			carousel.Object.ValueValue("TargetRotation", cdegrees);
			// The step is scaled by frame time relative to 0.02 s. At full speed 114 with delta
			// 0.02, Rotation drops by 1.14 degrees per call.
			sett -= cdegrees / 100 * AnimationQueue.GetDeltaTime() / 0.02;
			// The wrap adds 360 once only, so 0.5 minus 1.14 gives -0.64 and becomes 359.36.
			if (sett < 0)
			{
				sett += 360;
			}
			carousel.Object.ValueValue("Rotation", sett);
		}
		public static void Cot_mobile_animal(ObjectView horse)
		{
			var carousel = horse.RoomView.GetRoom().GetFoundObject("FoundTemplateHash:RocesMobileAnimalCarousel");
			// A negative sum would give a negative remainder under C# %, which falls through to
			// the last skY branch unchanged.
			var deg = (float)((carousel.Value("Rotation") + horse.Object.Value("HorseDeg")) % 360);
			// set scale and offsets
			float yDist = 4f;
			float xDist = 40f;
			// The horse moves on a flat ellipse 40 wide by 4 tall around the carousel centre.
			var xOff = xDist * (float)Math.Cos(deg / 180 * Math.PI);
			var yOff = yDist * (float)Math.Sin(deg / 180 * Math.PI);
			var scVal = (float)Math.Sin(deg / 180 * Math.PI);
			// scY ranges from 0.6 at the back to 0.8 at the front.
			float scY = scVal / 10 + .7f;
			// Z runs from 1 to 101 with the sine, and MoveUp scales it by 200 so nearer animals
			// draw over farther ones.
			horse.Object.Z = scVal * 50 + 51;
			horse.attachment.MoveUp((int)horse.Object.Z * 200);
			float scale = 10f;
			// Each 90-degree quadrant is squeezed by 80/90 and the first and third are shifted by
			// 10. skY then covers 10–90, 90–170, 190–270 and 270–350 and never reaches 0 or 180.
			// For example, deg 45 gives skY 50.
			float degScale = (90f - scale) / 90f;
			float skY;
			if (deg >= 270)
				skY = (deg - 270) * degScale + 270;
			else if (deg >= 180)
				skY = (deg - 180) * degScale + 180 + scale;
			else if (deg >= 90)
				skY = (deg - 90) * degScale + 90;
			else if (deg >= 0)
				skY = deg * degScale + scale;
			else
				skY = deg;

			// do transforms
			horse.ScaleX = (float)Math.Sin(skY / 180 * Math.PI) * scY;
			horse.ScaleY = scY;
			// This is cos(deg)/3, in the range ±1/3. The next line overwrites it with the negated
			// arcsine in degrees, so the skew stays within about ±19.5 degrees.
			horse.SkewY = (float)Math.Sin((deg + 90) / 180 * Math.PI) / 3;
			horse.SkewY = -(float)(Math.Asin(horse.SkewY) * 180 / Math.PI);
			horse.ApplyPosition(new CCPoint(carousel.Center.X + xOff, carousel.Center.Y + yOff + 20));
		}
		public static void Ic_swirl(UiView view)
		{
			// With a non-negative random number, each 45-degree counter-turn takes between 0.2 and
			// 0.29 seconds, so icons spin out of sync.
			CocosSharp.CCRotateBy rot = new CocosSharp.CCRotateBy(0.2f + (AppUtilities.NextRandomNumber() % 10) / 100f, -45);
			CocosSharp.CCRepeat repeated = new CocosSharp.CCRepeat(rot, 10000);
			view.RunAction(repeated);
		}
		public static void Hide_advert(ObjectView ad)
		{
			// The image hidden here is looked up in the room view, not taken from the ad itself.
			// The ad view is removed only in the tween's completion callback after 0.3.
			var adImage = ad.RoomView.GetFoundView("NAME:Image");
			UiView.RunTween(0.3, () => { adImage.Visible = false; }, (finite) => { ad.RemoveFromSuperview(); });
		}
		public static void Arrow_to_house(ObjectView arrow)
		{
			var myhouse = arrow.RoomView.GetFoundView("FoundTemplateHash:Talo");
			if (myhouse != null)
				myhouse.SetHidden(true);

			// The flag is looked up with true first and then with false. These give three
			// outcomes, and each sets its own state.
			if (ResourceCache.GetFlagValue(ResourceStrings.DecryptResourceString(7052), true)) {
				if (MyExtensions.IsEqualToString(arrow.Object.State, ResourceStrings.DecryptResourceString(21956)))
					return;
				arrow.Object.State = ResourceStrings.DecryptResourceString(21956);
				// The room is unlocked only for room kind 3, but the other branch locks it
				// regardless of kind and before the setting check.
				if (arrow.Object.Room.GetRoomKind() == 3)
					arrow.RoomView.GetRoom().SetLocked(false);
			} else {
				arrow.RoomView.GetRoom().SetLocked(true);
				if (ResourceCache.GetFlagValue(ResourceStrings.DecryptResourceString(7052), false)) {
					// When this setting is off, the arrow is removed and no refresh follows.
					if (!AppUtilities.GetBoolSetting(ResourceStrings.DecryptResourceString(6342))) {
						arrow.RemoveFromSuperview();
						return;
					}
					if (MyExtensions.IsEqualToString(arrow.Object.State, ResourceStrings.DecryptResourceString(11872)))
						return;
					arrow.Object.State = ResourceStrings.DecryptResourceString(11872);
				} else {
					if (MyExtensions.IsEqualToString(arrow.Object.State, "closed"))
						return;
					arrow.Object.State = "closed";
				}
			}

			arrow.UpdateImage();
			arrow.ApplyPosition(arrow.Object.Center);
			// This is built with a 0.2 argument and not kept; it takes MarkNeedsLayout as the
			// action.
			new DelayedInvoker<ObjectView>(new Action(arrow.MarkNeedsLayout), 0.2f);
		}
		/// <summary>
		/// Follows the same three-way state choice as Arrow_to_house under its own flag key, but
		/// never locks or unlocks the room.
		/// </summary>
		public static void Arrow_to_stores(ObjectView arrow)
		{
			var house = arrow.RoomView.GetFoundView("FoundTemplateHash:Talo");
			if (house != null)
				house.SetHidden(true);

			if (ResourceCache.GetFlagValue(ResourceStrings.DecryptResourceString(6412), true)) {
				if (MyExtensions.IsEqualToString(arrow.Object.State, ResourceStrings.DecryptResourceString(21956)))
					return;
				arrow.Object.State = ResourceStrings.DecryptResourceString(21956);
			} else if (ResourceCache.GetFlagValue(ResourceStrings.DecryptResourceString(6412), false)) {
				if (!AppUtilities.GetBoolSetting(ResourceStrings.DecryptResourceString(6342))) {
					arrow.RemoveFromSuperview();
					return;
				}
				if (MyExtensions.IsEqualToString(arrow.Object.State, ResourceStrings.DecryptResourceString(11872)))
					return;
				arrow.Object.State = ResourceStrings.DecryptResourceString(11872);
			} else {
				if (MyExtensions.IsEqualToString(arrow.Object.State, "closed"))
					return;
				arrow.Object.State = "closed";
			}

			arrow.UpdateImage();
			arrow.ApplyPosition(arrow.Object.Center);
			new DelayedInvoker<ObjectView>(new Action(arrow.MarkNeedsLayout), 0.2f);
		}
		/// <summary>
		/// Always sets the closed state and refreshes, even when the arrow is already closed.
		/// </summary>
		public static void Arrow_to_mall(ObjectView arrow)
		{
			var house = arrow.RoomView.GetFoundView("FoundTemplateHash:Talo");
			if (house != null)
				house.SetHidden(true);
			arrow.Object.State = "closed";
			arrow.UpdateImage();
			arrow.ApplyPosition(arrow.Object.Center);
			new DelayedInvoker<ObjectView>(new Action(arrow.MarkNeedsLayout), 0.2f);
		}
		public static void Arrow_to_street_mall(ObjectView arrow)
		{
			// Keeps the current X and pins Y to 800.
			arrow.ApplyPosition(new CocosSharp.CCPoint(arrow.GetPositionValue().X, 800));
		}
		/// <summary>
		/// Uses the same pattern as Arrow_to_stores with a different flag key. The hidden view is
		/// the same template used by the other arrows.
		/// </summary>
		public static void Arrow_to_school(ObjectView arrow)
		{
			var school = arrow.RoomView.GetFoundView("FoundTemplateHash:Talo");
			if (school != null)
				school.SetHidden(true);

			if (ResourceCache.GetFlagValue(ResourceStrings.DecryptResourceString(5138), true)) {
				if (MyExtensions.IsEqualToString(arrow.Object.State, ResourceStrings.DecryptResourceString(21956)))
					return;
				arrow.Object.State = ResourceStrings.DecryptResourceString(21956);
			} else if (ResourceCache.GetFlagValue(ResourceStrings.DecryptResourceString(5138), false)) {
				if (!AppUtilities.GetBoolSetting(ResourceStrings.DecryptResourceString(6342))) {
					arrow.RemoveFromSuperview();
					return;
				}
				if (MyExtensions.IsEqualToString(arrow.Object.State, ResourceStrings.DecryptResourceString(11872)))
					return;
				arrow.Object.State = ResourceStrings.DecryptResourceString(11872);
			} else {
				if (MyExtensions.IsEqualToString(arrow.Object.State, "closed"))
					return;
				arrow.Object.State = "closed";
			}

			arrow.UpdateImage();
			arrow.ApplyPosition(arrow.Object.Center);
			new DelayedInvoker<ObjectView>(new Action(arrow.MarkNeedsLayout), 0.2f);
		}
		/// <summary>
		/// Uses the same pattern as Arrow_to_stores with its own flag key.
		/// </summary>
		public static void Arrow_to_hospital(ObjectView arrow)
		{
			var house = arrow.RoomView.GetFoundView("FoundTemplateHash:Talo");
			if (house != null)
				house.SetHidden(true);

			if (ResourceCache.GetFlagValue(ResourceStrings.DecryptResourceString(5530), true)) {
				if (MyExtensions.IsEqualToString(arrow.Object.State, ResourceStrings.DecryptResourceString(21956)))
					return;
				arrow.Object.State = ResourceStrings.DecryptResourceString(21956);
			} else if (ResourceCache.GetFlagValue(ResourceStrings.DecryptResourceString(5530), false)) {
				if (!AppUtilities.GetBoolSetting(ResourceStrings.DecryptResourceString(6342))) {
					arrow.RemoveFromSuperview();
					return;
				}
				if (MyExtensions.IsEqualToString(arrow.Object.State, ResourceStrings.DecryptResourceString(11872)))
					return;
				arrow.Object.State = ResourceStrings.DecryptResourceString(11872);
			} else {
				if (MyExtensions.IsEqualToString(arrow.Object.State, "closed"))
					return;
				arrow.Object.State = "closed";
			}

			arrow.UpdateImage();
			arrow.ApplyPosition(arrow.Object.Center);
			new DelayedInvoker<ObjectView>(new Action(arrow.MarkNeedsLayout), 0.2f);
		}

		public static void Arrow_to_street(ObjectView arrow)
		{
			// Moves the arrow only when it sits above the room's GetInt value, clamping Y down to
			// it.
			if (arrow.RoomView.GetRoom().GetInt() < arrow.GetPositionValue().Y)
			{
				arrow.ApplyPosition(new CocosSharp.CCPoint(arrow.GetPositionValue().X, (float)arrow.RoomView.GetRoom().GetInt()));
				// Z is set from the clamped Y, so the drawing order follows height through the
				// same MoveUp factor of 200 used for the carousel animals.
				arrow.Object.Z = arrow.GetPositionValue().Y;
				arrow.attachment.MoveUp((int)arrow.Object.Z * 200);
			}
		}
	}
}
