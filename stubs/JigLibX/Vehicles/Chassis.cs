// Stand-in for JigLibX's Chassis, not the original: a body with a 4 x 2 x 1 box skin.
using Microsoft.Xna.Framework;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Physics;

namespace JigLibX.Vehicles
{
    public class Chassis
    {
        readonly Vector3 dimsMin = new Vector3(-2, -1, -0.5f), dimsMax = new Vector3(2, 1, 0.5f);

        internal Chassis()
        {
            Body = new Body();
            Skin = new CollisionSkin(Body);
            Skin.AddPrimitive(new Box(dimsMin, Matrix.Identity, dimsMax - dimsMin), (int)MaterialTable.MaterialID.NotBouncyNormal);
            Body.CollisionSkin = Skin;
        }

        public Body Body { get; private set; }
        public CollisionSkin Skin { get; private set; }

        public void GetDims(out Vector3 min, out Vector3 max)
        {
            min = dimsMin;
            max = dimsMax;
        }
    }
}
