// Stand-in for XNA Framework 3.1's RenderState, SamplerState and SamplerStateCollection, not the originals:
// they keep what is set on them; nothing is drawn with them.
namespace Microsoft.Xna.Framework.Graphics
{
    public class RenderState
    {
        internal RenderState() { }

        public bool AlphaBlendEnable { get; set; }
        public BlendFunction AlphaBlendOperation { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public bool AlphaTestEnable { get; set; }
        public CompareFunction AlphaFunction { get; set; }
        public int ReferenceAlpha { get; set; }
        public bool DepthBufferEnable { get; set; }
        /// <summary>
        /// Every property starts at its type's zero value, not at the device defaults; XNA, for
        /// example, starts DepthBufferWriteEnable true.
        /// </summary>
        public bool DepthBufferWriteEnable { get; set; }
        public CompareFunction DepthBufferFunction { get; set; }
        public CullMode CullMode { get; set; }
        public float PointSizeMax { get; set; }
        public bool PointSpriteEnable { get; set; }
    }

    public class SamplerState
    {
        internal SamplerState() { }

        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }
        public TextureFilter MinFilter { get; set; }
        public TextureFilter MagFilter { get; set; }
        public TextureFilter MipFilter { get; set; }
        /// <summary>
        /// This starts at 0 here, where XNA's sampler default is 1.
        /// </summary>
        public int MaxAnisotropy { get; set; }
    }

    public sealed class SamplerStateCollection
    {
        readonly SamplerState[] states = new SamplerState[16];

        internal SamplerStateCollection()
        {
            for (int i = 0; i < states.Length; i++)
                states[i] = new SamplerState();
        }

        public SamplerState this[int index] { get { return states[index]; } }
    }
}
