using BriroVia;
using Nodes;

class SequenceState : UiView
{
    public bool IsLooping;
    public bool IsComplete;
    public bool IsCancelled;
}
