// Stand-in for XNA Framework 3.1's GraphicsDevice, not the original. The back buffer is a System.Drawing
// bitmap shown in the game's window; the device keeps the state set on it. Only Clear and SpriteBatch
// draw: effects and primitives draw nothing.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice : IDisposable
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Control window;
        /// <summary>Held while the back buffer or a render target is drawn on or shown.</summary>
        internal readonly object Sync = new object();
        Bitmap backBuffer;
        RenderTarget2D renderTarget;
        bool waitForRetrace;
        TimeSpan lastPresent;

        internal GraphicsDevice(Control window)
        {
            this.window = window;
            RenderState = new RenderState();
            SamplerStates = new SamplerStateCollection();
            PresentationParameters = new PresentationParameters();
        }

        public Viewport Viewport { get; set; }
        public RenderState RenderState { get; private set; }
        public SamplerStateCollection SamplerStates { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public DepthStencilBuffer DepthStencilBuffer { get; set; }
        public PresentationParameters PresentationParameters { get; private set; }
        public DisplayMode DisplayMode { get { return GraphicsAdapter.DefaultAdapter.CurrentDisplayMode; } }

        /// <summary>What drawing goes to: the render target set, else the back buffer.</summary>
        internal Bitmap Surface { get { return renderTarget != null ? renderTarget.Bitmap : backBuffer; } }

        /// <summary>A new back buffer and depth buffer of this size, and the viewport over all of it.</summary>
        internal void Reset(int width, int height, bool synchronizeWithVerticalRetrace)
        {
            lock (Sync)
            {
                if (backBuffer != null)
                    backBuffer.Dispose();
                backBuffer = new Bitmap(width, height);
            }
            PresentationParameters.BackBufferWidth = width;
            PresentationParameters.BackBufferHeight = height;
            DepthStencilBuffer = new DepthStencilBuffer(this, width, height, DepthFormat.Depth24Stencil8, MultiSampleType.None, 0);
            waitForRetrace = synchronizeWithVerticalRetrace;
            Viewport = wholeViewport(width, height);
        }

        static Viewport wholeViewport(int width, int height)
        {
            return new Viewport { Width = width, Height = height, MinDepth = 0f, MaxDepth = 1f };
        }

        /// <summary>Fills the render target set, else the back buffer, with the colour (for ClearOptions.Target).</summary>
        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
            if ((options & ClearOptions.Target) == 0)
                return;
            lock (Sync)
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(Surface))
                    graphics.Clear(ToDrawingColor(color));
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct { }

        /// <summary>Draws on the target from now on (null: the back buffer) and sets the viewport over all of it.</summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            this.renderTarget = renderTarget;
            Viewport = renderTarget != null ? wholeViewport(renderTarget.Width, renderTarget.Height)
                : wholeViewport(PresentationParameters.BackBufferWidth, PresentationParameters.BackBufferHeight);
        }

        /// <summary>Copies the back buffer into the texture, scaled to its size.</summary>
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
        {
            lock (Sync)
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(resolveTarget.Bitmap))
                {
                    graphics.CompositingMode = CompositingMode.SourceCopy;
                    graphics.DrawImage(backBuffer, new System.Drawing.Rectangle(0, 0, resolveTarget.Width, resolveTarget.Height));
                }
        }

        /// <summary>Shows the back buffer in the window, at most once a 60 Hz retrace when synchronised.</summary>
        public void Present()
        {
            using (System.Drawing.Graphics graphics = window.CreateGraphics())
                Present(graphics);
            if (waitForRetrace)
            {
                TimeSpan wait = lastPresent + TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60) - clock.Elapsed;
                if (wait > TimeSpan.Zero)
                    Thread.Sleep(wait);
            }
            lastPresent = clock.Elapsed;
        }

        internal void Present(System.Drawing.Graphics graphics)
        {
            lock (Sync)
            {
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.DrawImageUnscaled(backBuffer, 0, 0);
            }
        }

        internal static System.Drawing.Color ToDrawingColor(Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public void Dispose() { }
    }
}
