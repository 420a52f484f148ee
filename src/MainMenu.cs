#region File Description
//-----------------------------------------------------------------------------
// MainMenu.cs
//
// Main menu.
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Snakes
{
    /// <summary>
    /// Main menu holding six entries: Play Game, Score Thresholds, World Scores, Options, Credits
    /// and Quit. optionAccepted maps activeOption to an action by index. The options and
    /// tooltipLines lists are inherited and are kept parallel by index.
    /// </summary>
    public class MainMenu : ChoiceMenu
    {
        /// <summary>
        /// Stays null until loadContent runs, so Get returns null before content loading.
        /// </summary>
        private static MainMenu instance = null;
        /// <summary>
        /// Guards unlockFullGame so that its list edits run at most once per instance.
        /// </summary>
        private bool isFullGameUnlocked = false;
        
        #region Accessor Methods

        public static MainMenu Get
        {
            get
            {
                return instance;
            }
        }

        #endregion

        #region Creational

        public static void loadContent()
        {
            instance = new MainMenu();
        }

        public MainMenu()
            
        {
            currentYPos = 14;

            addOption("Play Game", "Stay alive as long as you can.");
            addOption("Score Thresholds", "View score thresholds list.");

            addOption("World Scores", "Compare your top score with worldwide's best!");
            addOption("Options", "Set up music, sound and display options.");
            addOption("Credits", "See the names of game's creators.");
            addOption("Quit", "Return to Windows.");

        }

        #endregion

        #region Updating

        /// <summary>
        /// Each activation resets the selection to -1. It then switches the game to the DemoMode
        /// singleton, unless a DemoMode is already running, so returning to the menu does not
        /// restart the demo.
        /// </summary>
        public override void setActive()
        {
            base.setActive();

            activeOption = -1;

            if (!(TheGame.Get.CurrentMode is DemoMode))
                TheGame.Get.CurrentMode = DemoMode.Get;
        }

        /// <summary>
        /// Moves the last option (Quit) up by 50 units and removes the second-to-last option
        /// together with its tooltip, so both lists stay aligned. It then selects index 0 and sets
        /// the flag that blocks a second run.
        /// </summary>
        private void unlockFullGame()
        {
            if (!isFullGameUnlocked)
            {
                for (int i = (options.Count - 1); i < options.Count; i++)
                    options[i].Position -= new Vector2(0, 50);

                options.RemoveAt(options.Count - 2);
                tooltipLines.RemoveAt(tooltipLines.Count - 2);

                activeOption = 0;
                isFullGameUnlocked = true;
            }
        }

        #endregion

        #region Drawing

        public override void draw(SpriteBatch spriteBatch)
        {
            base.draw(spriteBatch);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The switch handles fixed indices 0 to 4. The later checks use positions relative to
        /// options.Count, so they still apply after unlockFullGame has shortened the list.
        /// </summary>
        public override void optionAccepted()
        {
            switch ( activeOption )
            {
                case (0):
                    NightMode.Get.newGame();
                    TheGame.Get.startMode(NightMode.Get);
                    break;

                case (1):
                    // ShowLocal is set before switching menus so the highscores menu opens on
                    // local scores; World Scores sets it to false instead.
                    HighscoresMenu.Get.ShowLocal = true;
                    TheGame.Get.setCurrentMenu(HighscoresMenu.Get);
                    break;

                case (2):
                    // In trial mode, World Scores opens UnlockMenu rather than the worldwide
                    // scores.
                    if ( !TheGame.Get.IsTrial() )
                    {
                        HighscoresMenu.Get.ShowLocal = false;
                        TheGame.Get.setCurrentMenu(HighscoresMenu.Get);
                    }
                    else
                        TheGame.Get.setCurrentMenu(UnlockMenu.Get);

                    break;

                case (3):
                    TheGame.Get.setCurrentMenu(OptionsMenu.Get);
                    OptionsMenu.Get.CameFrom = this;
                    break;

                case (4):
                    TheGame.Get.setCurrentMenu(CreditsMenu.Get);
                    break;
            }

            // While the full game is not unlocked, accepting the second-to-last entry also calls
            // buy. Any exception it throws is discarded.
            if (activeOption == options.Count - 2 && !isFullGameUnlocked)
            {
                try
                {
                    MessageMenu.Get.CameFrom = this;
                    TheGame.Get.buy();
                }
                catch (Exception)
                {
                }
            }

            // The last entry always exits the game, whatever the list length.
            if ( activeOption == options.Count - 1 )
            {
                TheGame.Get.Exit();
            }
        }

        public override void update(float time)
        {
            base.update(time);

            // A click inside the 330 by 112 rectangle in the viewport's bottom-right corner opens
            // an external web page through the operating system shell. The click counts only while
            // the game window is active, and any failure to launch is ignored.
            if (TheGame.Get.IsActive && Controller.ClickInArea(
                RenderTools.CurrentViewportSize - new Vector2(330, 112),
                RenderTools.CurrentViewportSize ) )
            {
                try
                {
                    System.Diagnostics.Process.Start("http://fanpage.example/zombie-game");
                }
                catch (Exception)
                {
                }
            }
        }

        public override void back()
        {
            base.back();
        }

        #endregion
    }
}
