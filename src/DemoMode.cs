/*
 * Demo mode that plays behind the main menu. start builds two players that hold all nine weapons
 * but are dead and marked for removal, clears the game, hides the UI and fills the level with 100
 * enemies. update keeps blending toward day lighting and starts the day music once, after the game
 * has run for more than one second.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Snakes
{
    public class DemoMode : GameMode
    {
        /// <summary>
        /// Single instance, reached through Get.
        /// </summary>
        private static DemoMode instance = new DemoMode();
        /// <summary>
        /// Set once the delayed music start in update has fired; start does not reset it, so that
        /// start happens only once per instance.
        /// </summary>
        private bool musicPlayed = false;

        public static DemoMode Get
        {
            get { return instance; }
        }

        public override void update(float time)
        {
            base.update(time);
            if(TheGame.Get.GameStartedTime>1f && !musicPlayed)
            {
                musicPlayed = true;
                MusicManager.Get.playDayMusic(false);
            }
            // The blend step is the frame time times 6, so the amount moved each frame follows
            // elapsed time.
            Level.Get.blendToLighting(false, time * 6f);
        }

        public override void start()
        {
            enter();
            for (int i = 0; i < 2; i++)
            {
                TheGame.Get.Players[i] = new Player();
                TheGame.Get.Players[i].Controller = new Controller();
                TheGame.Get.Players[i].addWeapon(Weapon.createWeaponById(Weapon.Pistol));
                TheGame.Get.Players[i].addWeapon(Weapon.createWeaponById(Weapon.Uzi));
                TheGame.Get.Players[i].addWeapon(Weapon.createWeaponById(Weapon.Shotgun));
                TheGame.Get.Players[i].addWeapon(Weapon.createWeaponById(Weapon.Flamethrower));
                TheGame.Get.Players[i].addWeapon(Weapon.createWeaponById(Weapon.Minigun));
                TheGame.Get.Players[i].addWeapon(Weapon.createWeaponById(Weapon.SniperRifle));
                TheGame.Get.Players[i].addWeapon(Weapon.createWeaponById(Weapon.RocketLauncher));
                TheGame.Get.Players[i].addWeapon(Weapon.createWeaponById(Weapon.TeslaCoil));
                TheGame.Get.Players[i].addWeapon(Weapon.createWeaponById(Weapon.Laser));
                TheGame.Get.Players[i].IsDead = true;
                TheGame.Get.Players[i].Controller = new Controller();
                TheGame.Get.Players[i].MarkedForRemove = true;
                TheGame.Get.Players[i].Position = new Vector2(14.5f, 13.25f);
            }
            TheGame.Get.setCamera(true);
            TheGame.Get.clear();
            TheGame.Get.GameUI.Enabled = false;
            MusicManager.Get.playDayMusic(false);
            for (int i = 0; i < 100; i++)
            {
                // The soldier roll comes first and the exploding roll can overwrite it, so about
                // 10% are exploding, 9% soldiers (0.9 × 0.1) and 81% default.
                Enemy.EnemyType type = Enemy.EnemyType.Default;
                if (Extensions.randomFloat(TheGame.Random) < 0.1f)
                    type = Enemy.EnemyType.Soldier;
                if (Extensions.randomFloat(TheGame.Random) < 0.1f)
                    type = Enemy.EnemyType.Exploding;
                Enemy newEnemy = new Enemy(type);
                Level.Get.Enemies.Add(newEnemy);
            }
            // Forces a garbage collection right after the players, weapons and enemies have been
            // allocated.
            GC.Collect();
        }
    }
}
