/*
 * Nested helper classes hold the targets of chained object-view animations in public fields. Their
 * methods are handed as delegates to UiView.AnimateInternal, which takes a duration, a second
 * number, an ease type, an action that sets the end state and a completion callback. Completion
 * callbacks often start the next AnimateInternal call, so each sequence is a chain of methods on
 * one or two instances rather than a loop. At the end of a chain the callbacks re-enable
 * interaction, clear object state strings or set object flags to false. The methods read their
 * fields directly, so those fields must be assigned before any method is handed to the animator.
 */
using CocosSharp;
using Localization;
using Nodes;
using PolygonDrawing;
using System;

namespace BriroVia
{
	internal partial class Animations
	{
		/// <summary>
		/// Moves the sprite up one unit, then as a completion callback animates it back down one
		/// unit, and on finish sets a flag on FlagObject to false, sets a string value on the
		/// sprite's object to null and stops Emitter. All three fields must be set.
		/// </summary>
		private sealed class BounceAnimation
		{
			public ObjectView Sprite;
			public DHObject FlagObject;
			public ParticleEmitter Emitter;

			internal void FloatUp()
			{
				UiView.SetRepeatCount(40u);
				Sprite.ApplyPosition(new CCPoint(Sprite.GetPositionValue().X,
					Sprite.GetPositionValue().Y + 1f));
			}

			/// <summary>
			/// The finished argument is ignored, so the downward step starts even when the earlier
			/// animation reports it did not finish.
			/// </summary>
			internal void StartBounce(bool finished)
			{
				UiView.AnimateInternal(0.05, 0.1, AnimationOptions.EaseType.SineOut,
					new Action(SinkDown), new Action<bool>(OnBounceFinished));
			}

			internal void SinkDown()
			{
				Sprite.ApplyPosition(new CCPoint(Sprite.GetPositionValue().X,
					Sprite.GetPositionValue().Y - 1f));
			}

			internal void OnBounceFinished(bool finished2)
			{
				FlagObject.BoolValue(ResourceStrings.DecryptResourceString(12152), false);
				Sprite.Object.StringValue(ResourceStrings.DecryptResourceString(17168), null);
				Emitter.Stop();
			}
		}

		/// <summary>
		/// Because this is a reference type, OffsetTween reads Offset when its action runs, so a
		/// change made through the same holder before then is picked up.
		/// </summary>
		private sealed class OffsetHolder
		{
			public float Offset;
		}

		private sealed class OffsetTween
		{
			public ObjectView Target;
			public OffsetHolder Data;

			internal void ApplyIncrementedOffset()
			{
				// Rotates to the offset plus half a unit, for example Offset 10 gives 10.5.
				// StartOffsetTween uses ApplyOffset instead.
				Target.SetRotationValue(Data.Offset + 0.5f);
			}

			internal void StartOffsetTween(bool f)
			{
				// The completion handler is created on first use and stored in
				// SortKeys.OnFinishedE, so later tweens reuse that same delegate.
				UiView.AnimateInternal(0.2, 0d, AnimationOptions.EaseType.LinearOut,
					new Action(ApplyOffset),
					SortKeys.OnFinishedE ?? (SortKeys.OnFinishedE =
						new Action<bool>(SortKeys.Shared.OnFinishedIHandler)));
			}

			internal void ApplyOffset()
			{
				Target.SetRotationValue(Data.Offset);
			}
		}

		private sealed class ScaleAnimation
		{
			public ObjectView Target;

			internal void ScaleToHalf()
			{
				// Sets the view's opacity to 0.5. Its scale is not changed.
				Target.SetOpacityValue(0.5f);
			}
		}

		private sealed class SlideInAnimation
		{
			public ObjectView Target;

			internal void MoveOffscreen()
			{
				Target.ApplyPosition(new CCPoint(-40f, 700f));
			}

			/// <summary>
			/// State is cleared before UpdateImage so that the refreshed image reflects the empty
			/// state.
			/// </summary>
			internal void OnSlideFinished(bool f)
			{
				Target.Object.State = "";

				Target.UpdateImage();
			}
		}

		/// <summary>
		/// Runs seven 0.5-second QuadOut steps, each completion starting the next. The rotations go
		/// -11.459156, 5.729578, -5.729578, -5.729578 (the angle is held), 5.729578 and -5.729578,
		/// and the last step resets the transform and then sets a flag to false. TiltBack is not
		/// part of this chain.
		/// </summary>
		private sealed class BellState
		{
			public ObjectView Target;

			internal void TiltBack()
			{
				Target.SetRotationValue(17.188734f);
			}

			internal void StartWobble(bool f)
			{
				UiView.AnimateInternal(0.5, 0d, AnimationOptions.EaseType.QuadOut,
					new Action(TiltLeftWide), new Action<bool>(ContinueWobbleRight));
			}

			internal void TiltLeftWide()
			{
				Target.SetRotationValue(-11.459156f);
			}

			internal void ContinueWobbleRight(bool f2)
			{
				UiView.AnimateInternal(0.5, 0d, AnimationOptions.EaseType.QuadOut,
					new Action(TiltRight), new Action<bool>(ContinueWobbleLeft));
			}

			internal void TiltRight()
			{
				Target.SetRotationValue(5.729578f);
			}

			internal void ContinueWobbleLeft(bool f3)
			{
				UiView.AnimateInternal(0.5, 0d, AnimationOptions.EaseType.QuadOut,
					new Action(TiltLeft), new Action<bool>(ContinueTiltLeft));
			}

			internal void TiltLeft()
			{
				Target.SetRotationValue(-5.729578f);
			}

			internal void ContinueTiltLeft(bool f4)
			{
				UiView.AnimateInternal(0.5, 0d, AnimationOptions.EaseType.QuadOut,
					new Action(TiltLeftAgain), new Action<bool>(ContinueTiltRight));
			}

			internal void TiltLeftAgain()
			{
				Target.SetRotationValue(-5.729578f);
			}

			internal void ContinueTiltRight(bool f5)
			{
				UiView.AnimateInternal(0.5, 0d, AnimationOptions.EaseType.QuadOut,
					new Action(TiltRightAgain), new Action<bool>(ContinueTiltLeftAgain));
			}

			internal void TiltRightAgain()
			{
				Target.SetRotationValue(5.729578f);
			}

			internal void ContinueTiltLeftAgain(bool f6)
			{
				UiView.AnimateInternal(0.5, 0d, AnimationOptions.EaseType.QuadOut,
					new Action(TiltLeftFinal), new Action<bool>(ContinueToHide));
			}

			internal void TiltLeftFinal()
			{
				Target.SetRotationValue(-5.729578f);
			}

			internal void ContinueToHide(bool f7)
			{
				UiView.AnimateInternal(0.5, 0d, AnimationOptions.EaseType.QuadOut,
					new Action(FinishWobble), new Action<bool>(SetHiddenFlag));
			}

			internal void FinishWobble()
			{
				Target.ResetTransform();
			}

			internal void SetHiddenFlag(bool f8)
			{
				// Runs only when the reset step completes, so the flag stays unchanged while the
				// wobble is still running.
				Target.Object.BoolValue(ResourceStrings.DecryptResourceString(23200), false);
			}
		}

		private sealed class AtmAnimationState
		{
			public ObjectView Target;
			public DHObject Frame;
			public ScalingLabel Player;

			internal void CenterTarget()
			{
				// The position is read back after it is applied, so Frame.Center matches what the
				// view reports rather than the literal point.
				Target.ApplyPosition(new CCPoint(99f, 88f));
				Frame.Center = Target.GetPositionValue();
			}

			internal void PlayOnFinish(bool f)
			{
				Target.SetUserInteractionEnabled(true);
				// Player may be null, and then only interaction is restored.
				Player?.SetText(ResourceStrings.DecryptResourceString(23588));
			}
		}

		private sealed class CenterAndRevealAnimation
		{
			public ObjectView Target;
			public DHObject Frame;
			public ObjectView RevealTarget;

			/// <summary>
			/// SnapToFrame and SnapTargetToFrame do the same thing. ShowAndReveal also clears the
			/// state of the second view and refreshes its image.
			/// </summary>
			internal void SnapToFrame()
			{
				Target.ApplyPosition(Frame.Center);
			}

			internal void ShowTarget(bool f)
			{
				Target.SetUserInteractionEnabled(true);
			}

			internal void SnapTargetToFrame()
			{
				Target.ApplyPosition(Frame.Center);
			}

			internal void ShowAndReveal(bool f)
			{
				Target.SetUserInteractionEnabled(true);
				RevealTarget.Object.State = "";
				RevealTarget.UpdateImage();
			}
		}

		private sealed class RoomBoolSetter
		{
			public ObjectView Target;

			internal void ClearRoomFlag(bool finished)
			{
				// The flag is cleared on the room view, not on the target's own object.
				Target.RoomView.SetBoolValue(ResourceStrings.DecryptResourceString(42886), false);
			}
		}

		private sealed class CupAnimState
		{
			public ObjectView Target;
			public DHObject Frame;

			internal void AlignToFrame()
			{
				Target.ApplyPosition(Frame.Center);
				Target.SetRotationValue(90f);
			}
		}

		/// <summary>
		/// Chain: the emitter starts, a puff is made with its vertical vector divided by 4 (for
		/// example 8 becomes 2), a 6-second step narrows the emitter, then SmokePuffAnimation runs
		/// a 2-second reset step and a final puff before it stops the emitter and clears the flag.
		/// </summary>
		private sealed class FoodprepState
		{
			public ParticleEmitter Emitter;
			public ObjectView Target;

			internal void SetEmitterScaleHalf()
			{
				Emitter.ScaleX = 0.51f;
			}

			internal void StartSmokeSequence(bool finished)
			{
				SmokePuffAnimation puffAnimation = new SmokePuffAnimation();
				// The puff animation keeps this owner so that its later callbacks can reach
				// Emitter and Target.
				puffAnimation.Owner = this;

				Emitter.Start();

				puffAnimation.Puff = Animations.CreateSmokePuff(Target);
				// With no puff the flag is cleared and the chain ends here, before any further
				// animation is queued.
				if (puffAnimation.Puff == null)
				{
					Target.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), false);
					return;
				}
				puffAnimation.Puff.Vector_y /= 4f;

				UiView.AnimateInternal(6d, 0d, AnimationOptions.EaseType.Linear,
					new Action(SetEmitterScaleQuarter), new Action<bool>(puffAnimation.ShrinkPuff));
			}

			internal void SetEmitterScaleQuarter()
			{
				Emitter.ScaleX = 0.25f;
			}

			/// <summary>
			/// Serves as the end state of the 2-second step and limits the emitter to one particle.
			/// </summary>
			internal void ResetEmitter()
			{
				Emitter.Max_particles = 1;
				Emitter.ScaleX = 0.3f;
			}
		}

		private sealed class SmokePuffAnimation
		{
			public DHObject Puff;
			public FoodprepState Owner;

			internal void ShrinkPuff(bool finished2)
			{
				Puff = Animations.CreateSmokePuff(Owner.Target);
				if (Puff == null)
				{
					Owner.Target.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), false);
					return;
				}
				Puff.Vector_y /= 4f;

				UiView.AnimateInternal(2d, 0d, AnimationOptions.EaseType.Linear,
					new Action(Owner.ResetEmitter), new Action<bool>(FinishPuff));
			}

			internal void FinishPuff(bool finished3)
			{
				Puff = Animations.CreateSmokePuff(Owner.Target);
				// A missing final puff only skips the scaling. The emitter is still stopped and
				// the flag is still cleared.
				if (Puff != null)
				{
					Puff.Vector_y /= 4f;
				}

				Owner.Emitter.Stop();
				Owner.Target.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), false);
			}
		}

		private sealed class CoffeeState
		{
			public ObjectView Target;
			public DHObject Frame;
			public ParticleEmitter Emitter;
			public ObjectView PuffTarget;

			internal void AlignTargetToFrame()
			{
				Target.ApplyPosition(Frame.Center);
			}

			/// <summary>
			/// Same smoke chain as FoodprepState but with puffs on PuffTarget. It starts with a
			/// 0.5-second step that sets Target's rotation to 0.1, and the chain's end re-enables
			/// interaction on Target.
			/// </summary>
			internal void StartSequence(bool finished)
			{
				UiView.AnimateInternal(0.5, 3.2, AnimationOptions.EaseType.Linear,
					new Action(ScaleTargetSmall), new Action<bool>(OnSequenceStep));
			}

			internal void ScaleTargetSmall()
			{
				Target.SetRotationValue(0.1f);
			}

			internal void OnSequenceStep(bool finished2)
			{
				SmokeChainAnimation chain = new SmokeChainAnimation();
				chain.Owner = this;

				Emitter.Start();
				Emitter.ScaleX = 0.5f;
				Emitter.ScaleY = 0.5f;

				chain.Puff = Animations.CreateSmokePuff(PuffTarget);
				if (chain.Puff == null)
				{
					PuffTarget.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), false);
					return;
				}
				chain.Puff.Vector_y /= 4f;

				UiView.AnimateInternal(6d, 0d, AnimationOptions.EaseType.Linear,
					new Action(ShrinkEmitterStep), new Action<bool>(chain.OnPuffStep));
			}

			internal void ShrinkEmitterStep()
			{
				// Restores Target's X scale to 1 in the same step in which the emitter narrows.
				Target.SetScaleXValue(1f);
				Emitter.ScaleX = 0.25f;
			}

			internal void ResetEmitterScale()
			{
				Emitter.Max_particles = 1;
				Emitter.ScaleX = 0.3f;
			}
		}

		private sealed class SmokeChainAnimation
		{
			public DHObject Puff;
			public CoffeeState Owner;

			internal void OnPuffStep(bool finished3)
			{
				Puff = Animations.CreateSmokePuff(Owner.PuffTarget);
				if (Puff == null)
				{
					Owner.PuffTarget.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), false);
					return;
				}
				Puff.Vector_y /= 4f;

				UiView.AnimateInternal(2d, 0d, AnimationOptions.EaseType.Linear,
					new Action(Owner.ResetEmitterScale), new Action<bool>(OnChainFinished));
			}

			internal void OnChainFinished(bool finished4)
			{
				Puff = Animations.CreateSmokePuff(Owner.PuffTarget);
				if (Puff != null)
				{
					Puff.Vector_y /= 4f;
				}

				Owner.Emitter.Stop();
				Owner.PuffTarget.Object.BoolValue(ResourceStrings.DecryptResourceString(24378), false);
				// Interaction is restored only on this full path. An early return on a null puff
				// skips it.
				Owner.Target.SetUserInteractionEnabled(true);
			}
		}

		private sealed class AnimationContext3
		{
			public ObjectView RoomTarget;
			public ObjectView Target;

			internal void ScaleRoomTarget()
			{
				RoomTarget.RoomView.SetOpacityValue(1f);
			}

			/// <summary>
			/// The view is unhidden before it moves, and its object's Center is then synced from
			/// the reported position.
			/// </summary>
			internal void MoveTargetOut()
			{
				Target.SetHidden(false);
				Target.ApplyPosition(new CCPoint(56f, -14f));
				Target.Object.Center = Target.GetPositionValue();
			}

			internal void ShowTargetOnFinish(bool f)
			{
				Target.SetUserInteractionEnabled(true);
			}
		}

		private sealed partial class Highlighter
		{
			public PolygonDrawNode Scalable;
			public ObjectView Target;

			/// <summary>
			/// Dims the polygon node to 0.3 opacity. Target is not used here.
			/// </summary>
			internal void ScaleDown()
			{
				Scalable.SetOpacityValue(0.3f);
			}
		}
	}
}
