// Stand-in for JigLibX's Box primitive, not the original: its shape is not kept, as bodies collide by position.
using Microsoft.Xna.Framework;

namespace JigLibX.Geometry
{
    public class Box : Primitive
    {
        /// <summary>A box with a corner at position and the given side lengths along its axes.</summary>
        public Box(Vector3 position, Matrix orientation, Vector3 sideLengths)
        {
        }
    }
}
