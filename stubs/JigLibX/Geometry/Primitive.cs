// Stand-in for JigLibX's Primitive, not the original: a shape in a collision skin.
namespace JigLibX.Geometry
{
    public abstract class Primitive
    {
    }
}
