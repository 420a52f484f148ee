// Stand-in for JigLibX's CollisionInfo and CollisionSkinInfo, not the originals: no contact is ever
// recorded, so none is made.
using Microsoft.Xna.Framework;

namespace JigLibX.Collision
{
    public class CollisionInfo
    {
        public Vector3 DirToBody0;
        public CollisionSkinInfo SkinInfo;
    }

    public class CollisionSkinInfo
    {
        public CollisionSkin Skin1;
    }
}
