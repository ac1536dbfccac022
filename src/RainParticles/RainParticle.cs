/*
 * A 16x16 particle that Reset puts back at its start point without calling the base Reset. It gets
 * a fast horizontal speed that decays and a vertical speed that grows on each Update.
 */
using CocosSharp;

using BriroVia;

namespace RainParticles
{
    class RainParticle : ParticleView
    {
        public RainParticle(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
        {
        }

        public override void Reset()
        {
            // The four possible draws give 6, 5.75, 5.5 or 5.25.
            Vector_x = 6 - Randomness.AppUtilities.NextRandomNumber() % 4 / 4.0f;
            Vector_y = -(Randomness.AppUtilities.NextRandomNumber() % 4) / 4 - 11;

            this.Position = new CCPoint(start.X, start.Y);
            // Runs one step at once, so the particle has moved and has bounds before it is first
            // shown.
            Update();
        }

        public override void Update()
        {
            Bounds = new CGRect(0, 0, 16, 16);
            vector_y += 1.0f + Randomness.AppUtilities.NextRandomNumber() % 4 / 4.0f;
            // Damping by 0.97 turns 6 into 5.82, then about 5.65.
            vector_x *= 0.97f;

            this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
        }
    }
}
