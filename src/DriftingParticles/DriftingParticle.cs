/*
 * A particle that starts with a sideways step of 2 and a vertical step of 0. Reset puts it at its
 * start point, sizes it and runs one Update so it appears already moved. Each later Update slows
 * the sideways step and enlarges the vertical one. Its sprite name joins two resource strings
 * around a value read from the emitter's parent object.
 */
using System;

namespace DriftingParticles
{
    class DriftingParticle : BriroVia.ParticleView
	{
		public DriftingParticle(CocosSharp.CCPoint startPoint, BriroVia.ParticleEmitter particleEmitter) : base(startPoint, particleEmitter)
		{
			this.Contents = GameObjects.SpriteCache.Create(Localization.ResourceStrings.DecryptResourceString(33198) + particleEmitter.ParentObjectView.Object.StringValue(Localization.ResourceStrings.DecryptResourceString(17168)) + Localization.ResourceStrings.DecryptResourceString(11860)).GetSprite();
			this.Alpha = 0.5f;
		}

        public override void Reset()
		{
			unchecked
			{
				this.Vector_x = 2f;
				this.Vector_y = 0f;
				this.Position = new CocosSharp.CCPoint(this.start.X, this.start.Y);
				this.Bounds = new BriroVia.CGRect(0f, 0f, 7f, this.vector_y + 7f);
                this.Update();
                return;
			}
		}
		public override void Update()
        {
            unchecked
			{
				// Damps the sideways step by 1% per frame: from 2 it is about 1.98 after one frame
				// and about 0.73 after 100 (2 × 0.99^100).
				this.vector_x *= 0.99f;
				// Adds 1 once Y is above 10, plus the random number's remainder by 4 divided by 4,
				// which for a non-negative number is 0, 0.25, 0.5 or 0.75.
				this.vector_y += ((this.Position.Y > 10f) ? 1 : 0)
					+ Randomness.AppUtilities.NextRandomNumber() % 4 / 4f;
				this.Position = new CocosSharp.CCPoint(this.Position.X + this.vector_x, this.Position.Y + this.vector_y);
			}
		}
    }
}
