// Stand-in for the game's KeyframeStruct (a value copy of a Keyframe), not the original.
using System;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    public struct KeyframeStruct
    {
        public int Bone;
        public TimeSpan Time;
        public Matrix Transform;

        public KeyframeStruct(Keyframe keyframe)
        {
            Bone = keyframe.Bone;
            Time = keyframe.Time;
            Transform = keyframe.Transform;
        }
    }
}
