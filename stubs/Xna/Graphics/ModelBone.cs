// Stand-in for XNA Framework 3.1's ModelBone, not the original.
namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class ModelBone
    {
        /// <summary>Transform relative to the parent bone.</summary>
        internal readonly Matrix transform;

        internal ModelBone(string name, int index, ModelBone parent, Matrix transform)
        {
            Name = name;
            Index = index;
            Parent = parent;
            this.transform = transform;
        }

        public string Name { get; private set; }
        public int Index { get; private set; }
        public ModelBone Parent { get; private set; }
    }
}
