// Stand-in for JigLibX's CollisionSystem, not the original: it keeps the static skins added to it;
// the physics system stops bodies on their planes.
using System.Collections.Generic;

namespace JigLibX.Collision
{
    public abstract class CollisionSystem
    {
        internal readonly List<CollisionSkin> skins = new List<CollisionSkin>();

        public bool UseSweepTests { get; set; }

        public void AddCollisionSkin(CollisionSkin skin)
        {
            skins.Add(skin);
        }
    }
}
