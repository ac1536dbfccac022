/*
 * A particle that spawns at y 1 at a random X and moves in a straight line at constant velocity.
 * Its bounds and speed both scale with one random size factor, and a boolean room property chooses
 * the larger or smaller range for that factor.
 */
using CocosSharp;

using BriroVia;

namespace SwayingParticles
{
    class SwayingParticle : ParticleView
    {
        public SwayingParticle(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
        {
            Contents = GameObjects.SpriteCache.Create(Localization.ResourceStrings.DecryptResourceString(33090)).GetSprite();
            // Emitters narrower than 1024 draw these particles at 0.2 alpha.
            if (particleEmitter.GetContentRect().size.Width < 1024)
            {
                Alpha = 0.2f;
            }
        }

        public override void Reset()
        {
            base.Reset();

            this.Position = new CCPoint((float)(Randomness.AppUtilities.NextRandomNumber() % ((int)emitter.RoomView().GetModel().GetRoomWidth() + 200)), 1);

            float size;
            // When the property is true the factor ends up in 0.5–2.45, otherwise in 0.5–0.975.
            if (ExtensionMethods.MyExtensions.BoolValue(Emitter.RoomView().GetModel().GetRoomProperties()[Localization.ResourceStrings.DecryptResourceString(5512)]))
            {
                size = Randomness.AppUtilities.NextRandomNumber() % 40 / 20.0f;
            }
            else
            {
                size = Randomness.AppUtilities.NextRandomNumber() % 20 / 40.0f;
            }
            size += 0.5f;

            Bounds = new CGRect(0, 0, 30 * size, 30 * size);

            // With a size of 1 the particle is 30x30 and moves by (-10, 40) per update, so larger
            // particles also move faster.
            Vector_x = -10 * size;
            Vector_y = 40 * size;
        }

        public override void Update()
        {
            // There is no acceleration, so the velocity stays as Reset set it.
            this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
        }
    }
}
