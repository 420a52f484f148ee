// Stand-in for XNA Framework 3.1's ModelBoneCollection, not the original.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> bones) : base(bones) { }

        public ModelBone this[string boneName]
        {
            get
            {
                ModelBone bone;
                if (!TryGetValue(boneName, out bone))
                    throw new KeyNotFoundException("No bone named " + boneName + ".");
                return bone;
            }
        }

        public bool TryGetValue(string boneName, out ModelBone value)
        {
            foreach (ModelBone bone in this)
            {
                if (bone.Name == boneName)
                {
                    value = bone;
                    return true;
                }
            }
            value = null;
            return false;
        }
    }
}
