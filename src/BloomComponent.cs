using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes
{
    /// <summary>
    /// Post-processes the finished 3D frame: the bright parts are cut out, blurred at half size and
    /// added back over the scene. It works only while Enabled, which the options menu and the
    /// savegame switch; XNA itself checks only Visible before Draw.
    /// </summary>
    public class BloomComponent : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// One look of the bloom. Thresholds, intensities and saturations run from 0 to 1 or a
        /// little over; the blur amount is the width of the Gaussian in half-size pixels.
        /// </summary>
        public class BloomSettings
        {
            public readonly string Name;
            public readonly float BloomThreshold;
            public readonly float BlurAmount;
            public readonly float BloomIntensity;
            public readonly float BaseIntensity;
            public readonly float BloomSaturation;
            public readonly float BaseSaturation;

            public BloomSettings(string name, float bloomThreshold, float blurAmount, float bloomIntensity,
                float baseIntensity, float bloomSaturation, float baseSaturation)
            {
                Name = name;
                BloomThreshold = bloomThreshold;
                BlurAmount = blurAmount;
                BloomIntensity = bloomIntensity;
                BaseIntensity = baseIntensity;
                BloomSaturation = bloomSaturation;
                BaseSaturation = baseSaturation;
            }
        }

        // Taps of the blur: the centre and seven on each side.
        const int blurSamples = 15;

        SpriteBatch spriteBatch;

        Effect bloomExtractEffect;
        Effect gaussianBlurEffect;
        Effect bloomCombineEffect;

        ResolveTexture2D resolveTarget;
        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;

        float[] sampleWeights = new float[blurSamples];
        Vector2[] sampleOffsets = new Vector2[blurSamples];

        private BloomSettings settings;

        public BloomSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        public BloomComponent(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            bloomExtractEffect = Game.Content.Load<Effect>("Effects/BloomExtract");
            gaussianBlurEffect = Game.Content.Load<Effect>("Effects/GaussianBlur");
            bloomCombineEffect = Game.Content.Load<Effect>("Effects/BloomCombine");

            CreateRenderTargets();
        }

        /// <summary>
        /// Sizes the targets to the current viewport. TheGame calls it again after a display mode
        /// change.
        /// </summary>
        public void CreateRenderTargets()
        {
            int width = GraphicsDevice.Viewport.Width;
            int height = GraphicsDevice.Viewport.Height;

            resolveTarget = new ResolveTexture2D(GraphicsDevice, width, height, 1, SurfaceFormat.Bgr32);

            // The blur runs at half size, which is cheaper and widens it for free.
            renderTarget1 = new RenderTarget2D(GraphicsDevice, width / 2, height / 2, 1, SurfaceFormat.Bgr32);
            renderTarget2 = new RenderTarget2D(GraphicsDevice, width / 2, height / 2, 1, SurfaceFormat.Bgr32);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
                return;

            GraphicsDevice.ResolveBackBuffer(resolveTarget);

            bloomExtractEffect.Parameters["BloomThreshold"].SetValue(Settings.BloomThreshold);
            drawFullscreenQuad(resolveTarget, renderTarget1, bloomExtractEffect);

            setBlurParameters(1f / renderTarget1.Width, 0);
            drawFullscreenQuad(renderTarget1.GetTexture(), renderTarget2, gaussianBlurEffect);

            setBlurParameters(0, 1f / renderTarget1.Height);
            drawFullscreenQuad(renderTarget2.GetTexture(), renderTarget1, gaussianBlurEffect);

            bloomCombineEffect.Parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            bloomCombineEffect.Parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            bloomCombineEffect.Parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            bloomCombineEffect.Parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);
            bloomCombineEffect.Parameters["BaseTexture"].SetValue(resolveTarget);
            drawFullscreenQuad(renderTarget1.GetTexture(), null, bloomCombineEffect);
        }

        /// <summary>
        /// Draws texture over the whole of target (the back buffer when null) through the effect.
        /// </summary>
        void drawFullscreenQuad(Texture2D texture, RenderTarget2D target, Effect effect)
        {
            GraphicsDevice.SetRenderTarget(0, target);
            // SetRenderTarget sizes the viewport to the target, or back to the back buffer.
            Rectangle area = new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);

            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                spriteBatch.Draw(texture, area, Color.White);
                pass.End();
            }
            spriteBatch.End();
            effect.End();
        }

        /// <summary>
        /// Weights the taps along (dx, dy) by a Gaussian of width BlurAmount, normalised to sum to
        /// 1. Tap 0 is the centre, then 1, -1, 2, -2 and so on.
        /// </summary>
        void setBlurParameters(float dx, float dy)
        {
            float total = 0;
            for (int i = 0; i < blurSamples; i++)
            {
                int tap = (i + 1) / 2 * (i % 2 == 0 ? -1 : 1);
                sampleWeights[i] = (float)Math.Exp(-tap * tap / (2 * Settings.BlurAmount * Settings.BlurAmount));
                sampleOffsets[i] = new Vector2(dx, dy) * tap;
                total += sampleWeights[i];
            }
            for (int i = 0; i < blurSamples; i++)
                sampleWeights[i] /= total;

            gaussianBlurEffect.Parameters["SampleWeights"].SetValue(sampleWeights);
            gaussianBlurEffect.Parameters["SampleOffsets"].SetValue(sampleOffsets);
        }
    }
}
