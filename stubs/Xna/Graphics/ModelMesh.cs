// Stand-in for XNA Framework 3.1's ModelMesh, not the original: Draw draws nothing.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class ModelMesh
    {
        internal ModelMesh(ModelBone parentBone, VertexBuffer vertexBuffer, IndexBuffer indexBuffer, List<ModelMeshPart> parts)
        {
            ParentBone = parentBone;
            VertexBuffer = vertexBuffer;
            IndexBuffer = indexBuffer;
            MeshParts = new ModelMeshPartCollection(parts);
            // The effect list is shared with the parts, so a part's new Effect shows up here.
            Effect[] effects = new Effect[parts.Count];
            for (int i = 0; i < parts.Count; i++)
            {
                parts[i].effects = effects;
                parts[i].effectIndex = i;
                effects[i] = parts[i].Effect;
            }
            Effects = new ModelEffectCollection(effects);
        }

        public ModelBone ParentBone { get; private set; }
        public ModelMeshPartCollection MeshParts { get; private set; }
        public ModelEffectCollection Effects { get; private set; }
        public VertexBuffer VertexBuffer { get; private set; }
        public IndexBuffer IndexBuffer { get; private set; }

        public void Draw() { }
    }
}
