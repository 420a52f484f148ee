using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes
{
    /// <summary>
    /// Holds the game's two fonts and draws the HUD parts the modes leave to it: the profiler text
    /// and the player's health and reload bars. Draws nothing while not Enabled.
    /// </summary>
    public class GameUI
    {
        public static SpriteFont MainFont;
        public static SpriteFont SystemFont;

        // Both bars sit right of NightMode's "Health:" and "Reload:" labels, inside its panel.
        static Vector2 healthBarPosition = new Vector2(110, 22);
        static Vector2 reloadBarPosition = new Vector2(110, 52);
        static Vector2 barSize = new Vector2(190, 14);

        private bool enabled = false;

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Runs before RenderTools.loadContent, which measures MainFont, and before the first
        /// loading-screen frame.
        /// </summary>
        public static void loadContent()
        {
            MainFont = TheGame.Get.Content.Load<SpriteFont>("Fonts/MainFont");
            SystemFont = TheGame.Get.Content.Load<SpriteFont>("Fonts/SystemFont");
        }

        public GameUI()
        {
        }

        /// <summary>
        /// Called every gameplay frame before the mode and the menu. Shows the profiler results,
        /// which TheGame.Update writes only while the profiler runs.
        /// </summary>
        public void drawCommon(SpriteBatch spriteBatch)
        {
            if (!Enabled)
                return;

            spriteBatch.Begin();
            RenderTools.drawText(spriteBatch, SystemFont, Debug.screenDrawString, new Vector2(400, 10), 1f, Color.White);
            spriteBatch.End();
        }

        public void drawForPlayer(SpriteBatch spriteBatch, Player player)
        {
            if (!Enabled)
                return;

            spriteBatch.Begin();
            drawBar(spriteBatch, healthBarPosition, player.HealthBarValue, Color.Red);
            // AmmoBarValue is the magazine while loaded and the reload progress while empty.
            drawBar(spriteBatch, reloadBarPosition, player.AmmoBarValue, Color.Yellow);
            spriteBatch.End();
        }

        /// <summary>
        /// Health can drop below 0 after an overkill hit, so the fill is cut to 0..1.
        /// </summary>
        private void drawBar(SpriteBatch spriteBatch, Vector2 position, float value, Color color)
        {
            RenderTools.drawTexture2D(spriteBatch, RenderTools.WhiteSquare, position, barSize, new Color(0.2f, 0.2f, 0.2f, 1f));
            RenderTools.drawTexture2D(spriteBatch, RenderTools.WhiteSquare, position, barSize * new Vector2(MathHelper.Clamp(value, 0, 1), 1), color);
        }
    }
}
