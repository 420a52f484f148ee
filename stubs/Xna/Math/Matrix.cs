// Stand-in for XNA Framework 3.1's Matrix, not the original.
// Row vectors (v * M), translation in M41..M43, right-handed.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// XNA's Matrix implements IEquatable&lt;Matrix&gt; and overrides Equals, GetHashCode and
    /// ToString, but this stub defines only == and !=, so Equals(object) and GetHashCode fall back
    /// to ValueType's defaults. Of XNA's direction properties it keeps only Up, with no
    /// Translation, Forward or Right. Of the factory methods it lacks CreateFromQuaternion,
    /// CreateWorld, CreateOrthographic and many more.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity
        {
            get { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); }
        }

        public Vector3 Up { get { return new Vector3(M21, M22, M23); } }

        public static Matrix CreateTranslation(float x, float y, float z)
        {
            return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1);
        }

        public static Matrix CreateTranslation(Vector3 position) { return CreateTranslation(position.X, position.Y, position.Z); }

        public static Matrix CreateScale(float scale) { return CreateScale(new Vector3(scale)); }

        public static Matrix CreateScale(Vector3 scales)
        {
            return new Matrix(scales.X, 0, 0, 0, 0, scales.Y, 0, 0, 0, 0, scales.Z, 0, 0, 0, 0, 1);
        }

        public static Matrix CreateRotationX(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new Matrix(1, 0, 0, 0, 0, c, s, 0, 0, -s, c, 0, 0, 0, 0, 1);
        }

        public static Matrix CreateRotationY(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new Matrix(c, 0, -s, 0, 0, 1, 0, 0, s, 0, c, 0, 0, 0, 0, 1);
        }

        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new Matrix(c, s, 0, 0, -s, c, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            // z points from the target back to the camera; x = up × z, y = z × x.
            Vector3 z = cameraPosition - cameraTarget;
            z.Normalize();
            Vector3 x = new Vector3(cameraUpVector.Y * z.Z - cameraUpVector.Z * z.Y,
                cameraUpVector.Z * z.X - cameraUpVector.X * z.Z, cameraUpVector.X * z.Y - cameraUpVector.Y * z.X);
            x.Normalize();
            Vector3 y = new Vector3(z.Y * x.Z - z.Z * x.Y, z.Z * x.X - z.X * x.Z, z.X * x.Y - z.Y * x.X);
            return new Matrix(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                -Vector3.Dot(x, cameraPosition), -Vector3.Dot(y, cameraPosition), -Vector3.Dot(z, cameraPosition), 1);
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            if (fieldOfView <= 0f || fieldOfView >= Math.PI) throw new ArgumentOutOfRangeException("fieldOfView");
            if (nearPlaneDistance <= 0f) throw new ArgumentOutOfRangeException("nearPlaneDistance");
            if (farPlaneDistance <= 0f) throw new ArgumentOutOfRangeException("farPlaneDistance");
            if (nearPlaneDistance >= farPlaneDistance) throw new ArgumentOutOfRangeException("nearPlaneDistance");
            float yScale = 1f / (float)Math.Tan(fieldOfView * 0.5f);
            float depth = nearPlaneDistance - farPlaneDistance;
            return new Matrix(yScale / aspectRatio, 0, 0, 0, 0, yScale, 0, 0, 0, 0, farPlaneDistance / depth, -1,
                0, 0, nearPlaneDistance * farPlaneDistance / depth, 0);
        }

        public static Matrix Lerp(Matrix a, Matrix b, float amount)
        {
            return new Matrix(
                a.M11 + (b.M11 - a.M11) * amount, a.M12 + (b.M12 - a.M12) * amount, a.M13 + (b.M13 - a.M13) * amount, a.M14 + (b.M14 - a.M14) * amount,
                a.M21 + (b.M21 - a.M21) * amount, a.M22 + (b.M22 - a.M22) * amount, a.M23 + (b.M23 - a.M23) * amount, a.M24 + (b.M24 - a.M24) * amount,
                a.M31 + (b.M31 - a.M31) * amount, a.M32 + (b.M32 - a.M32) * amount, a.M33 + (b.M33 - a.M33) * amount, a.M34 + (b.M34 - a.M34) * amount,
                a.M41 + (b.M41 - a.M41) * amount, a.M42 + (b.M42 - a.M42) * amount, a.M43 + (b.M43 - a.M43) * amount, a.M44 + (b.M44 - a.M44) * amount);
        }

        // Used by Viewport.Unproject. A singular matrix gives infinities and NaNs.
        public static Matrix Invert(Matrix m)
        {
            // 2x2 determinants of the lower two rows (s) and the upper two rows (t).
            float s0 = m.M31 * m.M42 - m.M32 * m.M41, s1 = m.M31 * m.M43 - m.M33 * m.M41, s2 = m.M31 * m.M44 - m.M34 * m.M41;
            float s3 = m.M32 * m.M43 - m.M33 * m.M42, s4 = m.M32 * m.M44 - m.M34 * m.M42, s5 = m.M33 * m.M44 - m.M34 * m.M43;
            float t0 = m.M11 * m.M22 - m.M12 * m.M21, t1 = m.M11 * m.M23 - m.M13 * m.M21, t2 = m.M11 * m.M24 - m.M14 * m.M21;
            float t3 = m.M12 * m.M23 - m.M13 * m.M22, t4 = m.M12 * m.M24 - m.M14 * m.M22, t5 = m.M13 * m.M24 - m.M14 * m.M23;
            float inv = 1f / (t0 * s5 - t1 * s4 + t2 * s3 + t3 * s2 - t4 * s1 + t5 * s0);
            return new Matrix(
                (m.M22 * s5 - m.M23 * s4 + m.M24 * s3) * inv, (-m.M12 * s5 + m.M13 * s4 - m.M14 * s3) * inv,
                (m.M42 * t5 - m.M43 * t4 + m.M44 * t3) * inv, (-m.M32 * t5 + m.M33 * t4 - m.M34 * t3) * inv,
                (-m.M21 * s5 + m.M23 * s2 - m.M24 * s1) * inv, (m.M11 * s5 - m.M13 * s2 + m.M14 * s1) * inv,
                (-m.M41 * t5 + m.M43 * t2 - m.M44 * t1) * inv, (m.M31 * t5 - m.M33 * t2 + m.M34 * t1) * inv,
                (m.M21 * s4 - m.M22 * s2 + m.M24 * s0) * inv, (-m.M11 * s4 + m.M12 * s2 - m.M14 * s0) * inv,
                (m.M41 * t4 - m.M42 * t2 + m.M44 * t0) * inv, (-m.M31 * t4 + m.M32 * t2 - m.M34 * t0) * inv,
                (-m.M21 * s3 + m.M22 * s1 - m.M23 * s0) * inv, (m.M11 * s3 - m.M12 * s1 + m.M13 * s0) * inv,
                (-m.M41 * t3 + m.M42 * t1 - m.M43 * t0) * inv, (m.M31 * t3 - m.M32 * t1 + m.M33 * t0) * inv);
        }

        /// <summary>
        /// XNA also gives Matrix the + and - operators, unary minus, and * and / by a float, along
        /// with Add and Multiply methods; this stub has only the matrix-by-matrix product.
        /// </summary>
        public static Matrix operator *(Matrix a, Matrix b)
        {
            return new Matrix(
                a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41, a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
                a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43, a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
                a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41, a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
                a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43, a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
                a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41, a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
                a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43, a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
                a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41, a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
                a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43, a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44);
        }

        public static bool operator ==(Matrix a, Matrix b)
        {
            return a.M11 == b.M11 && a.M12 == b.M12 && a.M13 == b.M13 && a.M14 == b.M14
                && a.M21 == b.M21 && a.M22 == b.M22 && a.M23 == b.M23 && a.M24 == b.M24
                && a.M31 == b.M31 && a.M32 == b.M32 && a.M33 == b.M33 && a.M34 == b.M34
                && a.M41 == b.M41 && a.M42 == b.M42 && a.M43 == b.M43 && a.M44 == b.M44;
        }

        public static bool operator !=(Matrix a, Matrix b) { return !(a == b); }
    }
}
