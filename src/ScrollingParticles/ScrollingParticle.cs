/*
 * A particle that starts at a jittered point near its start and moves only vertically, with the
 * vertical speed growing on each Update. Each Update also asks the emitter to redraw.
 */
using CocosSharp;

using BriroVia;

namespace ScrollingParticles
{
    class ScrollingParticle : ParticleView
    {
        public ScrollingParticle(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
        {
        }

        public override void Reset()
        {
            Vector_x = 0;
            Vector_y = Randomness.AppUtilities.NextRandomNumber() % 4 + 1;

            // Adds 0 to 9 to the start X.
            this.Position = new CCPoint(start.X + Randomness.AppUtilities.NextRandomNumber() % 10, start.Y);
            if (GameData.ResourceCache.GetDefaultCount() > 0)
            {
                // The height is 14 plus vector_y, so a speed of 3 gives 14x17; with no default
                // count, the earlier bounds stay.
                Bounds = new CGRect(0, 0, 14, 14 + vector_y);
            }

            // Applies one movement step right away.
            Update();
        }

        public override void Update()
        {
            vector_y += 1 + Randomness.AppUtilities.NextRandomNumber() % 4 / 4;
            this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);

            emitter.MarkForRedraw();
        }
    }
}
