// Stand-in for XNA Framework 3.1's Vector2, not the original.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Unlike XNA's Vector2, this stub has no UnitY, static Normalize, Lerp, Min, Max, Clamp,
    /// DistanceSquared or ToString override.
    /// </summary>
    public struct Vector2 : IEquatable<Vector2>
    {
        public float X;
        public float Y;

        public static Vector2 Zero { get { return new Vector2(); } }
        public static Vector2 One { get { return new Vector2(1f, 1f); } }
        public static Vector2 UnitX { get { return new Vector2(1f, 0f); } }

        public Vector2(float x, float y) { X = x; Y = y; }
        public Vector2(float value) { X = Y = value; }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public float LengthSquared() { return X * X + Y * Y; }

        public void Normalize()
        {
            float inverse = 1f / (float)Math.Sqrt(X * X + Y * Y);
            X *= inverse;
            Y *= inverse;
        }

        public static float Distance(Vector2 value1, Vector2 value2) { return (value1 - value2).Length(); }
        public static float Dot(Vector2 value1, Vector2 value2) { return value1.X * value2.X + value1.Y * value2.Y; }

        public static Vector2 Reflect(Vector2 vector, Vector2 normal)
        {
            float twiceDot = 2f * Dot(vector, normal);
            return new Vector2(vector.X - twiceDot * normal.X, vector.Y - twiceDot * normal.Y);
        }

        public static Vector2 Transform(Vector2 position, Matrix matrix)
        {
            return new Vector2(position.X * matrix.M11 + position.Y * matrix.M21 + matrix.M41,
                position.X * matrix.M12 + position.Y * matrix.M22 + matrix.M42);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator -(Vector2 value) { return new Vector2(-value.X, -value.Y); }
        public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
        public static Vector2 operator *(Vector2 value, float scale) { return new Vector2(value.X * scale, value.Y * scale); }
        public static Vector2 operator *(float scale, Vector2 value) { return new Vector2(value.X * scale, value.Y * scale); }

        /// <summary>
        /// XNA also divides a Vector2 by a Vector2 component-wise; this stub only divides by a
        /// float.
        /// </summary>
        public static Vector2 operator /(Vector2 value, float divider)
        {
            float inverse = 1f / divider;
            return new Vector2(value.X * inverse, value.Y * inverse);
        }

        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public bool Equals(Vector2 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397); }
    }
}
