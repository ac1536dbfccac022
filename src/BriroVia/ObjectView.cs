/*
 * Drops an object's view into its room and keeps the view's picture, position and lifetime in step
 * with its model object. PutDownAtMinZ finds a landing height from closed views that overlap this
 * one. It then calls the room model's AttemptMove in a loop until the object rests, either on the
 * floor or through a selected interaction on the object it hit, which is found by name on
 * Interactions and invoked through reflection. UpdateImage swaps the content picture when the
 * model's image or overlay changes, resizes the frame and repositions held objects, calling the
 * Holders methods they name. Destroy, Reset and RemoveFromSuperview detach the view, and detaching
 * or adding child object views clears the room's caches.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using CocosSharp;
using System.Collections.Concurrent;
using Android.Media;
using System.Reflection;
using App.Animation;
using Bags;
using GameData;
using ExtensionMethods;
using Game;
using Localization;
using Nodes;
using Notifications;
using Randomness;

namespace BriroVia
{
	partial class ObjectView : UiView
	{
		/// <summary>
		/// min_z is the landing height passed down to AttemptMove and PlaceAtMinz; it is adjusted
		/// below by overlapping views and capped at the floor.
		/// </summary>
		public void PutDownAtMinZ(float min_z)
		{
			var that = this;
			var this_object = this.Object;
			var room = this.RoomView;
			// Objects over the fetcher are detached from the room layer instead of dropping.
			if (this_object.OverFetcher)
			{
				RoomLayer.Instance.DetachObjectView(that);
				return;
			}

			// Views that have a physics body are not placed by this method.
			if (this.B2Body != null)
			{
				return;
			}
			// When the resource cache is not ready and the table surface height is non-zero, the
			// floor is lowered by that height, e.g. 700 - 100 = 600.
			var floor_z = room.Model.GetDefaultFloorZ();
			if (ResourceCache.IsReady())
			{
			}
			else if (room.Model.GetTableSurfaceZ() != 0)
			{
				floor_z -= room.Model.GetTableSurfaceZ();
			}
			that.FindSuperview().BringSubviewToFront(that);
			bool is_landed = true;
			// Starts half the object's height above the view position, e.g. Y 300 with height 40
			// gives 320.
			CCPoint new_position = new CCPoint(that.GetPositionValue().X, that.GetPositionValue().Y + this_object.Height / 2f);
			// Only views whose Z lies strictly between min_z and this value change min_z, e.g. a
			// layer of 4000 gives 20.
			float ceiling_height = (that.attachment.GetLayer() / 200);

			if (that.Object.IsType("4BROMlXibNhTqLfj"))
			{
				// SKIP BASE OBJECTS FOR COLLISION PURPOSES
			}
			else
			{
				foreach (var some_node in room.CollectDescendants())
				{
					// Skips hidden nodes, objects held by this one, this view itself, open or idle
					// objects, and views that do not intersect this one.
					if (some_node.GetHidden()) { continue; }
					if (some_node is ObjectView)
					{
						ObjectView view = (ObjectView)some_node;
						if (view.Object.IsHeldBy(that.Object)) { continue; }
						var other_object = view.Object;
						var open = other_object.BoolValue("IsOpen") ||
									(other_object.IsHeld && (other_object.held_by.BoolValue("IsOpen") || other_object.held_by.BoolValue("holder_is_open")));
						if (that == view) { continue; }
						if (other_object.Open) { continue; } // DONT COLLIDE WITH OPEN OBJECTS
						if (open || other_object.BoolValue("IdleState")) { continue; } // DONT COLLIDE WITH ALL POWERED ON OBJECTS FOR NOW.

						if (!view.IntersectsWith(that)) { continue; }

						// min_z becomes 10 below the overlapping object's Z, e.g. min_z 5 with an
						// object at Z 12 and ceiling 20 gives 2.
						if (min_z < view.Object.Z && view.Object.Z < ceiling_height)
						{
							AppUtilities.InitializeLogging("*** MIN Z IS LOWER BC OF" + view.Object.Name + " @ " + view.Object.Z.ToString());
							min_z = view.Object.Z - 10;
						}
					}
				}
			}
			if (min_z > floor_z) { min_z = floor_z; }
			// Each pass that does not land moves new_position upward, so the loop advances. With
			// an Animator_method and no left_hand_claw, is_landed keeps its starting true and the
			// loop runs once.
			do
			{
				float z = new_position.Y;
				if (this_object.Animator_method == null || this_object.BoolValue("left_hand_claw"))
				{
					that.UpdateImage();
					// Item2 is the object the move collided with, or null when nothing was hit.
					Tuple<CCPoint, DHObject> return_value = room.Model.AttemptMove(this_object, new_position, min_z);
					bool skip = false;
					if (return_value.Item2 != null)
					{
						// On a claw the placement is retried 15 units higher.
						DHObject landing_object = this_object.PlaceAtMinz(new CCPoint(new_position.X, new_position.Y - this_object.Height / 2f), min_z);

						if (landing_object != null && landing_object.BoolValue("left_hand_claw"))
						{
							landing_object = this_object.PlaceAtMinz(new CCPoint(new_position.X, new_position.Y - this_object.Height / 2f), min_z + 15);
						}

						is_landed = false;
						bool done = false;

						if (landing_object != null)
						{
							// A selected interaction matches when its type path and name, each
							// checked only if set, agree with this object. A match invokes the
							// Interactions method named by its identifier with the first letter
							// upper-cased, e.g. "stack" becomes "Stack", and a true result means
							// the object has landed.
							foreach (var interaction in landing_object.Interactions)
							{
								if (interaction.GetIsSelected())
								{
									bool match = true;
									if (interaction.GetFilePath() != null)
									{
										if (!that.Object.IsType(interaction.GetFilePath())) { match = false; }
									}
									if (interaction.GetDescription() != null)
									{
										if (!interaction.GetDescription().IsEqualToString(that.Object.Name)) { match = false; }
									}

									if (match)
									{
										done = true;
										if (that.Object != landing_object)
										{
											MethodInfo method = typeof(Interactions).GetMethod(interaction.GetIdentifier().Substring(0, 1).ToUpper() + interaction.GetIdentifier().Substring(1));
											if (!is_landed)
											{
												is_landed = (bool?)method?.Invoke(null, new ObjectView[] { that, room.FindViewForObject(landing_object) }) == true;
											}
											skip = is_landed;
										}
									}
								}
							}
						}
						// When no interaction matched, the object lands where it is.
						if (!done) { is_landed = true; }
						if (!is_landed)
						{
							var collision_object = return_value.Item2;
							// Lifts the object one unit above the collided object's top, e.g.
							// centre Y 200 and height 40 gives 221; if that is not higher, it
							// rises by 1.
							var offset = new CCPoint(new_position.X, collision_object.GetCenterInRoom().Y + (collision_object.Height / 2f) + 1);
							if (offset.Y > new_position.Y)
							{
								new_position = offset;
							}
							else
							{
								new_position = new CCPoint(new_position.X, new_position.Y + 1);
							}
						}
					}
					else
					{
						is_landed = true;
						// With no collision, z is capped at the floor and the object's bottom edge
						// is placed there.
						if (z > floor_z)
						{
							z = floor_z;
						}
						this_object.PlaceAtMinz(new CCPoint(that.GetPositionValue().X, z - (this_object.Height / 2f)), min_z + 15);
					}
					if (is_landed)
					{
						// A view that is already animating gets neither sound nor move, and a
						// landing handled by an interaction plays no drop sound.
						if (!that.Animating)
						{
							if (!skip)
							{
								that.PlayDropSound();
							}
							that.UpdatePosition();
						}
						if (this_object.Surface)
						{
							this_object.Room.AllObjectsChanged();
						}

					}
				}
				else
				{
					// Halves the x velocity and divides the y velocity by 1.8, each clamped to
					// ±25, e.g. vx 80 becomes 40 and then 25.
					this_object.Vector_x = this_object.Vector_x / 2;
					this_object.Vector_y = this_object.Vector_y / 1.8f;
					if (this_object.Vector_x > 25)
					{
						this_object.Vector_x = 25;
					}
					if (this_object.Vector_x < -25)
					{
						this_object.Vector_x = -25;
					}
					if (this_object.Vector_y < -25)
					{
						this_object.Vector_y = -25;
					}
					if (this_object.Vector_y > 25)
					{
						this_object.Vector_y = 25;
					}
					this_object.NumberValue("move_speed", -10);
					this_object.Center = that.GetPositionValue();
				}
				if (this_object.Animator_method != null)
				{
					AnimationQueue.GetInstance().LoopAnimation(that, this_object.Animator_method);
				}
			} while (!is_landed);

			if (this_object.Surface)
			{
				this_object.StopMoving();
			}
			that.UpdateImage();
			room.MarkLayoutDirty();
		}

		public void UpdatePosition()
		{
			// Animates the view over 0.3 s to the model's Center.
			UiView.AnimateInternal(0.3, 0, AnimationOptions.EaseType.CurveEaseInOut,
						   () =>
						   {
							   ApplyPosition(Object.Center);
						   }, null);
		}

		public void Reset(float f)
		{
			this.Reset();
		}

		public void Reset()
		{
			var full_scale = new FullScaleAction();
			this.Object.Reset();
			var parent = RoomView;
			RemoveFromSuperview();
			if (parent == null) { return; }
			parent.UpdateObjectViews();
			full_scale.Target = parent.FindViewForObject(Object);
			if (full_scale.Target == null) { return; }
			full_scale.Target.SetOpacityValue(0f);
			UiView.AnimateInternal(1, 0, AnimationOptions.EaseType.CurveEaseInOut, full_scale.ApplyFullScale, null);
		}

		/// <summary>The view of an object that rolls out into the next room fades out, and then leaves this room.</summary>
		public void ObjectVisible() => SetOpacityValue(0f);

		public void TransitioningStopped() => RemoveFromSuperview();

		/// <summary>Fades the view in over the given time.</summary>
		public void FadeIn(float duration) => UiView.Animate(duration, () => SetOpacityValue(1f));

		public void DestroyObjectView() => Destroy();

		/// <summary>Stops the animations queued for this view every frame.</summary>
		public void ClearAnimations() => AnimationQueue.GetInstance().RemoveEntriesFor(this);

		/// <summary>Shows a part of an image as the view's picture.</summary>
		public void SetSprite(string file, CCRect rect, bool rotated)
		{
			// Any previous content node is removed first. The new sprite is flipped on Y, anchored
			// at its centre and drawn behind the other children.
			if (GetContentNode() != null)
				GetContentNode().RemoveFromParent(true);
			SetContentNode(new Sprites.RotatedSprite(file, rect));
			GetContentNode().FlipY = true;
			AddChildNode(GetContentNode());
			GetContentNode().AnchorPoint = new CCPoint(0.5f, 0.5f);
			GetContentNode().ZOrder = -1;
		}

		/// <summary>Puts the picture's anchor at a point of the picture, in pixels.</summary>
		public void SetAnchor(float x, float y)
		{
			// x and y are in pixels of the content size, e.g. (25, 50) on a 100×50 picture gives
			// the anchor (0.25, 1).
			GetContentNode().AnchorPoint = new CCPoint(x / GetContentNode().ContentSize.Width, y / GetContentNode().ContentSize.Height);
		}

		/// <summary>A subview that shows what it holds through its master frame (a glass over its drink) is drawn over the view.</summary>
		public void SetMaskView(UiView mask) => BringToFront(mask);

		public void AttachOverlay(UiView overlay) => BringToFront(overlay);

		public void Destroy(float f)
		{
			this.Destroy();
		}

		public void Destroy()
		{
			// Stops frame callbacks and queued animations before the model is destroyed.
			ResourceCache.GetCurrentHandler().ClearDisplayLink(this);
			AnimationQueue.GetInstance().RemoveEntriesFor(this);

			// The holder view and the slot name are captured before detaching, since the superview
			// is gone afterwards. This assumes a held object's superview is an ObjectView.
			var wasHeld = Object.Held;
			ObjectView holderView = null;
			string where = null;
			if (wasHeld)
			{
				holderView = (ObjectView)GetSuperview();
				if (holderView != null)
				{
					where = holderView.Object.WhereHolding(Object);
				}
			}

			SetUserInteractionEnabled(false);
			Object.Destroy();
			RemoveFromSuperview();
			if (!wasHeld) { return; }

			// Calls the Holders method named by the slot on the former holder. Any exception from
			// the lookup or the call is caught and dropped, so destruction completes either way.
			try
			{
				MethodInfo method = typeof(Holders).GetMethod(where.Substring(0, 1).ToUpper() + where.Substring(1));
				method?.Invoke(null, new ObjectView[] { holderView });
			}
			catch
			{
			}
		}

		public void UpdateImage()
		{
			string new_image;
			bool resize = false;

			// Fetcher views of the base type that have no layout-element holder take their picture
			// from a property and size to that image.
			if (ForFetcher && Object.IsType("4BROMlXibNhTqLfj") && Object.GetHolderOfType("my_layout_element") == null)
			{
				new_image = Object.StringValue(ResourceStrings.DecryptResourceString(5206));
				resize = true;
			}
			else
			{
				string layout_image = null;
				if (ForFetcher)
				{
					// Other fetcher views use the layout element's overlay for the current
					// position state, then its plain overlay.
					var layout_elements = Object.ObjectValue("CurrentLayoutElement") as Dictionaries.PropertyBag;
					if (layout_elements != null)
					{
						layout_image = layout_elements[Object.Position_state + "_Overlay"].ToString();
						if (layout_image == null)
						{
							layout_image = layout_elements["Overlay"].ToString();
						}
					}
				}
				// Otherwise the model's current image is used and written back to the model.
				if (layout_image == null)
				{
					new_image = Object.CurrentImageFile();
					Object.UpdateImage(new_image);
				}
				else
				{
					resize = true;
					new_image = layout_image;
				}
			}
			string new_overlay_image = Object.CurrentOverlayImageFile();

			if (new_image == null) { return; }
			// Nothing changes when the image is the same and the overlay is null or also the same.
			if (new_image.IsEqualToString(CurrentImage))
			{
				if (new_overlay_image == null || new_overlay_image.IsEqualToString(CurrentOverlayImage))
				{
					return;
				}
			}

			EventRelay.NotifyEventStarted(this);
			CurrentImage = new_image.Copy();
			CurrentOverlayImage = new_overlay_image.Copy();
			TransparencyData = null;

			// Resized views take the image's natural size, or 1×1 when its width is 0. Other views
			// take the model's width and height.
			if (resize)
			{
				var size = ResourceCache.GetMyImageSize(CurrentImage);
				SetContentRect(CGRect.Make(0, 0, size.Width, size.Height));
				if (size.Width == 0)
				{
					SetContentRect(CGRect.Make(0, 0, 1, 1));
				}
			}
			else
			{
				SetContentRect(CGRect.Make(0, 0, Object.Width, Object.Height));
			}

			// The position is saved before the frame changes and applied again afterwards, so the
			// view stays where it was.
			var position = GetPositionValue();
			SetFrameRect(GetContentRect());
			ApplyPosition(position);
			MarkNeedsLayout();

			if (!Object.IsType("4BROMlXibNhTqLfj") || Object.Holding == null)
			{
				return;
			}

			foreach (string holding_key in Object.Holding.Keys)
			{
				var objects = Object.GetObjectsOn(holding_key);
				if (objects == null) { continue; }

				if (objects is DHObject)
				{
					ObjectView object_view = FindObjectView((DHObject)objects);
					if (object_view == null) { continue; }

					// For one slot the held object's bottom sits on the slot rect's bottom, e.g.
					// rect minY 100 with height 30 gives Y 115. Other slots use the rect's centre
					// minus an offset property. Each held object's model Center is then synced to
					// its view.
					var geometry = Object.GetRectForFetcher(holding_key, resize).ToCCRect();
					if (holding_key.IsEqualToString(ResourceStrings.DecryptResourceString(40328)))
					{
						object_view.ApplyPosition(new CCPoint(CGRect.GetMidX(geometry), CGRect.GetMinY(geometry) + object_view.Object.Height / 2f));
					}
					else
					{
						object_view.ApplyPosition(new CCPoint(CGRect.GetMidX(geometry), (float)(CGRect.GetMidY(geometry) - object_view.Object.NumberValue(ResourceStrings.DecryptResourceString(41564)))));
					}
					object_view.Object.Center = object_view.GetPositionValue();

					var method_name = object_view.Object.StringValue("method_name");
					if (method_name != null)
					{
						MethodInfo method = typeof(Holders).GetMethod(method_name.Substring(0, 1).ToUpper() + method_name.Substring(1));
						method?.Invoke(null, new ObjectView[] { object_view });
					}
				}
				else
				{
					// Held lists are not repositioned; only their named Holders methods run.
					foreach (DHObject queue_object in (Collections2.ObjectList)objects)
					{
						var method_name = queue_object.StringValue("method_name");
						ObjectView object_view = FindObjectView(queue_object);
						if (object_view == null || method_name == null) { continue; }

						MethodInfo method = typeof(Holders).GetMethod(method_name.Substring(0, 1).ToUpper() + method_name.Substring(1));
						method?.Invoke(null, new ObjectView[] { object_view });
					}
				}
			}
		}

		public override void RemoveFromSuperview()
		{
			// If GhostOf is set, that view is disabled and removed, and Ghost's back link is
			// cleared before Ghost is dropped.
			if (RoomView != null)
			{
				RoomView.ClearAllCaches();
			}
			ForFetcher = false;
			if (GhostOf != null)
			{
				GhostOf.SetUserInteractionEnabled(false);
				GhostOf.RemoveFromSuperview();
				if (Ghost != null)
				{
					Ghost.GhostOf = null;
				}
			}
			Ghost = null;
			base.RemoveFromSuperview();
		}

		public override void AddSubview(UiView view)
		{
			// Adding an object view clears the room's caches, and every added view has its
			// position applied again once attached.
			if (view is ObjectView)
			{
				var room = RoomView;
				if (room != null)
				{
					room.ClearAllCaches();
				}
			}
			base.AddSubview(view);
			view.ApplyPosition(view.GetPositionValue());
		}

		public void Update3D(float f)
		{
			var ax = 1280f;
			var ay = 844f;

			// The camera eye shifts with the skew angle, e.g. 30° gives x 1280 + 640 = 1920 and
			// depth 1461 × cos 30° ≈ 1265, while the target stays at depth 0. Both are offset by
			// the view's X distance from 512, scaled by the world transform.
			var angle = GetSkewX() / 180d * Math.PI;
			var ex = ax + (float)(ax * Math.Sin(angle));

			var my_ox = GetPositionValue().X - 512;

			GetContentNode().Camera.CenterInWorldspace = new CCPoint3(ex - (my_ox * AffineWorldTransform.ScaleX), ay, (float)(1461 * Math.Cos(angle)));
			GetContentNode().Camera.TargetInWorldspace = new CCPoint3(ax - (my_ox * AffineWorldTransform.ScaleX), ay, 0);
		}

		/// <summary>The object's view, put back where it started, fades in.</summary>
		private sealed class FullScaleAction
		{
			public ObjectView Target;

			internal void ApplyFullScale()
			{
				Target.SetOpacityValue(1f);
			}
		}
	}
}
