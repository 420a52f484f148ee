// Stand-in for XNA Framework 3.1's SoundState, not the original.
namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState
    {
        Playing,
        Paused,
        Stopped,
    }
}
