using System;
using Android.Content;
using CocosSharp;
using Utils = Randomness.AppUtilities;

namespace BriroVia
{
	internal class Fish : ParticleView
	{
        protected int max_food;
        protected int food;
        protected int hunger;
        public Fish (CCPoint point, ParticleEmitter parent) : base(point, parent, "fish.png")
		{
            DHImage image;
            if(parent.spriteBatchNode.ChildrenCount < 4)
            {
                image = DHImage.ImageNamed("fish.png");
            }
            else
            {
                image = DHImage.ImageNamed("fish2.png");
            }
            var scale = ((Utils.arc4random()%10)/20.0f)+0.5f;
            max_food = ((int)(Utils.arc4random() % 500)) + 200;
            food = 0;
            hunger = 0;
            ZPosition = parent.ChildrenCount * 20; //put all the fish on different zPosition, so they don't alternate rendering, which creates aliasing
            Contents = image.CGImage;
			Bounds = new CGRect(0, 0, ContentSize.Width * scale, ContentSize.Height * scale);
		}
		public override void Reset ()
		{
			vector_x = (Utils.arc4random () % 8) / 8.0f - 0.5f;
			Vector_y = Utils.arc4random () % 8 / 16.0f - 1;
			Alpha = 1.0f;
			Position = new CCPoint (start.X + (Utils.arc4random () % 8) * 16, start.Y + (Utils.arc4random () % 6) * 8);
			Update ();
		}
		public override void Update ()
		{
            var eating = false;
            if (emitter.ParentObjectView.Object.NumberValue("scare") != 0)
            {
                //  We've been startled by something - hide the next time we come around
                var scareTime = emitter.ParentObjectView.Object.Value("scare");
                if(scareTime > (400-8))
                {
                    vector_x *= -3; //dart away
                    if (vector_x > 5)//max speed
                    {
                        vector_x = 5.0f;
                    }
                    if (vector_x < -5)
                    {
                        vector_x = -5.0f;
                    }
                    vector_y = (Utils.arc4random() % 8) / 8.0f - 0.5f; //go up or down
                }
                emitter.ParentObjectView.Object.NumberValue("scare",scareTime-1);
            }
            else if ((hunger == 0) && (emitter.ParentObjectView.Object.ObjectValue("food") is Timestamps.TimeStamp))
            {
                var foodDate = ((Timestamps.TimeStamp)emitter.ParentObjectView.Object.ObjectValue("food")).ToDateTime();
                if (foodDate.Subtract(DateTime.UtcNow).TotalSeconds > -10)
                {
                    eating = true;
                    if (food > max_food)
                    {
                        eating = false;
                        hunger = ((int)(Utils.arc4random() % 50)) * 10;
                    }

                }
            }
            if(eating)
            {
                food++;
            }
            else
            {
                food--;
            }
            if(food < 0)
            {
                food = 0;
            }
            hunger--;
            if(hunger < 0)
            {
                hunger = 0;
            }
            vector_y *= 0.99f;
            vector_x *= 0.99f;
            if (eating)
            {
                vector_y = -((Utils.arc4random() % 8) / 13.0f);
                if (Math.Abs(vector_x) < 0.0002 + ((Utils.arc4random() % 8) / 30.0))
                {
                    vector_x = (Utils.arc4random() % 50) / 40.0f;
                    if ((Utils.arc4random() % 100) > 50)
                        vector_x = -vector_x;
                    vector_y = ((Utils.arc4random() % 8) / 8.0f) - 0.5f; //go up or down
                }
            }
            else if (Math.Abs(vector_x) < 0.2 + ((Utils.arc4random() % 8) / 30.0))
			{
                var lastX = vector_x;
                vector_x = (Utils.arc4random() % 50) / 40.0f;
                if ((lastX<0)||((Utils.arc4random() % 100) > 80))
                    vector_x = -vector_x;
                vector_y = ((Utils.arc4random() % 8) / 8.0f) - 0.5f; //go up or down
            } 
            if (vector_x < 0)
			{
				ScaleX = -System.Math.Abs (ScaleX);
			} else
			{
				ScaleX = System.Math.Abs (ScaleX);
			}
            if (eating && (Position.Y < 5))
            {
                if (ScaleX < 0)
                {
                    Rotation = -55;
                }
                else
                {
                    Rotation = 55;
                }
            }
            else
            {
                Rotation = 0;
            }
			if((Position.X+vector_x) < 0)
			{
				vector_x = -vector_x;
			}
			if((Position.X+vector_x) > CGRect.GetMaxX (emitter?.Bounds))
			{
				vector_x = -vector_x;
			}
			if((Position.Y+vector_y) < 0)
			{
				vector_y = -vector_y;
			}
			if((Position.Y+vector_y) > CGRect.GetMaxY (emitter?.Bounds))
			{
				vector_y = -vector_y;
			}
			Position = new CCPoint (Position.X + vector_x, Position.Y + vector_y);
		}
	}
}
