/*
 * Updates a car room's looping sound on each call: while an object flag is set, volume moves
 * toward position minus 0.5, rising at most 0.05; otherwise it drops 0.01 and position follows at
 * volume plus 0.5.
 */
using System;

namespace BriroVia
{
    internal partial class Animations
    {
        public static void AnimateCarRoomLight(ObjectView car)
        {
            var f = car.RoomView.PlayNamedSound(Localization.ResourceStrings.DecryptResourceString(12708), true);
            f.Position = car.Object.Value(Localization.ResourceStrings.DecryptResourceString(15352));
            f.SetLoop(true);
            var n = f.Volume;
            if (car.Object.Bool(Localization.ResourceStrings.DecryptResourceString(12152)))
            {
                n = f.Position - 0.5f;
                if (n > f.Volume)
                {
                    n = f.Volume + 0.05f;
                }
            }
            else
            {
                n -= 0.01f;
                f.Position = n + 0.5f;
            }

            // Keeps volume within 0 to 1, e.g. 0.98 plus 0.05 becomes 1.
            n = Math.Min(n, 1);
            n = Math.Max(n, 0);

            f.Volume = n;
        }
    }
}
