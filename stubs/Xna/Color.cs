// Stand-in for the XNA Framework 3.1: Color (in Microsoft.Xna.Framework.Graphics, as in 3.1), with its named colours.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct Color
    {
        public byte R, G, B, A;
        public static readonly Color White = new Color(255, 255, 255), Black = new Color(0, 0, 0);

        public Color(byte r, byte g, byte b) : this(r, g, b, 255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public Color(Vector4 v) : this(C(v.X), C(v.Y), C(v.Z), C(v.W))
        {
        }

        static byte C(float f) => (byte)(Math.Max(0, Math.Min(1, f)) * 255 + 0.5f);
    }
}
