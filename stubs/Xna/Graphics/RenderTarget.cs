// Stand-in for XNA Framework 3.1's RenderTarget, RenderTarget2D and DepthStencilBuffer, not the originals:
// a render target is a bitmap that SpriteBatch and Clear draw on while it is set on the device.
using System;
using System.Drawing;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class RenderTarget : GraphicsResource
    {
        internal RenderTarget(GraphicsDevice graphicsDevice, int width, int height)
        {
            GraphicsDevice = graphicsDevice;
            Bitmap = new Bitmap(width, height);
        }

        internal Bitmap Bitmap { get; private set; }
        public int Width { get { return Bitmap.Width; } }
        public int Height { get { return Bitmap.Height; } }
        public MultiSampleType MultiSampleType { get { return MultiSampleType.None; } }
        public int MultiSampleQuality { get { return 0; } }
    }

    public class RenderTarget2D : RenderTarget
    {
        Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height) { }

        /// <summary>The target's picture; it shows whatever is drawn on the target later too.</summary>
        public Texture2D GetTexture()
        {
            return texture ?? (texture = new Texture2D(GraphicsDevice, Bitmap) { IsDrawnOn = true });
        }
    }

    public class DepthStencilBuffer : IDisposable
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality)
        {
            Format = format;
        }

        public DepthFormat Format { get; private set; }

        public void Dispose() { }
    }
}
