/*
 * Behaves as Bouncing.BounceParticle, except that each Reset mirrors the horizontal velocity that
 * the base Reset chose.
 */
using CocosSharp;

using BriroVia;

namespace FlippingParticles
{
    class FlippingParticle : Bouncing.BounceParticle
    {
        public FlippingParticle(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
        {
        }

        public override void Reset()
        {
            base.Reset();
            Vector_x = -Vector_x;
        }
    }
}
