/*
 * Rain particle that restarts with a strong negative velocity on both axes and grows with its
 * horizontal speed.
 */
using System;
using CocosSharp;
using Randomness;
using BriroVia;

namespace Rain
{
	class RainParticle : ParticleView
	{
		public RainParticle(CCPoint point, ParticleEmitter parent) : base(point, parent)
		{
		}

		public override void Reset()
		{
			base.Reset();
            // The horizontal speed is -13 to about -28 and the vertical speed is -15 to about
            // -20.3; size is twice the horizontal speed, so -20 gives 40.
            Vector_x = (-13F - (AppUtilities.NextRandomNumber() % 3000 / 200F));
			Vector_y = (-15F - (AppUtilities.NextRandomNumber() % 80 / 15F));
		}
		public override void Update()
		{
			vector_x *= 0.99F;

			vector_y += 1 + (AppUtilities.NextRandomNumber() % 4 / 8);
			this.Bounds = new CGRect(0, 0, Math.Abs(vector_x * 2), Math.Abs(vector_x * 2));
            this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
		}
	}
}
