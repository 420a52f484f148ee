// Stand-in for JigLibX's CollisionSkinPredicate1, not the original.
namespace JigLibX.Collision
{
    public abstract class CollisionSkinPredicate1
    {
        public abstract bool ConsiderSkin(CollisionSkin skin0);
    }
}
