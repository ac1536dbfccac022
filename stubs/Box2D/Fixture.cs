// Stand-in for CocosSharp's Box2D port: b2Fixture, b2FixtureDef and b2Filter (namespace Box2D.Dynamics).
// A fixture keeps its own copy of the shape, its density, friction, restitution, sensor flag and filter.
using Box2D.Collision.Shapes;

namespace Box2D.Dynamics
{
    public struct b2Filter
    {
        public ushort categoryBits;
        public ushort maskBits;
    }

    public class b2FixtureDef
    {
        public b2Shape shape;
        public float density;
        public float friction = 0.2f;
        public float restitution;
    }

    public class b2Fixture
    {
        public b2Body Body;
        public float Density;
        public float Friction;
        public b2Fixture Next;
        public float Restitution;

        internal b2Shape Shape;
        internal b2Filter Filter;
        private bool isSensor;

        internal b2Fixture(b2Body body, b2FixtureDef def)
        {
            Body = body;
            Shape = def.shape.Clone();
            Density = def.density;
            Friction = def.friction;
            Restitution = def.restitution;
            Filter.categoryBits = 0x0001;
            Filter.maskBits = 0xFFFF;
        }

        public bool IsSensor
        {
            get { return isSensor; }
            set
            {
                if (value != isSensor)
                {
                    isSensor = value;
                    Body.SetAwake(true);
                }
            }
        }

        public virtual void SetFilterData(b2Filter filter)
        {
            Filter = filter;
        }
    }
}
