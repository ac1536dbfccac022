/*
 * Fountain particles driven by a "big_aspirator" value that each Reset lowers by 0.3 and writes
 * back. When the value drops below zero it is clamped and the emitter stops. Each particle starts
 * near the bottom edge and gains vertical speed every update.
 */
namespace App.Fountain
{
    class FountainParticle : BriroVia.ParticleView
    {
        public FountainParticle(CocosSharp.CCPoint a, BriroVia.ParticleEmitter b) : base(a, b)
        {
            Bounds = new BriroVia.CGRect(0, 0, 11, 25);
        }

        public override void Reset()
        {
            var a = Emitter.ParentObjectView.Object.Value("big_aspirator");

            a -= 0.3f;

            if (a < 0)
            {
                a = 0;
                Emitter.Stop();
            }

            Emitter.ParentObjectView.Object.NumberValue("big_aspirator", a);
            // The limit is capped at 20, so 25 gives 20 and 7.5 gives 8.
            Emitter.Max_particles = a > 20 ? 20 : (int)a + 1;
            Vector_x = 0;

            Vector_y = Randomness.AppUtilities.NextRandomNumber() % 4 + 4;
            // The object's width must be above 20 for this divisor to be positive; x then stays 10
            // points inside each edge.
            this.Position = new CocosSharp.CCPoint(Randomness.AppUtilities.NextRandomNumber() % (int)(Emitter.ParentObjectView.Object.Width - 20) + 10, 4 + Randomness.AppUtilities.NextRandomNumber() % 4);

            Update();
        }

        public override void Update()
        {
            vector_y += (1 + Randomness.AppUtilities.NextRandomNumber() % 4 / 4);
            this.Position = new CocosSharp.CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
        }
    }
}
