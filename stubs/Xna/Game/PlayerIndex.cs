// Stand-in for XNA Framework 3.1's PlayerIndex, not the original.
namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }
}
