/*
 * Shows a six-page promotional menu driven only by the main controller. loadContent creates the
 * single instance and loads its textures. Each Button1 press moves one page forward, wrapping back
 * to the first. Button2 returns to the main menu and locks the main controller. draw picks what to
 * show from currentPage: a text page, a page with box art, or one of four full-screen images.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Snakes
{
    public class MoreMenu : Menu
    {
        /// <summary>
        /// Pages 0 and 1 are text, and pages 2 to 5 show the four duelScreen images.
        /// </summary>
        private const int numPages = 6;
        private static MoreMenu instance;

        public static MoreMenu Get
        {
            get { return instance; }
        }

        public static void loadContent()
        {
            // Replaces the singleton on each call, which resets currentPage to 0.
            instance = new MoreMenu();

            duelScreen1 = TheGame.Get.Content.Load<Texture2D>("UI/Menu/duel1");
            duelScreen2 = TheGame.Get.Content.Load<Texture2D>("UI/Menu/duel2");
            duelScreen3 = TheGame.Get.Content.Load<Texture2D>("UI/Menu/duel3");
            duelScreen4 = TheGame.Get.Content.Load<Texture2D>("UI/Menu/duel4");
            blendBig = TheGame.Get.Content.Load<Texture2D>("UI/blend_2ways_black_big");
            duelBoxart = TheGame.Get.Content.Load<Texture2D>("UI/Menu/duelBoxart");
        }

        int currentPage = 0;

        private static Texture2D duelScreen1, duelScreen2, duelScreen3, duelScreen4;
        static Texture2D blendBig;
        private static Texture2D duelBoxart;

        public MoreMenu()
        {
        }

        /// <summary>
        /// Empty, so currentPage is kept and the menu reopens on the page last shown.
        /// </summary>
        public override void setActive()
        {

        }

        public override void update(float time)
        {   
            base.update(time);

            // Both are press-edge flags from the main controller, so each press advances or leaves
            // only once.
            bool button1 = false, button2 = false;

            button1 = TheGame.Get.MainController.Button1;
            button2 = TheGame.Get.MainController.Button2;
            
            if (button1)
            {   
                currentPage++;
            }

            // Wraps after the last page: a press on page 5 gives 6, which becomes 0.
            if(currentPage >= numPages) currentPage = 0;

            if (button2)
            {   
                TheGame.Get.setCurrentMenu(MainMenu.Get);
                // The Locked setter clears the controller's flags at once, so the same press is
                // not acted on again by the main menu.
                TheGame.Get.MainController.Locked = true;
            }
        }

        public override void draw(SpriteBatch spriteBatch)
        {
            base.draw(spriteBatch);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Multiplier passed to drawText; headings use 0.2 more, which gives 1.84.
            float linespacing = 1.64f;

            if (currentPage == 0)
            {
                RenderTools.drawTexture2D(spriteBatch, blendBig, new Vector2(50, 30), new Vector2(810, 660), Color.White);
                ChoiceMenu.drawLogo(spriteBatch);
                RenderTools.drawText(spriteBatch, GameUI.SystemFont, "Enjoyed the game?", new Vector2(170, 75), linespacing + 0.2f, Color.White);
                RenderTools.drawText(spriteBatch, GameUI.SystemFont, "Become a Fan on Facebook\n"
                    + "to get a chance to receive\n"
                    + "free game tokens and stay\n"
                    + "informed on our future\n"
                    + "releases and updates!\n"
                    + "Look for Yet Another Zombie\n"
                    + "Defense page or use direct link:\n"
                    + "fanpage.example/zombiegame\n"
                    + "\n"
                    + "You can also check out other\n"
                    + "great indie games on\n"
                    + "Xbox Indies Application\n"
                    + "apps.facebook.com/xboxindies/"
                    , new Vector2(170, 135), linespacing, Color.White);
            }
            if (currentPage == 1)
            {
                RenderTools.drawTexture2D(spriteBatch, blendBig, new Vector2(50, 30), new Vector2(920, 600), Color.White);
                RenderTools.drawTexture2D(spriteBatch, blendBig, new Vector2(840, 45), new Vector2(376, 380), Color.White);
                spriteBatch.Draw(duelBoxart, new Rectangle(900, 85, 256, 306), new Color(Color.White, 1f));
                RenderTools.drawText(spriteBatch, GameUI.SystemFont, "Like split-screen competition?", new Vector2(170, 75), linespacing + 0.2f, Color.White);
                RenderTools.drawText(spriteBatch, GameUI.SystemFont, "Duel is a side-view 3D action game\n"
                    +"full of shooting, jumping, fleeing, \n"
                    +"chasing, slashing, dodging,\n"
                    +"rope-swinging and trying to kill\n"
                    +"your opponent. The game shows\n"
                    +"its best when you're playing in\n"
                    +"split-screen mode with your friend.\n"
                    +"There's also challenging story mode\n"
                    +"and cooperative survival mode.\n"
                    +"\n"
                    +"Try it!" 
                    , new Vector2(170, 135), linespacing, Color.White);
            }
            // Starts from duelScreen1 for page 2 and overrides it for pages 3 to 5, stretched to
            // the whole viewport.
            if (currentPage >= 2)
            {
                Texture2D current = duelScreen1;
                if (currentPage == 3) current = duelScreen2;
                if (currentPage == 4) current = duelScreen3;
                if (currentPage == 5) current = duelScreen4;
                RenderTools.drawTexture2D(spriteBatch, current, Vector2.Zero, RenderTools.CurrentViewportSize, Color.White);
            }

            drawControlInfo(spriteBatch, "Next", aButton, 1, 1f);
            drawControlInfo(spriteBatch, "Back", bButton, 0, 1f);

            spriteBatch.End();
        }

    }
}
