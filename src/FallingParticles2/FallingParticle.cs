/*
 * A particle that moves along +Y with constant acceleration. Reset starts it at the start point,
 * shifted along X by the random number modulo 5, with a vertical step of 4. It sets the bounds
 * once and runs one Update. Each Update adds 0.5 to the step before moving.
 */
using System;

namespace FallingParticles2
{
    class FallingParticle : BriroVia.ParticleView
	{
		public FallingParticle(CocosSharp.CCPoint startPoint, BriroVia.ParticleEmitter particleEmitter) : base(startPoint, particleEmitter)
		{
			this.Contents = GameObjects.SpriteCache.Create(Localization.ResourceStrings.DecryptResourceString(33144) + particleEmitter.ParentObjectView.Object.StringValue(Localization.ResourceStrings.DecryptResourceString(16992)) + Localization.ResourceStrings.DecryptResourceString(11860)).GetSprite();
		}

        public override void Reset()
		{
            unchecked
			{
				this.Vector_x = 0f;
				this.Vector_y = 4f;
				this.Position = new CocosSharp.CCPoint(this.start.X + Randomness.AppUtilities.NextRandomNumber() % 5, this.start.Y);
				// Height is the vertical step plus 8, and Update never changes Bounds.
				this.Bounds = new BriroVia.CGRect(0f, 0f, 6f, this.vector_y + 8f);
                this.Update();
                
                return;
			}
		}
		public override void Update()
		{
			unchecked
			{
				// Starting from a step of 4, the steps run 4.5, 5, 5.5 and so on. After n updates
				// the particle has moved 4n + 0.25n(n+1), for example 9.5 after two updates.
				this.vector_y += 0.5f;
			}
			this.Position = new CocosSharp.CCPoint(this.Position.X + this.vector_x, this.Position.Y + this.vector_y);
		}

    }
}
