using System;
using Microsoft.Xna.Framework;
using JigLibX.Geometry;
using JigLibX.Math;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes
{
    /// <summary>
    /// Extension methods for vectors, random numbers and colors.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Converts a Vector2 to a Vector3 with 0 as the third component.
        /// </summary>
        /// <param name="vector2">The 2D vector to convert.</param>
        public static Vector3 v3(this Vector2 vector2)
        {
            return new Vector3(vector2.X, vector2.Y, 0);
        }

        /// <summary>
        /// Returns a vector perpendicular to vector2.
        /// </summary>
        /// <param name="vector2">A 2D vector to get the perpendicular for.</param>
        public static Vector2 perpendicular(this Vector2 vector2)
        {
            // This is a 90 degree counter-clockwise rotation, for example (1, 0) becomes (0, 1).
            // The length is unchanged.
            return new Vector2(-vector2.Y, vector2.X);
        }

        /// <summary>
        /// Returns a new, normalized version of the vector.
        /// </summary>
        /// <param name="vector2">A 2D vector.</param>
        public static Vector2 normalizedCopy(this Vector2 vector2)
        {
            // Normalizing a zero vector divides by a zero length and gives NaN components, so
            // callers must never pass Zero here. Use normalizedSafeCopy when Zero is possible.
            Trace.Assert(vector2 != Vector2.Zero);
            // Vector2 is a struct, so Normalize only changes this local copy and the caller's
            // vector is left as it was.
            var normalized = vector2;
            normalized.Normalize();
            return normalized;
        }

        /// <summary>
        /// Returns a new, normalized version of the vector.  Returns 'Zero' for the 'Zero' vector.
        /// </summary>
        /// <param name="vector2">A 2D vector.</param>
        public static Vector2 normalizedSafeCopy(this Vector2 vector2)
        {
            // Zero is returned as is to avoid the NaN result of normalizing a zero-length vector.
            if (vector2 == Vector2.Zero)
            {
                return Vector2.Zero;
            }
            var normalized = vector2;
            normalized.Normalize();
            return normalized;
        }

        /// <summary>
        /// Returns a 2D vector of each component randomized.
        /// </summary>
        /// <param name="random">The random number generator.</param>
        public static Vector2 randomHalfVector2(this Random random)
        {
            // Each component lies in [-0.5, 0.5), because NextDouble returns a value in [0, 1).
            var v = new Vector2(
                (float)TheGame.Random.NextDouble() - .5f,
                (float)TheGame.Random.NextDouble() - .5f);
            // Zero happens only when every draw is exactly 0.5. Replacing it keeps the result safe
            // to normalize.
            if (v == Vector2.Zero)
            {
                v = new Vector2(.5f, .5f);
            }
            return v;
        }

        /// <summary>
        /// Returns a 3D vector of each component randomized.
        /// Vector3.Zero will never be returned.
        /// </summary>
        /// <param name="random">The random number generator.</param>
        public static Vector3 randomHalfVector3(this Random random)
        {
            // Each component lies in [-0.5, 0.5).
            var v = new Vector3(
                (float)TheGame.Random.NextDouble() - .5f,
                (float)TheGame.Random.NextDouble() - .5f,
                (float)TheGame.Random.NextDouble() - .5f);
            // Same guard as the 2D version, so Vector3.Zero is never returned.
            if (v == Vector3.Zero)
            {
                v = new Vector3(.5f, .5f, .5f);
            }
            return v;
        }

        /// <summary>
        /// Returns a 2D vector of each component randomized.
        /// </summary>
        /// <param name="random">The random number generator.</param>
        public static Vector2 randomVector2(this Random random)
        {
            return new Vector2(
                (float) TheGame.Random.NextDouble(),
                (float) TheGame.Random.NextDouble());
        }

        /// <summary>
        /// Returns a 3D vector of each component randomized.  Vector3.Zero 
        /// will never be returned.
        /// </summary>
        /// <param name="random">The random number generator.</param>
        public static Vector3 randomVector3(this Random random)
        {
            var v = new Vector3(
                (float)TheGame.Random.NextDouble(),
                (float)TheGame.Random.NextDouble(),
                (float)TheGame.Random.NextDouble());
            // Zero happens only when all three draws are exactly 0. The fallback keeps the
            // documented promise that Zero is never returned.
            if (v == Vector3.Zero)
            {
                v = new Vector3(.5f, .5f, .5f);
            }
            return v;
        }

        /// <summary>
        /// Returns a random float between zero and one.
        /// </summary>
        /// <param name="random">The random number generator.</param>
        public static float randomFloat(this Random random)
        {
            return (float) TheGame.Random.NextDouble();
        }

        /// <summary>
        /// Returns a random float between negative a half and a half
        /// </summary>
        /// <param name="random">The random number generator.</param>
        public static float randomHalfFloat(this Random random)
        {
            // The result lies in [-0.5, 0.5).
            return (float)TheGame.Random.NextDouble() - .5f;
        }

        public static Vector3 toVector3(this Vector2 vector2)
        {
            return new Vector3(vector2.X, vector2.Y, 0.0f);
        }

        public static Vector3 toVector3(this Vector2 vector2, float z)
        {
            return new Vector3(vector2.X, vector2.Y, z);
        }

        public static Vector2 toVector2(this Vector3 vector3)
        {
            return new Vector2(vector3.X, vector3.Y);
        }

        public static Vector4 toVector4(this Vector3 vector)
        {
            // W is 0, so a matrix transform treats the result as a direction and applies no
            // translation.
            return new Vector4(vector.X, vector.Y, vector.Z, 0.0f);
        }

        /// <summary>
        /// Returns a vector with each component rounded down.
        /// </summary>
        public static Vector2 floor(this Vector2 vector)
        {
            // Floor rounds toward negative infinity, so (-1.5, 2.7) becomes (-2, 2), not (-1, 2).
            return new Vector2((float) Math.Floor(vector.X), (float) Math.Floor(vector.Y));
        }

        /// <summary>
        /// Returns a vector that's safe to normalize, potentially adjusting the input vector if it's 0.
        /// </summary>
        public static Vector2 ensureNotZero(this Vector2 vector)
        {
            // The fallback is the unit X axis, so a later Normalize never sees a zero length.
            return vector != Vector2.Zero ? vector : new Vector2(1, 0);
        }

        public static float Length2D(this Vector3 vector3)
        {
            // Z is dropped before measuring, so (3, 4, 12) gives 5.
            return vector3.toVector2().Length();
        }

        public static float squared(this float value)
        {
            // For example, 3 gives 9. Very large values overflow to infinity.
            return value * value;
        }

        /// <summary>
        /// Returns a copy of the color with a new alpha.
        /// </summary>
        public static Color fromAlpha(this Color color, float alpha)
        {
            // The byte channels are scaled to 0..1 to match the float constructor, so alpha is
            // also expected in 0..1. For example, R = 255 becomes 1.0. The 255f keeps this as
            // float division, because integer division would give only 0 or 1.
            return new Color(color.R / 255f, color.G / 255f, color.B / 255f, alpha);
        }

    }
}
