/*
 * Shows a single "press start" prompt. loadContent creates the singleton and its texture, update
 * does nothing, and draw renders the image in its own sprite batch.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Snakes
{
    public class PressStartMenu : Menu
    {
        private static PressStartMenu instance;

        public static PressStartMenu Get
        {
            get { return instance; }
        }

        static Texture2D pressStartTexture;

        public static void loadContent()
        {
            instance = new PressStartMenu();
            pressStartTexture = TheGame.Get.Content.Load<Texture2D>("UI/press_start");

        }

        
        public PressStartMenu()
        {
          

        }

        public override void update(float time)
        {
           
           
        }

        public override void draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            // Fixed 512 by 128 at (380,550), not scaled to the viewport.
            RenderTools.drawTexture2D(spriteBatch, pressStartTexture, new Vector2(380, 550), new Vector2(512, 128), Color.White);
            spriteBatch.End();
        }

    }
}
