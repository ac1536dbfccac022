using CocosSharp;
using Utils = Randomness.AppUtilities;

namespace BriroVia
{
	internal class Bee : ParticleView
	{
		public Bee (CCPoint point, ParticleEmitter parent) : base(point, parent)
		{
			DHImage image = DHImage.ImageNamed ("fish.png");
			var scale = 1.0f;
			Bounds = new CGRect (0, 0, image.Size.Width * scale, image.Size.Height * scale);
			Contents = image.CGImage;
		}
		public override void Reset ()
		{
			vector_x = (Utils.arc4random () % 8) / 8.0f - 0.5f;
			Vector_y = Utils.arc4random () % 8 / 16.0f - 1;
			Alpha = 1.0f;
			Position = new CCPoint (start.X + (Utils.arc4random () % 8) * 16, start.Y);
			Update ();
		}
		public override void Update ()
		{
			vector_y = Utils.arc4random () % 10 / 10;
			vector_x += ((Utils.arc4random () % 20) / 10) - 1;
			Position = new CCPoint (Position.X + vector_x, Position.Y + vector_y);
		}
	}
}
