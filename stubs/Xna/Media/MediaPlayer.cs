// Stand-in for XNA Framework 3.1's MediaPlayer, not the original: silent, keeps what is set on it.
namespace Microsoft.Xna.Framework.Media
{
    public static class MediaPlayer
    {
        /// <summary>No other music player here, so the game always has control.</summary>
        public static bool GameHasControl { get { return true; } }

        public static bool IsRepeating { get; set; }
        public static float Volume { get; set; } = 1f;
        public static void Play(Song song) { }
    }
}
