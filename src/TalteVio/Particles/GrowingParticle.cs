/*
 * Growing particles tied to a "power_level" value that each Reset lowers by 3 and writes back.
 * That value sets the emitter's limit, and a particle is hidden when the limit is 1. Reset puts
 * the particle on a non-transparent point near the top of the parent view. Each Update grows its
 * bounds by a random step, and after enough growth the particle is moved off screen.
 */
namespace App.Growth
{
    using GameObjects;

    class GrowingParticle : BriroVia.ParticleView
    {
        /// <summary>
        /// Counts growth since the last Reset; it sets the size and when the particle is retired.
        /// </summary>
        protected int GrowthCount;

        public GrowingParticle(CocosSharp.CCPoint a, BriroVia.ParticleEmitter b) : base(a, b)
        {
            Contents = SpriteCache.Create("rose_blood1").GetSprite();
        }

        public override void Reset()
        {
            var a = Emitter.ParentObjectView.Object.Value("power_level");

            a -= 3;

            if (a < 0)
                a = 0;

            Emitter.ParentObjectView.Object.NumberValue("power_level", a);
            // Example: 34 gives 3 + 1 = 4 particles; any value below 10 gives 1.
            Emitter.Max_particles = (int)(a / 10 ) + 1;
            Alpha = 1;
            vector_y = 0;
            vector_x = 0;

            if (Emitter.Max_particles == 1)
            {
                Alpha = 0;
                Vector_y = 40;
            }
            else
            {
                Alpha = 1;
            }

            GrowthCount = 0;

            var b = 20;
            // Objects of type "loading" start 40 points further down.
            var c = emitter.ParentObjectView.Object.IsType("loading") ? 40 : 0;

            do
            {
                this.Position = new CocosSharp.CCPoint(Randomness.AppUtilities.NextRandomNumber() % ((int)Emitter.ParentObjectView.Object.Width + 1), Randomness.AppUtilities.NextRandomNumber() % 30 + c);
            }
            while (Emitter.ParentObjectView.IsTransparentAtXAndY((int)Position.X, (int)Position.Y) && b-- > 0);

            Bounds = new BriroVia.CGRect(0, 0, 15, 15);

            Update();
        }

        public override void Update()
        {
            if (Alpha == 0 && this.Emitter.ParentObjectView.Object.Value("power_level") == 0)
                return;

            // For a non-negative random value the step is 1 to 3.
            GrowthCount += 1 + (int)(Randomness.AppUtilities.NextRandomNumber() % 10 / 4f);
            // Size grows from 10 and reaches 20 when GrowthCount hits 150.
            Bounds = new BriroVia.CGRect(0, 0, 10 +  GrowthCount/15f, 10 + GrowthCount / 15f);

            // At a "deep_scene" of exactly 100 the vertical speed is re-rolled each frame.
            if (this.Emitter.ParentObjectView.Object.Value("deep_scene") == 100)
            {
                vector_y = Randomness.AppUtilities.NextRandomNumber() % 14 / 4f;
            }

            this.Position = new CocosSharp.CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);

            if (GrowthCount > 150) {
                // Past 150 growth steps the particle is moved to -100, -100, outside the view.
                this.Position = new CocosSharp.CCPoint(-100, -100);
            }

            if (this.Emitter.ParentObjectView.Object.BoolValue("snow"))
            {
                Vector_x = -1;
                // In snow the particle drifts left and fades by 0.1 per update.
                Alpha -= 0.1f;
            }
        }
    }
}
