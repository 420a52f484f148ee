// Stand-in for XNA Framework 3.1's Ray, not the original.
using System;

namespace Microsoft.Xna.Framework
{
    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }

        // Distance along Direction to the plane, or null when the ray runs parallel to it or
        // points away from it.
        public float? Intersects(Plane plane)
        {
            float along = Vector3.Dot(plane.Normal, Direction);
            if (Math.Abs(along) < 1e-5f)
            {
                return null;
            }
            float distance = -(Vector3.Dot(plane.Normal, Position) + plane.D) / along;
            if (distance < 0f)
            {
                if (distance < -1e-5f)
                {
                    return null;
                }
                distance = 0f;
            }
            return distance;
        }
    }
}
