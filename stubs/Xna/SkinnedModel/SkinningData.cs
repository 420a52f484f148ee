// Stand-in for the Skinned Model sample's SkinningData (a skinned Model's Tag), not the original.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    public class SkinningData
    {
        public SkinningData(Dictionary<string, AnimationClip> animationClips, List<Matrix> bindPose,
            List<Matrix> inverseBindPose, List<int> skeletonHierarchy)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
        }

        public Dictionary<string, AnimationClip> AnimationClips { get; private set; }
        /// <summary>Each bone's transform relative to its parent.</summary>
        public List<Matrix> BindPose { get; private set; }
        /// <summary>Inverse of each bone's absolute bind transform.</summary>
        public List<Matrix> InverseBindPose { get; private set; }
        /// <summary>Each bone's parent index (-1 for the root); parents come first.</summary>
        public List<int> SkeletonHierarchy { get; private set; }
    }
}
