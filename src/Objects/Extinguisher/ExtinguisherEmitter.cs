/*
 * Makes a dust-like particle that drifts inside its emitter's content rectangle, steered by the
 * parent object's "curCount" and "starttime" values. Reset picks a random velocity and start
 * offset, then calls Update, which runs once per step. Update decides whether the particle is
 * active, damps and re-randomizes its velocity, mirrors and tilts the sprite toward its direction,
 * and bounces it off the rectangle's edges. While curCount is nonzero, every Update call of every
 * particle decrements that shared counter, so the emitter's particles count it down together.
 */
using System;
using CocosSharp;
using GameObjects;
using BriroVia;
using Randomness;
using Timestamps;

namespace DustParticles
{
    class DustParticle : ParticleView
    {
        /// <summary>
        /// Number of active steps FrameCounter may exceed before the particle rests; drawn once in
        /// the range 200 to 699.
        /// </summary>
        protected int Threshold;
        /// <summary>
        /// Rises by one on each active Update and falls by one otherwise, never dropping below
        /// zero.
        /// </summary>
        protected int FrameCounter;
        /// <summary>
        /// Steps left before the particle can become active again; counts down by one per Update
        /// and stays at or above zero.
        /// </summary>
        protected int Delay;

        public DustParticle(CCPoint startPosition, ParticleEmitter parentEmitter) : base(startPosition, parentEmitter, "water_3.png")
        {
            SpriteCache sprite;
            if (parentEmitter.spriteBatchNode.ChildrenCount < 4)
            {
                sprite = SpriteCache.Create("water_3.png");
            }
            else
            {
                sprite = SpriteCache.Create("water_3.png");
            }

            // Scale is one of ten values from 0.5 to 0.95; a remainder of 7 gives 7 / 20 + 0.5 =
            // 0.85.
            float scale = AppUtilities.NextRandomNumber() % 10 / 20f + 0.5f;

            Threshold = AppUtilities.NextRandomNumber() % 500 + 200;
            FrameCounter = 0;
            Delay = 0;

            // Each new particle is layered 20 units per child the emitter already holds.
            ZPosition = parentEmitter.ChildrenCount * 20;

            Contents = sprite.GetSprite();

            Bounds = new CGRect(0, 0, ContentSize.Width * scale, ContentSize.Height * scale);
        }

        public override void Reset()
        {
            // Horizontal speed starts between -0.5 and 0.375 in eighths; the position is offset
            // from start by 0 to 112 across in steps of 16 and by 0 to 40 up in steps of 8.
            vector_x = AppUtilities.NextRandomNumber() % 8 / 8f - 0.5f;
            Vector_y = AppUtilities.NextRandomNumber() % 8 / 16f - 1;
            Position = new CCPoint(start.X + AppUtilities.NextRandomNumber() % 8 * 16, start.Y + AppUtilities.NextRandomNumber() % 6 * 8);
            Alpha = 1;

            Update();
        }

        public override void Update()
        {
            bool active = false;

            // Activity is possible only while curCount is zero, no delay is pending, and starttime
            // minus now is above -10 seconds, so the start lies less than 10 seconds in the past
            // or in the future.
            if (emitter.ParentObjectView.Object.NumberValue("curCount") == 0)
            {
                if (Delay == 0 && emitter.ParentObjectView.Object.ObjectValue("starttime") is TimeStamp stamp)
                {
                    DateTime startTime = stamp.ToDateTime();
                    TimeSpan elapsed = startTime.Subtract(DateTime.Now);
                    if (elapsed.TotalSeconds > -10)
                    {
                        active = true;
                        // Past the threshold the particle rests for a random delay in tens; a
                        // remainder of 12 gives 120 steps.
                        if (FrameCounter > Threshold)
                        {
                            active = false;
                            Delay = AppUtilities.NextRandomNumber() % 50 * 10;
                        }
                    }
                }
            }
            else
            {
                // Above 392, horizontal speed is reversed and tripled, then clamped to ±5; for
                // example, 2 becomes -6 and then -5.
                if (emitter.ParentObjectView.Object.Value("curCount") > 392f)
                {
                    vector_x *= -3f;
                    if (vector_x > 5)
                        vector_x = 5f;
                    if (vector_x < -5)
                        vector_x = -5f;
                    vector_y = AppUtilities.NextRandomNumber() % 8 / 8f - 0.5f;
                }
                emitter.ParentObjectView.Object.NumberValue("curCount", emitter.ParentObjectView.Object.Value("curCount") - 1);
            }

            if (active)
                FrameCounter++;
            else
                FrameCounter--;

            if (FrameCounter < 0)
                FrameCounter = 0;

            Delay--;
            if (Delay < 0)
                Delay = 0;

            // Velocity loses 1% per step before any new kick is applied.
            vector_y *= 0.99f;
            vector_x *= 0.99f;

            if (active)
            {
                // Active particles get a vertical speed from 0 down to -7/13, and a fresh
                // horizontal speed of up to 49/40 in either direction once the old one decays
                // below a small random threshold.
                vector_y = -(AppUtilities.NextRandomNumber() % 8 / 13f);
                if (Math.Abs(vector_x) < 0.0002 + AppUtilities.NextRandomNumber() % 8 / 30d)
                {
                    vector_x = AppUtilities.NextRandomNumber() % 50 / 40f;
                    if (AppUtilities.NextRandomNumber() % 100 > 50)
                        vector_x = -vector_x;
                    vector_y = AppUtilities.NextRandomNumber() % 8 / 8f - 0.5f;
                }
            }
            else
            {
                // Inactive particles get a new horizontal speed below 0.2 plus a random fraction;
                // it points left if it was moving left, and otherwise only when the roll exceeds
                // 80.
                if (Math.Abs(vector_x) < 0.2 + AppUtilities.NextRandomNumber() % 8 / 30d)
                {
                    float previous = vector_x;
                    vector_x = AppUtilities.NextRandomNumber() % 50 / 40f;
                    if (previous < 0 || AppUtilities.NextRandomNumber() % 100 > 80)
                        vector_x = -vector_x;
                    vector_y = AppUtilities.NextRandomNumber() % 8 / 8f - 0.5f;
                }
            }

            if (vector_x < 0)
                this.ScaleX = -Math.Abs(this.ScaleX);
            else
                this.ScaleX = Math.Abs(this.ScaleX);

            // Active particles below Y 5 tilt 55 degrees toward their facing side; all others stay
            // upright.
            if (active && this.Position.Y < 5)
            {
                if (this.ScaleX < 0)
                    SetSpinAngle(-55);
                else
                    SetSpinAngle(55);
            }
            else
            {
                SetSpinAngle(0);
            }

            // Each axis is checked before moving and reverses if the next step would leave the
            // emitter's content rectangle, so the particle bounces off its edges.
            if (this.Position.X + vector_x < 0)
                vector_x = -vector_x;

            if (this.Position.X + vector_x > CGRect.GetMaxX(emitter?.GetContentRect()))
                vector_x = -vector_x;

            if (this.Position.Y + vector_y < 0)
                vector_y = -vector_y;

            if (this.Position.Y + vector_y > CGRect.GetMaxY(emitter?.GetContentRect()))
                vector_y = -vector_y;

            this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
        }
    }
}
