/*
 * Holds the state shared by animation and completion callbacks in the interaction code. Each class
 * pairs one or two ObjectView references with small steps run inside or after UiView.Animate
 * blocks, mostly setting opacity, horizontal scale, position or rotation to the start or end pose
 * of a transition. The bool-taking methods match completion-handler signatures and either destroy
 * the target or, in BagTransfer, hand it into the room.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using Game;
using Localization;
using Nodes;

namespace BriroVia
{
    internal partial class Interactions
    {
        private sealed partial class BagHolder2
        {
            /// <summary>
            /// Must be set before either method runs, since both dereference it without a null
            /// check.
            /// </summary>
            public ObjectView Target;

            internal void NudgeTargetAboveAnchor()
            {
                // Keeps X and lowers Y by 20 from the current position, so (100, 50) becomes (100,
                // 30).
                Target.ApplyPosition(new CCPoint(Target.GetPositionValue().X, Target.GetPositionValue().Y - 20f));
            }

            internal void CenterTarget()
            {
                Target.ApplyPosition(Target.Object.Center);
                // Clears scale and rotation left by earlier steps once the view sits at its
                // object's center.
                Target.ResetTransform();
            }
        }

        private sealed class BagTransfer
        {
            public ObjectView Source;
            public BagHolder2 Center;

            internal void Execute(bool f)
            {
                // Both views must still be in a room view, because the coordinate conversion and
                // the sound below go through it; otherwise the transfer does nothing.
                if (Center.Target.RoomView == null)
                    return;
                if (Source.RoomView == null)
                    return;
                Center.Target.SetUserInteractionEnabled(true);
                // Converts the target's position from its superview's coordinates into the room
                // view's, so it keeps its on-screen spot after the drop.
                Center.Target.ApplyPosition(Center.Target.RoomView.ConvertPointFromView(Center.Target.GetPositionValue(), Center.Target.GetSuperview()));
                Source.Drop(Center.Target);
                RoomLayer.Instance.QueueObject(Source.Object);
                RoomLayer.Instance.MarkNeedsDisplay();
                // Passes the source object's Z as the depth reference for placing the target.
                Center.Target.Object.PlaceAtMinz(Center.Target.GetPositionValue(), Source.Object.Z);
                // Then animates over 0.1 seconds to the object's center with the transform reset.
                UiView.Animate(0.1, Center.CenterTarget);
                Center.Target.RoomView.PlaySound(ResourceStrings.DecryptResourceString(34548), false);
            }
        }

        private sealed class BagDispenseState
        {
            public ObjectView Target;
            public ObjectView Anchor;

            internal void Pulse()
            {
                Target.SetOpacityValue(0.1f);
                Target.ApplyPosition(Anchor.GetPositionValue());
                Target.SetScaleXValue(0.9f);
                // Only a target whose object name matches one resource string gets the extra
                // squash and tilt below; all others stop at the common pose.
                if (!MyExtensions.IsEqualToString(Target.Object.Name, ResourceStrings.DecryptResourceString(43000)))
                    return;
                Target.ScaleX = 0.6f;
                Target.ScaleY = 0.9f;
                Target.SetRotationValue(-18f);
            }

            internal void DestroyTarget(bool f)
            {
                Target.Destroy();
            }
        }

        private sealed class BedHoverState
        {
            public ObjectView Target;

            internal void Shrink()
            {
                Target.SetScaleXValue(0.85f);
            }
        }

        private sealed class HoverContext
        {
            public ObjectView Target;

            internal void Shrink()
            {
                Target.SetScaleXValue(0.95f);
            }
        }

        private sealed class CakeReturnState
        {
            public ObjectView Target;

            internal void Lift()
            {
                Target.ApplyPosition(new CCPoint(Target.GetPositionValue().X, Target.GetPositionValue().Y + 10f));
                Target.SetScaleXValue(0.85f);
                Target.SetOpacityValue(0f);
            }
        }

        private sealed class ScaleSequence
        {
            public ObjectView Target;
            public Action OnComplete;
            public Action<bool> OnFinished;

            internal void Animate()
            {
                Target.SetOpacityValue(0.1f);
                Target.SetScaleXValue(0.9f);
            }

            internal void DestroyTarget(bool f)
            {
                Target.Destroy();
            }
        }

        private sealed class ChopstickReturnState
        {
            public ObjectView Target;
            public ObjectView Anchor;

            internal void Squash()
            {
                Target.SetOpacityValue(0.1f);
                Target.ApplyPosition(Anchor.GetPositionValue());
                Target.SetScaleXValue(0.9f);
            }

            internal void DestroyTarget(bool f)
            {
                Target.Destroy();
            }
        }
    }
}
