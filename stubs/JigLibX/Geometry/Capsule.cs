// Stand-in for JigLibX's Capsule primitive, not the original: its shape is not kept, as bodies collide by position.
using Microsoft.Xna.Framework;

namespace JigLibX.Geometry
{
    public class Capsule : Primitive
    {
        public Capsule(Vector3 position, Matrix orientation, float radius, float length)
        {
        }
    }
}
