// Stand-in for JigLibX's Box primitive, not the original: kept, though bodies collide by position.
using Microsoft.Xna.Framework;

namespace JigLibX.Geometry
{
    public class Box : Primitive
    {
        readonly Vector3 position, sideLengths;
        readonly Matrix orientation;

        /// <summary>A box with a corner at position and the given side lengths along its axes.</summary>
        public Box(Vector3 position, Matrix orientation, Vector3 sideLengths)
        {
            this.position = position;
            this.orientation = orientation;
            this.sideLengths = sideLengths;
        }
    }
}
