// Stand-in for three XNA Framework 3.1 namespaces the game imports but takes no type from, not the original:
// one internal type each, so that the using directives compile.
namespace Microsoft.Xna.Framework.Storage
{
    internal static class Placeholder { }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    internal static class Placeholder { }
}

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    internal static class Placeholder { }
}
