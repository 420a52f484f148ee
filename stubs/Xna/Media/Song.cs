// Stand-in for XNA Framework 3.1's Song, not the original: silent; only loaded and handed to MediaPlayer.
namespace Microsoft.Xna.Framework.Media
{
    public sealed class Song
    {
        internal Song() { }
    }
}
