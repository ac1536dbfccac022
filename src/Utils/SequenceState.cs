/*
 * Holds looping, completion and cancellation flags for a UI view.
 */
using BriroVia;
using Nodes;

namespace SlotViews
{
class SequenceState : UiView
{
    public bool IsLooping;
    public bool IsComplete;
    public bool IsCancelled;
}
}
