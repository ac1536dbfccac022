/*
 * A particle that fades in, grows slowly, spins and drifts, then fades out. Reset picks a small
 * random step, sets size 50 and alpha 0 at the start point, and runs one Update. Each Update
 * raises alpha until size reaches 90, then lowers it. Once alpha reaches zero it moves the
 * particle to (50000, 50000). ElapsedFrames and Size are protected so subclasses can reuse them.
 */
namespace FadingParticles
{
    class FadingParticle : BriroVia.ParticleView
	{
		public FadingParticle(CocosSharp.CCPoint startPoint, BriroVia.ParticleEmitter particleEmitter) : base(startPoint, particleEmitter)
		{
			this.Contents = GameObjects.SpriteCache.Create(Localization.ResourceStrings.DecryptResourceString(14244)).GetSprite();
		}
		/// <summary>
		/// Counts the Update calls that get past the fade-out check, and is also used as the spin
		/// angle.
		/// </summary>
		protected float ElapsedFrames;
		protected float Size;

		public override void Reset()
		{
			this.Vector_x = 0.1f + Randomness.AppUtilities.NextRandomNumber() % 40 / 100f;
			this.Vector_y = -0.07f + Randomness.AppUtilities.NextRandomNumber() % 50 / 1000f;
			this.Size = 50f;
			this.Bounds = new BriroVia.CGRect(0f, 0f, 66f, 66f);
			this.Position = base.start;
			this.SetSpinAngle(0f);
			this.Alpha = 0f;

            this.Update();

			return;
		}
		public override void Update()
		{
			unchecked
			{
				// Size grows 0.1 per frame from 50, so fade-out starts after about 400 frames. At
				// 0.003 per frame, a particle faded in to about 1 then needs about 334 more frames
				// to reach zero.
				if (this.Size >= 90f)
				{
					this.Alpha -= 0.003f;
					if (this.Alpha <= 0f)
					{
                        this.Position = new CocosSharp.CCPoint(50000f, 50000f);
                        return;
					}
				}
				else
				{
					if (this.Alpha < 1.0)
					{
						this.Alpha += 0.025f;
					}

				}
				this.Size += 0.1f;
				this.ElapsedFrames += 1f;
				this.Bounds = new BriroVia.CGRect(0f, 0f, this.Size, this.Size);
				this.SetSpinAngle(this.ElapsedFrames);
				this.Position = new CocosSharp.CCPoint(this.Position.X + this.vector_x, this.Position.Y + this.vector_y);
			}
		}

    }
}
