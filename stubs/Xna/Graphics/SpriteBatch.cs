// Stand-in for XNA Framework 3.1's SpriteBatch, not the original. End draws the sprites and text with
// System.Drawing onto the render target set on the device, else the back buffer: each texture scaled to
// its destination rectangle and tinted by the colour (texel times colour, as XNA does); text scaled and
// turned about its origin.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch : GraphicsResource
    {
        struct Sprite
        {
            public Texture2D Texture;
            public SpriteFont Font;
            public string Text;
            public Vector2 Position, Origin, Scale;
            public float Rotation, Depth;
            public Color Color;
            public SpriteEffects Effects;
        }

        readonly List<Sprite> sprites = new List<Sprite>();
        SpriteBlendMode blendMode;
        SpriteSortMode sortMode;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
        }

        public void Begin()
        {
            Begin(SpriteBlendMode.AlphaBlend);
        }

        public void Begin(SpriteBlendMode blendMode)
        {
            Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        /// <summary>
        /// stateMode is ignored, so SaveState restores nothing at End. Unlike XNA, a second Begin
        /// without End throws nothing and drops the queued sprites.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            this.blendMode = blendMode;
            this.sortMode = sortMode;
            sprites.Clear();
        }

        /// <summary>The whole texture stretched over the rectangle.</summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            if (texture == null)
                throw new ArgumentNullException("texture");
            sprites.Add(new Sprite
            {
                Texture = texture, Position = new Vector2(destinationRectangle.X, destinationRectangle.Y),
                Scale = new Vector2((float)destinationRectangle.Width / texture.Width, (float)destinationRectangle.Height / texture.Height),
                Color = color
            });
        }

        /// <summary>The text ('\n' breaks lines) with its top left at position less origin, scaled and turned about position.</summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin,
            float scale, SpriteEffects effects, float layerDepth)
        {
            // There is no null check on spriteFont or text here, unlike XNA's
            // ArgumentNullException, so a null shows up only at End.
            sprites.Add(new Sprite
            {
                Font = spriteFont, Text = text, Position = position, Origin = origin, Scale = new Vector2(scale), Rotation = rotation,
                Depth = layerDepth, Color = color, Effects = effects
            });
        }

        /// <summary>Draws what was queued since Begin, in depth order for FrontToBack and BackToFront.</summary>
        public void End()
        {
            // Immediate and Texture keep call order and wait for End, whereas XNA draws Immediate
            // sprites at once and sorts Texture by texture.
            IEnumerable<Sprite> ordered = sortMode == SpriteSortMode.FrontToBack ? sprites.OrderBy(s => s.Depth)
                : sortMode == SpriteSortMode.BackToFront ? sprites.OrderByDescending(s => s.Depth) : (IEnumerable<Sprite>)sprites;
            lock (GraphicsDevice.Sync)
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(GraphicsDevice.Surface))
                {
                    // Additive also draws as alpha blending here, rather than adding colours as
                    // XNA does.
                    graphics.CompositingMode = blendMode == SpriteBlendMode.None ? CompositingMode.SourceCopy : CompositingMode.SourceOver;
                    graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                    foreach (Sprite sprite in ordered)
                        if (Math.Abs(sprite.Scale.X * sprite.Scale.Y) > 0f)
                            draw(graphics, sprite);
                }
            sprites.Clear();
        }

        static void draw(System.Drawing.Graphics graphics, Sprite sprite)
        {
            graphics.ResetTransform();
            graphics.TranslateTransform(sprite.Position.X, sprite.Position.Y);
            graphics.RotateTransform(sprite.Rotation * 180f / (float)Math.PI);
            graphics.ScaleTransform(sprite.Scale.X, sprite.Scale.Y);
            graphics.TranslateTransform(-sprite.Origin.X, -sprite.Origin.Y);
            if (sprite.Effects != SpriteEffects.None)
            {
                Vector2 size = sprite.Texture != null ? new Vector2(sprite.Texture.Width, sprite.Texture.Height) : sprite.Font.MeasureString(sprite.Text);
                if ((sprite.Effects & SpriteEffects.FlipHorizontally) != 0)
                {
                    graphics.TranslateTransform(size.X, 0f);
                    graphics.ScaleTransform(-1f, 1f);
                }
                if ((sprite.Effects & SpriteEffects.FlipVertically) != 0)
                {
                    graphics.TranslateTransform(0f, size.Y);
                    graphics.ScaleTransform(1f, -1f);
                }
            }
            Color c = sprite.Color;
            if (sprite.Texture != null)
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    if (c.R != 255 || c.G != 255 || c.B != 255 || c.A != 255)
                        attributes.SetColorMatrix(new ColorMatrix { Matrix00 = c.R / 255f, Matrix11 = c.G / 255f, Matrix22 = c.B / 255f, Matrix33 = c.A / 255f });
                    Texture2D texture = sprite.Texture;
                    graphics.DrawImage(texture.Padded(), new System.Drawing.Rectangle(0, 0, texture.Width, texture.Height),
                        1, 1, texture.Width, texture.Height, GraphicsUnit.Pixel, attributes);
                }
            else
                using (SolidBrush brush = new SolidBrush(GraphicsDevice.ToDrawingColor(c)))
                {
                    // With no default character, characters the font lacks are drawn anyway, where
                    // XNA throws an ArgumentException.
                    string[] lines = sprite.Font.Substitute(sprite.Text).Split('\n');
                    lock (SpriteFont.measuring)
                        for (int i = 0; i < lines.Length; i++)
                            graphics.DrawString(lines[i], sprite.Font.Font, brush, 0f, i * sprite.Font.LineSpacing, SpriteFont.Format);
                }
        }
    }
}
