// Stand-in for JigLibX's Plane primitive, not the original: the points p with Dot(Normal, p) + D = 0,
// the normal pointing out of the ground.
using Microsoft.Xna.Framework;

namespace JigLibX.Geometry
{
    public class Plane : Primitive
    {
        internal readonly Vector3 Normal;
        internal readonly float D;

        public Plane(Vector3 normal, float d)
        {
            Normal = normal;
            D = d;
        }
    }
}
