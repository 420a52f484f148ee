// Stand-in for XNA Framework 3.1's SoundEffect, not the original: silent.
namespace Microsoft.Xna.Framework.Audio
{
    public sealed class SoundEffect
    {
        internal SoundEffect() { }

        public SoundEffectInstance CreateInstance()
        {
            return new SoundEffectInstance();
        }

        /// <summary>Plays (silently) once; always succeeds.</summary>
        public bool Play(float volume, float pitch, float pan)
        {
            return true;
        }
    }
}
