// Stand-in for CocosSharp 1.6: actions and their running states (CCFiniteTimeAction, CCSequence, CCRepeat,
// CCRepeatForever, CCRotateBy/To, eases). An action is a description; StartAction makes the state that runs it.
using System;

namespace CocosSharp
{
    public abstract class CCAction
    {
        protected internal abstract CCActionState StartAction(CCNode target);
    }

    public abstract class CCActionState
    {
        protected CCActionState(CCAction action, CCNode target)
        {
            Target = target;
        }

        public CCNode Target { get; protected set; }

        public virtual bool IsDone
        {
            get { return true; }
        }

        // time: 0..1 through the action.
        public virtual void Update(float time)
        {
        }

        // One frame of the action manager.
        internal virtual void Step(float dt)
        {
        }

        internal virtual void Stop()
        {
            Target = null;
        }
    }

    public abstract class CCFiniteTimeAction : CCAction
    {
        protected CCFiniteTimeAction()
        {
        }

        protected CCFiniteTimeAction(float duration)
        {
            Duration = duration;
        }

        public virtual float Duration { get; set; }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCFiniteTimeActionState(this, target);
        }

        public abstract CCFiniteTimeAction Reverse();

        // Starts this action as the inner part of another one.
        internal CCFiniteTimeActionState StartInner(CCNode target)
        {
            return (CCFiniteTimeActionState)StartAction(target);
        }
    }

    public class CCFiniteTimeActionState : CCActionState
    {
        bool firstTick = true;

        public CCFiniteTimeActionState(CCFiniteTimeAction action, CCNode target)
            : base(action, target)
        {
            Duration = action.Duration;
        }

        public virtual float Duration { get; set; }

        public float Elapsed { get; private set; }

        public override bool IsDone
        {
            get { return Elapsed >= Duration; }
        }

        // The first frame starts the clock at 0; later frames add dt.
        internal override void Step(float dt)
        {
            if (firstTick)
            {
                firstTick = false;
                Elapsed = 0;
            }
            else
            {
                Elapsed += dt;
            }
            Update(Duration > 0 ? Math.Max(0, Math.Min(1, Elapsed / Duration)) : 1);
        }

        // Driven by an outer action: the clock follows the outer one, so IsDone turns true at time 1.
        internal void Drive(float time)
        {
            Elapsed = time * Duration;
            Update(time);
        }
    }

    public class CCSequence : CCFiniteTimeAction
    {
        internal readonly CCFiniteTimeAction[] Actions;

        public CCSequence(CCFiniteTimeAction action1, CCFiniteTimeAction action2)
            : base(action1.Duration + action2.Duration)
        {
            Actions = new[] { action1, action2 };
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCSequenceState(this, target);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCSequence(Actions[1].Reverse(), Actions[0].Reverse());
        }
    }

    internal class CCSequenceState : CCFiniteTimeActionState
    {
        readonly CCSequence action;
        readonly CCFiniteTimeActionState[] states = new CCFiniteTimeActionState[2];
        readonly float split;
        readonly CCNode target;
        int last = -1;

        public CCSequenceState(CCSequence action, CCNode target)
            : base(action, target)
        {
            this.action = action;
            this.target = target;
            split = action.Duration > 0 ? action.Actions[0].Duration / action.Duration : 0;
        }

        public override void Update(float time)
        {
            int found;
            float local;
            if (time < split)
            {
                found = 0;
                local = split != 0 ? time / split : 1;
            }
            else
            {
                found = 1;
                local = split == 1 ? 1 : (time - split) / (1 - split);
            }

            if (found == 1 && last != 1)
            {
                // The first part ends before the second starts (even if no frame fell inside it).
                if (last == -1)
                {
                    states[0] = action.Actions[0].StartInner(target);
                }
                states[0].Drive(1);
                states[0].Stop();
            }
            else if (found == 0 && last == 1)
            {
                states[1].Drive(0);
                states[1].Stop();
            }

            if (found == last && states[found].IsDone)
            {
                return;
            }
            if (found != last)
            {
                states[found] = action.Actions[found].StartInner(target);
            }
            states[found].Drive(local);
            last = found;
        }

        internal override void Stop()
        {
            if (last >= 0)
            {
                states[last].Stop();
            }
            base.Stop();
        }
    }

    public class CCRepeat : CCFiniteTimeAction
    {
        internal readonly CCFiniteTimeAction InnerAction;
        internal readonly uint Times;

        public CCRepeat(CCFiniteTimeAction action, uint times)
            : base(action.Duration * times)
        {
            InnerAction = action;
            Times = times;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCRepeatState(this, target);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCRepeat(InnerAction.Reverse(), Times);
        }
    }

    internal class CCRepeatState : CCFiniteTimeActionState
    {
        readonly CCRepeat action;
        readonly CCNode target;
        CCFiniteTimeActionState inner;
        uint completed;

        public CCRepeatState(CCRepeat action, CCNode target)
            : base(action, target)
        {
            this.action = action;
            this.target = target;
            inner = action.InnerAction.StartInner(target);
        }

        public override void Update(float time)
        {
            float local = time * action.Times;
            while (completed < action.Times && local >= completed + 1)
            {
                inner.Drive(1);
                inner.Stop();
                completed++;
                if (completed < action.Times)
                {
                    inner = action.InnerAction.StartInner(target);
                }
            }
            if (completed < action.Times)
            {
                inner.Drive(local - completed);
            }
        }

        internal override void Stop()
        {
            if (completed < action.Times)
            {
                inner.Stop();
            }
            base.Stop();
        }
    }

    public class CCRepeatForever : CCFiniteTimeAction
    {
        internal readonly CCFiniteTimeAction InnerAction;

        public CCRepeatForever(CCFiniteTimeAction action)
            : base(action.Duration)
        {
            InnerAction = action;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCRepeatForeverState(this, target);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCRepeatForever(InnerAction.Reverse());
        }
    }

    internal class CCRepeatForeverState : CCFiniteTimeActionState
    {
        readonly CCRepeatForever action;
        readonly CCNode target;
        CCFiniteTimeActionState inner;

        public CCRepeatForeverState(CCRepeatForever action, CCNode target)
            : base(action, target)
        {
            this.action = action;
            this.target = target;
            inner = action.InnerAction.StartInner(target);
        }

        public override bool IsDone
        {
            get { return false; }
        }

        internal override void Step(float dt)
        {
            inner.Step(dt);
            if (inner.IsDone)
            {
                float over = inner.Elapsed - inner.Duration;
                inner = action.InnerAction.StartInner(target);
                inner.Step(0);
                inner.Step(over);
            }
        }

        internal override void Stop()
        {
            inner.Stop();
            base.Stop();
        }
    }

    public class CCRotateBy : CCFiniteTimeAction
    {
        internal readonly float DeltaAngle;

        public CCRotateBy(float duration, float deltaAngle)
            : base(duration)
        {
            DeltaAngle = deltaAngle;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCRotateState(this, target, target.RotationX, target.RotationY, DeltaAngle, DeltaAngle);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCRotateBy(Duration, -DeltaAngle);
        }
    }

    public class CCRotateTo : CCFiniteTimeAction
    {
        internal readonly float Angle;

        public CCRotateTo(float duration, float deltaAngle)
            : base(duration)
        {
            Angle = deltaAngle;
        }

        protected internal override CCActionState StartAction(CCNode target)
        {
            float startX = target.RotationX % 360;
            float startY = target.RotationY % 360;
            return new CCRotateState(this, target, startX, startY, ShortestTurn(Angle - startX), ShortestTurn(Angle - startY));
        }

        static float ShortestTurn(float delta)
        {
            if (delta > 180)
            {
                delta -= 360;
            }
            if (delta < -180)
            {
                delta += 360;
            }
            return delta;
        }

        public override CCFiniteTimeAction Reverse()
        {
            throw new NotSupportedException();
        }
    }

    internal class CCRotateState : CCFiniteTimeActionState
    {
        readonly float startX, startY, deltaX, deltaY;

        public CCRotateState(CCFiniteTimeAction action, CCNode target, float startX, float startY, float deltaX, float deltaY)
            : base(action, target)
        {
            this.startX = startX;
            this.startY = startY;
            this.deltaX = deltaX;
            this.deltaY = deltaY;
        }

        public override void Update(float time)
        {
            if (Target != null)
            {
                Target.RotationX = startX + deltaX * time;
                Target.RotationY = startY + deltaY * time;
            }
        }
    }

    // Eases run the inner action on a bent clock.
    public abstract class CCActionEase : CCFiniteTimeAction
    {
        internal readonly CCFiniteTimeAction InnerAction;

        internal CCActionEase(CCFiniteTimeAction action)
            : base(action.Duration)
        {
            InnerAction = action;
        }

        internal abstract float Ease(float time);

        protected internal override CCActionState StartAction(CCNode target)
        {
            return new CCActionEaseState(this, target);
        }
    }

    internal class CCActionEaseState : CCFiniteTimeActionState
    {
        readonly CCActionEase action;
        readonly CCFiniteTimeActionState inner;

        public CCActionEaseState(CCActionEase action, CCNode target)
            : base(action, target)
        {
            this.action = action;
            inner = action.InnerAction.StartInner(target);
        }

        public override void Update(float time)
        {
            inner.Drive(action.Ease(time));
        }

        internal override void Stop()
        {
            inner.Stop();
            base.Stop();
        }
    }

    public abstract class CCEaseRateAction : CCActionEase
    {
        internal readonly float Rate;

        internal CCEaseRateAction(CCFiniteTimeAction action, float rate)
            : base(action)
        {
            Rate = rate;
        }
    }

    public class CCEaseIn : CCEaseRateAction
    {
        public CCEaseIn(CCFiniteTimeAction action, float rate)
            : base(action, rate)
        {
        }

        internal override float Ease(float time)
        {
            return (float)Math.Pow(time, Rate);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCEaseOut(InnerAction.Reverse(), Rate);
        }
    }

    public class CCEaseOut : CCEaseRateAction
    {
        public CCEaseOut(CCFiniteTimeAction action, float rate)
            : base(action, rate)
        {
        }

        internal override float Ease(float time)
        {
            return (float)Math.Pow(time, 1 / Rate);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCEaseIn(InnerAction.Reverse(), Rate);
        }
    }

    public class CCEaseInOut : CCEaseRateAction
    {
        public CCEaseInOut(CCFiniteTimeAction action, float rate)
            : base(action, rate)
        {
        }

        internal override float Ease(float time)
        {
            time *= 2;
            if (time < 1)
            {
                return 0.5f * (float)Math.Pow(time, Rate);
            }
            return 1 - 0.5f * (float)Math.Pow(2 - time, Rate);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCEaseInOut(InnerAction.Reverse(), Rate);
        }
    }

    public class CCEaseSineInOut : CCActionEase
    {
        public CCEaseSineInOut(CCFiniteTimeAction action)
            : base(action)
        {
        }

        internal override float Ease(float time)
        {
            return -0.5f * ((float)Math.Cos(Math.PI * time) - 1);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCEaseSineInOut(InnerAction.Reverse());
        }
    }
}
