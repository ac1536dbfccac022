// Stand-in support: the clock of the devices the stand-ins play (audio, media). It runs with the game's frames, so
// a sound lasts as long as the frames the host runs, whatever the speed of the machine.
using System;

namespace Stubs.Hosting
{
    internal static class GameClock
    {
        private static readonly DateTime start = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        internal static DateTime UtcNow
        {
            get { return start + TimeSpan.FromSeconds(Engine.Time); }
        }

        internal static TimeSpan Elapsed
        {
            get { return TimeSpan.FromSeconds(Engine.Time); }
        }
    }
}
