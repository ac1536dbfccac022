/*
 * A WindParticle at half size that spawns over a narrower X range, from 0 to the room width plus
 * 199.
 */
using CocosSharp;

using BriroVia;

using WindParticles;

namespace SmallWindParticles
{
    class SmallWindParticle : WindParticle
    {
        public SmallWindParticle(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
        {
        }

        public override void Reset()
        {
            base.Reset();
            this.Position = new CCPoint((float)(Randomness.AppUtilities.NextRandomNumber() % ((int)emitter.RoomView().GetModel().GetRoomWidth() + 200)), 1);
            Bounds = BriroVia.CGRect.Make(0, 0, Bounds.size.Width * 0.5f, Bounds.size.Height * 0.5f);
        }

        public override void Update()
        {
            base.Update();
            // Overrides the horizontal visibility test that base.Update just applied, so the
            // particle is shown everywhere.
            this.Visible = true;
        }
    }
}
