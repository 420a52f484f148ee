// Stand-in for XNA Framework 3.1's SoundEffectInstance, not the original: silent, keeps its state.
using System;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Audio
{
    public sealed class SoundEffectInstance
    {
        readonly TimeSpan duration;
        readonly Stopwatch played = new Stopwatch();
        SoundState state = SoundState.Stopped;

        internal SoundEffectInstance(TimeSpan duration)
        {
            this.duration = duration;
            Volume = 1f;
        }

        public bool IsLooped { get; set; }
        public float Volume { get; set; }

        /// <summary>A sound that is not looped stops once its length has played.</summary>
        public SoundState State
        {
            get
            {
                if (state == SoundState.Playing && !IsLooped && played.Elapsed >= duration) state = SoundState.Stopped;
                return state;
            }
        }

        public void Play()
        {
            if (State == SoundState.Playing) return;
            played.Restart();
            state = SoundState.Playing;
        }

        public void Stop(bool immediate)
        {
            played.Reset();
            state = SoundState.Stopped;
        }
    }
}
