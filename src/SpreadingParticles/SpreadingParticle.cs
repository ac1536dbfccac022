/*
 * A faint, spinning sprite that drifts along −Y and −X. Reset places it up to 49 to the right of
 * the start point at size 180 and alpha 0, then runs one Update. Updates fade it in while size is
 * under 220 and fade it out afterwards. When alpha reaches zero it moves the particle to (50000,
 * 50000).
 */
namespace SpreadingParticles
{
    class SpreadingParticle : BriroVia.ParticleView
	{
		public SpreadingParticle(CocosSharp.CCPoint startPoint, BriroVia.ParticleEmitter particleEmitter) : base(startPoint, particleEmitter)
		{
			this.Contents = GameObjects.SpriteCache.Create(Localization.ResourceStrings.DecryptResourceString(14244)).GetSprite();
		}
		protected float Age;
		protected float Size;

        public override void Reset()
		{
			this.Vector_y = -1f - Randomness.AppUtilities.NextRandomNumber() % 50 / 50f;
			// Both steps are random. For non-negative numbers, Vector_y lies in −1 to −1.98 and
			// Vector_x in 0 to −0.98, so particles fan out along −X.
			this.Vector_x = -(Randomness.AppUtilities.NextRandomNumber() % 50 / 50f);
			this.Position = new CocosSharp.CCPoint(this.start.X + Randomness.AppUtilities.NextRandomNumber() % 50, this.start.Y);
			this.SetSpinAngle(0f);
			this.Size = 180f;
			this.Alpha = 0f;
			this.Update();
			
		}
		public override void Update()
		{
            unchecked
			{
				// Size grows 0.1 per frame from 180, so fade-in lasts about 400 frames and alpha
				// stops near 0.23. The 0.003-per-frame fade-out then takes about 77 frames.
				if (this.Size < 220f)
				{
                    if (this.Alpha < 0.225)
					{
						this.Alpha += 0.01f;
					}
				}
				else
				{
					this.Alpha -= 0.003f;
					if (this.Alpha <= 0f)
					{
						this.Position = new CocosSharp.CCPoint(50000f, 50000f);
						return;
					}
				}

				this.Size += 0.1f;
				this.SetSpinAngle(this.GetSpinAngle() + 2f);
				this.Bounds = new BriroVia.CGRect(0f, 0f, this.Size, this.Size);
				this.Position = new CocosSharp.CCPoint(this.Position.X + this.vector_x, this.Position.Y + this.vector_y);

			}
		}

    }
}
