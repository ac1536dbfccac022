/*
 * Decides whether this view should interact with another interactive view in the same playfield,
 * and carries out or previews at most one such interaction per call. DoInteractions rejects
 * disabled, destroyed, hidden or distant actors, gathers the room's interactive views minus this
 * view's own nested views, and walks them in order, comparing frames in the room view's
 * coordinates. For each overlapping target it tries, in a fixed order, wearing, hug standing
 * spots, holding slots, tray sitting, and finally scripted interactions looked up by name on
 * Interactions through reflection. With moving true it mostly previews poses and records
 * InteractingWith; with moving false it commits through Wear, Hold, Sit or the named interaction.
 * Each successful path returns true at once, and InteractingWith is cleared when nothing applies.
 */
using System;
using CocosSharp;
using System.Collections.Generic;
using Dictionaries;
using Items;
using GameItems;
using GeometryModels;
using Collections2;
using Nodes;
using Bags;
using Game;
using Interactive;
using ExtensionMethods;

namespace BriroVia
{
	internal partial class ObjectView : UiView
	{
		/// <summary>
		/// Returns true when an interaction was applied or previewed; moving is true while the
		/// actor is still flying, false when it is being dropped.
		/// </summary>
		public bool DoInteractions (bool moving)
		{
			// This early exit leaves InteractingWith untouched, unlike the hidden and distance
			// exits below.
			if (InteractionsDisabled || Object.Destroyed || RoomView == null)
				return false;

			ObjectView a = this;

			#region Check if we are hidden
			if (a.Object.Hidden)
			{
				// A hidden actor drops any interaction it was previewing.
				a.InteractingWith = null;
				return false;
			}
			#endregion

			PlayfieldLayer r = RoomView;

			#region Distance check
			// The empty branches only let execution continue: a squared value of 500 is a length
			// of about 22.4, and beyond that the actor proceeds only while moving.
			if (a.Object.Vector_squared <= 500) ; // Close enough to interact
			else if (moving) ; // We're flying and could move toward it
			else
			{
				a.InteractingWith = null;
				return false; // It isn't close and we aren't moving
			}
			#endregion

			#region Stick views
			// Works on a copy of the room's interactive views, so removing entries does not alter
			// the room's list.
			var others = new CCRawList<ObjectView>((IList<ObjectView>)RoomView.GetInteractiveViews(), false);

			// Views nested under this one are removed so the actor never interacts with things it
			// carries.
			foreach (var vv in CollectDescendants())
			{
				if (vv is ObjectView)
					others.FastRemove(vv as ObjectView);
			}
			#endregion

			bool interactPerformed = false;
			// The actor's frame is converted into the room view's space when its parent is another
			// view, so both rectangles are compared in one coordinate system.
			var bounds = GetFrameRect();
			if (FindSuperview() != r)
				bounds = FindSuperview().ConvertRectBetweenViews(GetFrameRect(), r);

			foreach (var score in others)
			{
				DHObject ob0 = score.Object;
				if (ob0.Hidden)
					continue;

				#region Interactions
				ObjectView a1 = a;
				ObjectView b1 = score;
				// Scripted interactions the target offers for this actor, filtered by the moving
				// state; the loop near the end runs them.
				var interactionsLua = b1.Object.InteractsWithWhileMoving(a1.Object, moving);
				var forceIt = false;
				// While flying with no scripted interactions, the target is skipped entirely
				// unless the actor has a luaVars bag, the target has a sync string, or the actor
				// is of type hug.
				if (moving && interactionsLua.Count == 0)
				{
					forceIt = true;
					if (a1.Object.ObjectValue("luaVars") is PropertyBag) forceIt = false;
					else if (b1.Object.StringValue("sync") != null) forceIt = false;
					else if (a1.Object.IsType("hug")) forceIt = false;
				}
				#endregion

				var scoreBounds = score.GetFrameRect();
				if (!forceIt)
				{
					if (score.FindSuperview() != r)
						scoreBounds = score.FindSuperview().ConvertRectBetweenViews(score.GetFrameRect(), r);
					
					// Interaction needs overlapping frames and a target that is not Open.
					if (CGRect.IntersectsRect(scoreBounds, bounds) && !score.Object.Open)
					{
						#region Do interactions
						// Targets lying down, except ragdolls, take no interaction at all.
						if (score.Object.Position_state.IsEqualToString("lying") && !score.Object.PersonType.IsEqualToString("ragdoll"))
						{
						}
						else
						{
							// Skips a target that is the actor's direct parent.
							if (a.FindSuperview() != score && !a.Object.Hidden)
							{
								#region Wear check
								// Holds the actor's own luaVars bag; its presence gates the wear
								// check and later blocks holding while an interaction is active.
								PropertyBag scoreLua = a.Object.ObjectValue("luaVars") as PropertyBag;

								if (scoreLua != null)
								{
									if (score.Object.IsType("model"))
									{
										if (score.IntersectsWith(a))
										{
											// clothee is either a single FetcherObject or an
											// ObjectList of them; the target matches when its
											// PersonType equals the string form of any entry.
											var clothee = scoreLua.ValueFor("clothee");
											bool myClothee = false;

											if (clothee is FetcherObject)
												myClothee = score.Object.PersonType.IsEqualToString(clothee.ToString());
											else if (clothee is ObjectList)
											{
												foreach (FetcherObject cl in clothee as ObjectList)
												{
													if (score.Object.PersonType.IsEqualToString(cl.ToString()))
														myClothee = true;
												}
											}

											// An actor flagged wearCharger cannot be worn by a
											// target flagged noCharge.
											if (myClothee && (a.Object.Bool("wearCharger")) && score.Object.Bool("noCharge"))
												myClothee = false;
											
											if (myClothee)
											{
												// Squared distance from the actor's position, in the
												// target's space, to the centre of the target's
												// content. Example: content 100 by 200 has centre
												// (50, 100); an actor at (80, 140) gives 30² + 40² =
												// 2500, which is not below 2500, so no wear.
												var dist = a.FindSuperview().ConvertPointBetweenViews(a.GetPositionValue(), score);
												var squaredA = Math.Pow((score.GetContentRect().size.Width / 2 - dist.X), 2) + Math.Pow((score.GetContentRect().size.Height / 2 - dist.Y), 2);
												if (squaredA < 50 * 50)
												{
													// A drop wears the item; while flying, TryOn runs
													// only when the target changes, but the tryOn
													// interaction is recorded on every call.
													if (!moving)
													{
														score.Wear(a);
														return true;
													}
													else if (a.Object.Moving)
													{
														if (a.InteractingWith != score)
															score.TryOn(a);

														a.InteractingWithInteraction(score, ProfileRecord.ParseProfile("tryOn"));
														return true; // Handled, done with interaction
													}
												}
											}
										}

									}
								}
								#endregion

								#region Holdable and Sitting
								var otherObject = score.Object;

								// Hug actors that are not held look for a free spot on an unheld,
								// idle, non-ragdoll model that has a holdRight rect and overlaps
								// them.
								if (a.Object.IsType("hug"))
									if (!a.Object.IsHeld)
										if (otherObject.IsType("model"))
											if (!otherObject.IsType("held"))
												if (otherObject.GetRectFor("holdRight")!=null)
													if (!otherObject.Bool("busy"))
														if (score.IntersectsWith(a))
															if (!otherObject.PersonType.IsEqualToString("ragdoll"))
															{
																ObjectView a2 = a;

																// The actor's frame in the target's coordinates,
																// used for every spot test below.
																CGRect inView = a2.FindSuperview().ConvertRectBetweenViews(a2.GetFrameRect(), score);
																var intPos = otherObject.PersonType;
																// Maps the spotName of each object already sitting
																// on the target, giving the spot tests below a
																// lookup by spot name.
																PropertyBag inDic = new PropertyBag();
																if (otherObject.GetObjectsOn("sit") is ObjectList)
																	foreach (DHObject vars in otherObject.GetObjectsOn("sit") as ObjectList)
																		inDic[vars.StringValue("spotName")] = new BoolFlag(true);

																// Spots are tried in order: standFront against
																// holdRight shifted by (25, -25), standBack against
																// holdLeft shifted by (-25, -25), then the encoded
																// part's rect unshifted.
																if (otherObject.GetRectFor("holdRight") != null
																	&& CGRect.IntersectsRect(CGRect.Offset(otherObject.GetRectFor("holdRight").GetRect(),25,-25), inView)
																	&& inDic["standFront"] is Bread)
																{
																	// The pose is set even while flying as a preview;
																	// only a drop stores spotName and calls Hold with
																	// "sit".
																	a2.Object.Position_state = intPos + "StandFront";
																	if (!moving)
																	{
																		a2.Object.StringValue("spotName", "standFront");
																		score.Hold(a2, "sit");
																		return true;
																	}
																}
																else if (otherObject.GetRectFor("holdLeft") != null
																	&& CGRect.IntersectsRect(CGRect.Offset(otherObject.GetRectFor("holdLeft").GetRect(), -25 ,- 25), inView)
																	&& inDic["standBack"] is Bread)
																{
																	a2.Object.Position_state = intPos + "StandBack";
																	if (!moving)
																	{
																		a2.Object.StringValue("spotName", "standBack");
																		score.Hold(a2, "sit");
																		return true;
																	}
																}
																else if (otherObject.GetRectFor(Localization.ResourceStrings.DecryptResourceString(13804))!=null
																	&& CGRect.IntersectsRect(otherObject.GetRectFor(Localization.ResourceStrings.DecryptResourceString(13804)).GetRect(), inView)
																	&& inDic["hat"] is Bread)
																{
																	a2.Object.Position_state = "SittingForward";

																	if (!moving)
																	{
																		a2.Object.StringValue("spotName", "hat");
																		score.Hold(a2, "sit");
																		return true;
																	}
																}
																else if (moving)
																	a2.Object.Position_state = "standingForward";
																else
																{
																	a2.Object.Position_state = "";
																	a2.Object.StringValue("spotName", "");
																}

																// Redraws so the pose change shows even when nothing
																// was committed.
																a2.UpdateImage();
															}
								#endregion

								#region Holding
								if (score.Object.IsType("model") || score.Object.IsType("sittingRotated"))
								{
									// A held target cannot take more, nor can an actor with
									// luaVars that is already interacting.
									if ((otherObject.IsType("held")) || (scoreLua != null && InteractingWith != null)) ; // cannot hold
									else
									{
										if (!moving)
											if (a.Object.Hat || a.Object.IsType("sittingRotated"))
											{
												var rect = otherObject.GetRectFor(Localization.ResourceStrings.DecryptResourceString(13804))?.GetRect();

												if (rect != null)
												{
													// Moves the slot rect 20 units up the Y axis,
													// keeping its size, before testing overlap.
													rect = CGRect.Make(rect.origin.X, rect.origin.Y + 20, CGRect.GetWidth(rect), CGRect.GetHeight(rect));
													CGRect iDistance = a.FindSuperview().ConvertRectBetweenViews(a.GetFrameRect(), score);
													if (CGRect.IntersectsRect(rect, iDistance))
														if (score.RoomView.IsFrontmostAmong(score, score.ConvertRectBetweenViews(rect, score.RoomView), a))
														{
															if (otherObject.HasPart(Localization.ResourceStrings.DecryptResourceString(13804)) && a.Object.Hat)
															{
																score.Hold(a, Localization.ResourceStrings.DecryptResourceString(13804));
																InteractingWith = null;
																return true;
															}
															else if (otherObject.HasPart("sittingRotated"))
															{
																if (a.Object.IsType("sittingRotated"))
																{
																	score.Hold(a, "sittingRotated");
																	InteractingWith = null;
																	return true;
																}
															}
														}
												}
											}

										// Runs even when the block above did not hold the actor,
										// this time against the sittingRotated rect without the
										// 20-unit shift.
										if (!moving && a.Object.IsType("sittingRotated"))
										{
											var rect = otherObject.GetRectFor("sittingRotated")?.GetRect();
											var iDistance = a.FindSuperview().ConvertRectBetweenViews(a.GetFrameRect(), score);
											if (otherObject.HasPart("sittingRotated")) 
												if (CGRect.IntersectsRect(rect, iDistance) && score.RoomView.IsFrontmostAmong(score, score.ConvertRectBetweenViews(rect, score.RoomView), a))
												{
													score.Hold(a, "sittingRotated");
													InteractingWith = null;
													return true;
												}
										}

										// Glasses attach only on a drop.
										if (moving) ; // Not if flying
										else if (a.Object.Glasses)
										{
											var rect = otherObject.GetRectFor("glasses")?.GetRect();
											var iDistance = a.FindSuperview().ConvertRectBetweenViews(a.GetFrameRect(), score);
											if (otherObject.HasPart("glasses"))
												if (CGRect.IntersectsRect(rect, iDistance) && score.RoomView.IsFrontmostAmong(score, score.ConvertRectBetweenViews(rect, score.RoomView), a))
												{
													score.Hold(a, "glasses");
													InteractingWith = null;
													return true;
												}
										}

										// Holdable actors try the right hand before the left; each
										// needs the part to exist and its rect to overlap the
										// actor.
										if (!moving && a.Object.Holdable)
										{
											var rect = otherObject.GetRectFor("holdRight")?.GetRect();
											var iDistance = a.FindSuperview().ConvertRectBetweenViews(a.GetFrameRect(), score);
											if (otherObject.HasPart("holdRight"))
												if (CGRect.IntersectsRect(rect, iDistance) && score.RoomView.IsFrontmostAmong(score, score.ConvertRectBetweenViews(rect, score.RoomView), a))
												{
													score.Hold(a, "holdRight");
													InteractingWith = null;
													return true;
												}

											rect = otherObject.GetRectFor("holdLeft")?.GetRect();
											iDistance = a.FindSuperview().ConvertRectBetweenViews(a.GetFrameRect(), score);
											if (otherObject.HasPart("holdLeft"))
											{
												if (CGRect.IntersectsRect(rect, iDistance) && score.RoomView.IsFrontmostAmong(score, score.ConvertRectBetweenViews(rect, score.RoomView), a))
												{
													score.Hold(a, "holdLeft");
													InteractingWith = null;
													return true;
												}
											}
										}
									}
								}
								#endregion

								if (score.IntersectsWith(a))
								{
									// Clean tray
									if (a.Object.NumberValue("magnitude") != 0 && score.Object.StringValue("sync")!=null && !a.Object.IsHeld)
									{
										var isTray = true;
										// When okThings is not a Bread value it is read as a bag
										// keyed by PersonType; a model actor can still qualify
										// through the model flag if something occupies its sync
										// slot. Otherwise any non-model actor qualifies.
										var okThings = score.Object.ObjectValue("okThings");
										if (!(okThings is Bread))
										{
											isTray = ((PropertyBag)okThings).ValueFor(a.Object.PersonType).BoolValue();
											if (!isTray && a.Object.IsType("model") && ((PropertyBag)okThings)["model"].BoolValue())
											{
												isTray = a.Object.GetObjectOn("sync") != null;
											}
										}
										else if (a.Object.IsType("model"))
											isTray = false;
										
										if (isTray)
										{
											// Compares the target's xInMe/yInMe point with the
											// actor's anchor (half width plus touchOffsetX, half
											// height plus magnitude) converted into the target's
											// space.
											var position = new CCPoint((float)score.Object.NumberValue("xInMe"), (float)score.Object.NumberValue("yInMe"));
											var objC = new CCPoint((float)(a.Object.Width / 2 + a.Object.NumberValue("touchOffsetX")), (float)(a.Object.Height / 2 + a.Object.NumberValue("magnitude")));
											var newPosition = a.ConvertPointBetweenViews(objC, score);
											var mag = Math.Pow((position.X - newPosition.X), 2) + Math.Pow((position.Y - newPosition.Y), 2);
											var myPosition = a.Object.Position_state.Copy();

											// The int cast truncates, so a missing or fractional
											// fitRadius below 1 becomes 0 and falls back to 35.
											// Example: 35 gives 1225, and an offset of (20, 25)
											// gives 400 + 625 = 1025, which fits.
											var trayClear = (int)score.Object.NumberValue("fitRadius");
											if (trayClear == 0)
												trayClear = 35;

											if (mag < trayClear * trayClear)
											{
												// The pose names the tray's sync value; a drop sits
												// on the tray, flying only raises the actor's layer
												// to 400000.
												a.Object.Position_state = "busy " + score.Object.StringValue("sync");
												if (!moving)
													a.Sit(score);
												else
													a.attachment.SetLayer(400000);

												a.InteractingWithInteraction(score, ProfileRecord.ParseProfile("sitting"));

												// Redraws only when the pose differs from the copy
												// taken before the change.
												if (!a.Object.Position_state.IsEqualToString(myPosition))
													a.UpdateImage();
												return true;
											}
										}
									}

									if (interactionsLua.Count > 0)
									{
										foreach (ProfileRecord inLua in interactionsLua)
										{
											// Records already loaded are passed over.
											if (!inLua.GetIsLoaded())
											{
												// An enabled record reverses the roles of the two
												// views for this record only; the swap is undone at
												// the bottom of the loop so the next record starts
												// in the original order.
												if (inLua.GetIsEnabled())
												{
													ObjectView swapFix = a1;
													a1 = b1;
													b1 = swapFix;
												}
												// Sync values of each side's model holder are
												// captured before the interaction runs, so holders
												// whose value changes can be queued afterwards.
												var holderOfType = b1.Object.GetHolderOfType ("model");
												var futureHolderOfScore = a1.Object.GetHolderOfType ("model");

												var syncVal = holderOfType == null ? 0 : holderOfType.ObjectSyncVal;
												var syncValOfStick = (futureHolderOfScore == null) ? 0 : futureHolderOfScore.ObjectSyncVal;
												var continueWith = true;
												// Trial pose: b1 temporarily takes the record's
												// position state, is redrawn and tested for overlap,
												// then restored; no overlap cancels the record.
												if (inLua.GetPositionState() != null)
												{
													var before = b1.Object.Position_state.Copy();
													b1.Object.Position_state = inLua.GetPositionState();
													b1.UpdateImage();
													var thru = CGRect.Make(b1.GetPositionValue().X - b1.Object.Width / 2, b1.GetPositionValue().Y - b1.Object.Height / 2, b1.Object.Width, b1.Object.Height);
													scoreBounds = b1.FindSuperview().ConvertRectBetweenViews(thru, r);
													if (!b1.IntersectsWith(a1))
														continueWith = false;

													b1.Object.Position_state = before;
													b1.UpdateImage();
												}
												// Same trial as above, using the record's category
												// as the pose.
												if (inLua.GetCategory() != null)
												{
													var before = b1.Object.Position_state.Copy();
													b1.Object.Position_state = inLua.GetCategory();
													b1.UpdateImage();
													var thru = CGRect.Make(b1.GetPositionValue().X - b1.Object.Width / 2, b1.GetPositionValue().Y - b1.Object.Height / 2, b1.Object.Width, b1.Object.Height);
													scoreBounds = b1.FindSuperview().ConvertRectBetweenViews(thru, r);
													if (!b1.IntersectsWith(a1))
														continueWith = false;

													b1.Object.Position_state = before;
													b1.UpdateImage();
												}

												if (continueWith)
												{
													Func<ObjectView, ObjectView, bool> mName = null;
													// The identifier with its first letter upper-cased
													// names a public method on Interactions taking two
													// ObjectViews; a failed lookup caches null so
													// reflection is not repeated.
													if (inLua.GetIdentifier() != null)
													{
														if (!Interactions.DelegateCache.TryGetValue(inLua.GetIdentifier(), out mName))
														{
															System.Reflection.MethodInfo method = typeof(Interactions).GetMethod(inLua.GetIdentifier().Substring(0, 1).ToUpper() + inLua.GetIdentifier().Substring(1), new[] { typeof(ObjectView), typeof(ObjectView) });
															if (method != null)
																mName = (Func<ObjectView, ObjectView, bool>)Delegate.CreateDelegate(typeof(Func<ObjectView, ObjectView, bool>), method);

															Interactions.DelegateCache[inLua.GetIdentifier()] = mName;
														}
													}

													// The method receives the views as (b1, a1), and
													// only a true result counts as performed.
													if (mName != null && mName(b1, a1))
													{
														// The target-side holder is queued when absent or
														// when its sync value changed.
														if (holderOfType == null || holderOfType.ObjectSyncVal != syncVal)
														{
															RoomLayer.Instance.QueueObject(holderOfType);
														}

														// The other holder is queued only when it is a
														// different object whose sync value changed.
														if (holderOfType != futureHolderOfScore)
															if (futureHolderOfScore?.ObjectSyncVal != syncValOfStick)
															{
																RoomLayer.Instance.QueueObject(futureHolderOfScore);
															}

														// A drop stops b1's motion.
														if (!moving)
															b1.Object.StopMoving();

														// While flying, the interaction is recorded against
														// whichever view is not this one, and the frame lock
														// is set.
														if (moving)
														{
															interactPerformed = true;
															InteractingWithFrameLock = true;

															if (b1 == a)
																a.InteractingWithInteraction(a1, inLua);
															else
																a.InteractingWithInteraction(b1, inLua);
														}
														else
															InteractingWith = null;
														return true;
													}
												}

												if (inLua.GetIsEnabled())
												{
													ObjectView swapFix = a1;
													a1 = b1;
													b1 = swapFix;
												}
											}
										}
									}
								}
							}
						}
						#endregion
					}
				}
			}

			// Reached when no target produced an interaction, so any preview from an earlier call
			// is cleared.
			if (!interactPerformed)
				InteractingWith = null; // Remove interaction

			return interactPerformed;
		}
	}
}
