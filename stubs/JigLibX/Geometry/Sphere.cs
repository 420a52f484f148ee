// Stand-in for JigLibX's Sphere primitive, not the original: kept, though bodies collide by position.
using Microsoft.Xna.Framework;

namespace JigLibX.Geometry
{
    public class Sphere : Primitive
    {
        readonly Vector3 position;
        readonly float radius;

        public Sphere(Vector3 position, float radius)
        {
            this.position = position;
            this.radius = radius;
        }
    }
}
