// Stand-in for CocosSharp's Box2D port: contacts: b2Contact (namespace Box2D.Dynamics.Contacts), b2ContactListener
// and b2ContactImpulse (namespace Box2D.Dynamics). The stand-in finds no collisions, so it never creates a contact
// and never calls a listener; a listener set on the world is only kept.
using Box2D.Collision;
using Box2D.Dynamics.Contacts;

namespace Box2D.Dynamics.Contacts
{
    public class b2Contact : b2ReusedObject<b2Contact>
    {
        private readonly b2Fixture fixtureA;
        private readonly b2Fixture fixtureB;
        private readonly b2Manifold manifold = new b2Manifold();

        internal b2Contact(b2Fixture fixtureA, b2Fixture fixtureB)
        {
            this.fixtureA = fixtureA;
            this.fixtureB = fixtureB;
        }

        public virtual b2Fixture GetFixtureA()
        {
            return fixtureA;
        }

        public virtual b2Fixture GetFixtureB()
        {
            return fixtureB;
        }

        public virtual b2Manifold GetManifold()
        {
            return manifold;
        }
    }
}

namespace Box2D.Dynamics
{
    public struct b2ContactImpulse
    {
        public float[] normalImpulses;
    }

    public abstract class b2ContactListener
    {
        public virtual void BeginContact(b2Contact contact)
        {
        }

        public virtual void EndContact(b2Contact contact)
        {
        }

        public abstract void PreSolve(b2Contact contact, b2Manifold oldManifold);

        public abstract void PostSolve(b2Contact contact, ref b2ContactImpulse impulse);
    }
}
