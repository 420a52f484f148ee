// Stand-in for JigLibX's CollisionSkin, not the original: it keeps its primitives; bodies collide
// with planes by their positions alone, so the skin's own offset is not used and no collisions are
// recorded.
using System.Collections.Generic;
using JigLibX.Geometry;
using JigLibX.Math;
using JigLibX.Physics;

namespace JigLibX.Collision
{
    public class CollisionSkin
    {
        internal readonly List<Primitive> primitives = new List<Primitive>();
        readonly List<CollisionInfo> collisions = new List<CollisionInfo>();

        public CollisionSkin(Body owner)
        {
            Owner = owner;
        }

        public Body Owner { get; private set; }
        public List<CollisionInfo> Collisions { get { return collisions; } }

        public void AddPrimitive(Primitive primitive, MaterialProperties material)
        {
            primitives.Add(primitive);
        }

        public void AddPrimitive(Primitive primitive, int materialID)
        {
            primitives.Add(primitive);
        }

        public void ApplyLocalTransform(Transform transform)
        {
        }
    }
}
