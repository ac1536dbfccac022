/*
 * Per-object update routines that take an ObjectView and adjust its subviews, opacity, position or
 * stored object values from the object's state and from the global recording and playing flags in
 * ResourceCache. Rain_init builds a cloud node and two particle emitters once, stores the emitters
 * as temp objects "rain" and "rainDrop", and leaves the cloud as the first subview. Rain reads all
 * three back, so Rain_init must have run for that view first. Glass_cup builds its masked liquid
 * view on first use and rescales it from a fill percentage. Dogbowl and Snow keep no state of
 * their own between calls.
 */
using CocosSharp;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using System.Timers;
using ExtensionMethods;
using Nodes;
using Music;
using PolygonDrawing;
using Frames;
using GameObjects;
using Randomness;
using SwayingParticles;
using WindParticles;
using AnimationOptions;

namespace BriroVia {
	partial class Animations {
		/// <summary>
		/// Both figures are hidden, then the one chosen by "human_position2" is shown and raised by
		/// h per state level. For example, sitting_up gives h = 3, so "human on" raises it by 6 and
		/// "droola" by 3.
		/// </summary>
		public static void Dogbowl(ObjectView bowl) {

			ObjectView sitting = bowl.FindObjectView(bowl.Object.GetObjectOn("sitting_up"));
			sitting.SetHidden(true);
			ObjectView human = bowl.FindObjectView(bowl.Object.GetObjectOn("human"));
			human.SetHidden(true);

			ObjectView person = default;
			var h = default(float);
			if(bowl.Object.String("human_position2").IsEqualToString("sitting_up")) {
				person = sitting;
				h = 3.0f;
			} else {
				person = human;
				h = 1.5f;
			}
			// Recentring before the raise keeps the offset relative to a fixed point, so repeated
			// calls do not pile up height.
			person.ApplyPosition(new CCPoint(person.Object.Width / 2.0f, person.Object.Height / 2.0f));
			person.SetHidden(false);
			bowl.Object.BoolValue("bowl_empty", bowl.Object.State.IsEqualToString("empty"));
			if (bowl.Object.State.IsEqualToString("droola")) {
				person.ApplyPosition(new CCPoint (person.GetPositionValue().X, person.GetPositionValue().Y + h));
			} else if (bowl.Object.State.IsEqualToString("human on")) {
				person.ApplyPosition(new CCPoint (person.GetPositionValue().X, person.GetPositionValue().Y + h + h));
			} else if (bowl.Object.State.IsEqualToString("empty")) {
				person.SetHidden(true);
			}
		}

		public static void Rain_init(ObjectView view)
		{
			// Opacity starts at zero only when idle; Rain fades it in later.
			if (!ResourceCache.GetIsRecording() && !ResourceCache.GetIsPlaying())
				view.SetOpacityValue(0f);

			ParticleEmitter emitter = (ParticleEmitter)view.Object.TempObject ("rain");
			ParticleEmitter raindrop = (ParticleEmitter)view.Object.TempObject ("rainDrop");

			view.ApplyPosition(new CCPoint(view.GetContentRect().Size.Width / 2.0f, view.GetContentRect().Size.Height / 2.0f));
			view.Object.Bool("rain_active", true);
			view.SetUserInteractionEnabled(false);

			// A null cached emitter means the cloud and emitters do not exist yet, so they are
			// built only once per object.
			if (emitter == null) {
				int count = 150;

				var cloud = new PolygonDrawNode (new CGRect(0, 0, view.RoomView.GetFrame().GetWidth(), 768));

				// Corners are at plus and minus half the node size, so the rectangle is centred on
				// the node's origin.
				var vertices = new CCPoint[] {
					new CCPoint (-cloud.GetContentRect().Size.Width / 2, -cloud.GetContentRect().Size.Height / 2),
					new CCPoint (cloud.GetContentRect().Size.Width / 2, -cloud.GetContentRect().Size.Height / 2),
					new CCPoint (cloud.GetContentRect().Size.Width / 2, cloud.GetContentRect().Size.Height / 2),
					new CCPoint (-cloud.GetContentRect().Size.Width / 2, cloud.GetContentRect().Size.Height / 2)
				};

				cloud.SetFillColor (new CCColor4F (0.33f, 0.33f, 0.33f, 1.0f));
				cloud.SetOpacityValue (0.4f);
				cloud.SetPoints (vertices);
				view.AddSubview (cloud);

				emitter = new ParticleEmitter (new CGRect(0, 0, view.RoomView.GetFrame().GetWidth() + 200, 768));
				view.AddSubview (emitter);
				emitter.StartAtParticle (new CCPoint (512, 20), typeof (SwayingParticle), count, 5, null);
				view.Object.TempObject("rain", emitter);

				// Offset by -100 with 200 extra width, the drop area extends 100 past each side of
				// the room; it emits count + 50, that is 200, particles.
				raindrop = new ParticleEmitter (new CGRect(-100, 0, view.RoomView.GetFrame().GetWidth() + 200, 768));
				view.AddSubview(raindrop);
				raindrop.StartAtParticle (new CCPoint (512, 20), typeof (WindParticle), count + 50, 5, null);
				view.Object.TempObject("rainDrop", raindrop);

				// When playing, drops are pre-advanced 100 frames so they are already falling, and
				// the cloud starts at the 0.6 opacity Rain aims for while playing.
				if (ResourceCache.GetIsPlaying()) {
					raindrop.Start ();
					raindrop.JumpFrames (100);
					cloud.SetOpacityValue (0.6f);
				}
			}

			// The "rain" emitter runs only while recording.
			if (ResourceCache.GetIsRecording())
				emitter.Start();
			else
				emitter.Stop();
		}

		public static void Glass_cup(ObjectView view)
		{
			float fill = view.Object.Value("fill");

			UiView liquid = null;
			// The liquid is the first child of the last subview that has children, matching the
			// glass-then-liquid nesting built below.
			foreach (UiView child in view.GetSubviewList()) {
				if (child.GetSubviewList().Count > 0)
					liquid = child.GetSubviewList()[0];
			}

			if (liquid == null) {
				var glass = new UiView(view.GetContentRect());
				glass.SetOpacityValue(0.93f);
				view.AddSubview(glass);

				liquid = new UiView(view.GetContentRect());
				liquid.ApplyPosition(new CCPoint(view.GetContentRect().Size.Width / 2f, view.GetContentRect().Size.Height));
				glass.AddSubview(liquid);
				// Placed at the top centre with a top anchor, the liquid keeps its top edge fixed
				// when ScaleY changes.
				liquid.attachment.SetAnchor(new CCPoint(0.5f, 1f));

				var frame = new FrameNode();
				var sprite = SpriteCache.Create(view.Object.String("glass_image"));
				frame.SetBoundingBox(CGRect.Make(0, 0, sprite.GetSize().Width, sprite.GetSize().Height));
				frame.SetContent(sprite.GetSprite());
				glass.attachment.SetMasterFrame(frame);
				view.SetMaskView(glass);
			}

			// Each colour channel is one minus the stored value.
			var color = new CCColor4B(1f - (float)view.Object.NumberValue("color_r"), 1f - (float)view.Object.NumberValue("color_g"), 1f - (float)view.Object.NumberValue("color_b"), 1f);
			if (color != liquid.GetBorderColor())
				liquid.SetBorderColor(color);

			// Zero counts as unset, so bottom and top fall back to 3 and 29.
			float bottom = view.Object.Value("glass_bottom");
			if (bottom == 0f)
				bottom = 3f;
			float top = view.Object.Value("glass_top");
			if (top == 0f)
				top = 29f;

			float height = view.Object.Height;
			// With height 100, top 29 and bottom 3, fill 0 gives 0.71, fill 50 gives 0.84, and
			// fill 100 gives 0.97.
			float scale = (height - top) / height + fill / 100f * ((top - bottom) / height);
			// Changes of 0.01 or less are ignored, so no redraw is requested.
			if (Math.Abs(liquid.ScaleY - scale) > 0.01) {
				liquid.ScaleY = scale;
				liquid.MarkForRedraw();
			}
		}

		public static void Rain(ObjectView shower) {
			var highlighter = new Highlighter ();
			highlighter.Target = shower;
			ObjectViewLayer layer = (ObjectViewLayer)shower.RoomView?.GetSuperview ();
			if (layer == null)
				return;

			string _visibility = layer.ActiveKey ();
			// Relies on Rain_init having added the cloud as the first subview.
			PolygonDrawNode cloud = (PolygonDrawNode)shower.GetSubviewList () [0];
			highlighter.Scalable = cloud;

			// Outside recording, the rain stops. When also idle, the drops stop and the shower
			// fades by 0.002 per call. A layer left on "show" is switched back to the key saved in
			// "weather_show".
			if (!ResourceCache.GetIsRecording ()) {
				if (!ResourceCache.GetIsPlaying ()) {
					var raindrop = (ParticleEmitter)shower.Object.TempObject ("rainDrop");
					raindrop.Stop ();
					if (shower.GetOpacityValue () > 0f) {
						shower.SetOpacityValue (shower.GetOpacityValue () - 0.002f);
					}
				}
				var rain = (ParticleEmitter)shower.Object.TempObject ("rain");
				rain?.Stop ();
				if (layer.ActiveKey ().IsEqualToString ("show")) {
					layer.GetOrCreateItem (shower.Object.String ("weather_show"), true);
				}
			}

			// While playing, the cloud rises toward 0.6 and the shower toward full opacity. Drops
			// start once the shower is past 0.5.
			if (ResourceCache.GetIsPlaying ()) {
				if (cloud.GetOpacityValue () < 0.6f) {
					cloud.SetOpacityValue (cloud.GetOpacityValue () + 0.01f);
				}
				if (shower.GetOpacityValue () > 0.5) {
					((ParticleEmitter)shower.Object.TempObject ("rainDrop")).Start ();
				}
				if (shower.GetOpacityValue () < 1f) {
					shower.SetOpacityValue (shower.GetOpacityValue () + 0.01f);
				}
			} else if (ResourceCache.GetIsRecording ()) {
				// While recording, the cloud falls back toward 0.4, and the current layer key is
				// saved before switching to "show".
				if (cloud.GetOpacityValue () > 0.4) {
					cloud.SetOpacityValue (cloud.GetOpacityValue () - 0.01f);
				}
				((ParticleEmitter)shower.Object.TempObject ("rainDrop")).Stop ();
				if (!layer.ActiveKey ().IsEqualToString ("show")) {
					shower.Object.StringValue ("weather_show", _visibility);
					layer.GetOrCreateItem ("show", true);
				}
				if (shower.GetOpacityValue () > 0.5) {
					((ParticleEmitter)shower.Object.TempObject ("rain"))?.Start ();
				}
				if (shower.GetOpacityValue () < 1f) {
					shower.SetOpacityValue (shower.GetOpacityValue () + 0.01f);
				}
			}

			// Lightning and the wetting below happen only while recording at full opacity.
			if (!ResourceCache.GetIsRecording () || shower.GetOpacityValue () < 1f)
				return;

			// lightning and thunder
			if (AppUtilities.NextValue () % 1000 > 998) {
				AppUtilities.InitializeLogging ("Lightning");
				// Lightning fires only when the remainder is 999. It lightens the cloud, and the
				// highlighter then scales it back down.
				cloud.SetFillColor (new CCColor4F (0.66f, 0.66f, 0.66f, 1.0f));
				cloud.SetOpacityValue (0.2f);
				UiView.Schedule (0.1, 0.1, EaseType.EaseInOut, new Action (highlighter.ScaleDown), new Action<bool> (highlighter.Apply));
			}
			// Every other subview of the room is searched through all its descendants.
			foreach (UiView z in shower.RoomView.GetSubviewList ()) {
				if (shower != z) {
					foreach (UiView view in z.CollectDescendants ()) {
						if (view is ObjectView) {
							ObjectView ov = (ObjectView)view;
							if (ov.Object.IsType ("character")) {
								// A body or head item of type "rain" protects a character; when a
								// character holds it, the holder's gear decides instead.
								bool td = (ov.Object.GetObjectOn ("body")?.IsType ("rain") ?? false) || (ov.Object.GetObjectOn ("head")?.IsType ("rain") ?? false);
								if (ov.Object.Held && ov.Object.Held_by.IsType ("character")) {
									td = (ov.Object.Held_by.GetObjectOn ("body")?.IsType ("rain") ?? false) || (ov.Object.Held_by.GetObjectOn ("head")?.IsType ("rain") ?? false);
								}
								if (!td && (!ov.Object.Held || ov.Object.Held_by.String ("contains") == null || ov.Object.Held_by.Bool ("suspended"))) {
									float slip = ov.Object.Value ("slip");
									if (ov.Object.IsType ("wet floor")) {
										ov.Object.ValueValue ("slip", 100d);
									} else if (slip < 50f) {
										ov.Object.ValueValue ("slip", slip + 0.1);
									}
								}
							} else if (ov.Object.IsType ("rain")) {
								ov.Object.ValueValue ("slip", 15d);
							}
							// Fountains and their emitter object are switched off during rain.
							if (ov.Object.Name.IsEqualToString ("fountain")) {
								ov.Object.BoolValue ("emitter_go", false);
								ov.Object.GetObjectOn ("emitter").BoolValue ("emitter_go", false);
							}
						}
					}
				}
			}
		}

		public static void Snow(ObjectView snow) {
			// Opacity follows the master speed, capped at 1.
			snow.SetOpacityValue (Math.Min (ResourceCache.GetMasterSpeed (), 1.0f));
		}
	}
}
