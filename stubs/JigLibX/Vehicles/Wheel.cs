// Stand-in for JigLibX's Wheel, not the original: it stays where it was put, upright and straight.
using Microsoft.Xna.Framework;

namespace JigLibX.Vehicles
{
    public class Wheel
    {
        internal Wheel(Vector3 pos)
        {
            Pos = pos;
            LocalAxisUp = Vector3.Up;
        }

        /// <summary>Steering and spin angles in degrees.</summary>
        public float SteerAngle { get; private set; }
        public float AxisAngle { get; private set; }
        public Vector3 Pos { get; private set; }
        public float Displacement { get; private set; }
        public Vector3 LocalAxisUp { get; private set; }
    }
}
