/*
 * Drop particles whose count and visibility follow a "deep_scene" value on the parent object,
 * which every Reset lowers by 0.1 and writes back. That level sets the emitter's particle limit,
 * and a particle is hidden once the limit falls to 1. Reset picks the speed and size, then a start
 * point that is not transparent in the parent view. Update adds to the vertical speed each frame,
 * so drops speed up as they fall.
 */
namespace App.Drops
{
    class DropParticle : BriroVia.ParticleView
    {
        public DropParticle(CocosSharp.CCPoint a, BriroVia.ParticleEmitter b) : base(a, b)
        {
            Bounds = new BriroVia.CGRect(0, 0, 11, 15);
        }

        public override void Reset()
        {
            var a = Emitter.ParentObjectView.Object.Value("deep_scene");

            a -= 0.1f;

            if (a < 0)
                a = 0;

            Emitter.ParentObjectView.Object.NumberValue("deep_scene", a);
            // Example: a level of 55 gives 5 + 1 = 6 particles.
            Emitter.Max_particles = (int)(a / 10) + 1;

            if (GameData.ResourceCache.GetDefaultCount() == 0)
                Emitter.Max_particles = Emitter.Max_particles / 3 + 1;

            if (Emitter.Max_particles == 1)
                Alpha = 0;
            else
                Alpha = 1;

            Vector_x = 0;
            Vector_y = Randomness.AppUtilities.NextRandomNumber() % 4;

            if (emitter.ParentObjectView.Object.Bool("IsGreen"))
            {
                // Green drops reverse and triple their vertical speed, and for a non-negative
                // random value drift sideways by -8 to 6.
                vector_y = -vector_y * 3;
                vector_x = (Randomness.AppUtilities.NextRandomNumber() % 8 - 4) * 2;
                Bounds = new BriroVia.CGRect(0, 0, 11, 11);
            }
            else
            {
                Bounds = new BriroVia.CGRect(0, 0, 11, vector_y + 11);
            }

            var b = 20;

            // The loop tries up to 21 random points in the top 100 rows, because b only counts
            // down while the point is transparent; if all are transparent, the last point is kept.
            do
            {
                this.Position = new CocosSharp.CCPoint(Randomness.AppUtilities.NextRandomNumber() % ((int)Emitter.ParentObjectView.Object.Width + 1), Randomness.AppUtilities.NextRandomNumber() % 100);
            }
            while (Emitter.ParentObjectView.IsTransparentAtXAndY((int)Position.X, (int)Position.Y) && b-- > 0);

            // This overrides the 11x11 green bounds whenever default resources exist.
            if (GameData.ResourceCache.GetDefaultCount() > 0)
                Bounds = new BriroVia.CGRect(0, 0, 11, vector_y + 11);

            Update();
        }

        public override void Update()
        {
            // A hidden drop with the level at zero stays where it is.
            if (Alpha == 0 && this.Emitter.ParentObjectView.Object.Value("deep_scene") == 0)
                return;

            vector_y += (1 + Randomness.AppUtilities.NextRandomNumber() % 4 / 4);
            this.Position = new CocosSharp.CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);

            if (this.Emitter.ParentObjectView.Object.BoolValue("snow")) {
                // Snow sets the sideways speed that later updates use.
                Vector_x = -3;
            } 
        }
    }
}
