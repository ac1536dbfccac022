/*
 * Base class of BigParticle. Reset gives an 8x8 particle a random horizontal speed and a strong
 * negative vertical speed, and each Update adds 0.7f plus a random term to the vertical speed
 * before moving.
 */
using CocosSharp;

using BriroVia;

namespace FallingParticles
{
    class FallingParticle : ParticleView
    {
        public FallingParticle(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
        {
            Contents = GameObjects.SpriteCache.Create(Localization.ResourceStrings.DecryptResourceString(32934)).GetSprite();
        }

        public override void Reset()
        {
            base.Reset();
            Bounds = new CGRect(0, 0, 8, 8);
            // A draw of 300 gives 3 - 1.5 = 1.5, and the full range is about -3 to 3.
            Vector_x = 3 - Randomness.AppUtilities.NextRandomNumber() % 1200 / 200.0f;
            // Lies between -13 and about -14.76, so many updates pass before the vertical speed
            // changes sign.
            Vector_y = -13 - Randomness.AppUtilities.NextRandomNumber() % 80 / 45.0f;
        }

        public override void Update()
        {
            vector_y += 0.7f + Randomness.AppUtilities.NextRandomNumber() % 4 / 8;
            this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
        }
    }
}
