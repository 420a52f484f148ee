// Stand-in for JigLibX's Sphere primitive, not the original: its shape is not kept, as bodies collide by position.
using Microsoft.Xna.Framework;

namespace JigLibX.Geometry
{
    public class Sphere : Primitive
    {
        public Sphere(Vector3 position, float radius)
        {
        }
    }
}
