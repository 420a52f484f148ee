// Stand-in for the Skinned Model sample's AnimationClip, with the game's KeyframesStructs, not the original.
using System;
using System.Collections.Generic;

namespace SkinnedModel
{
    /// <summary>Keyframes of every bone, sorted by time.</summary>
    public class AnimationClip
    {
        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }

        public TimeSpan Duration { get; private set; }
        public List<Keyframe> Keyframes { get; private set; }

        /// <summary>Value copies of Keyframes; null until moveToStructs, then the same stored list.</summary>
        public List<KeyframeStruct> KeyframesStructs { get; private set; }

        /// <summary>Builds KeyframesStructs once; later calls keep the list (and changes made to it).</summary>
        public void moveToStructs()
        {
            lock (this)
            {
                if (KeyframesStructs == null)
                    KeyframesStructs = Keyframes.ConvertAll(k => new KeyframeStruct(k));
            }
        }
    }
}
