// Stand-in for CocosSharp 1.6's renderer, as far as code reads pixels back: what is visited between a
// CCRenderTexture's Begin and End is drawn into the render texture's pixels (draw-node primitives and sprites whose
// textures carry pixels or are image files), with the node's world transform and the blend function, as GL would.
// Nothing else is drawn: the screen itself stays text.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace CocosSharp
{
    internal static class Raster
    {
        // The render textures between Begin and End, innermost last.
        static readonly List<CCRenderTexture> targets = new List<CCRenderTexture>();

        internal static CCRenderTexture Target
        {
            get { return targets.Count > 0 ? targets[targets.Count - 1] : null; }
        }

        internal static void Push(CCRenderTexture target)
        {
            targets.Add(target);
        }

        internal static void Pop(CCRenderTexture target)
        {
            targets.Remove(target);
        }

        // The pixels of a target (RGBA, row 0 at the bottom as GL renders), width and height; point (x,y) of its
        // content space lands on pixel (x * width / content width, y * height / content height).
        static bool Surface(out byte[] pixels, out int width, out int height, out float sx, out float sy)
        {
            CCRenderTexture target = Target;
            pixels = null;
            width = height = 0;
            sx = sy = 1;
            Texture2D texture = target != null ? target.Texture.XNATexture : null;
            if (texture == null)
            {
                return false;
            }
            pixels = texture.Pixels;
            width = texture.Width;
            height = texture.Height;
            sx = target.ContentSize.Width > 0 ? width / target.ContentSize.Width : 1;
            sy = target.ContentSize.Height > 0 ? height / target.ContentSize.Height : 1;
            return true;
        }

        internal static void Clear(Texture2D texture, byte r, byte g, byte b, byte a)
        {
            byte[] pixels = texture.Pixels;
            lock (pixels)
            {
                for (int i = 0; i < pixels.Length; i += 4)
                {
                    pixels[i] = r;
                    pixels[i + 1] = g;
                    pixels[i + 2] = b;
                    pixels[i + 3] = a;
                }
            }
        }

        // A capsule (a segment with round ends) of the given radius, in node space, filled with the colour.
        internal static void Segment(CCAffineTransform world, CCPoint from, CCPoint to, float radius, CCColor4F color, CCBlendFunc blend)
        {
            byte[] pixels;
            int width, height;
            float sx, sy;
            if (!Surface(out pixels, out width, out height, out sx, out sy))
            {
                return;
            }
            CCPoint a = Apply(world, from), b = Apply(world, to);
            float ax = a.X * sx, ay = a.Y * sy, bx = b.X * sx, by = b.Y * sy;
            float r = radius * (float)Math.Sqrt(Math.Abs(world.A * world.D - world.B * world.C)) * (float)Math.Sqrt(Math.Abs(sx * sy));
            float dx = bx - ax, dy = by - ay;
            float length2 = dx * dx + dy * dy;
            int x0 = Math.Max(0, (int)Math.Floor(Math.Min(ax, bx) - r)), x1 = Math.Min(width - 1, (int)Math.Ceiling(Math.Max(ax, bx) + r));
            int y0 = Math.Max(0, (int)Math.Floor(Math.Min(ay, by) - r)), y1 = Math.Min(height - 1, (int)Math.Ceiling(Math.Max(ay, by) + r));
            lock (pixels)
            {
                for (int y = y0; y <= y1; y++)
                {
                    for (int x = x0; x <= x1; x++)
                    {
                        float px = x + 0.5f - ax, py = y + 0.5f - ay;
                        float t = length2 > 0 ? Math.Max(0, Math.Min(1, (px * dx + py * dy) / length2)) : 0;
                        float ex = px - t * dx, ey = py - t * dy;
                        if (ex * ex + ey * ey <= r * r)
                        {
                            Blend(pixels, (y * width + x) * 4, color.R, color.G, color.B, color.A, blend);
                        }
                    }
                }
            }
        }

        // A filled convex polygon (a rectangle is one), in node space.
        internal static void Polygon(CCAffineTransform world, CCPoint[] verts, int count, CCColor4F color, CCBlendFunc blend)
        {
            byte[] pixels;
            int width, height;
            float sx, sy;
            if (!Surface(out pixels, out width, out height, out sx, out sy) || verts == null || count < 3)
            {
                return;
            }
            count = Math.Min(count, verts.Length);
            var points = new CCPoint[count];
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < count; i++)
            {
                CCPoint p = Apply(world, verts[i]);
                points[i] = new CCPoint(p.X * sx, p.Y * sy);
                minX = Math.Min(minX, points[i].X);
                minY = Math.Min(minY, points[i].Y);
                maxX = Math.Max(maxX, points[i].X);
                maxY = Math.Max(maxY, points[i].Y);
            }
            int x0 = Math.Max(0, (int)Math.Floor(minX)), x1 = Math.Min(width - 1, (int)Math.Ceiling(maxX));
            int y0 = Math.Max(0, (int)Math.Floor(minY)), y1 = Math.Min(height - 1, (int)Math.Ceiling(maxY));
            lock (pixels)
            {
                for (int y = y0; y <= y1; y++)
                {
                    for (int x = x0; x <= x1; x++)
                    {
                        if (Inside(points, x + 0.5f, y + 0.5f))
                        {
                            Blend(pixels, (y * width + x) * 4, color.R, color.G, color.B, color.A, blend);
                        }
                    }
                }
            }
        }

        // A sprite: each target pixel its quad covers takes the texel under it, times the sprite's opacity.
        internal static void Sprite(CCAffineTransform world, CCSize contentSize, CCRect textureRect, CCTexture2D texture, bool flipY, byte opacity, CCBlendFunc blend)
        {
            byte[] pixels;
            int width, height;
            float sx, sy;
            Texture2D source = texture != null ? texture.DrawnPixels : null;
            if (source == null || contentSize.Width <= 0 || contentSize.Height <= 0 || !Surface(out pixels, out width, out height, out sx, out sy))
            {
                return;
            }
            byte[] texels = source.Pixels;
            if (texels.Length != source.Width * source.Height * 4)
            {
                return;   // only RGBA textures are drawn
            }
            if (ReferenceEquals(texels, pixels))
            {
                texels = (byte[])texels.Clone();
            }
            CCAffineTransform inverse = world.Inverse;
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (CCPoint corner in new[] { new CCPoint(0, 0), new CCPoint(contentSize.Width, 0), new CCPoint(0, contentSize.Height), new CCPoint(contentSize.Width, contentSize.Height) })
            {
                CCPoint p = Apply(world, corner);
                minX = Math.Min(minX, p.X * sx);
                minY = Math.Min(minY, p.Y * sy);
                maxX = Math.Max(maxX, p.X * sx);
                maxY = Math.Max(maxY, p.Y * sy);
            }
            int x0 = Math.Max(0, (int)Math.Floor(minX)), x1 = Math.Min(width - 1, (int)Math.Ceiling(maxX) - 1);
            int y0 = Math.Max(0, (int)Math.Floor(minY)), y1 = Math.Min(height - 1, (int)Math.Ceiling(maxY) - 1);
            float alpha = opacity / 255f;
            lock (pixels)
            {
                for (int y = y0; y <= y1; y++)
                {
                    for (int x = x0; x <= x1; x++)
                    {
                        CCPoint local = Apply(inverse, new CCPoint((x + 0.5f) / sx, (y + 0.5f) / sy));
                        if (local.X < 0 || local.Y < 0 || local.X >= contentSize.Width || local.Y >= contentSize.Height)
                        {
                            continue;
                        }
                        // the quad shows the texture's first row at its top, unless flipped
                        int u = (int)(textureRect.Origin.X + local.X / contentSize.Width * textureRect.Size.Width);
                        float fy = local.Y / contentSize.Height * textureRect.Size.Height;
                        int v = (int)(flipY ? textureRect.Origin.Y + fy : textureRect.Origin.Y + textureRect.Size.Height - fy);
                        if (u < 0 || v < 0 || u >= source.Width || v >= source.Height)
                        {
                            continue;
                        }
                        int t = (v * source.Width + u) * 4;
                        Blend(pixels, (y * width + x) * 4, texels[t] / 255f * alpha, texels[t + 1] / 255f * alpha,
                            texels[t + 2] / 255f * alpha, texels[t + 3] / 255f * alpha, blend);
                    }
                }
            }
        }

        // GL blending of a source colour onto the pixel at i: result = source * sfactor + destination * dfactor.
        static void Blend(byte[] pixels, int i, float r, float g, float b, float a, CCBlendFunc blend)
        {
            float dr = pixels[i] / 255f, dg = pixels[i + 1] / 255f, db = pixels[i + 2] / 255f, da = pixels[i + 3] / 255f;
            float[] s = { r, g, b, a }, d = { dr, dg, db, da };
            for (int c = 0; c < 4; c++)
            {
                float value = s[c] * Factor(blend.Source, c, s, d) + d[c] * Factor(blend.Destination, c, s, d);
                pixels[i + c] = CCColor4B.ToByte(Math.Max(0, Math.Min(1, value)));
            }
        }

        static float Factor(int factor, int c, float[] s, float[] d)
        {
            switch (factor)
            {
                case 0: return 0;
                case 1: return 1;
                case 0x0300: return s[c];
                case 0x0301: return 1 - s[c];
                case 0x0302: return s[3];
                case 0x0303: return 1 - s[3];
                case 0x0304: return d[3];
                case 0x0305: return 1 - d[3];
                case 0x0306: return d[c];
                case 0x0307: return 1 - d[c];
                default: return 0;
            }
        }

        static CCPoint Apply(CCAffineTransform t, CCPoint p)
        {
            return new CCPoint(t.A * p.X + t.C * p.Y + t.Tx, t.B * p.X + t.D * p.Y + t.Ty);
        }

        static bool Inside(CCPoint[] polygon, float x, float y)
        {
            bool inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                if ((polygon[i].Y > y) != (polygon[j].Y > y)
                    && x < (polygon[j].X - polygon[i].X) * (y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) + polygon[i].X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
