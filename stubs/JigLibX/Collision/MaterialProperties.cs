// Stand-in for JigLibX's MaterialProperties, not the original: taken and dropped, as bodies stop dead
// on ground planes whatever their material.
namespace JigLibX.Collision
{
    public struct MaterialProperties
    {
        public MaterialProperties(float elasticity, float staticRoughness, float dynamicRoughness)
        {
        }
    }
}
