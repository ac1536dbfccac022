/*
 * Runs a callback once after a delay using the room layer's scheduler; each constructor stores its
 * callback and schedules a wrapper that ignores the scheduler's time argument.
 */
using System;
using CocosSharp;
using Game;

namespace Scheduling
{
    internal class DelayedInvoker<T>
    {
        readonly Action<T> callback;
        readonly T callbackArg;
        readonly Action plainCallback;
        
        public DelayedInvoker(Action<T> callback, T callbackArg, float delay)
        {
            this.callback = callback;
            this.callbackArg = callbackArg;
            RoomLayer.Instance.ScheduleOnce(Call, delay);
        }
        
        void Call(float _) => callback(callbackArg);
        
        /// <summary>
        /// Leaves the typed callback and argument unset; only CallPlain is scheduled here.
        /// </summary>
        public DelayedInvoker(Action callback, float delay)
        {
            this.plainCallback = callback;
            RoomLayer.Instance.ScheduleOnce(CallPlain, delay);
        }
        
        void CallPlain(float _) => plainCallback();
    }
}
