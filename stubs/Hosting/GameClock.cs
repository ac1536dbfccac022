// Stand-in support: the clock of the devices the stand-ins play (audio, media, the microphone). It runs with the
// game's frames, so a sound lasts as long as the frames the host runs, whatever the speed of the machine.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Stubs.Hosting
{
    internal static class GameClock
    {
        private static readonly DateTime start = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly List<Alarm> alarms = new List<Alarm>();

        internal static DateTime UtcNow
        {
            get { return start + TimeSpan.FromSeconds(Engine.Time); }
        }

        internal static TimeSpan Elapsed
        {
            get { return TimeSpan.FromSeconds(Engine.Time); }
        }

        // Runs the action (on the frame's thread) at the first frame at or after this much game time from now.
        internal static Alarm After(double milliseconds, Action action)
        {
            var alarm = new Alarm(Elapsed + TimeSpan.FromMilliseconds(Math.Max(0, milliseconds)), action);
            lock (alarms)
            {
                alarms.Add(alarm);
            }
            return alarm;
        }

        // Blocks the calling (worker) thread until the game clock reaches this time.
        internal static void WaitUntil(TimeSpan due)
        {
            while (Elapsed < due)
            {
                Thread.Sleep(1);
            }
        }

        // Engine.Frame: the alarms that are due go off.
        internal static void Tick()
        {
            TimeSpan now = Elapsed;
            List<Alarm> due = null;
            lock (alarms)
            {
                for (int i = alarms.Count - 1; i >= 0; i--)
                {
                    if (alarms[i].Due <= now)
                    {
                        (due = due ?? new List<Alarm>()).Insert(0, alarms[i]);
                        alarms.RemoveAt(i);
                    }
                }
            }
            if (due != null)
            {
                foreach (Alarm alarm in due)
                {
                    alarm.Action();
                }
            }
        }

        internal sealed class Alarm : IDisposable
        {
            internal Alarm(TimeSpan due, Action action)
            {
                Due = due;
                Action = action;
            }

            internal TimeSpan Due { get; }

            internal Action Action { get; }

            public void Dispose()
            {
                lock (alarms)
                {
                    alarms.Remove(this);
                }
            }
        }
    }
}
