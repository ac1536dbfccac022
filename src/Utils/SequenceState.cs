using BriroVia;
using Nodes;

namespace WAEG6ZeT0MPTEfonVPs
{
class SequenceState : UiView
{
    public bool IsLooping;
    public bool IsComplete;
    public bool IsCancelled;
}
}
