// Stand-in for CocosSharp's Box2D port: joints (namespace Box2D.Dynamics.Joints): b2Joint, b2JointDef, b2JointEdge,
// the mouse, revolute and weld joints and their defs. b2World.CreateJoint makes the joint that matches the def; a
// joint keeps its def's values (a mouse joint's target and maximum force can be changed) and is listed on both
// bodies' JointList. No joint is solved, so no joint pulls a body and a joint's reaction force is zero.
using Box2D.Common;

namespace Box2D.Dynamics.Joints
{
    public abstract class b2JointDef
    {
        public b2Body BodyA;
        public b2Body BodyB;
        public bool CollideConnected;

        internal abstract b2Joint Create();
    }

    public class b2JointEdge
    {
        public b2Joint Joint;
        public b2JointEdge Next;

        internal b2Body Other;
        internal b2JointEdge Prev;
    }

    public abstract class b2Joint
    {
        internal readonly b2JointEdge EdgeA = new b2JointEdge();
        internal readonly b2JointEdge EdgeB = new b2JointEdge();
        internal bool Destroyed;

        private readonly b2Body bodyA;
        private readonly b2Body bodyB;
        private readonly bool collideConnected;

        internal b2Joint(b2JointDef def)
        {
            bodyA = def.BodyA;
            bodyB = def.BodyB;
            collideConnected = def.CollideConnected;
            EdgeA.Joint = this;
            EdgeA.Other = bodyB;
            EdgeB.Joint = this;
            EdgeB.Other = bodyA;
        }

        public virtual b2Body GetBodyA()
        {
            return bodyA;
        }

        public virtual b2Body GetBodyB()
        {
            return bodyB;
        }
    }

    public class b2MouseJointDef : b2JointDef
    {
        public b2Vec2 target;
        public float maxForce;
        public float frequencyHz = 5f;

        internal override b2Joint Create()
        {
            return new b2MouseJoint(this);
        }
    }

    public class b2MouseJoint : b2Joint
    {
        private b2Vec2 target;
        private float maxForce;
        private readonly float frequencyHz;

        internal b2MouseJoint(b2MouseJointDef def) : base(def)
        {
            target = def.target;
            maxForce = def.maxForce;
            frequencyHz = def.frequencyHz;
        }

        public virtual float GetMaxForce()
        {
            return maxForce;
        }

        public virtual void SetMaxForce(float force)
        {
            maxForce = force;
        }

        // As in Box2D, moving the target wakes the dragged body.
        public virtual void SetTarget(b2Vec2 target)
        {
            GetBodyB().SetAwake(true);
            this.target = target;
        }
    }

    public class b2RevoluteJointDef : b2JointDef
    {
        public b2Vec2 localAnchorA;
        public b2Vec2 localAnchorB;
        public bool enableLimit;
        public float lowerAngle;
        public float upperAngle;
        public bool enableMotor;
        public float maxMotorTorque;

        internal override b2Joint Create()
        {
            return new b2RevoluteJoint(this);
        }
    }

    public class b2RevoluteJoint : b2Joint
    {
        private readonly b2Vec2 localAnchorA;
        private readonly b2Vec2 localAnchorB;
        private readonly bool enableLimit;
        private readonly float lowerAngle;
        private readonly float upperAngle;
        private readonly bool enableMotor;
        private readonly float maxMotorTorque;

        internal b2RevoluteJoint(b2RevoluteJointDef def) : base(def)
        {
            localAnchorA = def.localAnchorA;
            localAnchorB = def.localAnchorB;
            enableLimit = def.enableLimit;
            lowerAngle = def.lowerAngle;
            upperAngle = def.upperAngle;
            enableMotor = def.enableMotor;
            maxMotorTorque = def.maxMotorTorque;
        }

        // The force the joint applied in the last step (its impulse times inv_dt). No joint is solved, so it applied
        // none.
        public virtual b2Vec2 GetReactionForce(float inv_dt)
        {
            return new b2Vec2(0f, 0f);
        }
    }

    public class b2WeldJointDef : b2JointDef
    {
        public b2Vec2 localAnchorA;
        public b2Vec2 localAnchorB;

        internal override b2Joint Create()
        {
            return new b2WeldJoint(this);
        }
    }

    public class b2WeldJoint : b2Joint
    {
        private readonly b2Vec2 localAnchorA;
        private readonly b2Vec2 localAnchorB;

        internal b2WeldJoint(b2WeldJointDef def) : base(def)
        {
            localAnchorA = def.localAnchorA;
            localAnchorB = def.localAnchorB;
        }
    }
}
