/*
 * Reacts only after Box2D solves a contact. It finds the largest normal impulse and drops weak
 * contacts. For each body's ObjectView, taken from its UserData, it dispatches the loaded
 * interactions by reflection to static methods on Interactions, named by capitalising the
 * identifier.
 */
namespace Collisions {
    using Box2D.Dynamics;
    using Box2D.Dynamics.Contacts;
    using Box2D.Collision;
    using System;
    using BriroVia;
    using System.Reflection;

    class PhysicsContactListener : b2ContactListener {
        public override void BeginContact(b2Contact a) { }

        public override void EndContact(b2Contact a) { }

        public override void PreSolve(b2Contact a, b2Manifold b) { }

        public override void PostSolve(b2Contact a, ref b2ContactImpulse b) {
            // Only the first pointCount impulse entries are valid for this manifold.
            int c = a.GetManifold().pointCount;
            float d = 0.0f;
            for (int n = 0; n < c; n++)
                d = Math.Max(d, b.normalImpulses[n]);
            if (d < 0.001)
                return;
            ObjectView e = (ObjectView)a.GetFixtureA().Body.UserData;
            ObjectView f = (ObjectView)a.GetFixtureB().Body.UserData;
            // A missing view on body A ends the call before body B is handled.
            if (e == null)
                return;

            foreach (var m in e.Object.Interactions) {
                if (!m.GetIsLoaded())
                    continue;
                // An identifier "bounce" resolves to a public method "Bounce"; no match gives null
                // and is skipped.
                MethodInfo ma = typeof(Interactions).GetMethod(m.GetIdentifier().Substring(0, 1).ToUpper() + m.GetIdentifier().Substring(1));
                if (ma != null)
                    ma.Invoke(null, new object[] { e, a, d });
            }

            if (f == null)
                return;

            foreach (var m in f.Object.Interactions) {
                if (!m.GetIsLoaded())
                    continue;
                MethodInfo ma = typeof(Interactions).GetMethod(m.GetIdentifier().Substring(0, 1).ToUpper() + m.GetIdentifier().Substring(1));
                if (ma != null)
                    ma.Invoke(null, new object[] { f, a, d });
            }
        }
    }
}
