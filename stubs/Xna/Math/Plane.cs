// Stand-in for XNA Framework 3.1's Plane, not the original.

namespace Microsoft.Xna.Framework
{
    public struct Plane
    {
        // Points p on the plane satisfy Dot(Normal, p) + D == 0.
        public Vector3 Normal;
        public float D;

        public Plane(Vector3 normal, float d) { Normal = normal; D = d; }
    }
}
