// Stand-in for XNA Framework 3.1's Vector3, not the original.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Unlike XNA's Vector3, this stub has no Cross, Distance, static Normalize, Lerp,
    /// TransformNormal, component-wise * or / by a Vector3, or UnitX, UnitY, Down, Left and
    /// Backward.
    /// </summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X;
        public float Y;
        public float Z;

        public static Vector3 Zero { get { return new Vector3(); } }
        public static Vector3 One { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 UnitZ { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 Up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 Right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 Forward { get { return new Vector3(0f, 0f, -1f); } }

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = Y = Z = value; }
        public Vector3(Vector2 value, float z) { X = value.X; Y = value.Y; Z = z; }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        public float LengthSquared() { return X * X + Y * Y + Z * Z; }

        public void Normalize()
        {
            float inverse = 1f / (float)Math.Sqrt(X * X + Y * Y + Z * Z);
            X *= inverse;
            Y *= inverse;
            Z *= inverse;
        }

        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }

        public static Vector3 Transform(Vector3 position, Matrix m)
        {
            return new Vector3(position.X * m.M11 + position.Y * m.M21 + position.Z * m.M31 + m.M41,
                position.X * m.M12 + position.Y * m.M22 + position.Z * m.M32 + m.M42,
                position.X * m.M13 + position.Y * m.M23 + position.Z * m.M33 + m.M43);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 value) { return new Vector3(-value.X, -value.Y, -value.Z); }
        public static Vector3 operator *(Vector3 value, float scale) { return new Vector3(value.X * scale, value.Y * scale, value.Z * scale); }
        public static Vector3 operator *(float scale, Vector3 value) { return new Vector3(value.X * scale, value.Y * scale, value.Z * scale); }

        public static Vector3 operator /(Vector3 value, float divider)
        {
            float inverse = 1f / divider;
            return new Vector3(value.X * inverse, value.Y * inverse, value.Z * inverse);
        }

        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public bool Equals(Vector3 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919); }
    }
}
