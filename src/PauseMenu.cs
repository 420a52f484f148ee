/*
 * Singleton pause menu with three options: resume, options, and exit to the main menu in demo
 * mode. setActive pauses the game and starts a timer that update advances. optionAccepted ignores
 * choices until that timer passes 0.4 seconds, while the Back button and back() unpause at once.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Forms;


namespace Snakes
{
    /// <summary>
    /// Pause menu
    /// </summary>
    public class PauseMenu : ChoiceMenu
    {
        private static PauseMenu instance;

        /// <summary>
        /// Returns the pause menu.
        /// </summary>
        /// <value>PauseMenu.</value>
        public static PauseMenu Get
        {
            get { return instance; }
        }

        /// <summary>
        /// Loads content.
        /// </summary>
        public static void loadContent()
        {
            // loadContent must run before Get returns a menu.
            instance = new PauseMenu();
        }

        public PauseMenu()
            : base()
        {
            currentYPos = 20;
            addOption("Resume game", "Continue current game.");
            addOption("Options", "Set up music, sound and vibration settings.");
            addOption("Exit", "Abandon current game and return to main menu.");
        }

        public override void setActive()
        {
            TheGame.Get.IsPaused = true;
            timePaused = 0;
            activeOption = 0;
        }

        public override void optionAccepted()
        {
            // Accept presses within the first 0.4 seconds after setActive are ignored.
            float minPausedTime = 0.4f;

            if (timePaused > minPausedTime)
            {
                if (activeOption == 0)
                {
                    unpause();
                }

                if (activeOption == 1)
                {
                    TheGame.Get.setCurrentMenu(OptionsMenu.Get);
                    OptionsMenu.Get.CameFrom = this;
                }

                if (activeOption == 2)
                {
                    // Exit unpauses first, saves if the current mode is game over, then switches
                    // to the main menu and starts demo mode.
                    TheGame.Get.IsPaused = false;

                    if ( TheGame.Get.CurrentMode is GameOverMode )
                    {
                        GameOverMode.Get.maybeSaveNow();
                    }

                    TheGame.Get.setCurrentMenu(MainMenu.Get);
                    TheGame.Get.CurrentMode = DemoMode.Get;
                    TheGame.Get.startMode(DemoMode.Get);
                }
            }
        }

        float timePaused;

        /// <summary>
        /// Shared by the resume option, the Back button and back(); none of these paths checks the
        /// 0.4 second delay.
        /// </summary>
        static private void unpause()
        {
            TheGame.Get.setCurrentMenu(null);
            TheGame.Get.IsPaused = false;
            Controller.lockAllControllers();
        }
        public override void update(float time)
        {
            base.update(time);

            timePaused += time;

            if (TheGame.Get.AnyController.Back)
            {
                unpause();
            }

            // A click inside the 330 by 112 rectangle at the bottom right of the viewport, while
            // the game window is active, opens an external web page; any exception from
            // Process.Start is swallowed.
            if ( TheGame.Get.IsActive && Controller.ClickInArea( RenderTools.CurrentViewportSize - new Vector2( 330, 112 ), RenderTools.CurrentViewportSize ) )
            {
                try
                {
                    System.Diagnostics.Process.Start( "http://www.facebook.com/pages/Example-Game-Page/100000000000001" );
                }
                catch ( System.Exception )
                {
                }
            }
        }

        public override void back()
        {
            unpause();
        }

        public override void draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();

            // A 70 percent opaque dark grey overlay is drawn over the whole viewport first, so the
            // menu drawn by base.draw appears on top of it.
            RenderTools.drawTexture2D(spriteBatch, greyGradientBG, new Vector2(), RenderTools.CurrentViewportSize, new Color(0.2f, 0.2f, 0.2f, 0.7f));
        
            spriteBatch.End();

            base.draw(spriteBatch);
        }
    }
}
