// Stand-in for CocosSharp's Box2D port: b2Manifold (namespace Box2D.Collision), the contact points of a contact.
// The stand-in solves no contacts, so a manifold only exists as the object a b2Contact hands out.
namespace Box2D.Collision
{
    public class b2Manifold
    {
        public int pointCount;
    }
}
