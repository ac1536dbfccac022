// Stand-in for CocosSharp's Box2D port: b2ReusedObject<T> (namespace Box2D), the base of b2Contact.
// Box2D pools its contacts through this class; the stand-in creates no contacts, so it keeps no pool.
namespace Box2D
{
    public abstract class b2ReusedObject<T> where T : b2ReusedObject<T>
    {
    }
}
