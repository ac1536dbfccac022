/*
 * A particle that starts at rest and gathers vertical speed. Reset sets both steps to 0 and shifts
 * X by the random number modulo 5. It sets 14-wide bounds only when the resource cache reports a
 * default count above zero, then runs one Update. Update grows the vertical step, never the
 * horizontal one, so X stays fixed.
 */
using System;

namespace ParticleLabels
{
    class TextDropParticle : BriroVia.ParticleView
	{

 

        public TextDropParticle(CocosSharp.CCPoint startPoint, BriroVia.ParticleEmitter particleEmitter) : base(startPoint, particleEmitter)
        {
            this.Contents = GameObjects.SpriteCache.Create(Localization.ResourceStrings.DecryptResourceString(33144) + particleEmitter.ParentObjectView.Object.StringValue(Localization.ResourceStrings.DecryptResourceString(16992)) + Localization.ResourceStrings.DecryptResourceString(11860)).GetSprite();
        }

        public override void Reset()
        {
            this.Vector_x = 0f;
            this.Vector_y = 0f;

            this.Position = new CocosSharp.CCPoint(this.start.X + Randomness.AppUtilities.NextRandomNumber() % 5, this.start.Y);

            // With a count of zero or less, Bounds is left as it was before this Reset.
            if (GameData.ResourceCache.GetDefaultCount() > 0)
            {
                this.Bounds = new BriroVia.CGRect(0f, 0f, 14f, this.vector_y + 14f);
            }
            this.Update();

            return;

        }
        public override void Update()
        {
            unchecked
{
            // The step gains 1 per frame once Y exceeds 10, plus a random 0 to 0.75 in quarter
            // steps for non-negative numbers. Below Y 10 only the random part applies.
            this.vector_y += ((this.Position.Y > 10f) ? 1 : 0)
                + Randomness.AppUtilities.NextRandomNumber() % 4 / 4f;

            this.Position = new CocosSharp.CCPoint(this.Position.X + this.vector_x, this.Position.Y + this.vector_y);
}
        }
    }
}
