/*
 * Finishes a touch on an object view: it settles any ghost copy left from dragging out of a
 * drawer, stops the object's motion and, when the view sits two levels inside a room layer,
 * releases it from its holder and returns bounced contents to their original rooms. It then runs
 * the object's named action and toggles doors together with their linked and opposite doors. Last,
 * it picks a custom drag, a swing, a move onto the ground layer or a fixed-side reframe. The room
 * check is taken before any re-parenting, and the pending drop position state is cleared at the
 * end.
 */
using System;
using System.Collections.Generic;
using App.Animation;
using AnimationOptions;
using GameData;
using Collections2;
using Game;
using GameItems;
using Input.Touch;
using Input3;
using Nodes;
using Notifications;
using Randomness;

namespace App.DragInteraction
{
	partial class GameLayer
	{
		public void HandleDrop(TouchEvent a) {
			var b = (a.GetTouch() as TouchTracker);
			
			// Only object views are handled; any other target ends the drop with nothing changed.
			if(!(b.TargetNode is BriroVia.ObjectView)) return;
			
			var c = (BriroVia.ObjectView)b.TargetNode;
			var d = c.Object;
			
			var e = EventRelay.GetSharedInstance();
			
			AppUtilities.InitializeLogging("DOING TOUCH UP INSIDE ON " + d.Name);
			
			if(c.GhostOf != null) {
				// this is a ghost object we dragged from a drawer
				
				c.AssignNameTags();
				
				// The holder is kept before Drop so it can still be refreshed and queued once the
				// object has left it.
				var h = c.Object.held_by;
				
				c.Object.held_by.Drop(c.Object);
				
				c.GhostOf.Ghost = null;
				c.GhostOf.RemoveFromSuperview();
				c.GhostOf = null;
				
				h.Updated();
				Banner.QueueObject(h);
			} else {
				// this is a drop on a normal object
				// or an item in a tukeywrapper
				
				foreach(var i in c.GetSubviewList())
				{
					if(i is BriroVia.ObjectView)
					{
						var j = (BriroVia.ObjectView)i;
						
						// A child with a ghost that is not moving is swapped for that ghost, whose
						// position is converted from its current superview into c's coordinates so
						// it stays where it was on screen.
						if(j.Ghost != null && !j.Object.Moving) {
							var k = j.Ghost;
							j.Ghost = null;
							j.RemoveFromSuperview();
							k.AssignNameTags();
							k.ApplyPosition(k.FindSuperview().ConvertPointBetweenViews(k.GetPositionValue(), c));
							c.AddSubview(k);
							k.GhostOf = null;
						}
					}
				}
			}
			
			// Sound plays only for objects that are neither nonsticky nor wrappers.
			if(!d.BoolValue("nonsticky") && !d.IsType("wrapper")) {
				c.PlaySound();
			}
			
			c.ToggleVideo();
			
			d.Vector_x = 0;
			d.Vector_y = 0;
			
			c.InteractingWith = null; 
			
			// True when the grandparent is a room layer; this flag gates the room cleanup here and
			// the ground move below.
			var m = c.FindSuperview().FindSuperview() is RoomLayer;
			
			if(m) {
				if(c.Object.IsHeld) {
					c.Object.BoolValue("dropping", false);
					d.held_by.Drop(c.Object);
				}
				
				d.NumberValue("bees", 1);
				
				if(d.IsType("wrapper")) {
	
					d.StringValue("value", null);	// clear tukeywrapper
					
				}
				
				var o = d.Holding;
				
				// A holder's contents are read from the object on its wrapper slot instead of from
				// the holder itself.
				if(d.IsType("holder")) {
					o = d.GetObjectOn("wrapper").Holding;
				}
				
				if(o != null) {
					// Loops over a copy of the keys, so the loop does not depend on the dictionary
					// staying unchanged while contents are dropped.
					foreach(var n in new List<string>(o.Keys)) {
						var p = o[n];
						
						ObjectList q;
						
						// An entry may be one object or a list; a single object is wrapped in a
						// one-item list, and anything else is skipped.
						if(p is BriroVia.DHObject){
							q = new ObjectList(new ValueFactory[] { p });
						} else {
							q = p as ObjectList;
						}
						
						if(q != null) {
							foreach(BriroVia.DHObject r in q) {
								if(r.BoolValue("bounced")) {
									r.Room = r.GetOriginalRoom();
									r.held_by.Drop(r);
								}
							}
						}
					}
				}
			}
			
			if(d.StringValue("action") != null) {
				var s = d.StringValue("action");
								
				// An unknown action name gives null and nothing runs; errors from the action are
				// caught and reported to App Center with the action name, only on Android API 21
				// or above.
				var t = AnimationQueue.FindAnimation(s);
				
				try {
					if(t != null) t.Invoke(c);
				} catch(Exception u) {
					var v = new Dictionary<string, string>();
				
					v.Add("action", s);
				
					if((int)Android.OS.Build.VERSION.SdkInt >= 21) Microsoft.AppCenter.Crashes.Crashes.TrackError(u, v);
				}
			}
			
			if(d.Movable) {
				ResourceCache.SetSelectedObject(d);
			}
			
			if(d.door) {
				// Half-swing priority uses the state before the toggle: an open door about to
				// close gets 0, a closed door about to open gets -10.
				if(d.StringValue("dragdrop")?.Equals("halfswing") ?? false) {
					if(d.Open) {
						d.HitPriority = 0;
					} else {
						d.HitPriority = -10;
					}
				}
				
				d.Open = !d.Open;
				
				if(d.SoundFile != null) {
					if(d.Open) {
						Sound.GetOrLoadSound(d.SoundFile + "_open", false);
					} else {
						Sound.GetOrLoadSound(d.SoundFile + "_close", false);
					}
				}
				
				// Opening animates over 0.5 seconds and closing over 0.65.
				UiView.AnimateInternal(d.Open ? 0.5 : 0.65, 0, EaseType.EaseInOut, () => {
					c.Open = d.Open;
				}, null);
				
				List<BriroVia.DHObject> cov;
				
				if(d.StringValue("class") != null) {
					var i = c.RoomView.GetViewByName(d.StringValue("class"));
					
					i.Object.Open = d.Open;
					
					UiView.AnimateInternal(d.Open ? 0.5 : 0.65, 0, EaseType.EaseInOut, i.ApplyDoorTransform, null);
				}
				
				// Opening a door with an other side raises it to priority 10 and drops the other
				// side to 0; if that side was open it is closed with this door's close sound, and
				// its own linked class view is closed too.
				if(d.StringValue("other_side") != null && d.Open) {
					var i = c.RoomView.GetViewByName(d.StringValue("other_side"));
					
					d.HitPriority = 10;
					
					i.Object.HitPriority = 0;
					
					if(i.Object.Open) {
						i.Object.Open = false;
						
						Sound.GetOrLoadSound(d.SoundFile + "_close", false);
						
						UiView.AnimateInternal(0.5, 0, EaseType.EaseInOut, () => i.ApplyDoorTransform(), null);

						var cow = i.Object.StringValue("class");
						
						if(cow != null) {
							i = c.RoomView.GetViewByName(cow);
							
							i.Object.Open = false;
							i.Object.HitPriority = 0;
							
							UiView.AnimateInternal(0.5, 0, EaseType.EaseInOut, () => i.ApplyLinkedDoorTransform(), null);
						}
					}
				}
				
				d.Room.Refresh();
				cov = d.Room.Objects;
				Sound.MarkLayoutDirty();
			}
			
			// Outside a room layer, a non-empty value here goes to the custom drag handler. If the
			// handler returns true, interactions run, the banner redraws on any change, the moving
			// position is stored in room-view coordinates, and the method returns before the final
			// reset.
			if(!m && c.Object.StringValue(Localization.ResourceStrings.DecryptResourceString(10756)) != null && !c.Object.StringValue(Localization.ResourceStrings.DecryptResourceString(10756)).Equals("")) {
				var cox = c.Object.StringValue(Localization.ResourceStrings.DecryptResourceString(10756));
				var coy = BriroVia.CustomDrags.DoDrag(cox, b);
				
				if(coy) {
					var coz = c.DoInteractions(true);
					
					foreach(var cpa in c.GetSubViewsForInteractions())
					{
						coz |= cpa.DoInteractions(true);
					}
					
					if(coz) {
						Banner.MarkNeedsDisplay();
					}
					
					c.Object.StoreMovingPosition(c.RoomView.ConvertPointFromView(c.GetPositionValue(), c.FindSuperview()));
					
					return;
				}
			}
			
			if(c.Object.BoolValue("drag")) {
				// Objects sitting on a wrapper are not swung.
				if(c.Object.GetObjectOn("wrapper") != null) {
					return;
				}
				
				c.Object.StartMoving();
				c.Object.NumberValue("last_anim_pos", 0);
				
				var cpb = c.Object;

				var cpc = cpb.NumberValue("bees");
				
				c.SwingToPoint(b.GetLocalTouchPoint(c.RoomView));
				
				// Swing progress is the fall in "bees" across the first swing; for example, 1
				// before and 0.7 after stores 0.3 as last_anim_pos before the second swing.
				var cpd = cpc - cpb.NumberValue("bees");
				
				cpb.NumberValue("last_anim_pos", cpd);

				c.SwingToPoint(b.GetLocalTouchPoint(c.RoomView));
				
				c.Object.NumberValue("animation_percent", 0);
			} else {
				if(c.Object.IsHeld && c.Object.held_by.BoolValue("drag")) {
					// if this was swung, stop the swing
					
					var cpe = c.Object.held_by;
					
					cpe.StartMoving();
					// Rotation is the holder's angle less 0.2 radians, in degrees; an angle of 0.2
					// gives 0.
					c.SetRotationValue((float)((cpe.NumberValue("angle") - 0.2) * 180f / Math.PI));
					
					c.Object.BoolValue("dropping", true);
					
					c.Object.StartMoving();
					
					var cpf = (BriroVia.ObjectView)c.FindSuperview();
					
					cpe.NumberValue("last_anim_pos", 0);
					
					var cpg = cpe.NumberValue("bees");
					
					cpf.SwingToPoint(b.GetLocalTouchPoint(c.RoomView));
					
					var cph = cpg - cpe.NumberValue("bees");
					
					cpe.NumberValue("last_anim_pos", cph);
			
					cpf.SwingToPoint(b.GetLocalTouchPoint(c.RoomView));
			
					cpe.NumberValue("animation_percent", 0);
				} else if(c.Object.Movable) {
					// Objects with a savePosition get a face point instead of being moved.
					if(c.Object.StringValue("savePosition") == null) {
						c.StartMoving();
						
						if(!d.Drop_position_state.Equals("")) {
							d.Position_state = d.Drop_position_state;
						}
						
						// Inside a room layer the view is lifted onto the Sound layer at the same
						// screen point, drawn at z order 402000 with object Z 2000, and every
						// descendant is re-tagged by uuid and redrawn.
						if(m) {
							Banner.RebuildObjectViews(c);
							
							c.Object.OverFetcher = true;
							
							d.Position_state = "on-ground";
							d.Drop_position_state = "";
							
							PlayerData.AddObject(c.Object);
							
							c.SetNameTag(c.Object.uuid);
							
							c.ApplyPosition(Sound.ConvertPointFromView(c.GetPositionValue(), c.FindSuperview()));
							
							Sound.AddChildView(c);
							
							c.Object.Center = c.GetPositionValue();

							c.attachment.SetZOrder(402000);
							c.Object.Z = 2000;
							
							foreach(BriroVia.ObjectView cpi in c.CollectDescendants()) {
								cpi.SetContentOnlyFlag(false);
								if(cpi != null) cpi.SetNameTag(cpi.Object.uuid);
							}
							
							foreach(UiView cpj in c.CollectDescendants()) {
								if(cpj is BriroVia.ObjectView)
									((BriroVia.ObjectView)cpj).UpdateImage();
							}
							
							if(d.animation_name != null) {
								c.initialiseAnimators();
							}
							
							if(c.Object.IsType("holder")) {
								var cpk = c.Object.GetObjectOn("wrapper");
								c.UpdateImage();
							} else {
								c.Object.Position_state = "";
								
								var cpl = c.Object.GetObjectsOn("chute");
								
								if(cpl is ObjectList) {
									foreach(BriroVia.DHObject cpm in (ObjectList)cpl) {
										var cpn = cpm.StringValue("class");
										var cpo = c.FindObjectView(cpm);
										
										// The chute object's class, with its first letter
										// capitalised, names a static Holders method called with
										// that object's view; for example "spout" calls Spout.
										// Names with no match are skipped.
										var cpp = typeof(BriroVia.Holders).GetMethod(cpn.Substring(0,1).ToUpper() + cpn.Substring(1));
										
										if(cpp != null) cpp.Invoke(null, new object[] {cpo});
									}
								}
							}
							
							if(c.GetFrameRect().size.Height > 200) {
								c.Object.BoolValue("rightside_up", true);
							}
						}
						
						// The position update runs as a 0.1 second ease-out animation through a
						// DropContext holding this layer, the touch, the view and the object.
						UiView.AnimateInternal(0.1, 0, EaseType.EaseOut, new DropContext { Controller = this, Camera = b, View = c, Data = d }.UpdateObjectPosition, null);
					} else {
						var cpq = (float)c.Object.NumberValue("animate_multiply");
				
						if(cpq == 0) {
							cpq = 0.2f;
						}

						// The face point is the touch in the parent's coordinates.
						var cpr = b.GetLocalTouchPoint(c.FindSuperview());
						
						c.Object.NumberValue("faceX", cpr.X);
						c.Object.NumberValue("faceY", cpr.Y);
						c.SetFixedSideFrame(cpr);
					}
				}
			}
			
			if(!m) {
				c.UpdateImage();
			}
			
			// Cleared last so the next drop starts with no pending position state.
			c.Object.Drop_position_state = "";
		}
	}
}
