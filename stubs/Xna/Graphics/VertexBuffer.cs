// Stand-in for XNA Framework 3.1's VertexBuffer, not the original: keeps its bytes and gives them back.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexBuffer : GraphicsResource
    {
        readonly byte[] data;

        internal VertexBuffer(GraphicsDevice device, byte[] data)
        {
            GraphicsDevice = device;
            this.data = data;
        }

        public int SizeInBytes { get { return data.Length; } }

        public void GetData<T>(T[] data) where T : struct
        {
            CopyBytes(this.data, data);
        }

        /// <summary>Copies as many bytes as both hold into the array, from the start.</summary>
        internal static void CopyBytes<T>(byte[] source, T[] destination) where T : struct
        {
            GCHandle handle = GCHandle.Alloc(destination, GCHandleType.Pinned);
            try
            {
                int count = Math.Min(source.Length, destination.Length * Marshal.SizeOf(typeof(T)));
                Marshal.Copy(source, 0, handle.AddrOfPinnedObject(), count);
            }
            finally { handle.Free(); }
        }
    }
}
