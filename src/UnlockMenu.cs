/*
 * Menu shown for the trial lock, asking the player to buy the full game, with a single back
 * option. A singleton is created in loadContent(). In each update the menu closes itself once the
 * game is no longer a trial. Leaving the menu saves progress and starts demo mode when it was
 * opened from gameplay. The back button's click area comes from the last draw() call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes
{
    public class UnlockMenu : Menu
    {
        private static UnlockMenu instance;

        private Vector2 backPosition;

        private bool buyPicked;

        public static UnlockMenu Get
        {
            get { return instance; }
        }
        public static void loadContent()
        {
            // Get returns null until this runs.
            instance = new UnlockMenu();
        }

        public UnlockMenu()
        {
        }
        public override void setActive()
        {
            base.setActive();
        }

        public override void update(float time)
        {
            base.update(time);

            // In a full game the menu closes at once: normal play resumes unpaused, while demo
            // mode returns to the main menu.
            if (!TheGame.Get.IsTrial())
            {
                if (!(TheGame.Get.CurrentMode is DemoMode))
                {
                    TheGame.Get.setCurrentMenu(null);
                    TheGame.Get.IsPaused = false;
                }
                else
                    TheGame.Get.setCurrentMenu(MainMenu.Get);
            }

            // backPosition is set in draw(), so before the first draw the click area is at the
            // origin.
            bool doOpenBack = Controller.ClickInArea2(backPosition, new Vector2(300, 50));
            doOpenBack |= Controller.Back();


            if (doOpenBack)
            {
                // Leaving from gameplay saves the game and switches to demo mode before the main
                // menu opens.
                if (!(TheGame.Get.CurrentMode is DemoMode))
                {
                    TheGame.Get.SaveStateToFile();

                    DemoMode.Get.start();
                }

                TheGame.Get.setCurrentMenu(MainMenu.Get);
                TheGame.Get.IsPaused = false;
            }


        }
        public override void draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            // Scales the loading screen to the viewport height, keeping its aspect ratio, and
            // centres it; for example, a 1920×1080 image on a 1280×720 viewport becomes 1280×720.
            Vector2 bgSize = new Vector2(RenderTools.CurrentViewportSize.Y * TheGame.loadingScreen.Width / TheGame.loadingScreen.Height, RenderTools.CurrentViewportSize.Y);
            RenderTools.drawTexture2D(spriteBatch, TheGame.loadingScreen, (RenderTools.CurrentViewportSize - bgSize) / 2, bgSize, Color.White);
            RenderTools.drawTexture2D(spriteBatch, Menu.greyGradientBG, Vector2.Zero, RenderTools.CurrentViewportSize, new Color(0.2f, 0.2f, 0.2f, 0.7f));
            spriteBatch.End();

            base.draw(spriteBatch);

            spriteBatch.Begin();

            Vector2 contentSize = new Vector2(300, 200);
            Vector2 drawPosition = (RenderTools.CurrentViewportSize - contentSize) * 0.5f + new Vector2(0, -100);
            Vector2 offset = new Vector2(0, 50);
            float fontScale = 0.3f;
            float lineHeight = 50;
            // The "Trial expired!" prefix is dropped when the menu is reached from demo mode.
            RenderTools.drawTextLine(spriteBatch, drawPosition, contentSize, true, (TheGame.Get.CurrentMode is DemoMode ? "" : "Trial expired! ") + "Buy full game", Color.White, fontScale);
            RenderTools.drawTextLine(spriteBatch, drawPosition + new Vector2(0, lineHeight), contentSize, true, "for unlimited gameplay", Color.White, fontScale);
            RenderTools.drawTextLine(spriteBatch, drawPosition + new Vector2(0, lineHeight * 2), contentSize, true, "and global highscores access!", Color.White, fontScale);
            // The back line sits six line heights (300 px) below the text, and its 300×50 area
            // matches the click test in update().
            backPosition = drawPosition + new Vector2(0, lineHeight * 6);
            RenderTools.drawTextLine(spriteBatch, backPosition, new Vector2(300, 50), true, "Back to main menu", Color.White, fontScale);

            spriteBatch.End();

        }
    }
}
