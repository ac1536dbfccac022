/*
 * Defers a view animation until the scheduler next updates this object. Its first Update runs the
 * stored animation block, or only the completion, exactly once.
 */
using System;
using CocosSharp;
using DHView = Nodes.UiView;
using UIViewAnimationOption = AnimationOptions.EaseType;

namespace BriroVia
{
    class DelayedAnimation : ICCUpdatable
    {
        Action<bool> completion;
        Action animations;
        UIViewAnimationOption options;
        float duration;
        public void Update(float whatever)
        {
            // Unscheduling comes first, so the object fires only on its first update. The frame
            // delta passed in is ignored.
            DHView.Application.Scheduler.Unschedule(this);
            // With no animation block, the completion is called straight away with true, as a
            // finished animation would report it.
            if (animations != null)
                DHView.Animate(duration, 0, options, animations, completion);
            else
                completion(true);
        }
        public DelayedAnimation(float duration, UIViewAnimationOption options, Action animations, Action<bool> completion)
        {
            this.duration = duration;
            this.options = options;
            this.animations = animations;
            this.completion = completion;
        }
    }
}
