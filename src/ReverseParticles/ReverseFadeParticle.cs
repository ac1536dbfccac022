/*
 * A short-lived puff that reuses FadingParticle's Size but replaces its motion. Reset places it at
 * the emitter's current point at size 10 and alpha 0.5, then runs one Update. Each Update fades it
 * quickly, grows it and spins it. A flag on the emitter's parent object decides which way it moves
 * along X. When alpha runs out it moves the particle to (50000, 50000).
 */
using System;
using FadingParticles;

namespace ReverseParticles
{
    class ReverseFadeParticle : FadingParticle
	{
        public ReverseFadeParticle(CocosSharp.CCPoint startPoint, BriroVia.ParticleEmitter particleEmitter) : base(startPoint, particleEmitter)
		{
			this.Contents = GameObjects.SpriteCache.Create(Localization.ResourceStrings.DecryptResourceString(14244)).GetSprite();
		}



        public override void Reset()
		{
			unchecked
			{
				// For non-negative random numbers, the horizontal step lies between −2 and −2.98
				// and the vertical step between 0 and −0.98.
				this.Vector_x = -2f - Randomness.AppUtilities.NextRandomNumber() % 50 / 50f;
				this.Vector_y = -(Randomness.AppUtilities.NextRandomNumber() % 50 / 50f);
                // Starts at the emitter's point at Reset time, not at the start point the particle
                // was built with.
                this.Position = this.emitter.Point;
                this.SetSpinAngle(0f);
				this.Size = 10f;
				this.Alpha = 0.5f;
                this.Update();
				return;
			}
		}
		public override void Update()
		{
			unchecked
			{
				// From 0.5, losing 0.03 per frame, alpha reaches zero on the 17th Update. By then
				// size has grown 16 times by 1.5, from 10 to 34.
				this.Alpha -= 0.03f;
				if (this.Alpha <= 0f)
				{
                    this.Position = new CocosSharp.CCPoint(50000f, 50000f);

					
					return;
				}

				this.Size += 1.5f;
	
				// When the flag is true, the horizontal step is subtracted, which mirrors the
				// motion along X.
				if (this.emitter.ParentObjectView.Object.BoolValue(Localization.ResourceStrings.DecryptResourceString(13322)))
				{
					this.Position = new CocosSharp.CCPoint(this.Position.X - this.vector_x, this.Position.Y + this.vector_y);
				}
				else
				{
					this.Position = new CocosSharp.CCPoint(this.Position.X + this.vector_x, this.Position.Y + this.vector_y);
					
				}
				this.Bounds = new BriroVia.CGRect(0f, 0f, this.Size, this.Size);
				this.SetSpinAngle(this.GetSpinAngle() + 6f);
			}
		}

    }
}
