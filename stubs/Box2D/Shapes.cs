// Stand-in for CocosSharp's Box2D port: the shapes (namespace Box2D.Collision.Shapes): b2Shape, b2CircleShape,
// b2EdgeShape, b2PolygonShape. A shape keeps its geometry; a fixture keeps its own copy (CreateFixture clones the
// shape, so callers may reuse one shape object for several fixtures). Each shape knows its area and centroid, which
// give a body its mass; nothing collides.
using System;
using Box2D.Common;

namespace Box2D.Collision.Shapes
{
    public abstract class b2Shape
    {
        public float Radius;

        internal b2Shape Clone()
        {
            return (b2Shape)MemberwiseClone();
        }

        // Mass of the shape at the given density and its centroid in body coordinates.
        internal abstract void ComputeMass(float density, out float mass, out b2Vec2 center);
    }

    public class b2CircleShape : b2Shape
    {
        internal override void ComputeMass(float density, out float mass, out b2Vec2 center)
        {
            mass = density * (float)Math.PI * Radius * Radius;
            center = new b2Vec2(0f, 0f);
        }
    }

    public class b2EdgeShape : b2Shape
    {
        internal b2Vec2 Vertex1;
        internal b2Vec2 Vertex2;

        public virtual void Set(b2Vec2 v1, b2Vec2 v2)
        {
            Vertex1 = v1;
            Vertex2 = v2;
        }

        // An edge has no area, so no mass.
        internal override void ComputeMass(float density, out float mass, out b2Vec2 center)
        {
            mass = 0f;
            center = new b2Vec2((Vertex1.x + Vertex2.x) / 2f, (Vertex1.y + Vertex2.y) / 2f);
        }
    }

    public class b2PolygonShape : b2Shape
    {
        // The project only builds boxes: half extents, centre and rotation in body coordinates.
        internal float HalfWidth;
        internal float HalfHeight;
        internal b2Vec2 Center;
        internal float Angle;

        public void SetAsBox(float hx, float hy)
        {
            SetAsBox(hx, hy, new b2Vec2(0f, 0f), 0f);
        }

        public void SetAsBox(float hx, float hy, b2Vec2 center, float angle)
        {
            HalfWidth = hx;
            HalfHeight = hy;
            Center = center;
            Angle = angle;
        }

        internal override void ComputeMass(float density, out float mass, out b2Vec2 center)
        {
            mass = density * 4f * HalfWidth * HalfHeight;
            center = Center;
        }
    }
}
