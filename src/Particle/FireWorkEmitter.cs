/*
 * Defines three simple ParticleView subclasses: a sprite-based drifting particle and two falling
 * particles, rain and streak. Each Reset sets an initial velocity and a randomized position around
 * the emitter's start point, then calls Update once. Each Update moves the particle by its
 * velocity, and the falling types add a small random vertical jitter.
 */
using CocosSharp;
using GameObjects;
using BriroVia;
using Randomness;


namespace DriftParticles2
{
    class DriftParticle : ParticleView
    {
        public DriftParticle(CCPoint startPosition, ParticleEmitter parentEmitter) : base(startPosition, parentEmitter)
        {
            SpriteCache sprite = SpriteCache.Create("torch_star.png");
            float scale = 1f;
            // Bounds match the sprite's own size at full scale.
            Bounds = new CGRect(0, 0, sprite.GetSize().Width * scale, sprite.GetSize().Height * scale);
            Contents = sprite.GetSprite();
        }

        public override void Reset()
        {      
            // Horizontal speed starts between -0.5 and 0.375; the start point is spread 0 to 112
            // to the right in steps of 16, at the start height.
            vector_x = AppUtilities.NextRandomNumber() % 8 / 8f - 0.5f;
            Vector_y = AppUtilities.NextRandomNumber() % 8 / 16f - 1;
            Alpha = 1;
            Position = new CCPoint(start.X + AppUtilities.NextRandomNumber() % 8 * 16, start.Y);

            Update();
        }

        public override void Update()
        {
            // Every step redraws the vertical speed and adds a random change to the horizontal
            // speed before moving.
            vector_y = AppUtilities.NextRandomNumber() % 10 / 10;
            vector_x += AppUtilities.NextRandomNumber() % 20 / 10  - 1;
            this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
        }
    }
}

namespace Particles
{
    class RainParticle : ParticleView
    {
        public RainParticle(CCPoint startPosition, ParticleEmitter parentEmitter) : base(startPosition, parentEmitter)
        {
            Alpha = 1;
            // Height varies from 6 to 15 per particle, with a fixed width of 6.
            float height = 6 + AppUtilities.NextRandomNumber() % 10;

            Bounds = new CGRect(0, 0, 6, height);
        }

        public override void Reset()
        {
            // Initial velocity is 0 across and -30 vertically; start X is spread from 11 left to
            // 10 right of start.X.
            Vector_x = 0;
            Vector_y = -30;
            this.Position = new CCPoint(start.X + AppUtilities.NextRandomNumber() % 22 - 11, start.Y);
            Update();
        }

        public override void Update()
        {
            // Moves by the current velocity plus a random 0 to 2 upward jitter.
            this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y + AppUtilities.NextRandomNumber() % 3);
        }
    }
}

namespace StreakParticles
{
    class StreakParticle : ParticleView
    {
        public StreakParticle(CCPoint startPosition, ParticleEmitter parentEmitter) : base(startPosition, parentEmitter)
        {
            Contents = SpriteCache.Create("red.png").GetSprite();
            Alpha = 1;

            // Taller and wider than rain: height 16 to 25, width 11.
            float height = 16 + AppUtilities.NextRandomNumber() % 10;

            Bounds = new CGRect(0, 0, 11, height);
        }

        public override void Reset()
        {
            Vector_x = 0;
            Vector_y = -30;
            // Start X is spread from 25 left to 24 right of start.X.
            this.Position = new CCPoint(start.X + AppUtilities.NextRandomNumber() % 50 - 25, start.Y);
            Update();
        }

        public override void Update()
        {
            // Adds a random 0 to 3 upward jitter to each vertical step.
            this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y + AppUtilities.NextRandomNumber() % 4);
        }
    }
}
