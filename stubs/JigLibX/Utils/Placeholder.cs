// Stand-in for JigLibX's Utils namespace, not the original: Level.cs imports it and uses nothing from
// it, and a namespace of another assembly exists only with a type in it.
namespace JigLibX.Utils
{
    public static class Placeholder
    {
    }
}
