// Stand-in for JigLibX's Transform, not the original: a position and an orientation.
using Microsoft.Xna.Framework;

namespace JigLibX.Math
{
    public struct Transform
    {
        public Vector3 Position;
        public Matrix Orientation;

        public Transform(Vector3 position, Matrix orientation)
        {
            Position = position;
            Orientation = orientation;
        }
    }
}
