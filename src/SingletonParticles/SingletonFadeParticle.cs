/*
 * A FadingParticle variant that launches from the emitter's point with a random horizontal step
 * and a negative vertical step that gravity-like increments reverse. The constructor is private,
 * so only code inside this class can create one. It sets no sprite itself and relies on the base
 * constructor's. Size grows 2 per frame. Alpha rises to about 0.1 and then fades slowly, and at
 * zero the particle moves to (50000, 50000).
 */
using FadingParticles;

namespace SingletonParticles
{
    class SingletonFadeParticle : FadingParticle
	{
		private SingletonFadeParticle(CocosSharp.CCPoint startPoint, BriroVia.ParticleEmitter particleEmitter) : base(startPoint, particleEmitter)
		{
		}
		public override void Reset()
		{
            unchecked
            {
                // For non-negative random numbers, Vector_x spans −2 to 1.98 in steps of 0.02, and
                // Vector_y spans −5 to −4.51.
                this.Vector_x = -2f + Randomness.AppUtilities.NextRandomNumber() % 200 / 50f;
                this.Vector_y = -5f + Randomness.AppUtilities.NextRandomNumber() % 50 / 100f;
                this.Size = 50f;
                this.Bounds = new BriroVia.CGRect(0f, 0f, 66f, 66f);
                this.Position = this.emitter.Point;
                this.SetSpinAngle(0f);
                this.Alpha = 0f;
                this.Update();
                return;
            }

		}
		public override void Update()
		{
            unchecked
			{
                // Starting at 50 and growing 2 per frame, size reaches 90 after 20 frames. Alpha
                // climbs 0.05 per step only while below 0.1, so it peaks near 0.1, then loses
                // 0.001 per frame for about 100 frames.
                if (this.Size >= 90f)
                {
                    this.Alpha -= 0.001f;
                    if (this.Alpha <= 0f)
                    {
                        this.Position = new CocosSharp.CCPoint(50000f, 50000f);
                        return;
                    }
                }
                else if (this.Alpha < 0.1)
                {
                    this.Alpha += 0.05f;
                }
				this.Size += 2f;
				this.SetSpinAngle(this.GetSpinAngle() + 2f);
                // Adding 0.3 per frame turns a starting step between −5 and −4.51 positive after
                // about 16 to 17 frames.
                this.Vector_y += 0.3f;
				this.Bounds = new BriroVia.CGRect(0f, 0f, this.Size, this.Size);
				this.SetSpinAngle(this.ElapsedFrames);
                this.Position = new CocosSharp.CCPoint(this.Position.X + this.vector_x, this.Position.Y + this.vector_y);
            }
		}

		
    }
}
