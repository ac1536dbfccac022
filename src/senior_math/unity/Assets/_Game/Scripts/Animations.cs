/*
 * Static handlers that drive scene objects through their ObjectView: refilling a ball basket and
 * trimming surplus balls, toggling a music setting, starting and stopping particle emitters for a
 * juicer and a hydrant, sliding a door toward a stop, and preparing a conveyor's speed arrow. The
 * init handlers store references with TempObject ("collider", "juicer", "speed_arrow") that the
 * matching action handlers read back, so an init handler must run before its action handler. A
 * bool "IgnoreNotifications" records whether an effect is running between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using ExtensionMethods;
using Nodes;

namespace BriroVia
{
	internal partial class Animations
	{
		/// <summary>
		/// Tops the basket up to 8 balls by copying its first ball. For example, 3 balls gives 5
		/// copies. Returns early on a missing or empty list.
		/// </summary>
		public static void Fs_init_basket(ObjectView view)
		{
			Collections2.ObjectList bag = view.Object.GetObjectsOn("balls") as Collections2.ObjectList;
			bool Flag = bag != null && bag.Count > 0;
			if (!Flag)
			{
				return;
			}
			// The first ball stays held but is hidden and non-interactive, serving only as the
			// source for copies.
			DHObject item = (DHObject)bag[0];
			ObjectView objectView = view.FindObjectView(item);
			objectView.SetHidden(true);
			objectView.SetUserInteractionEnabled(false);
			for (int i = bag.Count; i < 8; i++)
			{
				ObjectView next = new ObjectView(item.Copy());
				view.Hold(next, "balls");
				// Each copy starts at half the basket width and y = -20 in "kick_in" state.
				next.Object.Center = new CCPoint(view.Object.Width / 2f, -20f);
				next.ApplyPosition(next.Object.Center);
				next.Object.Position_state = "kick_in";
				next.UpdateImage();
			}
		}
		/// <summary>
		/// Acts only on an item held by a "balls"-type superview. It starts the item moving, clears
		/// its target state and refills the basket, then keeps at most 5 objects sharing the item's
		/// name.
		/// </summary>
		public static void Fs_refresh_basket(ObjectView item)
		{
			if (!item.Object.Held)
			{
				return;
			}
			ObjectView basket = (ObjectView)item.GetSuperview();
			if (!basket.Object.IsType("balls"))
			{
				return;
			}
			item.Object.StartMoving();
			item.RoomView.SetTargetState(item.Object.String("target_id"), false);
			// Refilling comes before the object list is built, so the new copies are counted in
			// the trim below.
			Animations.Fs_init_basket(item.GetSuperview() as ObjectView);
			// Sorting by "id" puts the lowest ids first, so those are removed first.
			List<DHObject> list = (from obj in item.RoomView.GetObjectStore().ObjectsNamed(item.Object.Name)
			orderby obj.Int("id")
			select obj).ToList<DHObject>();
			if (item.Object.IsType("balls"))
			{
				// Loops over a copy so that Remove on the list is allowed during the loop. Objects
				// still holding balls are spared from trimming.
				foreach (DHObject dhobject in list.ToList<DHObject>())
				{
					Collections2.ObjectList r = null;
					Dictionaries.PropertyBag holding = dhobject.Holding;
					if (holding != null)
					{
						GameItems.ValueFactory value = holding.GetValue("balls");
						r = (value as Collections2.ObjectList);
					}
					if (r != null && r.Count > 0)
					{
						list.Remove(dhobject);
					}
				}
			}
			// Eight matching objects means the three lowest ids go. Objects with a view fade out
			// over 0.5 s through ClearViewEffect. Objects without one are destroyed at once.
			while (list.Count > 5)
			{
				DHObject dhobject2 = list[0];
				Animations.ClearViewEffect bs = new Animations.ClearViewEffect();
				bs.view = item.RoomView.ViewForObject(dhobject2);
				if (bs.view != null)
				{
					UiView.AnimateWithCompletion(0.5, new Action(bs.Run), new Action<bool>(bs.OnComplete));
				}
				else
				{
					dhobject2.Destroy();
				}
				list.RemoveAt(0);
			}
		}
		public static void Fs_togglemusic(ObjectView v)
		{
			DHObject target = ResourceCache.GetCachedObject("pouring_controller");
			// Any value other than "regular_music", including none, switches to "regular_music".
			if (target.String("music").IsEqualToString("regular_music"))
			{
				target.StringValue("music", "confusing_music");
			}
			else
			{
				target.StringValue("music", "regular_music");
			}
			Roomsound(v.RoomView.ViewForObject(target));
		}

        /// <summary>
        /// Reuses the last ParticleEmitter subview, or creates one covering the view with drifting
        /// particles. It then stops the emitter and registers it on "bubbles_ob" for Fs_juicer.
        /// </summary>
        public static void Fs_juicer_init(ObjectView view)
        {
            ObjectView prv_scn = view;
            ParticleEmitter myParticleEmitter = null;

            foreach (UiView advt in prv_scn.GetSubviewList())
            {
                if (advt is ParticleEmitter)
                {
                    myParticleEmitter = (ParticleEmitter)advt;
                }
            }
            if (myParticleEmitter == null)
            {
                myParticleEmitter = new ParticleEmitter(CGRect.Make(0.0f, 0.0f, view.Object.Width, view.Object.Height));
                prv_scn.AddSubview(myParticleEmitter);
                myParticleEmitter.StartAtParticle(new CCPoint(1.0f, 5.0f), typeof(DriftingParticles.DriftingParticle), 15, 1.0f, "juicer", view);
            }
            prv_scn.Object.BoolValue("IgnoreNotifications", false);
            myParticleEmitter.Stop();
            DHObject bubbles = ResourceCache.GetNamedObjects()["bubbles_ob"];
            bubbles.TempObject("juicer", myParticleEmitter);
        }
		/// <summary>
		/// The juicer's "channel" is written to bubbles_ob before the null check, so a null channel
		/// is still stored.
		/// </summary>
		public static void Fs_juicer(ObjectView juicer)
		{
            Animations.BounceAnimation bt = new Animations.BounceAnimation();
            bt.Sprite = juicer;
            string channel = bt.Sprite.Object.String("channel");
            bt.FlagObject = ResourceCache.GetNamedObjects()["bubbles_ob"];
            bt.FlagObject.StringValue("channel", channel);

            if (channel == null) return;
            // A set flag means an earlier run is active, and returning here prevents a second
            // start.
            if (bt.FlagObject.Bool("IgnoreNotifications"))
            {
                return;
            }

            bt.Emitter = bt.FlagObject.TempObject("juicer") as ParticleEmitter;
            if (bt.Emitter == null) return;

            bt.Emitter.Start();
            // The flag stays set after this call, which blocks further triggers. The repeating
            // 0.05 s animation runs FloatUp, and StartBounce runs on completion.
            bt.FlagObject.BoolValue("IgnoreNotifications", true);
            bt.Sprite.PlaySound();
            UiView.AnimateInternal(0.05, 0.0, AnimationOptions.EaseType.CurveEaseIn | AnimationOptions.EaseType.Repeat | AnimationOptions.EaseType.AllowUserInteraction, new Action(bt.FloatUp), new Action<bool>(bt.StartBounce));
		}
		/// <summary>
		/// Stores the door frame for Sm_open_door, which reads it without a null check.
		/// </summary>
		public static void Sm_open_door_init(ObjectView door)
		{
			ObjectView p = door.RoomView.FindViewByName("correct_time_door_frame");
			door.Object.TempObject("collider", p);
		}
		/// <summary>
		/// Moves the door one step per call. The frame's "opening" flag picks "end" or "start" as
		/// the target; both are shifted by half the width to match Center.
		/// </summary>
		public static void Sm_open_door(ObjectView door)
		{
            ObjectView prv_scn = door.Object.TempObject("collider") as ObjectView;
            DHObject h = prv_scn.Object;
            float target_x;
            float origin_x;
            if (h.Bool("opening"))
            {
                target_x = door.Object.Value("end");
                origin_x = door.Object.Value("start");
            }
            else
            {
                target_x = door.Object.Value("start");
                origin_x = door.Object.Value("end");
            }
            target_x += door.Object.Width / 2f;
            origin_x += door.Object.Width / 2f;
            double v_x = door.Object.Center.X;
            // This is the fraction of the distance still to go: 1 at the origin, 0 at the target.
            double ratio = -(v_x - target_x) / (target_x - origin_x);
            // The speed becomes 2·(0.35 + r³). It is 2.7 at the origin and 0.7 at the target, so
            // the door slows as it arrives.
            ratio = 0.35f + Math.Pow(ratio, 3);
            ratio *= 2f;
            // A 0.02 s frame gives a step of 1, so the movement follows elapsed time.
            double step = App.Animation.AnimationQueue.GetDeltaTime() / 0.02;
            // Open is true only when moving toward larger x and within 65 units of the target.
            if (origin_x < target_x && v_x > target_x - 65f)
            {
                door.Object.Open = true;
            }
            else
            {
                door.Object.Open = false;
            }
            if (v_x < target_x)
            {
                v_x += ratio * step;
                // Rightward moves clamp at the target, then stop the frame's sound and play the
                // door's.
                if (v_x >= target_x)
                {
                    v_x = target_x;
                    ObjectView room = door.RoomView.ViewForObject(h);
                    room.StopSound();
                    door.PlaySound();
                }
            }
            // Leftward moves have no clamp. Because this check comes after the rightward branch, a
            // value clamped exactly to the target is left unchanged.
            if (v_x > target_x)
            {
                v_x -= ratio * step;
            }
            door.Object.Center = new CCPoint((float)v_x, door.Object.Center.Y);
            door.ApplyPosition(door.Object.Center);
        }
        /// <summary>
        /// Uses the same reuse-or-create pattern with a large emitter offset up and left.
        /// GetDefaultCount &gt; 1 selects 350 particles with 5f, otherwise 150 with 2f. The view's
        /// "IgnoreNotifications" then sets whether the emitter runs.
        /// </summary>
        public static void Hydrant_init(ObjectView view)
        {
            ObjectView prv_scn = view;
            ParticleEmitter myParticleEmitter = null;
            
            foreach (UiView advt in prv_scn.GetSubviewList())
            {
                if (advt is ParticleEmitter)
                {
                    myParticleEmitter = (ParticleEmitter)advt;
                }
            }

            if (myParticleEmitter == null)
            {
                myParticleEmitter = new ParticleEmitter(CGRect.Make(-890, -666, 920, 850));

                prv_scn.AddSubview(myParticleEmitter);
                if (ResourceCache.GetDefaultCount() > 1)
                {
                    myParticleEmitter.StartAtParticle(new CCPoint(910.0f, 740.0f), typeof(Rain.RainParticle),
                     350, 5f, "hydrant");
                }
                else
                {
                    myParticleEmitter.StartAtParticle(new CCPoint(910.0f, 740.0f), typeof(Rain.RainParticle),
                150, 2f, "hydrant");
                }
            }

            if (prv_scn.Object.Bool("IgnoreNotifications"))
            {
                myParticleEmitter.Start();
            }
            else
            {
                myParticleEmitter.Stop();
            }
        }
        /// <summary>
        /// Toggles the "hydrant_effect" emitter and mirrors its state in that view's flag, which
        /// Hydrant_init reads to restore it. Does nothing if the view or emitter is missing.
        /// </summary>
        public static void Hydrant(ObjectView view)
        {
            ObjectView hydrant;
            ParticleEmitter emitter;
            emitter = null;

            hydrant = view.RoomView.FindViewByName("hydrant_effect");

            if (hydrant == null)
            {
                return;
            }

            foreach (UiView advt in hydrant.GetSubviewList())
            {
                if (advt is ParticleEmitter)
                {
                    emitter = (ParticleEmitter)advt;
                }
            }
            if (emitter != null)
            {
                if (emitter.Stopped())
                {
                    hydrant.Object.BoolValue("IgnoreNotifications", true);
                    emitter.Start();
                }
                else
                {
                    emitter.Stop();
                    hydrant.Object.BoolValue("IgnoreNotifications", false);
                }
            }
        }
        /// <summary>
        /// Stores the speed arrow for later use, then shows it at half opacity with speed 0.
        /// </summary>
        public static void Sm_conveyer_init(ObjectView objectView)
		{
			ObjectView objectView2 = objectView.RoomView.FindViewByName("correct_time_speed_arrow");
			objectView.Object.TempObject("speed_arrow", objectView2);
			objectView2.SetOpacityValue(0.5f);
			objectView2.Object.ValueValue("speed", 0.0);
		}
	}
}
