// Stand-in for JigLibX's Capsule primitive, not the original: kept, though bodies collide by position.
using Microsoft.Xna.Framework;

namespace JigLibX.Geometry
{
    public class Capsule : Primitive
    {
        readonly Vector3 position;
        readonly Matrix orientation;
        readonly float radius, length;

        public Capsule(Vector3 position, Matrix orientation, float radius, float length)
        {
            this.position = position;
            this.orientation = orientation;
            this.radius = radius;
            this.length = length;
        }
    }
}
