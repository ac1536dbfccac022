// Stand-in for CocosSharp's Box2D port: b2World (namespace Box2D.Dynamics).
// The world keeps its bodies (a linked list through BodyList/Next, newest first, as in Box2D) and creates and
// destroys bodies and joints. It does not simulate physics: Step moves no body (positions and velocities stay as
// they were set), solves no joint and finds no contact, so the contact listener is kept but never called; like
// Box2D, Step clears the forces applied since the previous step.
using Box2D.Common;
using Box2D.Dynamics.Joints;

namespace Box2D.Dynamics
{
    public class b2World
    {
        private b2Vec2 gravity;
        private b2ContactListener contactListener;
        private bool continuousPhysics = true;
        private b2Body bodyList;

        public b2World(b2Vec2 gravity)
        {
            this.gravity = gravity;
        }

        public b2Body BodyList
        {
            get { return bodyList; }
        }

        public b2Body CreateBody(b2BodyDef def)
        {
            b2Body body = new b2Body(def, this);
            body.Next = bodyList;
            if (bodyList != null)
            {
                bodyList.Prev = body;
            }
            bodyList = body;
            return body;
        }

        // Destroys the joints attached to the body with it, as Box2D does. A body already destroyed is left alone.
        public void DestroyBody(b2Body b)
        {
            if (b.Destroyed)
            {
                return;
            }
            b.Destroyed = true;
            while (b.JointList != null)
            {
                DestroyJoint(b.JointList.Joint);
            }
            b.FixtureList = null;

            if (b.Prev != null)
            {
                b.Prev.Next = b.Next;
            }
            if (b.Next != null)
            {
                b.Next.Prev = b.Prev;
            }
            if (b == bodyList)
            {
                bodyList = b.Next;
            }
            // b.Next is left as it was, so a loop over BodyList that destroys the body it stands on carries on.
            b.Prev = null;
        }

        public b2Joint CreateJoint(b2JointDef def)
        {
            b2Joint joint = def.Create();
            Link(joint.EdgeA, def.BodyA);
            Link(joint.EdgeB, def.BodyB);
            return joint;
        }

        // A joint already destroyed (for example with one of its bodies) is left alone.
        public void DestroyJoint(b2Joint j)
        {
            if (j.Destroyed)
            {
                return;
            }
            j.Destroyed = true;
            Unlink(j.EdgeA, j.GetBodyA());
            Unlink(j.EdgeB, j.GetBodyB());
            j.GetBodyA().SetAwake(true);
            j.GetBodyB().SetAwake(true);
        }

        public void SetContactListener(b2ContactListener listener)
        {
            contactListener = listener;
        }

        public void SetContinuousPhysics(bool flag)
        {
            continuousPhysics = flag;
        }

        public void Step(float dt, int velocityIterations, int positionIterations)
        {
            for (b2Body b = bodyList; b != null; b = b.Next)
            {
                b.ClearForces();
            }
        }

        private static void Link(b2JointEdge edge, b2Body body)
        {
            edge.Prev = null;
            edge.Next = body.JointList;
            if (body.JointList != null)
            {
                body.JointList.Prev = edge;
            }
            body.JointList = edge;
        }

        private static void Unlink(b2JointEdge edge, b2Body body)
        {
            if (edge.Prev != null)
            {
                edge.Prev.Next = edge.Next;
            }
            if (edge.Next != null)
            {
                edge.Next.Prev = edge.Prev;
            }
            if (edge == body.JointList)
            {
                body.JointList = edge.Next;
            }
            edge.Prev = null;
            edge.Next = null;
        }
    }
}
