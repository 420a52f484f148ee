// Stand-in for the Skinned Model sample's Keyframe (runtime half), not the original.
using System;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    /// <summary>One bone's transform, relative to its parent, at one time of a clip.</summary>
    public class Keyframe
    {
        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        public int Bone { get; private set; }
        public TimeSpan Time { get; private set; }
        public Matrix Transform { get; private set; }
    }
}
