// Stand-in for XNA Framework 3.1's Color (Microsoft.Xna.Framework.Graphics), not the original.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct Color
    {
        byte r, g, b, a;

        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(Color rgb, byte a) : this(rgb.r, rgb.g, rgb.b, a) { }
        public Color(Color rgb, float a) : this(rgb.r, rgb.g, rgb.b, ToByte(a)) { }
        public Color(float r, float g, float b, float a) : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a)) { }

        /// <summary>
        /// R, G and B are read-only here, unlike XNA, whose channels all have setters.
        /// </summary>
        public byte R { get { return r; } }
        public byte G { get { return g; } }
        public byte B { get { return b; } }
        public byte A { get { return a; } set { a = value; } }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color DarkGreen { get { return new Color(0, 100, 0); } }
        public static Color DarkSlateBlue { get { return new Color(72, 61, 139); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color LightGreen { get { return new Color(144, 238, 144); } }
        public static Color LimeGreen { get { return new Color(50, 205, 50); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }

        // 0..1 clamped, scaled to 0..255 and rounded.
        static byte ToByte(float value)
        {
            return (byte)Math.Round(MathHelper.Clamp(value, 0f, 1f) * 255f);
        }
    }
}
