/*
 * An 8x8 particle launched sideways from a shifted spot. Reset picks a random horizontal speed and
 * direction plus a negative vertical speed, and each Update raises the vertical speed before
 * moving by both.
 */
using CocosSharp;

using BriroVia;

namespace DriftParticles
{
    class DriftParticle : ParticleView
    {
        public DriftParticle(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
        {
            Contents = GameObjects.SpriteCache.Create(Localization.ResourceStrings.DecryptResourceString(32894)).GetSprite();
        }

        public override void Reset()
        {
            base.Reset();
            Bounds = new CGRect(0, 0, 8, 8);
            // A draw of 600 gives 3 - 1.5 = 1.5, then divided by 3 gives 0.5; results lie between
            // just above 0 and 1.
            Vector_x = (3 - Randomness.AppUtilities.NextRandomNumber() % 1200 / 400.0f) / 3.0f;
            // Draws ending in 5–9 reverse the direction and move the start 22 left, and the others
            // move it 17 right, relative to where base.Reset placed it.
            if (Randomness.AppUtilities.NextRandomNumber() % 10 > 4)
            {
                Vector_x = -Vector_x;
                this.Position = new CCPoint(this.Position.X - 22, this.Position.Y);
            }
            else
            {
                this.Position = new CCPoint(this.Position.X + 17, this.Position.Y);
            }
            // Starts between -1 and about -1.93, then Update raises it each frame.
            Vector_y = -1 - Randomness.AppUtilities.NextRandomNumber() % 80 / 85.0f;
        }

        public override void Update()
        {
            vector_y += 0.3f + Randomness.AppUtilities.NextRandomNumber() % 4 / 8;
            this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
        }
    }
}
