// Stand-in for CocosSharp's Box2D port: b2Vec2 (namespace Box2D.Common), the 2-D vector of the physics world.
namespace Box2D.Common
{
    // A struct with public fields, as in Box2D: callers mutate it in place (bodyDef.position.Set(x, y)).
    public struct b2Vec2
    {
        public float x;
        public float y;

        public b2Vec2(float x_, float y_)
        {
            x = x_;
            y = y_;
        }

        public float LengthSquared
        {
            get { return x * x + y * y; }
        }

        public void Set(float x_, float y_)
        {
            x = x_;
            y = y_;
        }
    }
}
