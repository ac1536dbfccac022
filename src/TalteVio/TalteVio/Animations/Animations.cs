/*
 * Static handlers that set up or advance the animation of a single object view in a room, each
 * taking an ObjectView. The init methods build subviews and state once, and the other handlers run
 * again on later calls. Paired handlers share state through keys on the view's DHObject: "board"
 * holds a SketchLayer that an init method creates and an update reads, "oscilloscope_mode" counts
 * down between redraws, and "sink_water_default" records whether the sink emitter runs.
 * MPC_board_update and Oscilloscope take subview 0 as the drawing surface, so the matching init
 * must have run first. Housemusic and Roomsound both end in Ps_stores_background.
 */
using System;
using CocosSharp;
using ExtensionMethods;

namespace BriroVia
{
	internal partial class Animations
	{
		/// <summary>
		/// Returns null when the subject is not in a room view. Otherwise it places a puff at the
		/// subject's position converted to room coordinates, offset by -50 in X and -60 in Y, with
		/// Z one below the subject's.
		/// </summary>
		public static DHObject CreateSmokePuff(ObjectView subject)
		{
			DHObject dhobject = null;
			bool flag = subject.RoomView != null;
			if (flag)
			{
				Dictionaries.PropertyBag myDictionary = new Dictionaries.PropertyBag();
				myDictionary.SetObjectForKey(Localization.ResourceStrings.DecryptResourceString(14218), Localization.ResourceStrings.DecryptResourceString(14232));
				myDictionary.SetObjectForKey(Localization.ResourceStrings.DecryptResourceString(14244), Localization.ResourceStrings.DecryptResourceString(5206));
				myDictionary.SetObjectForKey(Localization.ResourceStrings.DecryptResourceString(14218), "animator_method");
				myDictionary.SetValueForKey(GameItems.ValueFactory.FromNumber(subject.RoomView.ConvertPointFromView(subject.GetPositionValue(),
							                       subject.FindSuperview()).X - 50f),
					Localization.ResourceStrings.DecryptResourceString(5290));
				myDictionary.SetValueForKey(GameItems.ValueFactory.FromNumber(subject.RoomView.ConvertPointFromView(
							                       subject.GetPositionValue(), subject.FindSuperview()).Y - 60f),
					Localization.ResourceStrings.DecryptResourceString(5296));
				myDictionary.SetValueForKey(GameItems.ValueFactory.FromNumber(subject.Object.Z - 1f), "z");
				myDictionary.SetValueForKey(GameItems.ValueFactory.FromNumber(0.3), "alpha");
				dhobject = new DHObject(myDictionary, subject.Object.Room);
				subject.Object.Room.AddObject(dhobject);
				// Drift per Smoke call: with random 7, Vector_x = (7 - 5) / 10 = 0.2 and Vector_y
				// = 7 / -10 - 0.5 = -1.2.
				dhobject.Vector_x = (Randomness.AppUtilities.NextRandomNumber() % 10 - 5f) / 10f;
				dhobject.Vector_y = Randomness.AppUtilities.NextRandomNumber() % 10 / -10f - 0.5f;
				// The object needs a synced view before ViewForObject can return one to set its
				// starting opacity.
				subject.RoomView.SyncObjects();
				subject.RoomView.ViewForObject(dhobject).SetOpacityValue(0.35f);
			}

			return dhobject;
		}

		/// <summary>
		/// Advances one puff per call. Opacity is capped at 0.6 and falls by 0.003 per call, so a
		/// puff starting at 0.35 fades out in about 117 calls. With "cleartargetanim" set, opacity
		/// is capped at 0.1, falls by 0.001 and growth is halved, so it lasts about 100 calls.
		/// </summary>
		public static void Smoke(ObjectView smoke)
		{
			DHObject @object = smoke.Object;
			bool flag = smoke.GetOpacityValue() < 0.001;
			if (flag)
			{
				smoke.Destroy();
			}
			else
			{
				bool flag2 = smoke.GetOpacityValue() > 0.6;
				if (flag2)
				{
					smoke.SetOpacityValue(0.6f);
				}
			}

			bool flag3 = smoke.GetOpacityValue() > 0.1 && @object.BoolValue("cleartargetanim");
			if (flag3)
			{
				smoke.SetOpacityValue(0.1f);
			}

			smoke.SetScaleXValue(
				smoke.GetScaleXValue() + (@object.BoolValue(
					"cleartargetanim")
					? 0.01f
					: 0.02f));
			// Rotation grows with frame time: a delta of 0.016 adds 1.6.
			smoke.SetRotationValue(smoke.GetRotationValue() + (float)(App.Animation.AnimationQueue.GetDeltaTime() /
			                                              0.01));
			smoke.SetOpacityValue(smoke.GetOpacityValue() -
			                 (@object.BoolValue(
				                  "cleartargetanim")
				                 ? 0.001f
				                 : 0.003f));
			// Draw order comes from Z scaled by 200 and truncated, so Z 2.5 gives 500.
			int num = (int)(@object.Z * 200f);
			// Position moves by the stored vector each call, so the drift speed depends on how
			// often the handler is called and not on elapsed time.
			@object.Center = new CCPoint(@object.Center.X + @object.Vector_x,
				@object.Center.Y + @object.Vector_y);
			smoke.attachment.SetZOrder(num);
			smoke.ApplyPosition(@object.Center);
		}

		public static void Blackboard_init(ObjectView board)
		{
			int num = 1;
			int num2 = 4;
			// Plays and then stops the sounds board_1 through board_3. The loop ends before 4.
			while (num < num2)
			{
				string text = "board_" + num;
				board.RoomView.PlaySound(text, false).Stop();
				num++;
			}

			// Reuses the layer stored under "board", or creates one sized to the object and stores
			// it for MPC_board_update.
			Models.SketchLayer sketchLayer =
				(Models.SketchLayer)board.Object.ObjectValue("board").Unwrap();
			bool flag = sketchLayer == null;
			if (flag)
			{
				sketchLayer = new Models.SketchLayer((int)board.Object.Width,
					(int)board.Object.Height);
				board.Object.ObjectValue("board", sketchLayer);
			}

			Nodes.UiView subview =
				new Nodes.UiView(board.GetContentRect());
			board.AddSubview(subview);
			subview.ScaleY = -1f;
			subview.attachment.SetTexture(sketchLayer.GetTexture());
			board.AnchorPoint = board.AnchorPoint;
			// The later scale values replace the -1 set above, so the sketch shows flipped
			// vertically at half size.
			subview.ScaleY = -0.5f;
			subview.ScaleX = 0.5f;
			subview.attachment.GetSprite().BlendFunc = new CCBlendFunc(1, 769);
		}

		public static void Board_update(ObjectView board)
		{
		}

		/// <summary>
		/// Needs Blackboard_init to have stored "board" and added the sketch subview as the first
		/// subview.
		/// </summary>
		public static void MPC_board_update(ObjectView board)
		{
			Models.SketchLayer sketchLayer =
				(Models.SketchLayer)board.Object.ObjectValue("board").Unwrap();
			bool flag = sketchLayer.GetNeedsRedraw();
			if (flag)
			{
				Nodes.UiView subview = board.GetSubviewList()[0];
				subview.attachment.SetTexture(sketchLayer.GetTexture());
			}
		}

		public static void Init_oscilloscope(ObjectView view)
		{
			Models.SketchLayer sketchLayer =
				(Models.SketchLayer)view.Object.ObjectValue("board").Unwrap();
			bool flag = sketchLayer == null;
			if (flag)
			{
				// The 250 by 200 layer matches the subview rect below. Oscilloscope plots within
				// those bounds.
				sketchLayer = new Models.SketchLayer(250, 200);
				sketchLayer.SetVisible(true);
				view.Object.ObjectValue("board", sketchLayer);
			}

			Nodes.UiView subview =
				new Nodes.UiView(CGRect.Make(0f, 0f, 250f, 200f));
			view.AddSubview(subview);
			subview.SetScaleXValue(0.13f);
			subview.ApplyPosition(new CCPoint(43f, 37f));
			subview.SetRotationValue(5f);
			subview.SetOpacityValue(0.5f);
			view.AnchorPoint = view.AnchorPoint;
			subview.attachment.GetSprite().BlendFunc = new CCBlendFunc(1, 769);
		}

		public static void MPC_oscilloscope(ObjectView view)
		{
			Oscilloscope(view);
		}

		/// <summary>
		/// Throttles redraws with a countdown. From 3, calls return after setting 2, 1 and 0, and
		/// the next call resets to 3 and draws, so one call in four redraws.
		/// </summary>
		public static void Oscilloscope(ObjectView view)
		{
			int num = (int)view.Object.NumberValue("oscilloscope_mode");
			bool flag = num <= 0;
			if (!flag)
			{
				view.Object.NumberValue("oscilloscope_mode", (double)(num - 1));
				return;
			}

			view.Object.NumberValue("oscilloscope_mode", 3.0);
			ResourceCache resourceCache = ResourceCache.GetShared();
			int step = 1;
			Models.SketchLayer sketchLayer =
				(Models.SketchLayer)view.Object.ObjectValue("board");
			sketchLayer.PrepareRenderTexture();
			CCPoint ccpoint = new CCPoint(0f, 0f);
			CCPoint ccpoint2 = new CCPoint(0f, 100f);
			int phase = 0;
			bool soundPlaying = view.SoundPlaying;
			if (soundPlaying)
			{
				// Millisecond 0 to 999 times 0.025 truncates to a phase of 0 to 24.
				phase = (int)(DateTime.UtcNow.Millisecond * 0.025);
			}

			// Amplitude ranges from 0 to 1.98 when the random value is non-negative.
			double amplitude = Randomness.AppUtilities.NextRandomNumber() % 100 / 50.0;
			int num3 = 0;
			// Draws 100 segments with x = i * 2.5, spanning 0 to 247.5 across the 250-wide layer
			// and centered on y = 100. The first segment starts from (0, 100).
			while (num3 < 100)
			{
				bool soundPlaying2 = view.SoundPlaying;
				if (soundPlaying2)
				{
					// Sine trace of height 30 while the view's sound plays.
					float num9 = (float)Math.Sin(num3 / 2.0 + phase);
					ccpoint.X = num3 * 2.5f;
					ccpoint.Y = num9 * 30f + 100f;
				}
				else
				{
					float num6;
					bool flag2 = resourceCache.GetVertexData() == null;
					if (flag2)
					{
						// Noise path: random 80 with amplitude 1.5 gives (0.08 - 0.05) * 1.5 =
						// 0.045, which plots at y = 109.
						num6 = (float)((Randomness.AppUtilities.NextRandomNumber() % 100 / 1000.0 - 0.05) * amplitude);
					}
					else
					{
						// Samples vertex data evenly, at index i times the sample rate times the
						// buffer count, divided by 100.
						num6 = resourceCache.GetVertexData()[
							num3 * resourceCache.GetSampleRate() * resourceCache.GetBufferCount() / 100];
					}

					bool flag3 = resourceCache.GetElapsedTime() > 0.1;
					if (flag3)
					{
						// Elapsed time above 0.1 divides the sample down so longer intervals
						// flatten the trace.
						num6 = num6 / resourceCache.GetElapsedTime() / 10f;
					}

					ccpoint.X = num3 * 2.5f;
					ccpoint.Y = num6 * 200f + 100f;
				}

				sketchLayer.DrawLine(ccpoint2.X, ccpoint2.Y, ccpoint.X, ccpoint.Y);
				ccpoint2 = ccpoint;
				num3 += step;
			}

			view.GetSubviewList()[0].attachment.SetTexture(sketchLayer.GetTexture());
		}

		/// <summary>
		/// Casting the room view's superview to Music.ObjectViewLayer throws when it is another
		/// type.
		/// </summary>
		public static void Housemusic(ObjectView v)
		{
			DHObject dhobject = ResourceCache.GetCachedObject("_curfloor");
			// If the current floor has "switch_music" off, the layer's active item is reset.
			// Otherwise the floor's stored name is passed on as the background.
			bool flag = !dhobject.BoolValue("switch_music");
			if (flag)
			{
				Music.ObjectViewLayer layer =
					(Music.ObjectViewLayer)v.RoomView.FindSuperview();
				layer.ResetActive();
			}
			else
			{
				Ps_stores_background(dhobject.StringValue(Localization.ResourceStrings.DecryptResourceString(14372)),
					ResourceCache.GetCachedObject("object"),
					(Music.ObjectViewLayer)v.RoomView.FindSuperview());
			}
		}

		public static void Ps_stores_background(string bg, DHObject obj, Music.ObjectViewLayer stage)
		{
			obj.StringValue(Localization.ResourceStrings.DecryptResourceString(14372), bg);
			// Stores the name on the object and then asks the stage for the item with that name,
			// passing true.
			stage.GetOrCreateItem(bg, true);
		}

		public static void Roomsound(ObjectView v)
		{
			// Does nothing when no "object" is cached.
			DHObject dhobject = ResourceCache.GetCachedObject("object");
			bool flag = dhobject != null;
			if (flag)
			{
				Ps_stores_background(v.Object.StringValue("bg"), dhobject,
					(Music.ObjectViewLayer)v.RoomView.FindSuperview());
			}
		}

		public static void Sinkinit(ObjectView view)
		{
			bool flag = view.Object.BoolValue("sink_water_default");
			ObjectView objectView = view;
			ParticleEmitter particleEmitter = null;
			// Keeps the last ParticleEmitter among the subviews, so repeated init calls reuse it
			// instead of adding another.
			foreach (Nodes.UiView subview in
				objectView.GetSubviewList())
			{
				bool flag2 = subview is ParticleEmitter;
				if (flag2)
				{
					particleEmitter = (ParticleEmitter)subview;
				}
			}

			bool flag3 = particleEmitter == null;
			if (flag3)
			{
				particleEmitter = new ParticleEmitter(CGRect.Make(26f, 23f, 50f, view.Object.Height));
				objectView.AddSubview(particleEmitter);
				// A nonzero default count selects the larger setting (10 and 1f) over the smaller
				// one (3 and 0.3f).
				bool flag4 = ResourceCache.GetDefaultCount() != 0;
				if (flag4)
				{
					particleEmitter.StartAtParticle(new CCPoint(10f, 10f),
						typeof(ScrollingParticles.ScrollingParticle), 10, 1f,
						"Water_Drop_Bubble.png");
				}
				else
				{
					particleEmitter.StartAtParticle(new CCPoint(10f, 10f),
						typeof(ScrollingParticles.ScrollingParticle), 3, 0.3f,
						"Water_Drop_Bubble.png");
				}
			}

			// Restores the saved running state whether the emitter is new or reused.
			if (flag)
			{
				particleEmitter.Start();
			}
			else
			{
				particleEmitter.Stop();
			}
		}

		/// <summary>
		/// Toggles the emitter and saves the new state under "sink_water_default" for Sinkinit. The
		/// tap sound plays only when starting, and nothing happens without an emitter.
		/// </summary>
		public static void Sink(ObjectView view)
		{
			ParticleEmitter particleEmitter = null;
			foreach (Nodes.UiView subview in view.GetSubviewList())
			{
				bool flag = subview is ParticleEmitter;
				if (flag)
				{
					particleEmitter = (ParticleEmitter)subview;
				}
			}

			bool flag2 = particleEmitter == null;
			if (!flag2)
			{
				bool flag3 = particleEmitter.Stopped();
				if (flag3)
				{
					view.Object.BoolValue("sink_water_default", true);
					particleEmitter.Start();
					view.RoomView.PlaySound("sfx_waterfromtap", false);
				}
				else
				{
					particleEmitter.Stop();
					view.Object.BoolValue("sink_water_default", false);
				}
			}
		}

		public static void Globe_init(ObjectView objectView)
		{
			DHObject dhobject = objectView.Object;
			Nodes.UiView subview =
				new Nodes.UiView(objectView.GetContentRect());
			objectView.AddSubview(subview);
			ObjectView objectView2 = objectView.RoomView.CreateImageView("panorama_landscape.jpg");
			// Offsets the panorama by half its width and height inside the container.
			objectView2.ApplyPosition(new CCPoint(-objectView2.Object.Width / 2f, objectView2.Object.Height / 2f));
			subview.AddSubview(objectView2);
			// Keeps the panorama view under "texture" and resets "yrot" to 0 for later rotation,
			// with the container tilted by -20.
			dhobject.TempObject("texture", objectView2);
			dhobject.ValueValue("yrot", 0.0);
			subview.SetRotationValue(-20f);
		}
	}
}
