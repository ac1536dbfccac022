/*
 * A FallingParticle with its own sprite and 25x25 bounds. Reset runs the base first, so the
 * falling velocities are kept and the base's 8x8 bounds are then replaced.
 */
using CocosSharp;

using BriroVia;

using FallingParticles;

namespace BigParticles
{
    class BigParticle : FallingParticle
    {
        public BigParticle(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
        {
            Contents = GameObjects.SpriteCache.Create(Localization.ResourceStrings.DecryptResourceString(32980)).GetSprite();
        }

        public override void Reset()
        {
            base.Reset();
            Bounds = new CGRect(0, 0, 25, 25);
        }
    }
}
