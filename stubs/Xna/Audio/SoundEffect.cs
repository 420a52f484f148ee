// Stand-in for XNA Framework 3.1's SoundEffect, not the original: silent.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public sealed class SoundEffect
    {
        /// <summary>Length of the sound, read from its placeholder WAV.</summary>
        internal readonly TimeSpan duration;

        internal SoundEffect(TimeSpan duration)
        {
            this.duration = duration;
        }

        public SoundEffectInstance CreateInstance()
        {
            return new SoundEffectInstance(duration);
        }

        /// <summary>Plays (silently) once; always succeeds.</summary>
        public bool Play(float volume, float pitch, float pan)
        {
            return true;
        }
    }
}
