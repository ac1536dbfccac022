// Stand-in for CocosSharp's Box2D port: b2Body, b2BodyDef and b2BodyType (namespace Box2D.Dynamics).
// A body keeps what is set on it: type, position and angle (from its def and SetTransform), angular velocity, linear
// damping, user data, its fixtures (a linked list, newest first) and the joints attached to it. Its mass and centre
// of mass come from its fixtures' shapes and densities, as in Box2D (a dynamic body without mass weighs 1).
// ApplyForce accumulates a force and torque that the world clears after each Step; nothing integrates them, because
// the stand-in does not simulate physics.
using System;
using Box2D.Collision.Shapes;
using Box2D.Common;
using Box2D.Dynamics.Joints;

namespace Box2D.Dynamics
{
    public enum b2BodyType
    {
        b2_staticBody = 0,
        b2_dynamicBody = 2
    }

    public class b2BodyDef
    {
        public b2BodyType type = b2BodyType.b2_staticBody;
        public b2Vec2 position;
        public float angle;
        public object userData;
    }

    public class b2Body
    {
        public b2Fixture FixtureList;
        public b2JointEdge JointList;
        public float LinearDamping;
        public float Mass;
        public b2Body Next;
        public object UserData;
        public b2World World;

        internal b2Body Prev;
        internal bool Destroyed;

        private b2BodyType type;
        private b2Vec2 position;
        private float angle;
        private float angularVelocity;
        private b2Vec2 localCenter;
        private b2Vec2 force;
        private float torque;
        private bool awake = true;
        private bool sleepingAllowed = true;
        private bool fixedRotation;

        internal b2Body(b2BodyDef def, b2World world)
        {
            World = world;
            type = def.type;
            position = def.position;
            angle = def.angle;
            UserData = def.userData;
            ResetMassData();
        }

        public float Angle
        {
            get { return angle; }
        }

        public b2Vec2 Position
        {
            get { return position; }
        }

        public b2Vec2 WorldCenter
        {
            get
            {
                float c = (float)Math.Cos(angle);
                float s = (float)Math.Sin(angle);
                return new b2Vec2(
                    position.x + c * localCenter.x - s * localCenter.y,
                    position.y + s * localCenter.x + c * localCenter.y);
            }
        }

        // As in Box2D: a static body has no velocity, and setting one wakes the body.
        public float AngularVelocity
        {
            get { return angularVelocity; }
            set
            {
                if (type == b2BodyType.b2_staticBody)
                {
                    return;
                }
                if (value * value > 0f)
                {
                    SetAwake(true);
                }
                angularVelocity = value;
            }
        }

        public virtual b2Fixture CreateFixture(b2FixtureDef def)
        {
            b2Fixture fixture = new b2Fixture(this, def);
            fixture.Next = FixtureList;
            FixtureList = fixture;
            if (fixture.Density > 0f)
            {
                ResetMassData();
            }
            return fixture;
        }

        public virtual b2Fixture CreateFixture(b2Shape shape, float density)
        {
            b2FixtureDef def = new b2FixtureDef();
            def.shape = shape;
            def.density = density;
            return CreateFixture(def);
        }

        // Mass and centre of mass from the fixtures; a static body has none.
        public virtual void ResetMassData()
        {
            Mass = 0f;
            localCenter = new b2Vec2(0f, 0f);
            if (type != b2BodyType.b2_dynamicBody)
            {
                return;
            }

            float cx = 0f;
            float cy = 0f;
            for (b2Fixture f = FixtureList; f != null; f = f.Next)
            {
                if (f.Density == 0f)
                {
                    continue;
                }
                float mass;
                b2Vec2 center;
                f.Shape.ComputeMass(f.Density, out mass, out center);
                Mass += mass;
                cx += mass * center.x;
                cy += mass * center.y;
            }

            if (Mass > 0f)
            {
                localCenter = new b2Vec2(cx / Mass, cy / Mass);
            }
            else
            {
                Mass = 1f;
            }
        }

        public virtual void ApplyForce(b2Vec2 force, b2Vec2 point)
        {
            if (type != b2BodyType.b2_dynamicBody)
            {
                return;
            }
            if (!awake)
            {
                SetAwake(true);
            }
            b2Vec2 center = WorldCenter;
            this.force.x += force.x;
            this.force.y += force.y;
            torque += (point.x - center.x) * force.y - (point.y - center.y) * force.x;
        }

        internal void ClearForces()
        {
            force = new b2Vec2(0f, 0f);
            torque = 0f;
        }

        // As in Box2D: putting a body to sleep stops it.
        public virtual void SetAwake(bool flag)
        {
            awake = flag;
            if (!flag)
            {
                angularVelocity = 0f;
                ClearForces();
            }
        }

        public virtual void SetFixedRotation(bool flag)
        {
            if (flag == fixedRotation)
            {
                return;
            }
            fixedRotation = flag;
            angularVelocity = 0f;
            ResetMassData();
        }

        public virtual void SetSleepingAllowed(bool flag)
        {
            sleepingAllowed = flag;
            if (!flag)
            {
                SetAwake(true);
            }
        }

        public virtual void SetTransform(b2Vec2 position, float angle)
        {
            this.position = position;
            this.angle = angle;
        }

        public virtual void SetType(b2BodyType type)
        {
            if (type == this.type)
            {
                return;
            }
            this.type = type;
            ResetMassData();
            if (type == b2BodyType.b2_staticBody)
            {
                angularVelocity = 0f;
            }
            SetAwake(true);
            ClearForces();
        }
    }
}
