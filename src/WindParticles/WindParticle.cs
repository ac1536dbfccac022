/*
 * A particle that spawns at y 1 with random size, spin and sway. It drifts at a constant velocity
 * plus a cosine-shaped side sway, and fades while recording or when slow and past y 500. It is
 * hidden outside the room width with a 100 margin.
 */
using System;
using CocosSharp;

using BriroVia;

namespace WindParticles
{
    class WindParticle : ParticleView
    {
        private float swayAmplitude;
        private float swayPhase;

        public WindParticle(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
        {
            Contents = GameObjects.SpriteCache.Create(Localization.ResourceStrings.DecryptResourceString(33070)).GetSprite();
        }

        public override void Reset()
        {
            base.Reset();

            this.Position = new CCPoint((float)(Randomness.AppUtilities.NextRandomNumber() % ((int)emitter.RoomView().GetModel().GetRoomWidth() + 400)), 1);

            // The size lies between 0.5 and about 2.08, and bounds and velocity scale with it.
            float size = Randomness.AppUtilities.NextRandomNumber() % 20 / 12.0f;
            size += 0.5f;

            Alpha = 1;

            Bounds = BriroVia.CGRect.Make(0, 0, 10 * size, 10 * size);
            vector_x = -size / 2f;
            vector_y = 4 * size;

            SetSpinAngle(Randomness.AppUtilities.NextRandomNumber() % 350);

            swayAmplitude = Randomness.AppUtilities.NextRandomNumber() % 3 + 1;
            swayPhase = Randomness.AppUtilities.NextRandomNumber() % 350 / 180.0f;
        }

        public override void Update()
        {
            bool isRecording = GameData.ResourceCache.GetIsRecording();
            if(isRecording)
            {
                Alpha *= 0.95f;
            }

            float fallSpeed = vector_y;
            // A vertical speed below 4 means a size below 1, so small particles past y 500 lose 9%
            // alpha per update.
            if (this.Position.Y > 500 && fallSpeed < 4)
            {
                Alpha *= 0.91f;
            }

            float dd = swayPhase;
            // 0.15915494 is 1/(2π), which turns the phase into turns; the next two lines
            // approximate cos with parabolas, so phase 0 gives -0.25 × -4 = 1.
            dd *= 0.15915494f;
            dd -= (float)(0.25 + Math.Floor(dd + 0.25));
            dd *= 16 * (Math.Abs(dd) - 0.5f);
            float sway = dd * swayAmplitude;

            // A step of 0.1 gives a sway period of about 63 updates.
            swayPhase += 0.1f;

            // While recording, horizontal drift is five times faster and fall is twice as fast.
            float horizontalFactor = isRecording ? 5 : 1;
            float verticalFactor = isRecording ? 2 : 1;
            this.Position = new CCPoint(this.Position.X + sway + vector_x * horizontalFactor, this.Position.Y + vector_y * verticalFactor);

            this.Visible = (this.Position.X > 100 && this.PositionX - 100 < emitter.RoomView().GetModel().GetRoomWidth());
        }
    }
}
