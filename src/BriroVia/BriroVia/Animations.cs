/*
 * Positions the character from a car-object value, then steps its Volume once per call toward a
 * target clamped to 0..1.
 */
using Localization;
using CocosSharp;
using System;

namespace BriroVia
{
    partial class Animations
    {
        public static void MPC_ambulanceXXX(ObjectView car)
        {
            float targetPos;
            var character = car.RoomView.GetOnMapObjectView(ObjectIds.Character, true);
            character.Position = car.Object.Value(ResourceStrings.DecryptResourceString(15352));
            character.SetFliped(true);
            targetPos = character.Volume;
            if (car.Object.Bool(ObjectStates.EventStart))
            {
                targetPos = character.Position - 0.5f;
                // The rise is capped at 0.05 per call: Volume 0.2 and Position 0.9 give 0.4, which
                // is cut to 0.25.
                if (targetPos > character.Volume)
                {
                    targetPos = character.Volume + 0.05f;
                }
            }
            else
            {
                targetPos -= 0.01f;
                // Overrides the position set above, keeping it 0.5 past the lowered Volume.
                character.Position = targetPos + 0.5f;
            }
            targetPos = Math.Min(targetPos, 1f);
            targetPos = Math.Max(targetPos, 0);
            character.Volume = targetPos;
        }
    }
}
