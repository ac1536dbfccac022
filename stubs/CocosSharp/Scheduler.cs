// Stand-in for CocosSharp 1.6: CCScheduler (timed callbacks per target) and the action manager that steps
// running actions. Both are shared by the whole engine and may be called from any thread.
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public interface ICCUpdatable
    {
        void Update(float dt);
    }

    public class CCScheduler
    {
        internal const uint RepeatForever = uint.MaxValue - 1;

        internal static readonly CCScheduler Shared = new CCScheduler();

        class Timer
        {
            public Action<float> Selector;
            public float Interval;
            public uint Repeat;
            public float Delay;
            public bool UseDelay;
            public float Elapsed;
            public uint TimesExecuted;
            public bool Removed;
        }

        class Element
        {
            public object Target;
            public bool Paused;
            public readonly List<Timer> Timers = new List<Timer>();
        }

        readonly object sync = new object();
        readonly List<Element> elements = new List<Element>();
        readonly Dictionary<object, Element> byTarget = new Dictionary<object, Element>();

        internal CCScheduler()
        {
        }

        public void Schedule(Action<float> selector, ICCUpdatable target, float interval, uint repeat, float delay, bool paused)
        {
            Schedule(selector, (object)target, interval, repeat, delay, paused);
        }

        public void Unschedule(ICCUpdatable target)
        {
            UnscheduleAll((object)target);
        }

        // repeat = number of runs after the first (RepeatForever: no end); the first run comes after delay,
        // the next ones every interval seconds (0: every frame). A selector already scheduled for the
        // target only gets the new interval.
        internal void Schedule(Action<float> selector, object target, float interval, uint repeat, float delay, bool paused)
        {
            lock (sync)
            {
                Element element;
                if (!byTarget.TryGetValue(target, out element))
                {
                    element = new Element { Target = target, Paused = paused };
                    byTarget.Add(target, element);
                    elements.Add(element);
                }
                foreach (Timer existing in element.Timers)
                {
                    if (existing.Selector.Equals(selector))
                    {
                        existing.Interval = interval;
                        return;
                    }
                }
                element.Timers.Add(new Timer
                {
                    Selector = selector,
                    Interval = interval,
                    Repeat = repeat,
                    Delay = delay,
                    UseDelay = delay > 0
                });
            }
        }

        internal void Unschedule(Action<float> selector, object target)
        {
            lock (sync)
            {
                Element element;
                if (!byTarget.TryGetValue(target, out element))
                {
                    return;
                }
                for (int i = 0; i < element.Timers.Count; i++)
                {
                    if (element.Timers[i].Selector.Equals(selector))
                    {
                        element.Timers[i].Removed = true;
                        element.Timers.RemoveAt(i);
                        break;
                    }
                }
                if (element.Timers.Count == 0)
                {
                    RemoveElement(element);
                }
            }
        }

        internal void UnscheduleAll(object target)
        {
            lock (sync)
            {
                Element element;
                if (byTarget.TryGetValue(target, out element))
                {
                    foreach (Timer timer in element.Timers)
                    {
                        timer.Removed = true;
                    }
                    RemoveElement(element);
                }
            }
        }

        internal void UnscheduleEverything()
        {
            lock (sync)
            {
                foreach (Element element in elements.ToArray())
                {
                    UnscheduleAll(element.Target);
                }
            }
        }

        void RemoveElement(Element element)
        {
            byTarget.Remove(element.Target);
            elements.Remove(element);
        }

        internal void SetPaused(object target, bool paused)
        {
            lock (sync)
            {
                Element element;
                if (byTarget.TryGetValue(target, out element))
                {
                    element.Paused = paused;
                }
            }
        }

        internal void Update(float dt)
        {
            var due = new List<KeyValuePair<Element, Timer>>();
            lock (sync)
            {
                foreach (Element element in elements)
                {
                    foreach (Timer timer in element.Timers)
                    {
                        due.Add(new KeyValuePair<Element, Timer>(element, timer));
                    }
                }
            }
            foreach (KeyValuePair<Element, Timer> entry in due)
            {
                Element element = entry.Key;
                Timer timer = entry.Value;
                float fired;
                lock (sync)
                {
                    if (timer.Removed || element.Paused)
                    {
                        continue;
                    }
                    timer.Elapsed += dt;
                    float wait = timer.UseDelay ? timer.Delay : timer.Interval;
                    if (timer.Elapsed < wait)
                    {
                        continue;
                    }
                    fired = timer.Elapsed;
                    timer.Elapsed = timer.UseDelay ? timer.Elapsed - timer.Delay : 0;
                    timer.UseDelay = false;
                    timer.TimesExecuted++;
                    if (timer.Repeat != RepeatForever && timer.TimesExecuted > timer.Repeat)
                    {
                        Unschedule(timer.Selector, element.Target);
                    }
                }
                timer.Selector(fired);
            }
        }
    }

    // Runs the action states started with CCNode.RunAction, per target, paused while the target is not running.
    internal sealed class CCActionManager
    {
        internal static readonly CCActionManager Shared = new CCActionManager();

        class Element
        {
            public CCNode Target;
            public bool Paused;
            public readonly List<CCActionState> States = new List<CCActionState>();
        }

        readonly object sync = new object();
        readonly List<Element> elements = new List<Element>();
        readonly Dictionary<CCNode, Element> byTarget = new Dictionary<CCNode, Element>();

        internal void Add(CCActionState state, CCNode target, bool paused)
        {
            lock (sync)
            {
                Element element;
                if (!byTarget.TryGetValue(target, out element))
                {
                    element = new Element { Target = target, Paused = paused };
                    byTarget.Add(target, element);
                    elements.Add(element);
                }
                element.States.Add(state);
            }
        }

        internal bool Remove(CCActionState state, CCNode target)
        {
            lock (sync)
            {
                Element element;
                if (byTarget.TryGetValue(target, out element) && element.States.Remove(state))
                {
                    if (element.States.Count == 0)
                    {
                        RemoveElement(element);
                    }
                    return true;
                }
                return false;
            }
        }

        internal void RemoveAll(CCNode target)
        {
            lock (sync)
            {
                Element element;
                if (byTarget.TryGetValue(target, out element))
                {
                    RemoveElement(element);
                }
            }
        }

        internal void RemoveEverything()
        {
            lock (sync)
            {
                elements.Clear();
                byTarget.Clear();
            }
        }

        void RemoveElement(Element element)
        {
            element.States.Clear();
            byTarget.Remove(element.Target);
            elements.Remove(element);
        }

        internal void SetPaused(CCNode target, bool paused)
        {
            lock (sync)
            {
                Element element;
                if (byTarget.TryGetValue(target, out element))
                {
                    element.Paused = paused;
                }
            }
        }

        bool IsActive(Element element, CCActionState state)
        {
            lock (sync)
            {
                return !element.Paused && element.States.Contains(state);
            }
        }

        internal void Update(float dt)
        {
            var due = new List<KeyValuePair<Element, CCActionState>>();
            lock (sync)
            {
                foreach (Element element in elements)
                {
                    foreach (CCActionState state in element.States)
                    {
                        due.Add(new KeyValuePair<Element, CCActionState>(element, state));
                    }
                }
            }
            foreach (KeyValuePair<Element, CCActionState> entry in due)
            {
                if (!IsActive(entry.Key, entry.Value))
                {
                    continue;
                }
                CCActionState state = entry.Value;
                state.Step(dt);
                if (state.IsDone && Remove(state, entry.Key.Target))
                {
                    state.Stop();
                }
            }
        }
    }
}
