using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Snakes
{
    /// <summary>
    /// Slow, accurate and long-ranged, four shots to a magazine. Its bullets go through every enemy
    /// on their way.
    /// </summary>
    public class SniperRifle : ShootingWeapon
    {
        static SoundEffect thisShootSound;
        static Model weaponModel;
        static Model bulletModel;

        public static void loadContent()
        {
            weaponModel = TheGame.Get.Content.Load<Model>("Models/Weapons/Sniper_Rifle");
            bulletModel = TheGame.Get.Content.Load<Model>("Models/Weapons/pistol_bullet");

            thisShootSound = TheGame.Get.Content.Load<SoundEffect>("Weapons/SniperRifle/sniperrifle_shoot");
        }

        public override ShootingWeapon.Bullet createBullet()
        {
            return new SniperRifleBullet();
        }



        public SniperRifle()
        {
            ammoPerShoot = 0.25f;
            cooldownTime = 0.9f;
            Accuracy = 0.02f;
            setModel(weaponModel);

            shootFlashEnabled = true;
            shootFlashSize = 0.6f;

            doCreateSmokeOnShoot = true;
            smokeOnShootSize = 1f;
            effectiveRange = 16.0f;
            shootSound = thisShootSound;

            reloadTime = 3f;

            createExpectedBullets(4);
        }


        /// <summary>
        /// Fast bullet that is not stopped by a hit: Bullet.onGameObjectCollision lets this type
        /// pass through, so it damages each enemy it crosses.
        /// </summary>
        public class SniperRifleBullet : ShootingWeapon.Bullet
        {
            public SniperRifleBullet()
            {
                speed = 100f;

                strikeForce = 6f;
                damage = 2.5f;
                RemoveOnHit = false;
                setModel(bulletModel);

                // Settings for the bullet's motion swing trail.
                MotionSwingComponent.BaseAlpha = 150;
                MotionSwingComponent.SwingRemoveTime = 1f;
            }
        }
    }
}
