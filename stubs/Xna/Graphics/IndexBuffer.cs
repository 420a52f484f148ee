// Stand-in for XNA Framework 3.1's IndexBuffer, not the original: keeps its 16-bit indices and gives them back.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum IndexElementSize
    {
        SixteenBits,
        ThirtyTwoBits,
    }

    public class IndexBuffer : GraphicsResource
    {
        readonly byte[] data;

        internal IndexBuffer(GraphicsDevice device, byte[] data)
        {
            GraphicsDevice = device;
            this.data = data;
        }

        public IndexElementSize IndexElementSize { get { return IndexElementSize.SixteenBits; } }

        public int SizeInBytes { get { return data.Length; } }

        public void GetData<T>(T[] data) where T : struct
        {
            VertexBuffer.CopyBytes(this.data, data);
        }
    }
}
