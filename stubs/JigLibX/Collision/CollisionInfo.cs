// Stand-in for JigLibX's CollisionInfo and CollDetectInfo, not the originals: no contact is ever
// recorded, so none is made.
using Microsoft.Xna.Framework;

namespace JigLibX.Collision
{
    public class CollisionInfo
    {
        public Vector3 DirToBody0;
        public CollDetectInfo SkinInfo;
    }

    public struct CollDetectInfo
    {
        public CollisionSkin Skin1;
    }
}
