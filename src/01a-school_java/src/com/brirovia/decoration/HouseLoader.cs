/*
 * Nested helper classes of GameLayer, each holding references to views or the controller and
 * exposing one or two methods that adjust UI or load state. CaptureContext shows or hides the four
 * navigation buttons from neighbouring tiles of Handle and the Backdrop2 position, and
 * ItemAnimator leaves only the selected subview of leftPanel visible. HouseLoader counts start
 * attempts in a stored setting, tries a restore, then either rebuilds rooms from an asset or
 * removes objects and begins a load, and finally schedules a refresh. DropContext scales a dragged
 * object up and lifts it above the touch point, and the remaining small classes apply door
 * transforms, rotation, scale or fades.
 */
using System;
using Dictionaries;
using Input.Touch;
using Localization;
using Nodes;
using BriroVia;
using Randomness;
using Scheduling;
using GameData;
using SlotViews;

namespace App.DragInteraction
{
	internal partial class GameLayer
	{
		private sealed partial class CaptureContext
		{
			internal void PlayMoveSequence()
			{
				// The bottom button is shown only if a tile exists at offset (0, 1) from Handle
				// and Handle is not looping; the right button uses offset (0, -1) and the sleeping
				// state.
				if (ResourceCache.GetShared().GetTileAt(Handle, 0, 1) != null && !Handle.GetLooping())
				{
					Owner.BottomButton.SetOpacityValue(1f);
				}
				else
				{
					Owner.BottomButton.SetOpacityValue(0f);
				}
				if (ResourceCache.GetShared().GetTileAt(Handle, 0, -1) != null && !Handle.GetSleeping())
				{
					Owner.RightButton.SetOpacityValue(1f);
				}
				else
				{
					Owner.RightButton.SetOpacityValue(0f);
				}
				// Interaction follows the opacity just chosen, so a hidden button cannot be
				// tapped.
				Owner.BottomButton.WriteUserInteractionEnabled(Owner.BottomButton.GetOpacityValue() != 0f);
				Owner.RightButton.WriteUserInteractionEnabled(Owner.RightButton.GetOpacityValue() != 0f);
				// The horizontal offset grows with Backdrop2's size: with a count of 4 the tile
				// checked is at offset 3. The button also stays active while the current index is
				// below the count.
				if (ResourceCache.GetShared().GetTileAt(Handle, 1 + Owner.Backdrop2.GetCount() / 2, 0) != null || Owner.Backdrop2.GetCurrentIndex() < Owner.Backdrop2.GetCount())
				{
					Owner.CenterButton.SetOpacityValue(1f);
					Owner.CenterButton.WriteUserInteractionEnabled(true);
				}
				else
				{
					Owner.CenterButton.SetOpacityValue(0f);
					Owner.CenterButton.WriteUserInteractionEnabled(false);
				}
				// Mirrors the center button: a tile at offset -1, or any Backdrop2 index above 0,
				// keeps the left button active.
				if (ResourceCache.GetShared().GetTileAt(Handle, -1, 0) != null || Owner.Backdrop2.GetCurrentIndex() > 0)
				{
					Owner.LeftButton.SetOpacityValue(1f);
					Owner.LeftButton.WriteUserInteractionEnabled(true);
				}
				else
				{
					Owner.LeftButton.SetOpacityValue(0f);
					Owner.LeftButton.WriteUserInteractionEnabled(false);
				}
				if (Handle.GetFrozen())
				{
					Owner.leftPanel.SetOpacityValue(0f);
				}
				else
				{
					Owner.leftPanel.SetOpacityValue(1f);
				}
			}

			/// <summary>
			/// The flag argument is ignored; the method only ends the transition state.
			/// </summary>
			internal void ClearBusy(bool f)
			{
				Owner.IsTransitioning = false;
			}
		}

		private sealed class ItemAnimator
		{
			public GameLayer Owner;

			public SequenceState Selected;

			internal void AnimateItems()
			{
				foreach (UiView r in Owner.leftPanel.GetSubviewList())
				{
					// Only the subview that is reference-equal to Selected stays visible and
					// tappable, but every subview is moved to the origin and given an x scale of
					// 1.
					if (ReferenceEquals(r, Selected))
					{
						r.SetOpacityValue(1f);
						r.SetUserInteractionEnabled(true);
					}
					else
					{
						r.SetOpacityValue(0f);
						r.SetUserInteractionEnabled(false);
					}
					r.ApplyPosition(new CocosSharp.CCPoint(0f, 0f));
					r.SetScaleXValue(1f);
				}
			}
		}

		private sealed class HouseLoader
		{
			public bool HasStarted;

			public bool CanRetry;

			public GameLayer Controller;

			public string RoomKey;

			internal void LoadHouseState()
			{
				if (!HasStarted)
				{
					int attempts = AppUtilities.GetIntSetting(ResourceStrings.DecryptResourceString(10258));
					attempts++;
					AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(10258), attempts);
					// The check is for exactly 3, so the bool setting is written once as the
					// counter passes 3, not on later attempts.
					if (attempts == 3)
					{
						AppUtilities.SetBoolSetting(ResourceStrings.DecryptResourceString(9244), true);
					}
					bool b = false;
					try
					{
						b = ResourceCache.RestoreHouseFromDiff();
					}
					catch (Exception e)
					{
						// A thrown restore is logged and handled like a failed one, since b keeps
						// its false value.
						AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(42838) + e);
					}
					// After a failed restore the loader marks itself started and resets
					// preferences at once. After a success HasStarted stays false, so the check
					// below schedules a refresh and returns, with ResetPreferences delayed by 5
					// seconds.
					if (!b)
					{
						HasStarted = true;
						CanRetry = true;
						Controller.ResetPreferences();
					}
					else
					{
						new DelayedInvoker<int>(Controller.ResetPreferences, 5f);
					}
				}
				if (!HasStarted)
				{
					new DelayedInvoker<int>(ResourceCache.GetCurrentHandler().RefreshState, 0.2f);
					return;
				}
				PropertyBag roomData = (PropertyBag)Serializer.Deserialize(AppUtilities.OpenAssetStream(RoomKey));
				AppUtilities.InitializeLogging(ResourceStrings.DecryptResourceString(37248));
				// With CanRetry set, the whole plist is replaced by the rooms in the deserialized
				// asset. Otherwise only the matching objects are removed and BeginLoad(false)
				// runs.
				if (CanRetry)
				{
					ResourceCache.GetShared().ResetPlist();
					ResourceCache.GetShared().LoadRoomsFromDictionary(roomData);
				}
				else
				{
					ResourceCache.GetShared().RemoveRoomObjects(ResourceStrings.DecryptResourceString(5138), roomData);
					Controller.BeginLoad(false);
				}
				// Two counters are zeroed and playback flags are set before the refresh is
				// scheduled 0.2 seconds later.
				AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(6664), 0);
				AppUtilities.SetIntSetting(ResourceStrings.DecryptResourceString(6644), 0);
				ResourceCache.SetIsMuted(true);
				ResourceCache.SetIsRecording(false);
				ResourceCache.SetIsPlaying(false);
				new DelayedInvoker<int>(ResourceCache.GetCurrentHandler().RefreshState, 0.2f);
			}
		}

		private sealed class DropContext
		{
			public GameLayer Controller;

			public TouchTracker Camera;

			public ObjectView View;

			public bool IsMoving;

			public DHObject Data;

			internal void ApplyDoorTransform()
			{
				View.DoCocosDoorTransform();
			}

			internal void UpdateObjectPosition()
			{
				float num;
				// Lift factor: (H + 20) / H, so H = 100 gives 1.2. Otherwise precedence divides
				// only 20 by PanVelocity: H = 100 and velocity 2 give (100 + 10) / 100 = 1.1.
				if (Controller.ShouldAnimate() || IsMoving)
				{
					num = (View.Object.Height + 20f) / View.Object.Height;
				}
				else
				{
					num = (float)((View.Object.Height + 20.0 / Controller.PanVelocity) / View.Object.Height);
				}
				// Short objects are capped: H = 50 would give 1.4, which becomes 1.2.
				if (num > 1.2)
				{
					num = 1.2f;
				}
				if (View.Object.BoolValue(ResourceStrings.DecryptResourceString(8252)))
				{
					num = 1f;
				}
				float num2 = (float)Data.NumberValue(ResourceStrings.DecryptResourceString(8220));
				if (num2 != 0f)
				{
					// A stored scale other than 1 on the matching type replaces the lift with that
					// scale times 1.01; any other nonzero scale multiplies the lift.
					if (num2 != 1.0 && Data.IsType(ResourceStrings.DecryptResourceString(5042)))
					{
						num = num2 * 1.01f;
					}
					else
					{
						num *= num2;
					}
				}
				View.SetRotationValue(0f);
				View.SetScaleXValue(num);
				// Objects under 100 high without the flag are placed above the finger, 45 or 80
				// points by layout, less half their height. The result is then stored in room-view
				// coordinates.
				if (View.Object.Height < 100f && !View.Object.BoolValue(ResourceStrings.DecryptResourceString(8252)))
				{
					CocosSharp.CCPoint cCPoint = View.GetPositionValue();
					CocosSharp.CCPoint point = new CocosSharp.CCPoint(cCPoint.X, Camera.GetLocalTouchPoint(View.FindSuperview()).Y - (ResourceCache.IsCompactLayout() ? 45 : 80) - View.Object.Height / 2f);
					View.ApplyPosition(point);
					View.Object.StoreMovingPosition(View.RoomView.ConvertPointFromView(View.GetPositionValue(), View.FindSuperview()));
				}
			}
		}

		private sealed class DoorTransformer
		{
			public ObjectView View;

			internal void ApplyDoorTransform()
			{
				View.DoCocosDoorTransform();
			}
		}

		private sealed class DoorTransformHelper
		{
			public ObjectView View;

			/// <summary>
			/// Both entry points do the same door transform.
			/// </summary>
			internal void ApplyDoorTransformFirst()
			{
				View.DoCocosDoorTransform();
			}

			internal void ApplyDoorTransformSecond()
			{
				View.DoCocosDoorTransform();
			}
		}

		private sealed class DoorFlagSetter
		{
			public ObjectView View;

			/// <summary>
			/// The argument is ignored; the flag named by the resource string is set to false.
			/// </summary>
			internal void ClearOpenedFlag(bool c)
			{
				View.Object.BoolValue(ResourceStrings.DecryptResourceString(11270), false);
			}
		}

		private sealed class RotationApplier
		{
			public float Angle;

			public CocosSharp.CCPoint Position;

			public DoorFlagSetter Target;

			internal void ApplyRotationAndPosition()
			{
				// Angle is taken as radians and converted to degrees, so π/2 becomes 90.
				Target.View.SetRotationValue((float)(Angle * 180.0 / Math.PI));
				Target.View.ApplyPosition(Position);
			}
		}

		private sealed class DragState
		{
			public ObjectView View;

			public DHObject Data;

			internal void UpdateScaleFromData()
			{
				// The reset comes first so a stored scale starts from identity; a stored value of
				// 0 leaves the reset scale.
				View.ResetTransform();
				float num = (float)Data.NumberValue(ResourceStrings.DecryptResourceString(8220));
				if (num != 0f)
				{
					View.SetScaleXValue(num);
				}
			}
		}

		private sealed class FadeInHelper
		{
			public UiView Sprite;

			internal void FadeIn()
			{
				Sprite.SetOpacityValue(1f);
			}
		}

		private sealed class FadeOutHelper
		{
			public UiView Sprite;

			internal void FadeOut()
			{
				// A null Sprite is skipped here, unlike in FadeIn.
				if (Sprite != null)
				{
					Sprite.SetOpacityValue(0f);
				}
			}
		}
	}
}
