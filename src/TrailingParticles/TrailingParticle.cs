/*
 * A ScrollingParticle with its own sprite. It sets start and Emitter before calling Reset, because
 * Reset reads start and Update uses the emitter.
 */
using CocosSharp;

using BriroVia;

using ScrollingParticles;

namespace TrailingParticles
{
    class TrailingParticle : ScrollingParticle
    {
        public TrailingParticle(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
        {
            Contents = GameObjects.SpriteCache.Create(Localization.ResourceStrings.DecryptResourceString(33110)).GetSprite();
            start = origin;
            Emitter = particleEmitter;

            // With a positive count, the particle is drawn at 0.6 alpha and Reset sizes it.
            // Otherwise Reset leaves Bounds alone, so these 32x32 bounds persist.
            if(GameData.ResourceCache.GetDefaultCount() > 0)
            {
                Alpha = 0.6f;
            }
            else
            {
                Bounds = new CGRect(0, 0, 32, 32);
            }

            Reset();
        }
    }
}
