/*
 * Static room-behaviour handlers for a flower shop scene, each taking the ObjectView it acts on.
 * They drive a flower bucket that restocks hourly, a mouse that hides in boxes and is caught by
 * nearby moving objects, a door bell that wobbles, a flashing sign and a set of scales. The scales
 * handlers share the named "win" object, which holds a "value" number and labels stored as temp
 * objects. Fs_scales_init must run before the handlers that read those labels.
 */
namespace BriroVia
{
	using CocosSharp;
	using ExtensionMethods;
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	partial class Animations
	{
		/// <summary>
		/// Restocks at most once per hour. For example, if "time" was stamped 30 minutes ago, it
		/// returns at once. Otherwise it re-stamps "time", destroys the views held at
		/// "holingpoint", then holds three copies of one flower picked at random from the "surface"
		/// list.
		/// </summary>
		public static void Flower_bucket (ObjectView bucket)
		{
			DateTime? time = bucket.Object.ObjectValue ("time").Unwrap () as DateTime?;

			if (time.HasValue) {
				TimeSpan span = DateTime.UtcNow.Subtract (time.Value);

				// A span of 3600 seconds or more falls through to the restock.
				if (span.TotalSeconds < 3600) {
					return;
				}
			} else {
				time = DateTime.UtcNow;
				bucket.Object.ObjectValue ("time", time);
			}

			bucket.Object.ObjectValue ("time", DateTime.UtcNow);

			Dictionaries.PropertyBag holding = bucket.Object.Holding;
			Collections2.ObjectList flowers2 = (holding != null ? holding ["holingpoint"] : null) as Collections2.ObjectList;
			if (flowers2 != null) {

				foreach (DHObject child in flowers2.Items ()) {
					bucket.FindObjectView (child).Destroy ();
				}
			}

			holding = bucket.Object.Holding;
			Collections2.ObjectList flowers = (holding != null ? holding.GetValue ("surface") : null) as Collections2.ObjectList;
			DHObject flower = flowers [Randomness.AppUtilities.NextRandomNumber () % flowers.Count] as DHObject;

			for (int i = 0; i < 3; i++) {
				DHObject fl = flower.Copy ();
				ObjectView view = new ObjectView (fl);
				bucket.Hold (view, "holingpoint");
			}
		}

		/// <summary>
		/// Hides the mouse if no "insidebox" object is free, meaning every box has OnSurface set.
		/// Otherwise it marks a random free box and perches the mouse on it.
		/// </summary>
		public static void Mouse_init (ObjectView mouseView)
		{
			List<DHObject> objects = mouseView.RoomView.GetGroups ().Group ("insidebox");
			// Iterates over a copy so that removing items from objects does not disturb the
			// enumeration.
			foreach (DHObject ob in new List<DHObject> (objects)) {
				if (ob.OnSurface != null) {
					objects.Remove (ob);
				}
			}
			if (objects.Count == 0) {
				mouseView.SetHidden (true);
				return;
			}
			mouseView.Object.State = "";
			DHObject o = objects [Randomness.AppUtilities.NextRandomNumber () % objects.Count];
			// The "mice" test comes before the "" test, so each call moves a box only one step: ""
			// to "mice", or "mice" to "mice2".
			if (o.State.IsEqualToString ("mice")) {
				o.State = "mice2";
			}
			if (o.State.IsEqualToString ("")) {
				o.State = "mice";
			}
			mouseView.RoomView.ObjectViewWithObject (o).UpdateImage ();
			// Places the mouse half its own width right of the box centre, plus 0.5, and 8 units
			// above it.
			mouseView.Object.Center = new CCPoint ((int)(o.Center.X + mouseView.Object.Width / 2) + 0.5F, o.Center.Y + 8);
			mouseView.Object.Z = o.Z + 1;
			mouseView.ApplyPosition (mouseView.Object.Center);
			// Z order scales by 200 per Z level, so Z one above the box draws over it.
			mouseView.attachment.SetZOrder ((int)mouseView.Object.Z * 200);
			mouseView.SetHidden (false);
		}
		/// <summary>
		/// Per-tick update that skips hidden or already-caught mice. Disabled interaction marks a
		/// catch in progress, because Mouse_touch turns it off.
		/// </summary>
		public static void Mouse (ObjectView mouseView)
		{
			if (mouseView.GetHidden ()) {
				return;
			}
			if (!mouseView.GetUserInteractionEnabled ()) {
				return;
			}
			// Only a remainder of 9 shows the "mouse" image, about one tick in ten.
			if (Randomness.AppUtilities.NextRandomNumber () % 10 > 8) {
				mouseView.Object.State = "mouse";
			} else {
				mouseView.Object.State = "";
			}
			mouseView.UpdateImage ();

			if (mouseView.Object.Name.IsEqualToString ("mouse")) {
				return;
			}

			// A moving object within 200 units horizontally catches this mouse.
			foreach (ObjectView ov in mouseView.RoomView.GetSubviewList ()) {
				if (ov != null && ov.Object.Moving && Math.Abs (ov.GetPositionValue ().X - mouseView.GetPositionValue ().X) < 200) {
					Mouse_touch (mouseView);
					mouseView.PlaySound ();
					return;
				}
			}
		}
		/// <summary>
		/// Puts the mouse in its "catch" state above everything, at Z order 140000. It then slides
		/// it off over 0.9 seconds.
		/// </summary>
		public static void Mouse_touch (ObjectView mouseView)
		{
			SlideInAnimation animation = new SlideInAnimation ();
			animation.Target = mouseView;
			if (animation.Target.Object.Name.IsEqualToString ("mouse")) {
				animation.Target.RoomView.VideoFinished ("cry", false);
			}
			animation.Target.SetUserInteractionEnabled (false);
			animation.Target.attachment.SetZOrder (140000);
			animation.Target.Object.State = "catch";
			animation.Target.UpdateImage ();
			Nodes.UiView.AnimateInternal (0.9, 0, AnimationOptions.EaseType.Once, animation.MoveOffscreen, animation.OnSlideFinished);
		}
		/// <summary>
		/// Rings the room's "bell" view only while the door is closed.
		/// </summary>
		public static void Fs_opendoor (ObjectView door)
		{
			if (door.Object.Open) {
				return;
			}
			ObjectView bell = door.RoomView.ViewWithTitle ("bell");
			if (bell == null) {
				return;
			}
			Fs_doorbell (bell);
		}
		/// <summary>
		/// The "working" flag stops a second ring from starting while one is under way.
		/// </summary>
		public static void Fs_doorbell (ObjectView bell)
		{
			BellState jj = new BellState ();
			jj.Target = bell;
			if (jj.Target.Object.Bool ("working")) {
				return;
			}
			CCPoint zero = new CCPoint (0.5F, 0.5F);
			// For a centred anchor, the bell is moved down half its height and re-anchored near
			// its bottom-right corner. Its position on screen stays put, but it now tilts about
			// that corner.
			if (zero.Equals (jj.Target.attachment.GetAnchorPoint ())) {
				jj.Target.AwaitingPlacing = false;
				jj.Target.ApplyPosition (new CCPoint (jj.Target.GetPositionValue ().X, jj.Target.GetPositionValue ().Y - jj.Target.Object.Height / 2));
				jj.Target.attachment.SetAnchorPoint (new CCPoint (0.99F, 0F));
			}
			jj.Target.Object.BoolValue ("working", true);
			jj.Target.PlaySound ();
			jj.Target.ResetTransform ();
			Nodes.UiView.AnimateInternal (0.3, 0, AnimationOptions.EaseType.UntilIndexLimit, jj.TiltBack, jj.StartWobble);
		}
		public static void MPC_fs_scales_set(ObjectView scales)
		{
			Fs_scales_set (scales);
		}
		/// <summary>
		/// Advances "value" by one, wrapping back to 1 after 9. For example, 9 becomes 10, which
		/// becomes 1. It then shows the result on the "pow" label.
		/// </summary>
		public static void Fs_scales_set(ObjectView scales)
		{
			DHObject o = ResourceCache.GetNamedObjects () ["win"];
			float value = (float)o.Value ("value")+1;

			while (value > 9) {
				value = 1;
			}
			o.ValueValue ("value", value);
			ScalingLabel p2 = (ScalingLabel)o.TempObject ("pow");
			p2.SetText (value.ToString ("0.0"));
		}

		/// <summary>
		/// Counts half-second ticks. It hides the sign when the tick count is a multiple of 3, so
		/// it is hidden for 0.5 s out of every 1.5 s. For example, at 12.4 s the tick count is 24,
		/// which gives 0, so the sign is hidden.
		/// </summary>
		public static void Flash_sign (ObjectView sign)
		{
			DateTime time = DateTime.UtcNow;
			float t = time.Second;
			time = DateTime.UtcNow;

			int count = (int)((t + (float)time.Millisecond / 1000.0F) * 2);
			count = count % 3;
			if (count % 3 == 0) {
				sign.SetHidden (true);
			} else {
				sign.SetHidden (false);
			}
		}

		public static void Fs_scales_init(ObjectView scales)
		{
			DHObject o = ResourceCache.GetNamedObjects () ["win"];
			ScalingLabel p1 = new ScalingLabel (CGRect.Make(40,137,37,12));
			p1.SetInteractive (false);
			p1.SetFont (FontSpecs.FontSpec.Create ("mouse", 12));
			p1.SetTextColor (Display2.Colors.Red ());
			p1.SetBorderColor (CCColor4B.Transparent);
			p1.SetAlignment (CCTextAlignment.Right);
			p1.SetText ("");

			ScalingLabel p13 = new ScalingLabel (CGRect.Make(24,37,22,6));
			p13.SetInteractive (false);
			p13.SetFont (FontSpecs.FontSpec.Create ("mouse", 6));
			p13.SetTextColor (Display2.Colors.Red ());
			p13.SetBorderColor (CCColor4B.Transparent);
			p13.SetAlignment (CCTextAlignment.Left);
			p13.SetText ("ASSIGNED VALUE:");

			ScalingLabel p11 = new ScalingLabel (CGRect.Make(23,15,17,6));
			p11.SetInteractive (false);
			p11.SetFont (FontSpecs.FontSpec.Create ("mouse", 6));
			p11.SetTextColor (Display2.Colors.Red ());
			p11.SetBorderColor (CCColor4B.Transparent);
			p11.SetAlignment (CCTextAlignment.Left);
			p11.SetText ("ON");

			ScalingLabel p12 = new ScalingLabel (CGRect.Make(23,26,17,6));
			p12.SetInteractive (false);
			p12.SetFont (FontSpecs.FontSpec.Create ("mouse", 6));
			p12.SetTextColor (Display2.Colors.Red ());
			p12.SetBorderColor (CCColor4B.Transparent);
			p12.SetAlignment (CCTextAlignment.Left);
			p12.SetText ("OFF");

			// The "ON" label is added to the view but not stored, so no handler updates it.
			o.TempObject ("pricepow", p1);
			o.TempObject ("valuepow", p13);
			o.TempObject ("pow", p12);
			o.ValueValue ("value", 1);

			scales.AddSubview (p1);
			scales.AddSubview (p13);
			scales.AddSubview (p11);
			scales.AddSubview (p12);
		}


		/// <summary>
		/// Shows "price" and price times "value", each to one decimal. For example, a price of 2.5
		/// with a value of 3 gives "2.5" and "7.5".
		/// </summary>
		public static void MPC_fs_scales(ObjectView scales)
		{
			double value = scales.Object.Value ("price");

			ScalingLabel p2 = (scales.Object.TempObject ("pricepow")) as ScalingLabel;
			p2.SetText ((value).ToString("0.0"));

			p2 = (scales.Object.TempObject ("valuepow")) as ScalingLabel;
			p2.SetText ((value * (float)scales.Object.Value ("value")).ToString("0.0"));
		}
	}
}
