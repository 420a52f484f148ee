// Stand-in for XNA Framework 3.1's Model, not the original: built by ContentManager from a model placeholder.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class Model
    {
        internal Model(List<ModelBone> bones, List<ModelMesh> meshes)
        {
            Bones = new ModelBoneCollection(bones);
            Meshes = new ModelMeshCollection(meshes);
        }

        public ModelBoneCollection Bones { get; private set; }
        public ModelMeshCollection Meshes { get; private set; }
        public object Tag { get; set; }

        /// <summary>Each bone's transform relative to its parent.</summary>
        public void CopyBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < Bones.Count; i++)
                destinationBoneTransforms[i] = Bones[i].transform;
        }

        /// <summary>Each bone's transform relative to the model (bones are stored parents first).</summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < Bones.Count; i++)
            {
                ModelBone bone = Bones[i];
                destinationBoneTransforms[i] = bone.Parent == null ? bone.transform
                    : bone.transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }
}
