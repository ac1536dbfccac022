// Stand-in for CocosSharp 1.6: geometry value types (CCPoint, CCSize, CCRect, CCAffineTransform, vertices, camera).
using System;

namespace CocosSharp
{
    public struct CCPoint
    {
        public float X;
        public float Y;

        public CCPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(CCPoint p)
        {
            return X == p.X && Y == p.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is CCPoint && Equals((CCPoint)obj);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 31);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "CCPoint : (x={0}, y={1})", X, Y);
        }

        public static bool operator ==(CCPoint p1, CCPoint p2)
        {
            return p1.Equals(p2);
        }

        public static bool operator !=(CCPoint p1, CCPoint p2)
        {
            return !p1.Equals(p2);
        }

        public static CCPoint operator -(CCPoint p1, CCPoint p2)
        {
            return new CCPoint(p1.X - p2.X, p1.Y - p2.Y);
        }
    }

    public struct CCPoint3
    {
        internal float X;
        internal float Y;
        internal float Z;

        public CCPoint3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public struct CCSize
    {
        public static readonly CCSize One = new CCSize(1, 1);

        public float Width;
        public float Height;

        public CCSize(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct CCRect
    {
        internal CCPoint Origin;
        public CCSize Size;

        public CCRect(float x, float y, float width, float height)
        {
            Origin = new CCPoint(x, y);
            Size = new CCSize(width, height);
        }

        internal float MinX { get { return Origin.X; } }
        internal float MinY { get { return Origin.Y; } }
        internal float MaxX { get { return Origin.X + Size.Width; } }
        internal float MaxY { get { return Origin.Y + Size.Height; } }
    }

    // x' = A*x + C*y + Tx, y' = B*x + D*y + Ty (the cocos layout).
    public struct CCAffineTransform
    {
        public static readonly CCAffineTransform Identity = new CCAffineTransform(1, 0, 0, 1, 0, 0);

        internal float A, B, C, D, Tx, Ty;

        internal CCAffineTransform(float a, float b, float c, float d, float tx, float ty)
        {
            A = a;
            B = b;
            C = c;
            D = d;
            Tx = tx;
            Ty = ty;
        }

        public float ScaleX
        {
            get { return (float)Math.Sqrt(A * A + B * B); }
        }

        public CCAffineTransform Inverse
        {
            get
            {
                float det = A * D - B * C;
                if (det == 0)
                {
                    return Identity;
                }
                float k = 1f / det;
                return new CCAffineTransform(k * D, -k * B, -k * C, k * A, k * (C * Ty - D * Tx), k * (B * Tx - A * Ty));
            }
        }

        public CCPoint Transform(CCPoint point)
        {
            return new CCPoint(A * point.X + C * point.Y + Tx, B * point.X + D * point.Y + Ty);
        }

        // The transform that applies t1 first, then t2.
        public static void Concat(ref CCAffineTransform t1, ref CCAffineTransform t2, out CCAffineTransform tOut)
        {
            tOut = new CCAffineTransform(
                t1.A * t2.A + t1.B * t2.C,
                t1.A * t2.B + t1.B * t2.D,
                t1.C * t2.A + t1.D * t2.C,
                t1.C * t2.B + t1.D * t2.D,
                t1.Tx * t2.A + t1.Ty * t2.C + t2.Tx,
                t1.Tx * t2.B + t1.Ty * t2.D + t2.Ty);
        }

        internal static CCAffineTransform Concat(CCAffineTransform t1, CCAffineTransform t2)
        {
            CCAffineTransform result;
            Concat(ref t1, ref t2, out result);
            return result;
        }

        // The axis-aligned box around a rect's four corners after the transform.
        internal CCRect Transform(CCRect rect)
        {
            CCPoint p1 = Transform(new CCPoint(rect.MinX, rect.MinY));
            CCPoint p2 = Transform(new CCPoint(rect.MaxX, rect.MinY));
            CCPoint p3 = Transform(new CCPoint(rect.MinX, rect.MaxY));
            CCPoint p4 = Transform(new CCPoint(rect.MaxX, rect.MaxY));
            float minX = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            float maxX = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X));
            float minY = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            float maxY = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y));
            return new CCRect(minX, minY, maxX - minX, maxY - minY);
        }
    }

    public struct CCVertex3F
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }

    public struct CCV3F_C4B_T2F
    {
        public CCVertex3F Vertices;
    }

    public struct CCV3F_C4B_T2F_Quad
    {
        public CCV3F_C4B_T2F BottomLeft;
        public CCV3F_C4B_T2F BottomRight;
        public CCV3F_C4B_T2F TopLeft;
        public CCV3F_C4B_T2F TopRight;
    }

    // Kept as state only: nothing is projected.
    public class CCCamera
    {
        internal CCCamera()
        {
        }

        public CCPoint3 CenterInWorldspace { get; set; }
        public CCPoint3 TargetInWorldspace { get; set; }
    }

    public enum CCDepthFormat
    {
        None
    }

    public enum CCLineCap
    {
        Round,
        Square
    }

    public enum CCRenderTargetUsage
    {
        DiscardContents
    }

    public enum CCSceneResolutionPolicy
    {
        ExactFit
    }

    public enum CCSurfaceFormat
    {
        Color
    }

    public enum CCTextAlignment
    {
        Left,
        Center,
        Right
    }
}
