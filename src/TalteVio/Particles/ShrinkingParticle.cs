/*
 * Particles that start in one of eight columns from the emitter's start point and fall away with
 * increasing speed. They grow larger as their speed rises.
 */
namespace App.Shrink
{
    using GameObjects;

    class ShrinkingParticle : BriroVia.ParticleView
    {
        public ShrinkingParticle(CocosSharp.CCPoint a, BriroVia.ParticleEmitter b) : base(a, b)
        {
            Contents = SpriteCache.Create("value_start_end_icleaning").GetSprite();
        }

        public override void Reset()
        {
            Vector_x = 0;
            Vector_y = -0.3f - Randomness.AppUtilities.NextRandomNumber() % 4 / 10f;

            // Columns are 16 points apart, starting 18 points right of start.X.
            this.Position = new CocosSharp.CCPoint(start.X + Randomness.AppUtilities.NextRandomNumber() % 8 * 16 + 18 , start.Y);

            Update();
        }

        public override void Update()
        {
            vector_y -= 0.02f;

            // Each frame picks new sideways jitter, -1 to 0.75 for a non-negative random value.
            Vector_x = ((Randomness.AppUtilities.NextRandomNumber() % 8) / 4f) - 1;

            // Size grows with speed: a vertical speed of -0.5 gives 2x2.
            Bounds = new BriroVia.CGRect(0, 0, 1 -  vector_y * 2, 1 - vector_y * 2);

            this.Position = new CocosSharp.CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
        }
    }
}
