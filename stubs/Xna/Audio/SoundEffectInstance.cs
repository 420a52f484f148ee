// Stand-in for XNA Framework 3.1's SoundEffectInstance, not the original: silent, keeps its volume and looping.
namespace Microsoft.Xna.Framework.Audio
{
    public sealed class SoundEffectInstance
    {
        internal SoundEffectInstance()
        {
            Volume = 1f;
        }

        public bool IsLooped { get; set; }
        public float Volume { get; set; }

        public void Play() { }

        public void Stop(bool immediate) { }
    }
}
