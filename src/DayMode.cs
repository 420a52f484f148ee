#region File Description
//-----------------------------------------------------------------------------
// DayMode.cs
//
// DayMode, the day between two nights.
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Snakes
{
    public class DayMode : GameMode
    {
        #region Fields

        private static DayMode instance = new DayMode();

        public static Texture2D arrowLeft;
        public static Texture2D arrowRight;

        private bool dayMusicPlayed = false;

        #endregion

        #region Accessor Methods

        public static DayMode Get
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
            arrowLeft = TheGame.Get.Content.Load<Texture2D>("UI/arrow_left");
            arrowRight = TheGame.Get.Content.Load<Texture2D>("UI/arrow_right");
        }

        /// <summary>
        /// A new game starts from a fresh store: score, cash, kills, purchases and ammo are back
        /// to their first values.
        /// </summary>
        public void newGame()
        {
            Store.loadContent();
        }

        /// <summary>
        /// NightMode.start arms the players and turns obstacle collision back on.
        /// </summary>
        public override void start()
        {
            DayMode.Get.enter();

            dayMusicPlayed = false;

            // Unarmed players neither shoot nor change weapon on the day's clicks, and they may
            // walk onto the obstacles' cells.
            TheGame.Get.Players[0].IsArmed = false;
            TheGame.Get.Players[1].IsArmed = false;

            foreach (Obstacle o in Level.Get.Obstacles)
            {
                o.CollisionEnabled = false;
            }
        }

        #endregion

        #region Updating

        public override void update(float time)
        {
            base.update(time);

            // While any menu is open, the day does not advance.
            if (TheGame.Get.CurrentMenu != null)
                return;

            Level.Get.blendToLighting(true, time);

            // The night fades the game music out, so the day music starts at full volume.
            if (!dayMusicPlayed)
            {
                MusicManager.Get.playDayMusic(false);
                MusicManager.Get.GameMusicVolume = 1;
                dayMusicPlayed = true;
            }

            // A click on the "Start night" hint, the 150x70 bottom-right corner, starts the next
            // night.
            if (Controller.ClickInArea2(RenderTools.CurrentViewportSize - new Vector2(150f, 70f), new Vector2(150f, 70f)))
            {
                TheGame.Get.startMode(NightMode.Get);
            }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Formats like NightMode.formatScore, with no currency sign.
        /// </summary>
        public static string formatPrice(int price)
        {
            return NightMode.formatScore(price);
        }

        /// <summary>
        /// Cash is a float; the cents are dropped.
        /// </summary>
        public static string formatPrice(float price)
        {
            return formatPrice((int)price);
        }

        public override void draw(SpriteBatch spriteBatch)
        {
            base.draw(spriteBatch);

            if (TheGame.Get.CurrentMenu != null)
                return;

            spriteBatch.Begin();

            Menu.drawLineWithBackground(spriteBatch, "Day " + NightMode.Get.CurrentNight, new Vector2(30, 30), 0.5f, 1);
            Menu.drawLineWithBackground(spriteBatch, "Cash: $" + formatPrice(Store.Get.Cash), new Vector2(30, 110), 0.24f, 1);

            Menu.drawControlInfo(spriteBatch, "Start night", Menu.aButton, 0, 1);

            spriteBatch.End();
        }

        #endregion
    }
}
