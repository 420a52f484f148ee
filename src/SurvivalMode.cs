using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snakes;
namespace Snakes	{
    /// <summary>
    /// Base for game modes; only one mode is current at a time, set through enter(), and TheGame
    /// routes update, draw and player events to it.
    /// </summary>
    public class GameMode
    {
        public static void loadContent() { }
        
        /// <summary>
        /// Called once on game startup to initialize.
        /// </summary>
        public virtual void start() { }
        /// <summary>
        /// Called every frame, before updating the menu or the game.
        /// </summary>
        public virtual void update(float time) { }
        /// <summary>
        /// Draws all elements of the game mode.
        /// </summary>
        public virtual void draw(SpriteBatch spriteBatch) { }
        /// <summary>
        /// Called by the environment whenever a new game mode is requested. The default implementation sets
        /// the new game mode as a new current game mode.
        /// </summary>
        public virtual void enter() { TheGame.Get.CurrentMode = this; }
        /// <summary>
        /// Called when another game mode is entered.
        /// </summary>
        public virtual void onEnter() { }
        /// <summary>
        /// Called when the current game mode is exited.
        /// </summary>
        public virtual void onLeave() { }
        /// <summary>
        /// Called when a player is killed.
        /// </summary>
        public virtual void playerDied(Player player) { }
        /// <summary>
        /// Called on draw, for each player. Draws the player's HUD.
        /// </summary>
        public virtual void drawPlayerUI(SpriteBatch spriteBatch, Player player) { }
        /// <summary>
        /// Called on start of a multiplayer game through a setup menu. Configures controller inputs in order to handle numPlayers
        /// players still to join.
        /// </summary>
        public void setupPlayersSetupMenu(int numPlayers)
        {
            // On Xbox the controller is built for the main player index; elsewhere the next
            // accepting input source becomes a controller.
            if (TheGame.IsXbox)	{
				GamePadController gamePadController = new GamePadController(TheGame.Get.MainPlayerIndex);
			}
            else {
                TheGame.Get.AnyController.createControllerFromAcceptSource();
            }
        }
        
    }

    /// <summary>
    /// Survival/Surge game mode.
    /// </summary>
    public class SurvivalMode : GameMode
    {
        public bool Win
        {
            get { return win; }
            set { win = value; }
        }
        /// <summary>
        /// Reference to the only instance of the game mode.
        /// </summary>
        public static SurvivalMode Get
        {
            get { return instance; }
        }
        
        private static SurvivalMode instance = new SurvivalMode();

        private int totalPlayers;
        public int TotalPlayers
        {
            get { return totalPlayers; }
        }
        private bool win = false;
        private static Texture2D victory;
        private static Texture2D defeat;

        /// <summary>
        /// While any menu is open the wave and end timers stay frozen, so the game-over and wave
        /// banners do not advance behind a menu.
        /// </summary>
        public override void update(float time)
        {
            base.update(time);

            if (TheGame.Get.CurrentMenu != null)
            {
                return;
            }

            waveDurationTime += time;

            if(true)
            {
                enemiesDeadTime += time;
            }

            // gameFinishedTime only counts up after hasEnded is set, so it measures time since the
            // game ended.
            if (hasEnded)
            {
                gameFinishedTime += time;
            }
        }

        private float gameFinishedTime = 0.0f;
        /// <summary>
        /// If the game has ended/the player has lost.
        /// </summary>
        public bool HasEnded
        {
            get { return hasEnded; }
            set { hasEnded = value; }
        }
        private bool hasEnded = false;
		
        /// <summary>
        /// setups menu for survival mode
        /// </summary>
        public void setupMenu()
        {
        }

		/// <summary>
		/// prepares data for new game in current wave of Survival mode
		/// </summary>
		public void newGame()
        {
        }

        private float waveDurationTime = 0;
        private int currentWave = 0;
        private int totalWaves; // may vary, individual for each level or preset world
        private float enemiesDeadTime = 0;
        private int activeLevel;
        public int ActiveLevel
        {
            get { return activeLevel; }
            set { activeLevel = value; }
        }
        private string text;

        /// <summary>
        /// The mode enters itself first, then clears the world before respawning the first player;
        /// respawning before clear() would lose that player.
        /// </summary>
        public override void start()
        {
            base.start();

            Get.enter();
            TheGame.Get.clear();
            TheGame.Get.setCurrentMenu(null);
            

            MusicManager.Get.playRandomFromCurrentSet();
			SoundManager.Get.GameVolume = 1.0f;


            // Only player 0 is respawned here; other players are expected to join through the
            // setup menu.
            TheGame.Get.Players[0].respawn();
            setupForCurrentLevel();
            hasEnded = false;
            // Wave 0 means no wave has begun; the banner in draw() only shows from wave 1.
            currentWave = 0;
            TheGame.Get.setCurrentMenu(null);
            TheGame.Get.GameUI.Enabled = true;


        }

        private void createEnemy(int id, int weaponID) {}

        /// <summary>
        /// Fixed values for every level: totalPlayers 11 and totalWaves 10.
        /// </summary>
        private void setupForCurrentLevel()
        {
            totalPlayers = 11;
            totalWaves = 10;
        }

        private void createEnemies()
        {
            float difficulty = currentWave;
            int numEnemies = totalWaves;
        }

        /// <summary>
        /// Both timers restart with the wave, so the three-second banner in draw() plays again for
        /// each new wave.
        /// </summary>
        private void nextWave()
        {
            currentWave++;

            createEnemies();

            enemiesDeadTime = 0.0f;
            waveDurationTime = 0.0f;
        }

        
        /// <summary>
        /// Hides GameMode.loadContent; it must be called on SurvivalMode itself, as static methods
        /// are not virtual.
        /// </summary>
        public static void loadContent()
        {
            victory = TheGame.Get.Content.Load<Texture2D>("UI/victory");
            defeat = TheGame.Get.Content.Load<Texture2D>("UI/defeat");
        }

        public override void draw(SpriteBatch spriteBatch)
        {
            base.draw(spriteBatch);

            spriteBatch.Begin();


            // The banner shows for three seconds after a wave starts and never past the last wave.
            if(currentWave > 0 && waveDurationTime < 3.0f && currentWave <= totalWaves)
            {
                text = "Wave " + currentWave;

                // Alpha fades linearly over those three seconds, e.g. at 1.5 s the text is half
                // transparent.
                RenderTools.drawTextLine(spriteBatch, Vector2.Zero,
                    RenderTools.CurrentViewportSize * new Vector2(1.0f, 0.66f), true, text, Color.Red.fromAlpha(1.0f - waveDurationTime / 3f),
                    waveDurationTime);
            }

            spriteBatch.End();
        }

        public override void playerDied(Player player)
        {
            base.playerDied(player);
        }

        public override void onLeave()
        {
            base.onLeave();
        }
    }
}
