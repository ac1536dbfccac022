/*
 * Nested helper classes each hold an ObjectView in a public field that must be set before their
 * methods run. They change that view directly: its opacity, position, scale or layer, or flags on
 * its model object. BoolSetter alone reaches its view indirectly, through its ViewFader's Holder.
 */
namespace BriroVia {
    using CocosSharp;
    using Randomness;

    partial class Animations {
        private sealed partial class Highlighter {
            internal void Apply(bool f) {
                // Covers a missing Target too, so nothing changes unless both the room view and
                // Scalable exist.
                if (Target?.RoomView == null || Scalable == null)
                    return;

                // For a non-negative random number the suffix is 1 or 2, so 7 gives 7 % 2 + 1 = 2
                // and the name "t2".
                Target.RoomView.TintLights("t" + (AppUtilities.NextRandomNumber() % 2 + 1), false);
                Scalable.SetFillColor(new CCColor4F(.33f, .33f, .33f, 1f));
            }
        }

        private sealed class DelayedDestroyContext {
            public ObjectView View;

            internal void ApplyDestroy() {
                // Hides the view and flags its object destroyed; the view itself goes only when
                // Remove runs.
                View.SetOpacityValue(0f);
                View.Object.Destroyed = true;
            }

            internal void Remove(bool c) { View.Destroy(); }
        }

        private sealed class NudgeMover {
            public ObjectView View;

            internal void Nudge() {
                View.SetOpacityValue(1f);
                View.ApplyPosition(new CCPoint(View.GetPositionValue().X + 10f, View.GetPositionValue().Y + 10f));
            }
        }

        private sealed class ChopstickSequence {
            public ObjectView View;

            internal void FadeAndRemove() {
                View.SetOpacityValue(0f);
                View.Object.Destroyed = true;
            }

            internal void Remove(bool c) { View.Destroy(); }
        }

        private sealed class ShowAction {
            public ObjectView View;
            public System.Action OnComplete;

            internal void Show() { View.SetOpacityValue(1f); }
        }

        private sealed class ChuteAnimation {
            public ObjectView View;
            public int Offset;

            internal void Show() { View.SetOpacityValue(1f); }

            internal void Shake() {
                // Offset scales the shift, so Offset 2 moves the view 14 left and 28 up in Y;
                // interaction is enabled only at Offset 3.
                View.ApplyPosition(new CCPoint(View.GetPositionValue().X - 7 * Offset,
                    View.GetPositionValue().Y + 14 * Offset));
                View.SetUserInteractionEnabled(Offset == 3);
            }
        }

        private sealed class BurgerAnimation {
            public ObjectView View;

            internal void Slide() {
                View.ApplyPosition(new CCPoint(View.GetPositionValue().X - 7f, View.GetPositionValue().Y + 14f));
                // Read after the move, so the object's Center matches the shifted view position.
                View.Object.Center = View.GetPositionValue();
                var frame = View.attachment;
                frame.SetLayer(frame.GetLayer() + 100);
                View.SetOpacityValue(1f);
            }
        }

        private sealed class ViewHolder {
            public ObjectView View;
        }

        private sealed class ViewFader {
            public ObjectView View;
            public ViewHolder Holder;

            internal void Fade() {
                View.SetOpacityValue(1f);
                View.SetScaleXValue(1f);
            }
        }

        private sealed class BoolSetter {
            public string PropertyName;
            public ViewFader Fader;

            internal void SetFlag(bool f) {
                // Holder and its View must be set; only a missing room view is tolerated.
                if (Fader.Holder.View.RoomView == null)
                    return;

                Fader.Holder.View.Object.BoolValue(PropertyName, false);
            }
        }
    }
}
