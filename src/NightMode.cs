#region File Description
//-----------------------------------------------------------------------------
// NightMode.cs
//
// NightMode, the main game mode, where zombies are attacking suburb.
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Snakes
{
    /// <summary>
    /// Night phase of play. It releases enemies at timed intervals from the map edges and fades out
    /// surplus dead bodies. It detects score thresholds, runs a short tutorial and ends the night,
    /// switching to DayMode once everything is dead. The per-night difficulty set in nextNight
    /// drives createEnemy and the on-screen stats.
    /// </summary>
    public class NightMode : GameMode
    {
        #region Fields

        /// <summary>
        /// Caps how many entries Level.Get.Enemies may hold before releases pause, dead ones
        /// included; night 7 also uses it as its release total.
        /// </summary>
        public const int maxSimultaneousEnemies = 40;
        /// <summary>
        /// When start reaches a night at or above this number in a trial, it opens UnlockMenu and
        /// pauses the game.
        /// </summary>
        public const int TrialExpiredNight = 6;

        /// <summary>
        /// Created eagerly, so Get never returns null.
        /// </summary>
        private static NightMode instance = new NightMode();

        /// <summary>
        /// Seconds since nextNight reset it. It drives the 3 second music fade, the release start
        /// delay and the 6 second "Night N" box.
        /// </summary>
        public float nightDurationTime = 0;
        /// <summary>
        /// Grows only while every enemy is dead and the night's full quota has been released; once
        /// it passes 2.5 seconds the night can end.
        /// </summary>
        private float enemiesDeadTime = 0;
        /// <summary>
        /// Divided by totalEnemiesToRelease to get the gap between releases; on night 1, 40 / 10
        /// gives one enemy every 4 seconds.
        /// </summary>
        private float timeToReleaseAllEnemies = 1;
        /// <summary>
        /// nextNight sets this to infinity, so the first enemy comes out as soon as the other
        /// release conditions hold.
        /// </summary>
        private float lastEnemyReleasedTime = 0;
        private float startReleasingZombiesTime = 0;
        private float extraSpeedChance = 0;

        private bool nightModeMusicPlayed = false;

        private int totalEnemiesToRelease = 0;
        private int releasedEnemies = 0;
        private float controlsDisplayedTime = 0;
        private float extraControlsDisplayedTime = 0;
        /// <summary>
        /// Enemies currently fading out. The array holds a per-frame snapshot so the list can
        /// shrink while it is walked. The array grows to twice the list size when it is too small.
        /// </summary>
        private List<Enemy> enemiesToRemove = new List<Enemy>();
        private static Enemy[] enemiesToRemoveCopy = new Enemy[1];

        /// <summary>
        /// Weapon held when the night ended; start hands it back to changeWeapon.
        /// </summary>
        private int previousNightEndWeapon;

        /// <summary>
        /// Tutorial target shown on the floor. It is shared by all instances and is loaded in
        /// loadContent.
        /// </summary>
        private static DrawableObject marker;

        private int currentNight;
        /// <summary>
        /// Highest Store score seen so far, compared each frame to find newly crossed thresholds;
        /// scoreImproved is set when this rises and is never cleared here.
        /// </summary>
        public int bestScore;
        public bool scoreImproved;

        #endregion

        #region Accessor Methods

        public int CurrentNight
        {
            get { return currentNight; }
            set { currentNight = value; }
        }

        public int TotalEnemiesToRelease
        {
            get { return totalEnemiesToRelease; }
            set { totalEnemiesToRelease = value; }
        }

        public static NightMode Get
        {
            get
            {
                return instance;
            }
        }

        #endregion

        #region Creational

        /// <summary>
        /// Thresholds are stored from highest to lowest. Because update takes the first match, a
        /// jump across several thresholds reports the highest one crossed.
        /// </summary>
        public static void loadContent()
        {
            // Score thresholds

            thresholds = new List<KeyValuePair<int, string>>();
            thresholds.Add(new KeyValuePair<int, string>(800000, "Never gonna give you up!"));
            thresholds.Add(new KeyValuePair<int, string>(500000, "All your base r belong to us"));
            thresholds.Add(new KeyValuePair<int, string>(350000, "OMG zombie rush!"));
            thresholds.Add(new KeyValuePair<int, string>(200000, "Damn, I'm good"));
            thresholds.Add(new KeyValuePair<int, string>(90000, "It's over ninety thousand!"));
            thresholds.Add(new KeyValuePair<int, string>(60000, "I can has brainssss?"));
            thresholds.Add(new KeyValuePair<int, string>(35000, "Come get some!"));
            thresholds.Add(new KeyValuePair<int, string>(20000, "You wanna piece of me?"));
            thresholds.Add(new KeyValuePair<int, string>(10000, "And I liked it, I liked it"));
            thresholds.Add(new KeyValuePair<int, string>(1000, "I killed a zombie"));


            // The marker model must be loaded here before the tutorial reads marker.Position.
            marker = new DrawableObject();
            marker.setModel(TheGame.Get.Content.Load<Model>("Misc/Marker"));
        }

        /// <summary>
        /// True once any weapon other than the pistol has been bought; it gates the weapon-change
        /// hint and its timer.
        /// </summary>
        private bool displayExtraControls()
        {
            foreach (Store.StoreItem item in Store.Get.Items)
            {
                if (item.itemType == Store.StoreItem.ItemType.Weapon && item.id != Weapon.Pistol && item.wasPurchased)
                    return true;
            }

            return false;
        }

        private void joinPlayer()
        {
            foreach (PlayerIndex pi in Controller.PlayerIndices)
            {
                if (GamePad.GetState(pi).Buttons.A == ButtonState.Pressed
                    && ( pi != TheGame.Get.MainPlayerIndex || !TheGame.IsXbox ) )
                {
                    break;
                }
            }
        }

        #endregion

        #region Updating

        /// <summary>
        /// Index into thresholds of the last threshold crossed. draw reads it only while
        /// showThresholdTimeLeft is positive, and both are set together.
        /// </summary>
        private int thresholdIndex = -1;

        /// <summary>
        /// Returns early while a menu is open, so night timers, releases and fading all freeze
        /// behind menus. The early return comes after base.update.
        /// </summary>
        public override void update(float time)
        {
            base.update(time);

            if (TheGame.Get.CurrentMenu != null)
                return;

            // join player

            if (!TheGame.Get.IsMultiplayer)
                joinPlayer();


            Level.Get.blendToLighting(false, time);

            nightDurationTime += time;

            // For the first 3 seconds the game music volume falls linearly, so at 1.5 seconds it
            // is 1 - 1.5/3 = 0.5. After that the night music starts once at full volume.
            if (nightDurationTime > 3)
            {
                if (!nightModeMusicPlayed)
                {
                    MusicManager.Get.playNightMusic();
                    MusicManager.Get.GameMusicVolume = 1;
                    nightModeMusicPlayed = true;
                }
            }
            else
            {
                Profiler.start("SetMusicVolume");
                if ( TheGame.FrameCounter % 20 == 0 )   // fix for PC driver issue
                    MusicManager.Get.GameMusicVolume = 1 - nightDurationTime / 3;   // keep changing volume gradually
                Profiler.end("SetMusicVolume");
            }

            // find best score style threshold reached

            if (bestScore < Store.Get.Score)
            {
                // Example: bestScore 9000 and a score of 65000. The entries 800000 down to 90000
                // fail because the score is below them, and 60000 matches, giving index 5 and a 7
                // second banner.
                for (int i = 0; i < thresholds.Count; i++)
                {
                    if (bestScore < thresholds[i].Key && Store.Get.Score >= thresholds[i].Key)
                    {
                        thresholdIndex = i;
                        showThresholdTimeLeft = 7;
                        break;
                    }
                }

                bestScore = Store.Get.Score;

                scoreImproved = true;
            }

            // Counts down every frame and may go negative; only a positive value shows the banner.
            showThresholdTimeLeft -= time;


            // enemy release and disposal


            // evaluate if all enemies are dead (update counter)

            bool allEnemiesDead = true;
            // An empty enemy list counts as all dead.
            for (int i = 0; i < Level.Get.Enemies.Count; i++)
                if (!Level.Get.Enemies[i].IsDead)
                    allEnemiesDead = false;

            if (allEnemiesDead && releasedEnemies == totalEnemiesToRelease)
                enemiesDeadTime += time;



            // Dead enemies still in the list count towards the cap until they are marked for
            // removal and leave it.
            bool allowRelease = ( Level.Get.Enemies.Count < maxSimultaneousEnemies );

            lastEnemyReleasedTime += time;
            // At most one enemy is released per frame, after the night's start delay. The && chain
            // stops before the division when the quota is already met.
            if (allowRelease && nightDurationTime > startReleasingZombiesTime
                    && releasedEnemies < totalEnemiesToRelease
                    && lastEnemyReleasedTime >= timeToReleaseAllEnemies / totalEnemiesToRelease)
            {
                lastEnemyReleasedTime = 0;
                releasedEnemies += 1;
                createEnemy();
            }

            // remove one enemy if we have more than 25 at screen

            int notFadingEnemiesCount = 0;
            foreach (Enemy e in Level.Get.Enemies)
                if (!e.FadeMeOut)
                    notFadingEnemiesCount++;

            // When more than 25 enemies are not fading, one dead, non-fading enemy per frame is
            // picked to fade out.
            if (notFadingEnemiesCount > 25)
            {
                foreach (Enemy e in Level.Get.Enemies)
                    if (e.IsDead && !e.FadeMeOut)
                    {
                        e.FadeMeOut = true;
                        enemiesToRemove.Add(e);
                        break;
                    }
            }

            // void MarkForRemove if transparency is 0

            if (enemiesToRemove.Count > enemiesToRemoveCopy.Length)
                enemiesToRemoveCopy = new Enemy[enemiesToRemove.Count * 2];
            
            // Fading lowers transparency by 0.2 per second, so a fully opaque body takes 5 seconds
            // to vanish. Each snapshot slot is cleared after use.
            enemiesToRemove.CopyTo(enemiesToRemoveCopy);

            for (int i = 0; i < enemiesToRemove.Count; i++)
            {
                Enemy e = enemiesToRemoveCopy[i];
                e.Transparency -= time * 0.2f;
                if (e.Transparency <= 0)
                    enemiesToRemove.Remove(e);

                enemiesToRemoveCopy[i] = null;
            }

            // Any enemy at or below zero transparency is marked for removal and clamped to 0.
            foreach (Enemy e in Level.Get.Enemies)
            {
                if (e.Transparency <= 0)
                {
                    e.MarkedForRemove = true;
                    e.Transparency = 0;
                }
            }



            // game over ?

            if (TheGame.Get.Players[0].IsDead && TheGame.Get.Players[1].IsDead)
            {
                TheGame.Get.startMode(GameOverMode.Get);
            }
            else if (enemiesDeadTime > 2.5f && !TheGame.Get.Players[0].IsDead && showThresholdTimeLeft <= 0
                    && tutorialStep == -1 )
            {
                // The held weapon is saved, then changeWeapon receives its negated id before
                // DayMode starts; start later passes the saved id back.
                previousNightEndWeapon = TheGame.Get.Players[0].currentWeapon;
                TheGame.Get.Players[0].changeWeapon(-previousNightEndWeapon);
                TheGame.Get.startMode(DayMode.Get);
            }

            // tutorial


            if (tutorialStep != -1)
            {
                updateTutorial(time);
            }


            controlsDisplayedTime += time;
            if ( displayExtraControls() )
                extraControlsDisplayedTime += time;
        }

        /// <summary>
        /// -1 means no tutorial. Steps 0 to 2 move the marker, step 3 spawns an enemy and step 4
        /// waits for it to die.
        /// </summary>
        public int tutorialStep = -1;
        private float tutorialTime = 0;

        /// <summary>
        /// Steps 0 to 2 place the marker at offsets from the level centre; the player coming within
        /// 0.9 units advances the step. Step 3 moves straight to 4 in the same call, so only one
        /// tutorial enemy is created.
        /// </summary>
        private void updateTutorial(float time)
        {
            tutorialTime += time;

            if (tutorialStep == 0)
            {
                marker.Position = Level.Get.Size / 2 + new Vector2(2, 0);
            }

            if (tutorialStep == 1)
            {
                marker.Position = Level.Get.Size / 2 + new Vector2(0, 2);
            }

            if (tutorialStep == 2)
            {
                marker.Position = Level.Get.Size / 2 + new Vector2(-2, -1);

            }

            if (tutorialStep <= 2)
                if (( marker.Position - TheGame.Get.Players[0].Position ).Length() < 0.9f)
                    tutorialStep++;

            if (tutorialStep == 3)
            {
                tutorialStep++;
                Enemy e = createEnemy();
                e.Position = Level.Get.Size * 0.5f + new Vector2(-6, 3);
            }

            // Enemies[0] is taken to be the tutorial enemy. Its death ends the tutorial and starts
            // the first night through nextNight.
            if (tutorialStep == 4 && Level.Get.Enemies[0].IsDead)
            {
                tutorialStep = -1;
                nextNight();
            }
        }

        public void setupMenu()
        {
        }

        /// <summary>
        /// Type rolls run in order and later ones win. From night 4, a Soldier roll can be
        /// overridden by a later Exploding roll, and the tutorial overrides both.
        /// </summary>
        private Enemy createEnemy()
        {
            // creating enemy

            Enemy.EnemyType type = Enemy.EnemyType.Default;

            if (CurrentNight > 3 && TheGame.Random.randomFloat() < 0.1f)
                type = Enemy.EnemyType.Soldier;
            if (CurrentNight > 2 && TheGame.Random.randomFloat() < 0.1f)
                type = Enemy.EnemyType.Exploding;
            if (tutorialStep != -1)
                type = Enemy.EnemyType.Tutorial;

            Enemy enemy = new Enemy(type);
            Level.Get.Enemies.Add(enemy);

            // Base stats come from the night's multipliers. For example, on night 4 toughness 1.2
            // gives 1.2 life, which a Soldier doubles to 2.4, and its speed gets +1.1.
            enemy.MaxLifePoints = 1f * currentToughness;
            enemy.Damage = 0.05f * currentDamage;
            enemy.BaseSpeed = currentSpeed + TheGame.Random.randomFloat() * 0.2f;
            enemy.BaseExtraSpeedChance = extraSpeedChance;

            if (type == Enemy.EnemyType.Soldier)
            {
                enemy.MaxLifePoints *= 2;
                enemy.Damage *= 2;
                enemy.BaseSpeed += 1.1f;
                enemy.BaseExtraSpeedChance *= 0;
            }

            if (type == Enemy.EnemyType.Exploding)
            {
                enemy.MaxLifePoints *= 2;
                enemy.BaseExtraSpeedChance *= 0;
            }

            // construct is called only after all stats have been set, and before the position is
            // chosen.
            enemy.construct();


            // choose position on the edge of the map

            float side = TheGame.Random.randomFloat();
            Vector2 position;

            if (side < 0.25f)
                position = new Vector2(TheGame.Random.randomFloat(), 0);
            else if (side < 0.5f)
                position = new Vector2(0, TheGame.Random.randomFloat());
            else if (side < 0.75f)
                position = new Vector2(TheGame.Random.randomFloat(), 1);
            else
                position = new Vector2(1, TheGame.Random.randomFloat());

            enemy.Position = Level.Get.Size * position;

            return enemy;
        }

        private void setupForCurrentLevel()
        {
        }

        public float currentToughness = 1;

        /// <summary>
        /// Nights 1 to 10 use fixed tables. Later nights scale the previous values and round up to
        /// one decimal; for example, night 11 toughness is 2.2 × 1.2 = 2.64, which becomes 2.7.
        /// </summary>
        private void nextNight()
        {
            CurrentNight++;

            switch (CurrentNight)
            {
                case 1:
                    // zombie museum
                    currentToughness = 0.5f;
                    currentDamage = 0.5f;
                    currentSpeed = 0.8f;
                    totalEnemiesToRelease = 10;
                    timeToReleaseAllEnemies = 40;
                    startReleasingZombiesTime = 0;
                    extraSpeedChance = 0;
                    break;
                case 2:
                    // first fast zombies
                    currentToughness = 1.1f;
                    currentDamage = 1f;
                    currentSpeed = 1f;
                    totalEnemiesToRelease = 15;
                    timeToReleaseAllEnemies = 30;
                    startReleasingZombiesTime = 3;
                    extraSpeedChance = 0.01f;
                    break;
                case 3:
                    // first dangerous zombies
                    currentToughness = 1.2f;
                    currentDamage = 1.1f;
                    currentSpeed = 1f;
                    totalEnemiesToRelease = 20;
                    timeToReleaseAllEnemies = 40;
                    startReleasingZombiesTime = 3;
                    extraSpeedChance = 0.01f;
                    break;
                case 4:
                    currentToughness = 1.2f;
                    currentDamage = 1.2f;
                    currentSpeed = 1.1f;
                    totalEnemiesToRelease = 25;
                    timeToReleaseAllEnemies = 50;
                    startReleasingZombiesTime = 3;
                    extraSpeedChance = 0.015f;
                    break;
                case 5:
                    currentToughness = 1.3f;
                    currentDamage = 1.3f;
                    currentSpeed = 1.2f;
                    totalEnemiesToRelease = 30;
                    timeToReleaseAllEnemies = 40;
                    startReleasingZombiesTime = 3;
                    extraSpeedChance = 0.015f;
                    break;
                case 6:
                    currentToughness = 1.4f;
                    currentDamage = 1.3f;
                    currentSpeed = 1.3f;
                    totalEnemiesToRelease = 35;
                    timeToReleaseAllEnemies = 35;
                    startReleasingZombiesTime = 3;
                    extraSpeedChance = 0.020f;
                    break;
                case 7:
                    currentToughness = 1.55f;
                    currentDamage = 1.4f;
                    currentSpeed = 1.4f;
                    totalEnemiesToRelease = maxSimultaneousEnemies;
                    timeToReleaseAllEnemies = 35;
                    startReleasingZombiesTime = 3;
                    extraSpeedChance = 0.020f;
                    break;
                case 8:
                    currentToughness = 1.75f;
                    currentDamage = 1.6f;
                    currentSpeed = 1.5f;
                    totalEnemiesToRelease = 50;
                    timeToReleaseAllEnemies = 35;
                    startReleasingZombiesTime = 3;
                    extraSpeedChance = 0.030f;
                    break;
                case 9:
                    currentToughness = 1.95f;
                    currentDamage = 1.85f;
                    currentSpeed = 1.6f;
                    totalEnemiesToRelease = 60;
                    timeToReleaseAllEnemies = 40;
                    startReleasingZombiesTime = 3;
                    extraSpeedChance = 0.030f;
                    break;
                case 10:
                    currentToughness = 2.2f;
                    currentDamage = 2f;
                    currentSpeed = 1.7f;
                    totalEnemiesToRelease = 60;
                    timeToReleaseAllEnemies = 40;
                    startReleasingZombiesTime = 3;
                    extraSpeedChance = 0.030f;
                    break;
                default:
                    currentToughness = (float)Math.Ceiling(currentToughness * 1.2f * 10) / 10;
                    currentDamage = (float)Math.Ceiling(currentDamage * 1.2f * 10) / 10;
                    // Speed grows by 10% per night, so night 11 gives 1.7 × 1.1 = 1.87, rounded up
                    // to 1.9.
                    currentSpeed = (float)Math.Ceiling(currentSpeed * 1.1f * 10) / 10;
                    // From night 11 on, release time and start delay keep their night 10 values of
                    // 40 and 3 seconds.
                    totalEnemiesToRelease = 80;
                    extraSpeedChance += 0.005f;
                    break;
            }

            // Per-night counters reset here, so every night starts with a fresh release schedule
            // and music fade.
            releasedEnemies = 0;
            enemiesDeadTime = 0;
            nightDurationTime = 0;
            lastEnemyReleasedTime = float.PositiveInfinity;
            nightModeMusicPlayed = false;

        }

        /// <summary>
        /// Resets player 0, day state and the removal list. Setting currentNight to 0 makes the
        /// first nextNight call produce night 1.
        /// </summary>
        public void newGame()
        {
            TheGame.Get.clear();
            TheGame.Get.setCurrentMenu(null);
            TheGame.Get.Players[0].respawn();
            TheGame.Get.Players[0].SetFirstPlayerMarker();
            TheGame.Get.Players[0].setDefaultWeapon();

            TheGame.Get.IsMultiplayer = false;
            enemiesToRemove.Clear();
            enemiesToRemoveCopy = new Enemy[1];

            DayMode.Get.newGame();

            currentNight = 0;


            SoundManager.Get.GameVolume = 1;

            TheGame.Get.Players[0].blendToAnimation("pistol", 0.01f, false);
            TheGame.Get.Players[0].changeWeapon(1);
            setupForCurrentLevel();

            TheGame.Get.setCurrentMenu(null);
            TheGame.Get.GameUI.Enabled = true;

            TheGame.Get.Players[0].Controller = TheGame.Get.MainController;
            TheGame.Get.Players[0].Controller.Locked = true;
            TheGame.Get.Players[0].MarkedForRemove = false;

            // draw initial blood so we won't stall later

            for (int i = 0; i < 100; i++)
                Level.Get.bloodMarks.addBloodMark(new Vector3(12, 12, -1), 0, 1);
        }

        /// <summary>
        /// Enables obstacle collisions, then nudges each player by random half-unit steps until
        /// their floored position matches no obstacle. nextNight runs before the trial check, so
        /// reaching night 6 in a trial opens UnlockMenu at once.
        /// </summary>
        public override void start()
        {
            NightMode.Get.enter();

            TheGame.Get.setCamera(false);
            TheGame.Get.Players[0].IsArmed = true;
            TheGame.Get.Players[1].IsArmed = true;
            TheGame.Get.Players[0].changeWeapon(previousNightEndWeapon);

            // reset the level

            foreach (Obstacle o in Level.Get.Obstacles)
            {
                o.CollisionEnabled = true;
            }
            

            foreach (Player p in TheGame.Get.Players)
            {
                bool obstacleAtPosition;

                do
                {
                    obstacleAtPosition = false;

                    foreach (Obstacle o in Level.Get.Obstacles)
                        if (p.Position.floor() == o.Position.floor())
                            obstacleAtPosition |= true;

                    if (obstacleAtPosition)
                        p.Position += TheGame.Random.randomHalfVector2();
                }
                while (obstacleAtPosition);
            }

            // Every existing enemy is set to 0.99 transparency.
            foreach (Enemy e in Level.Get.Enemies)
                e.Transparency = 0.99f;

            if ( tutorialStep == -1 )
                nextNight();

            if (CurrentNight >= TrialExpiredNight && TheGame.Get.IsTrial())
            {
                TheGame.Get.setCurrentMenu(UnlockMenu.Get);
                TheGame.Get.IsPaused = true;
            }

            GC.Collect();
        }

        #endregion

        #region Drawing

        /// <summary>
        /// The "0,0" format pads small numbers (5 becomes "05", 0 becomes "00"), so scores below
        /// 1000 use plain ToString. Either way the string is passed through makeStringSafe against
        /// the main font.
        /// </summary>
        public static string formatScore(int score)
        {
            string scoreString = String.Format("{0:0,0}", score);
            if (score < 1000)
                scoreString = score.ToString();

            scoreString = RenderTools.makeStringSafe(scoreString, GameUI.MainFont);
            return scoreString;
        }

        /// <summary>
        /// During the marker steps, the marker pulses between scale 0.8 and 1.2 and spins by
        /// tutorialTime radians.
        /// </summary>
        private void drawTutorial()
        {
            if (tutorialStep <= 2)
                marker.Transform = Matrix.CreateScale(1 + 0.2f * (float)Math.Sin(tutorialTime * 6))
                    * Matrix.CreateRotationZ(tutorialTime);
        }

        /// <summary>
        /// Shown for the first 6 seconds of a night. The box grows from scale 1 to 1.25. Its alpha
        /// rises over the first second and falls over the last 2; at 5 seconds it is (1 - 0.833) ×
        /// 3 = 0.5.
        /// </summary>
        private void drawNightInfo(SpriteBatch spriteBatch)
        {
            if (currentNight > 0 && nightDurationTime < 6)
            {
                float nightAlive = nightDurationTime / 6;
                float scale = nightAlive * 0.25f + 1;

                Color boxColor = new Color(Menu.fontColor, Math.Min(1, (1 - nightAlive) * 3) * Math.Min(1, nightDurationTime));

                text = "Night " + currentNight;

                // The base box is 1280×720 × (0.3, 0.29) = 384×208.8 before scaling, centred in
                // the viewport.
                Vector2 boxSize = new Vector2(1280, 720) * new Vector2(0.3f, 0.29f) * scale;

                Vector2 boxPos = RenderTools.CurrentViewportSize * new Vector2(0.5f, 0.5f)
                    - boxSize * 0.5f;

                RenderTools.drawTexture2D(spriteBatch, Menu.blend2Ways, boxPos - new Vector2(160, 20), boxSize + new Vector2(320, 40),
                    new Color(Color.Black, boxColor.A));
                RenderTools.drawTextLine(spriteBatch, boxPos + new Vector2(0, 0),
                    RenderTools.CurrentViewportSize * new Vector2(1, 1), false, text, boxColor,  0.8f * scale);

                string[] texts = new string[3];

                

                // The multiplier lines are skipped during the tutorial; each one sits 30 units
                // below the last, starting 105 units down, all scaled.
                if (tutorialStep == -1)
                for (int i = 0; i < texts.Length; i++)
                {
                    float value = 0;
                    string title = null;

                    if (i == 0)
                    {
                        title = "Toughness";
                        value = currentToughness;
                    }
                    if (i == 1)
                    {
                        title = "Damage";
                        value = currentDamage;
                    }
                    if (i == 2)
                    {
                        title = "Speed";
                        value = currentSpeed;
                    }

                    text = title + " x" + String.Format("{0:0.00}", value);

                    RenderTools.drawTextLine(spriteBatch, boxPos + new Vector2(0, (105 + i * 30) * scale),
                        RenderTools.CurrentViewportSize * new Vector2(1, 1), false, text, boxColor, 0.22f * scale);
                }
            }
        }

        

        /// <summary>
        /// Filled by loadContent. update and draw index into it, so it must be loaded before a
        /// night runs.
        /// </summary>
        public static List<KeyValuePair<int, string>> thresholds;
        /// <summary>
        /// Set to 7 seconds on a threshold crossing; while positive it also holds back the switch
        /// to DayMode.
        /// </summary>
        private float showThresholdTimeLeft = 0;


        public static Vector2 arrowsBasePosition = new Vector2(0, 70);
        public static Vector2 arrowsSize = new Vector2(30, 60);
        public static Vector2 arrowsSpace = new Vector2(200, 0);

        public float currentDamage = 1;

        public float currentSpeed = 1;

        /// <summary>
        /// Scratch string shared by drawNightInfo.
        /// </summary>
        private string text;

        /// <summary>
        /// The tutorial marker transform is updated even when a menu is open. All HUD drawing below
        /// is skipped in that case.
        /// </summary>
        public override void draw(SpriteBatch spriteBatch)
        {
            base.draw(spriteBatch);

            if (tutorialStep != -1)
            {
                drawTutorial();
            }

            if (TheGame.Get.CurrentMenu != null)
                return;

            spriteBatch.Begin();

            drawNightInfo(spriteBatch);

            // info of zombies remaining etc

            Vector2 rightPos = new Vector2(RenderTools.CurrentViewportSize.X, 0)
                + new Vector2(-10, 10);
            string scoreStr = formatScore(Store.Get.Score);

            scoreStr = "Score: " + scoreStr;
            Color boxColor = new Color(0.1f, 0.1f, 0.1f, 1f);

            {
                Vector2 textSize = GameUI.MainFont.MeasureString(scoreStr) * 0.36f;
                Menu.drawBackground(spriteBatch, rightPos - new Vector2(textSize.X, 0)
                    - new Vector2(50, -2), textSize + new Vector2(100, -10), boxColor);
                RenderTools.drawTextLine(spriteBatch, rightPos - new Vector2(textSize.X, 0),
                    textSize, true, scoreStr,
                    new Color(Menu.fontColor, 1f), 0.36f);
            }
            {
                Vector2 rightPos2 = rightPos + new Vector2(0, 55);
                string cashStr = "Cash: $" + DayMode.formatPrice(Store.Get.Cash);

                cashStr = RenderTools.makeStringSafe(cashStr, GameUI.MainFont);

                Vector2 textSize = GameUI.MainFont.MeasureString(cashStr) * 0.22f;
                Menu.drawBackground(spriteBatch, rightPos2 - new Vector2(textSize.X, 0) - new Vector2(30, 0),
                    textSize + new Vector2(60, 0), boxColor);
                RenderTools.drawTextLine(spriteBatch, rightPos2 - new Vector2(textSize.X, 0), textSize,
                    true, cashStr,
                    new Color(Menu.fontColor, 1f), 0.22f);
            }



            // thresholdIndex is valid here because it is set together with showThresholdTimeLeft.
            if (showThresholdTimeLeft > 0)
            {
                Vector2 rp = RenderTools.CurrentViewportSize * new Vector2(0.5f, 1) - new Vector2(100, 150);

                RenderTools.drawTextLine(spriteBatch, rp, new Vector2(200, 30), true,
                        RenderTools.makeStringSafe("Threshold reached: " + thresholds[thresholdIndex].Key.ToString(), GameUI.MainFont),
                        Color.White, 0.22f);

                RenderTools.drawTextLine(spriteBatch, rp + new Vector2(0, 38), new Vector2(200, 30), true, thresholds[thresholdIndex].Value,
                        Color.White, 0.28f);
            }



            // info bars

            if (controlsDisplayedTime < 30)
            {
                // Basic control hints stay opaque for 20 seconds and then fade out over 10, so at
                // 25 seconds alpha is 0.5.
                float alpha = 1 - MathHelper.Clamp((controlsDisplayedTime - 20) / 10, 0, 1);

                Menu.drawControlInfo(spriteBatch, "Move: Arrows/WSAD", Menu.leftStick, 0, alpha);
                Menu.drawControlInfo(spriteBatch, "Aim: Mouse", Menu.rightStick, 1, alpha);
                Menu.drawControlInfo(spriteBatch, "SHOOT: LMB", Menu.rightStick, 2, alpha);
            }

            if (extraControlsDisplayedTime < 20 && displayExtraControls())
            {
                // The weapon-change hint uses its own timer, which runs only after a non-pistol
                // weapon has been bought; it is opaque for 10 seconds and fades out over the next
                // 10.
                float alpha = 1 - MathHelper.Clamp((extraControlsDisplayedTime - 10) / 10, 0, 1);

                Menu.drawControlInfo(spriteBatch, "Change Weapon: RMB/Scroll", Menu.shoulders, 0, alpha);
            }

            // player health and ammo

            for (int i = 0; i < 2; i++)
            {
                // Player 2's panel sits 480 units lower and is drawn only in multiplayer.
                Vector2 pos = new Vector2(10, 77);
                if (i == 1) pos.Y += 480;

                if (i == 1 && !TheGame.Get.IsMultiplayer)
                    continue;

                string str = Store.getAmmoString(Store.Get.findItem(TheGame.Get.Players[i].getCurrentWeapon().getWeaponId(),
                    Store.StoreItem.ItemType.Weapon));

                Vector2 textSize = GameUI.MainFont.MeasureString(str) * 0.22f;

                Menu.drawBackground(spriteBatch, pos - new Vector2(30, 70), new Vector2(340, 179), boxColor);
                RenderTools.drawTextLine(spriteBatch, pos - new Vector2(0, 60), textSize, false, "Health:",
                    new Color(Menu.fontColor, 1f), 0.22f);
                RenderTools.drawTextLine(spriteBatch, pos - new Vector2(0, 30), textSize, false, "Reload:",
                    new Color(Menu.fontColor, 1f), 0.22f);
                RenderTools.drawTextLine(spriteBatch, pos, textSize, false, str, new Color(Menu.fontColor, 1f), 0.22f);
            }

            {
                int wid = TheGame.Get.Players[0].getCurrentWeapon().getWeaponId();

                string weaponName = Weapon.getDescriptionById(wid).name;

                Vector2 space = new Vector2(-17, 38);

                RenderTools.drawTextLine(spriteBatch, arrowsBasePosition + new Vector2(arrowsSize.X, 0) + space,
                    new Vector2(200, 70), false, weaponName, Color.White, 0.22f);
            }

            if (tutorialStep != -1)
            {
                float alpha = 1;

                if (!TheGame.Get.IsMultiplayer)
                    Menu.drawControlInfo(spriteBatch, "Player 2 Join", Menu.aButton, 10, alpha );
            }


            spriteBatch.End();

            // Drawn after spriteBatch.End, because drawForPlayer is handed the batch outside this
            // Begin/End pair.
            TheGame.Get.GameUI.drawForPlayer(spriteBatch, TheGame.Get.Players[0]);
        }

        #endregion

        #region Methods

        public override void playerDied(Player player)
        {
            base.playerDied(player);
        }

        /// <summary>
        /// Setting the timer to 60 keeps the basic control hints (shown only under 30 seconds)
        /// hidden from then on; nothing in this class lowers it again.
        /// </summary>
        public override void onLeave()
        {
            base.onLeave();
            controlsDisplayedTime = 60f;
        }

        public void saveHighscore()
        {
        }

        /// <summary>
        /// Marks the quota as fully released, which stops further releases and lets enemiesDeadTime
        /// start counting once the remaining enemies die.
        /// </summary>
        public void allReleasedNow()
        {
            releasedEnemies = totalEnemiesToRelease;
        }

        #endregion
    }
}
