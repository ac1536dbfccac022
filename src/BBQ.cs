using CocosSharp;
using Utils = Randomness.AppUtilities;
namespace BriroVia
{
	internal class BBQ : ParticleView
	{
		public BBQ (CCPoint point, ParticleEmitter parent) : base(point, parent)
		{
			Contents = DHImage.ImageNamed ("bbq-flame.png").CGImage;
			Alpha = 1.0f;
			float height = 16 + (Utils.arc4random () % 10);
			Bounds = new CGRect (0, 0, 11, height);
		}
		public override void Reset ()
		{
			Vector_x = 0;
			Vector_y = -30;
			Position = new CCPoint (start.X + (Utils.arc4random () % 50)-25, start.Y);
			Update ();
		}
		public override void Update ()
		{
			Position = new CCPoint (Position.X + vector_x, Position.Y + vector_y + (Utils.arc4random () % 4));
		}
	}
}
