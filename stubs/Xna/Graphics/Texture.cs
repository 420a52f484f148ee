// Stand-in for XNA Framework 3.1's Texture, Texture2D and ResolveTexture2D, not the originals:
// a texture is a System.Drawing bitmap that SpriteBatch draws.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture : GraphicsResource { }

    public class Texture2D : Texture
    {
        /// <summary>Set for the picture of a render target or a resolve texture, which is drawn on later.</summary>
        internal bool IsDrawnOn;
        Bitmap padded;

        internal Texture2D(GraphicsDevice graphicsDevice, Bitmap bitmap)
        {
            GraphicsDevice = graphicsDevice;
            Bitmap = bitmap;
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        internal Bitmap Bitmap { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// The bitmap inside a one-pixel border that repeats its edge pixels (made once, or each time
        /// when IsDrawnOn). Mono's System.Drawing fades the edges of a scaled image into transparency
        /// over half a texel; drawing the inner part of this instead keeps them as XNA's clamped edges.
        /// </summary>
        internal Bitmap Padded()
        {
            if (padded != null && !IsDrawnOn)
                return padded;
            int[] source = new int[Width * Height], result = new int[(Width + 2) * (Height + 2)];
            BitmapData data = Bitmap.LockBits(new System.Drawing.Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(data.Scan0, source, 0, source.Length);
            Bitmap.UnlockBits(data);
            for (int y = 0; y < Height + 2; y++)
                for (int x = 0; x < Width + 2; x++)
                    result[y * (Width + 2) + x] = source[Math.Max(0, Math.Min(y - 1, Height - 1)) * Width + Math.Max(0, Math.Min(x - 1, Width - 1))];
            if (padded != null)
                padded.Dispose();
            padded = new Bitmap(Width + 2, Height + 2, PixelFormat.Format32bppArgb);
            data = padded.LockBits(new System.Drawing.Rectangle(0, 0, Width + 2, Height + 2), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(result, 0, data.Scan0, result.Length);
            padded.UnlockBits(data);
            return padded;
        }
    }

    /// <summary>Takes a copy of the back buffer (GraphicsDevice.ResolveBackBuffer).</summary>
    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, new Bitmap(width, height))
        {
            IsDrawnOn = true;
        }
    }
}
