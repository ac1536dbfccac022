/*
 * A particle view that stays in place and flickers by the clock. Reset zeroes its velocity, and
 * each Update shows it only on even 50 ms slots in the second half of each wall-clock second.
 */
using System;
using CocosSharp;

using BriroVia;

namespace BlinkingViews
{
    class BlinkingView : ParticleView
    {
        public BlinkingView(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
        {
            Contents = GameObjects.SpriteCache.Create(Localization.ResourceStrings.DecryptResourceString(33028)).GetSprite();
        }

        public override void Reset()
        {
            base.Reset();

            Bounds = new CGRect(0, 0, 267, 258);
            Vector_x = 0;
            Vector_y = 0;
        }

        public override void Update()
        {
            DateTime date = DateTime.UtcNow;
            // Millisecond 0–999 maps to frames 0–19, so 600 ms gives frame 12 (visible) and 650 ms
            // gives frame 13 (hidden).
            int frame = (int)(date.Millisecond / 1000.0f * 20.0f);
            this.Visible = (frame % 20 >= 10 && frame % 2 <= 0);
        }
    }
}
