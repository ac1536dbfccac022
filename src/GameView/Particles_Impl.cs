/*
 * Three ParticleView variants that keep the emitter logic and change only how velocity is seeded
 * on Reset and applied on Update. Sparks and bounces restart with a reversed, reduced horizontal
 * speed and no vertical speed. Fade particles move against their parent object's velocity while
 * losing opacity.
 */
using System;
using CocosSharp;
using GameObjects;
using Randomness;
using BriroVia;

namespace Effects3
{
	class SparkParticle : ParticleView
	{
		public SparkParticle(CCPoint point, ParticleEmitter parent) : base(point, parent)
		{
			Contents = SpriteCache.Create("particle_dust.png").GetSprite();
		}

		public override void Update()
		{
			vector_x *= 0.9F;

            vector_y += 0.5F + (AppUtilities.NextRandomNumber() % 4 / 8);

			this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
		}
		public override void Reset()
		{
			base.Reset();

			// base.Reset has already run this class's Update once, so for example 18 becomes 16.2
			// and then -9.
			Vector_x = -Vector_x / 1.8F;

			Vector_y = 0;

			Bounds = new CGRect(0, 0, 5, 5);
		}
	}
}

namespace Effects
{
	class FadeParticle : ParticleView
	{

		public FadeParticle(CCPoint point, ParticleEmitter parent) : base(point, parent)
		{

			Contents = SpriteCache.Create("particle_dust.png").GetSprite();

			int size = 5 + AppUtilities.NextRandomNumber() % 10;

			Bounds = new CGRect(0, 0, size, size);

		}
		public override void Reset()
		{
			if (Opacity < 1) {
            Opacity = 0;
			}

			// Needs emitter.ParentObjectView set, including during the base constructor's Reset;
			// the jitter spans -5 to 4.
			Vector_x = (-emitter.ParentObjectView.Object.Vector_x / 2) + AppUtilities.NextRandomNumber() % 10 - 5;

			Vector_y = (-emitter.ParentObjectView.Object.Vector_y / 2) + AppUtilities.NextRandomNumber() % 10 - 5;

			if (emitter is null) {
                Position = start;
			} else {
                Position = emitter.Point;
			}
			this.Update();
		}
		public override void Update()
		{
			vector_x *= 0.95F;

			vector_y += 0.5F + (AppUtilities.NextRandomNumber() % 4 / 8);

			this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);

			if (Alpha > 0)
				Alpha -= 0.03F;
		}
	}
}

namespace Bouncing
{
	class BounceParticle : ParticleView
	{
		public BounceParticle(CCPoint point, ParticleEmitter parent) : base(point, parent)
		{

		}
		public override void Reset()
		{
			base.Reset();
			Vector_x = -Vector_x / 1.8F;
			Vector_y = 0;
		}
	}
}
