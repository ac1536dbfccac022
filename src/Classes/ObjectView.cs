/*
 * Rebuilds the node tree that draws one game object whenever DrawRect runs. Each call records the
 * model's sync value and drops the previous content node. It then builds new content, either as
 * one rotated sprite or, for one object type, by baking the base image and each worn garment into
 * a render texture. Optional frame sequences, a master frame, a fixed side frame and an overlay
 * sprite are added after that. Only the first draw also creates child ObjectViews for held
 * objects, starts animators and adds ghost views; later draws reapply opacity and return early.
 */
using System;
using System.Reflection;

using CocosSharp;
using GameData;
using Collections2;
using Dictionaries;
using Frames;
using GameItems;
using GameObjects;
using GeometryModels;
using Items;
using Localization;
using Nodes;
using Randomness;
using Sprites;
using Timestamps;

namespace BriroVia
{
	internal partial class ObjectView : UiView
	{
		public override void DrawRect (CGRect rect)
		{
			// The cache's current scene is stamped with the current time before any resource is
			// loaded below.
			ResourceCache.GetInstance ().SetCurrentScene (new TimeStamp (DateTime.Now));

			// Records the model's sync value as of this draw.
			ObjectSyncVal = Object.ObjectSyncVal;

			// The old content node is removed first so that repeated draws do not stack sprites.
			if (GetContentNode () != null) {
				GetContentNode ().RemoveFromParent (true);
			}

			// For objects with this image below y 710, the view is clamped to 710 and given a
			// fixed Z and layer; for example, a center of (50, 800) becomes (50, 710).
			if (ResourceCache.GetIsInitialized () && Object.Center.Y > 710f && ExtensionMethods.MyExtensions.IsEqualToString (Object.ImageFile, ResourceStrings.DecryptResourceString (9744))) {
				Object.Center = new CCPoint (Object.Center.X, 710f);
				SetPosition (Object.Center);
				Object.Z = 706f;
				Pivot.SetLayer (141200);
			}

			// This starts from ForFetcher but is cleared when the holder is of the tested type; it
			// chooses garment images and the slot rects used for children.
			bool fetcherLayout = ForFetcher;
			if (Object.IsHeld && Object.held_by.IsType (ResourceStrings.DecryptResourceString (10768))) {
				fetcherLayout = false;
			}

			SpriteCache image = null;
			if (Object.ImageFile != null) {
				image = ResourceCache.LoadResource (CurrentImage);

				// Objects not of this type get a single flipped sprite, with ZOrder -1 placing it
				// behind the overlay and children.
				if (!Object.IsType (ResourceStrings.DecryptResourceString (5042))) {
					SetContentNode (new RotatedSprite (CurrentImage, default (CCRect?)));
					GetContentNode ().FlipY = true;
					AddChildNode (GetContentNode ());
					GetContentNode ().AnchorPoint = new CCPoint (0.5f, 0.5f);
					if (Object.BoolValue (ResourceStrings.DecryptResourceString (41612))) {
						Pivot.SetPinned (true);
					}
					GetContentNode ().ZOrder = -1;
				} else {
					// The worn items are merged with TryWearing entries, except in fetcher layout.
					PropertyBag wearing = ExtensionMethods.MyExtensions.Copy (Object.Wearing);
					if (!fetcherLayout) {
						ExtensionMethods.MyExtensions.AddEntriesFromDictionary (wearing, TryWearing);
					}

					var clothes = new System.Collections.Generic.List<CCSprite> ();
					if (wearing != null) {
						foreach (string slot in wearing.Keys) {
							DHObject garment = (object)wearing.GetValue (slot) as DHObject;
							if (garment == null) {
								continue;
							}

							PropertyBag garmentImages = (object)garment.ObjectValue (ResourceStrings.DecryptResourceString (28156)) as PropertyBag;
							PropertyBag stateImages = (object)garmentImages.GetValue (ResourceStrings.DecryptResourceString (29480)) as PropertyBag;
							string imageName = stateImages.GetValue (Object.Position_state).ToString ();

							// A garment is skipped, and Clothing cleared, only when no state image
							// exists, the position state equals the tested string, and fetcher
							// layout is off.
							bool showGarment = imageName != null || !ExtensionMethods.MyExtensions.IsEqualToString (Object.Position_state, ResourceStrings.DecryptResourceString (29582));
							if (!(showGarment | fetcherLayout)) {
								Clothing = null;
								continue;
							}

							// The default image key is used when the state has no image or in
							// fetcher layout, and the placeholder in the name is then replaced by
							// PersonType.
							if (imageName == null | fetcherLayout) {
								imageName = stateImages.GetValue (ResourceStrings.DecryptResourceString (23882)).ToString ();
							}
							imageName = imageName.Replace (ResourceStrings.DecryptResourceString (41590), Object.PersonType);

							SpriteCache garmentImage = ResourceCache.LoadResource (imageName);
							Clothing = garmentImage.GetSprite ();
							clothes.Add (Clothing);
							// Garments are centered with the same offset as the base sprite below,
							// so they line up inside the render texture.
							Clothing.Position = new CCPoint (ResourceCache.GetDefaultRotation () + Clothing.ContentSize.Width / 2f, ResourceCache.GetDefaultRotation () + Clothing.ContentSize.Height / 2f);

							if (!Object.Bool (ResourceStrings.DecryptResourceString (33590))) {
								continue;
							}

							// Garments are scaled to 85% for this person type and to 90%
							// otherwise, so a width of 100 becomes 85 or 90; Y is recomputed so
							// the bottom edge stays at the offset.
							if (ExtensionMethods.MyExtensions.IsEqualToString (Object.PersonType, ResourceStrings.DecryptResourceString (25126))) {
								Clothing.ContentSize = new CCSize (Clothing.ContentSize.Width * 0.85f, Clothing.ContentSize.Height * 0.85f);
							} else {
								Clothing.ContentSize = new CCSize (Clothing.ContentSize.Width * 0.9f, Clothing.ContentSize.Height * 0.9f);
							}
							Clothing.Position = new CCPoint (Clothing.Position.X, ResourceCache.GetDefaultRotation () + Clothing.ContentSize.Height / 2f);
						}
					}

					CCSprite p = SpriteCache.CreateSprite (CurrentImage);
					// A zero-width base image skips baking and only logs.
					if (p.ContentSize.Width > 0f) {
						var render = new CCRenderTexture (new CCSize (p.ContentSize.Width, p.ContentSize.Height), new CCSize (p.ContentSize.Width, p.ContentSize.Height), CCSurfaceFormat.Color, CCDepthFormat.None, CCRenderTargetUsage.DiscardContents);
						// The texture is cleared to transparent, then the base and each garment
						// are visited in list order, so later garments draw over earlier ones.
						render.BeginWithClear (0, 0, 0, 0, 1f, 0);
						p.Position = new CCPoint (ResourceCache.GetDefaultRotation () + p.ContentSize.Width / 2f, ResourceCache.GetDefaultRotation () + p.ContentSize.Height / 2f);
						p.Visit ();
						foreach (CCSprite garmentSprite in clothes) {
							garmentSprite.Visit ();
						}
						render.End ();
						render.ForceRender ();
						render.Sprite.Texture.IsAntialiased = true;

						// The baked texture replaces the per-garment sprites as the single content
						// node.
						SetContentNode (new RotatedSprite (render.Sprite.Texture, default (CCRect?), false));
						GetContentNode ().AnchorPoint = new CCPoint (0.5f, 0.5f);
						GetContentNode ().FlipY = true;
						AddChildNode (GetContentNode ());
						GetContentNode ().ZOrder = -1;
					} else {
						AppUtilities.InitializeLogging (ResourceStrings.DecryptResourceString (41606));
					}
				}
			}

			// When this value is not Bread, the content node is replaced by frames: a visible
			// frame with the base image, then one hidden frame per list entry, each copying the
			// pinned flag.
			if (!((object)Object.ObjectValue (ResourceStrings.DecryptResourceString (41632)) is Bread)) {
				GetContentNode ().RemoveFromParent (true);
				SetContentNode (null);

				FrameNode frame = new FrameNode ();
				frame.SetContent (image.GetSprite ());
				frame.SetContentBounds (GetContentRect ());
				Pivot.AddFrame (frame);
				if (Object.BoolValue (ResourceStrings.DecryptResourceString (41612))) {
					frame.SetPinned (true);
				}

				foreach (ValueFactory entry in (ObjectList)(object)Object.ObjectValue (ResourceStrings.DecryptResourceString (41632))) {
					SpriteCache entryImage = ResourceCache.LoadResource (entry.ToString ());
					FrameNode entryFrame = new FrameNode ();
					entryFrame.SetContent (entryImage.GetSprite ());
					entryFrame.SetContentBounds (GetContentRect ());
					if (Object.BoolValue (ResourceStrings.DecryptResourceString (41612))) {
						entryFrame.SetPinned (true);
					}
					entryFrame.SetHidden (true);
					Pivot.AddFrame (entryFrame);
				}
			}

			string masterImageName = Object.StringValue (ResourceStrings.DecryptResourceString (13804));
			if (masterImageName != null) {
				FrameNode masterFrame = new FrameNode ();
				SpriteCache masterImage = ResourceCache.LoadResource (masterImageName);
				masterFrame.SetBoundingBox (CGRect.Make (0f, 0f, masterImage.GetSize ().Width, masterImage.GetSize ().Height));
				// The master frame is installed only when its image has a positive width.
				if (masterImage != null && masterImage.GetSize ().Width > 0f) {
					masterFrame.SetContent (masterImage.GetSprite ());
					Pivot.SetMasterFrame (masterFrame);
				}
			}

			// A fixed side frame is set only when the string exists and the first number is
			// nonzero; the two numbers give its X and Y.
			if (Object.StringValue (ResourceStrings.DecryptResourceString (11062)) != null && Object.NumberValue (ResourceStrings.DecryptResourceString (11192)) != 0d) {
				SetFixedSideFrame (new CCPoint ((float)Object.NumberValue (ResourceStrings.DecryptResourceString (11192)), (float)Object.NumberValue (ResourceStrings.DecryptResourceString (11214))));
			}

			// Any earlier overlay is removed before a new one is added at ZOrder 200000, above all
			// other content.
			if (CurrentOverlayImage != null) {
				if (Overlaysprite != null) {
					Overlaysprite.RemoveFromParent (true);
				}
				Overlaysprite = SpriteCache.CreateSprite (CurrentOverlayImage);
				Overlaysprite.FlipY = true;
				AddChildNode (Overlaysprite);
				Overlaysprite.ZOrder = 200000;
			}

			// Draws after the first stop here, so children, animators and ghost views are built
			// only once.
			if (Drawn_once) {
				SetOpacityValue (GetOpacityValue ());
				return;
			}

			Object.StringValue (ResourceStrings.DecryptResourceString (12830));

			// This is true if this view or any directly enclosing ObjectView is for a fetcher; the
			// walk stops at the first ancestor that is not an ObjectView.
			bool fetching = ForFetcher;
			if (!fetching) {
				UiView ancestor = FindSuperview ();
				while (ancestor is ObjectView) {
					if (((ObjectView)ancestor).ForFetcher) {
						fetching = true;
					}
					ancestor = ancestor.FindSuperview ();
				}
			}

			if (Object.Holding != null) {
				foreach (string Pos in Object.Holding.Keys) {
					object objectsOn = Object.GetObjectsOn (Pos);
					if (objectsOn == null) {
						continue;
					}

					// For each held slot, GetObjectsOn yields either a single DHObject or an
					// ObjectList.
					if (objectsOn is DHObject) {
						DHObject fholding = (DHObject)objectsOn;
						// In fetching mode, objects with this flag are not drawn.
						if (fetching && fholding.BoolValue (ResourceStrings.DecryptResourceString (10804))) {
							continue;
						}

						// A single held object inherits the computed fetching flag, while list
						// entries below get this view's ForFetcher.
						var dispView = new ObjectView (fholding, fetching, GetNameSuffix ());
						AddSubview (dispView);
						dispView.Pivot.SetLayer (0);

						RectObject fetcherRect = Object.GetRectForFetcher (Pos, fetcherLayout);
						CGRect slotRect = fetcherRect != null ? fetcherRect.GetRect () : null;

						if (slotRect != null) {
							// For this slot the child's bottom sits on the slot's bottom edge:
							// with minY 10 and height 40, Y is 30. Other slots are centered, minus
							// a per-object offset, except the last slot, which keeps the child's
							// own center.
							if (ExtensionMethods.MyExtensions.IsEqualToString (Pos, ResourceStrings.DecryptResourceString (40328))) {
								dispView.SetPosition (new CCPoint (CGRect.GetMidX (slotRect), CGRect.GetMinY (slotRect) + dispView.Object.Height / 2f));
							} else if (!ExtensionMethods.MyExtensions.IsEqualToString (Pos, ResourceStrings.DecryptResourceString (10792))) {
								dispView.SetPosition (new CCPoint (CGRect.GetMidX (slotRect), CGRect.GetMidY (slotRect) - (float)dispView.Object.NumberValue (ResourceStrings.DecryptResourceString (41564))));
							} else {
								dispView.SetPosition (dispView.Object.Center);
							}

							if (ExtensionMethods.MyExtensions.IsEqualToString (Pos, ResourceStrings.DecryptResourceString (10792))) {
								dispView.ResetTransform ();
								// The radian number is converted to degrees, so pi gives 180; the
								// layer is 100 for the named object and 1 otherwise.
								dispView.SetRotation ((float)(Object.NumberValue (ResourceStrings.DecryptResourceString (11040)) * 180d / Math.PI));
								if (ExtensionMethods.MyExtensions.IsEqualToString (dispView.Object.Name, ResourceStrings.DecryptResourceString (16088))) {
									dispView.Pivot.SetLayer (100);
								} else {
									dispView.Pivot.SetLayer (1);
								}
							}
						}

						if (fholding.Moving) {
							dispView.SetVisible (true);
						}
						// The child is drawn right after placement, and its own first draw builds
						// its held objects in turn.
						dispView.DrawRect (new CGRect (0f, 0f, 0f, 0f));
						dispView.AnimationsDisabled = AnimationsDisabled;
					} else {
						foreach (object entry in (ObjectList)objectsOn) {
							DHObject child = (DHObject)entry;
							if (fetching && child.BoolValue (ResourceStrings.DecryptResourceString (10804))) {
								continue;
							}

							var childView = new ObjectView (child, ForFetcher, GetNameSuffix ());
							AddSubview (childView);
							childView.DrawRect (new CGRect (0f, 0f, 0f, 0f));
							childView.Pivot.SetLayer (0);

							// A NaN center is reset to the origin and logged with the child's name
							// before the child is positioned.
							if (float.IsNaN (childView.Object.Center.X)) {
								childView.Object.Center = new CCPoint (0f, 0f);
								AppUtilities.InitializeLogging (ResourceStrings.DecryptResourceString (41648) + child.Name);
							}

							childView.SetPosition (childView.Object.Center);
							childView.AnimationsDisabled = AnimationsDisabled;
						}

						try {
							// The slot name with its first letter uppercased (for example "left"
							// becomes "Left") is looked up as a static Holders method taking this
							// view; any exception is ignored.
							MethodInfo methodInfo = typeof (Holders).GetMethod (Pos.Substring (0, 1).ToUpper () + Pos.Substring (1));
							if (methodInfo != null) {
								methodInfo.Invoke (null, new object[] { this });
							}
						} catch {
						}
					}
				}
			}

			// Animators start only for views outside any fetcher with animations enabled.
			if (!ForFetcher && !fetching && !AnimationsDisabled) {
				initialiseAnimators ();
			}

			SetOpacityValue (GetOpacityValue ());

			// Ghost views for held items are skipped for fetcher views and moving objects.
			if (!ForFetcher && !fetching && !Object.Moving) {
				CreateHoldingGhostViews ();
			}

			// Marks the first draw as done, so later calls return at the early exit above.
			Drawn_once = true;
		}
	}
}
