/*
 * Reuses BlinkingView's sprite, bounds and zero velocity, but shows the view on even 50 ms slots
 * in the first half of each second, frames 0 to 10.
 */
using System;
using CocosSharp;

using BriroVia;

using BlinkingViews;

namespace InvertedBlinkViews
{
    class InvertedBlinkView : BlinkingView
    {
        public InvertedBlinkView(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
        {
        }

        public override void Update()
        {
            DateTime date = DateTime.UtcNow;
            int frame = (int)(date.Millisecond / 1000.0f * 20.0f);
            this.Visible = (frame % 20 <= 10 && frame % 2 <= 0);
        }
    }
}
