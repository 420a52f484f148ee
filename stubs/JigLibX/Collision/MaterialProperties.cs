// Stand-in for JigLibX's MaterialProperties, not the original: kept, though bodies stop dead on
// ground planes whatever their material.
namespace JigLibX.Collision
{
    public struct MaterialProperties
    {
        readonly float elasticity, staticRoughness, dynamicRoughness;

        public MaterialProperties(float elasticity, float staticRoughness, float dynamicRoughness)
        {
            this.elasticity = elasticity;
            this.staticRoughness = staticRoughness;
            this.dynamicRoughness = dynamicRoughness;
        }
    }
}
