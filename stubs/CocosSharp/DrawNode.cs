// Stand-in for CocosSharp 1.6: CCDrawNode (keeps the primitives drawn into it: how many, and their bounds; when
// visited inside a render texture it draws them into its pixels, see Raster.cs).
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public class CCDrawNode : CCNode
    {
        readonly List<CCRect> primitives = new List<CCRect>();
        // what draws each primitive into a render texture: (world transform, blend)
        readonly List<Action<CCAffineTransform, CCBlendFunc>> painters = new List<Action<CCAffineTransform, CCBlendFunc>>();

        public CCDrawNode()
        {
            BlendFunc = CCBlendFunc.AlphaBlend;
        }

        public CCBlendFunc BlendFunc { get; set; }

        internal int PrimitiveCount
        {
            get { return primitives.Count; }
        }

        // The box around everything drawn, in node space (empty at the origin when nothing is drawn).
        internal CCRect DrawnBounds
        {
            get
            {
                if (primitives.Count == 0)
                {
                    return new CCRect(0, 0, 0, 0);
                }
                float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
                foreach (CCRect rect in primitives)
                {
                    minX = Math.Min(minX, rect.MinX);
                    minY = Math.Min(minY, rect.MinY);
                    maxX = Math.Max(maxX, rect.MaxX);
                    maxY = Math.Max(maxY, rect.MaxY);
                }
                return new CCRect(minX, minY, maxX - minX, maxY - minY);
            }
        }

        public void Clear()
        {
            primitives.Clear();
            painters.Clear();
        }

        public void DrawRect(CCRect rect, CCColor4B fillColor)
        {
            primitives.Add(rect);
            CCPoint[] corners = { new CCPoint(rect.MinX, rect.MinY), new CCPoint(rect.MaxX, rect.MinY), new CCPoint(rect.MaxX, rect.MaxY), new CCPoint(rect.MinX, rect.MaxY) };
            CCColor4F color = new CCColor4F(fillColor.R / 255f, fillColor.G / 255f, fillColor.B / 255f, fillColor.A / 255f);
            painters.Add((world, blend) => Raster.Polygon(world, corners, 4, color, blend));
        }

        public void DrawLine(CCPoint from, CCPoint to, float lineWidth, CCColor4B color, CCLineCap lineCap)
        {
            AddSegment(from, to, lineWidth / 2);
            CCColor4F color4F = new CCColor4F(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
            painters.Add((world, blend) => Raster.Segment(world, from, to, lineWidth / 2, color4F, blend));
        }

        public void DrawSegment(CCPoint from, CCPoint to, float radius, CCColor4F color, CCLineCap lineCap)
        {
            AddSegment(from, to, radius);
            painters.Add((world, blend) => Raster.Segment(world, from, to, radius, color, blend));
        }

        public void DrawPolygon(CCPoint[] verts, int count, CCColor4F fillColor, float borderWidth, CCColor4F borderColor, bool closePolygon)
        {
            if (verts == null || count <= 0)
            {
                return;
            }
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < count && i < verts.Length; i++)
            {
                minX = Math.Min(minX, verts[i].X);
                minY = Math.Min(minY, verts[i].Y);
                maxX = Math.Max(maxX, verts[i].X);
                maxY = Math.Max(maxY, verts[i].Y);
            }
            float border = borderWidth / 2;
            primitives.Add(new CCRect(minX - border, minY - border, maxX - minX + 2 * border, maxY - minY + 2 * border));
            CCPoint[] points = (CCPoint[])verts.Clone();
            painters.Add((world, blend) =>
            {
                Raster.Polygon(world, points, count, fillColor, blend);
                for (int i = 0; border > 0 && i < count && i < points.Length; i++)
                {
                    if (i + 1 < count || closePolygon)
                    {
                        Raster.Segment(world, points[i], points[(i + 1) % count], border, borderColor, blend);
                    }
                }
            });
        }

        // Draw time: inside a render texture, the primitives are drawn into it.
        protected override void VisitRenderer(ref CCAffineTransform worldTransform)
        {
            if (Raster.Target == null)
            {
                return;
            }
            foreach (Action<CCAffineTransform, CCBlendFunc> paint in painters.ToArray())
            {
                paint(worldTransform, BlendFunc);
            }
        }

        void AddSegment(CCPoint from, CCPoint to, float halfWidth)
        {
            float minX = Math.Min(from.X, to.X) - halfWidth;
            float minY = Math.Min(from.Y, to.Y) - halfWidth;
            float maxX = Math.Max(from.X, to.X) + halfWidth;
            float maxY = Math.Max(from.Y, to.Y) + halfWidth;
            primitives.Add(new CCRect(minX, minY, maxX - minX, maxY - minY));
        }
    }
}
