// Stand-in for XNA Framework 3.1's ModelMeshPart, not the original.
namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class ModelMeshPart
    {
        Effect effect;
        /// <summary>The owning mesh's effect list and this part's slot in it.</summary>
        internal Effect[] effects;
        internal int effectIndex;

        internal ModelMeshPart(Effect effect)
        {
            this.effect = effect;
        }

        public Effect Effect
        {
            get { return effect; }
            set
            {
                effect = value;
                if (effects != null) effects[effectIndex] = value;
            }
        }

        public object Tag { get; set; }
    }
}
