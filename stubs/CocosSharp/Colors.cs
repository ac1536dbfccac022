// Stand-in for CocosSharp 1.6: colour and blend value types (CCColor3B, CCColor4B, CCColor4F, CCBlendFunc).
using System;

namespace CocosSharp
{
    public struct CCColor3B
    {
        internal static readonly CCColor3B White = new CCColor3B(255, 255, 255);

        internal byte R, G, B;

        public CCColor3B(byte red, byte green, byte blue)
        {
            R = red;
            G = green;
            B = blue;
        }
    }

    public struct CCColor4B
    {
        public static readonly CCColor4B Black = new CCColor4B(0, 0, 0, 255);
        public static readonly CCColor4B Transparent = new CCColor4B(0, 0, 0, 0);

        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte A { get; set; }

        public CCColor4B(byte red, byte green, byte blue, byte alpha)
        {
            R = red;
            G = green;
            B = blue;
            A = alpha;
        }

        // Components 0..1.
        public CCColor4B(float red, float green, float blue, float alpha)
            : this(ToByte(red), ToByte(green), ToByte(blue), ToByte(alpha))
        {
        }

        internal static byte ToByte(float component)
        {
            return (byte)Math.Max(0, Math.Min(255, Math.Round(component * 255)));
        }

        public override bool Equals(object obj)
        {
            return obj is CCColor4B && this == (CCColor4B)obj;
        }

        public override int GetHashCode()
        {
            return R | (G << 8) | (B << 16) | (A << 24);
        }

        public static bool operator ==(CCColor4B p1, CCColor4B p2)
        {
            return p1.R == p2.R && p1.G == p2.G && p1.B == p2.B && p1.A == p2.A;
        }

        public static bool operator !=(CCColor4B p1, CCColor4B p2)
        {
            return !(p1 == p2);
        }
    }

    public struct CCColor4F
    {
        internal float R, G, B;

        public float A { get; set; }

        public CCColor4F(float red, float green, float blue, float alpha)
            : this()
        {
            R = red;
            G = green;
            B = blue;
            A = alpha;
        }

        public bool Equals(CCColor4F other)
        {
            return R == other.R && G == other.G && B == other.B && A == other.A;
        }

        public static implicit operator CCColor4B(CCColor4F point)
        {
            return new CCColor4B(point.R, point.G, point.B, point.A);
        }
    }

    public struct CCBlendFunc
    {
        public static readonly CCBlendFunc NonPremultiplied = new CCBlendFunc(0x0302, 0x0303);
        public static readonly CCBlendFunc Opaque = new CCBlendFunc(1, 0);
        internal static readonly CCBlendFunc AlphaBlend = new CCBlendFunc(1, 0x0303);

        internal int Source;
        internal int Destination;

        public CCBlendFunc(int src, int dst)
        {
            Source = src;
            Destination = dst;
        }
    }
}
