using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Snakes
{
    /// <summary>
    /// The starting weapon: single shots, eight to a magazine. The store sells no ammo for it, so
    /// it reloads for free and never runs dry.
    /// </summary>
    public class Pistol : ShootingWeapon
    {
        /// <summary>
        /// Public because the options menu plays it as the sound volume test.
        /// </summary>
        public static SoundEffect thisShootSound;
        static Model weaponModel;
        static Model bulletModel;

        public static void loadContent()
        {
            weaponModel = TheGame.Get.Content.Load<Model>("Models/Weapons/Pistol");
            bulletModel = TheGame.Get.Content.Load<Model>("Models/Weapons/pistol_bullet");

            thisShootSound = TheGame.Get.Content.Load<SoundEffect>("Weapons/Pistol/pistol_shoot");
        }

        public override ShootingWeapon.Bullet createBullet()
        {
            return new PistolBullet();
        }



        public Pistol()
        {
            ammoPerShoot = 0.125f;
            cooldownTime = 0.25f;
            Accuracy = 0.1f;
            setModel(weaponModel);

            shootFlashEnabled = true;
            shootFlashSize = 0.3f;

            doCreateSmokeOnShoot = true;
            smokeOnShootSize = 0.3f;
            effectiveRange = 6.0f;
            shootSound = thisShootSound;

            reloadTime = 1.2f;

            // Pre-creates 10 bullets, more than a magazine of 8 can have in flight.
            createExpectedBullets(10);
        }

        /// <summary>
        /// ShootingWeapon.update advances the reload only while the store holds ammo, which it
        /// never does for the pistol; the progress is added here instead, and the base then
        /// refills the magazine without taking store ammo.
        /// </summary>
        public override void update(float time)
        {
            if (ammoLeft <= 0)
                reloadProgress += time * Owner.ReloadingSpeed;
            base.update(time);
        }


        /// <summary>
        /// Bullet that is removed on its first hit.
        /// </summary>
        private class PistolBullet : ShootingWeapon.Bullet
        {
            public PistolBullet()
            {
                speed = 40f;

                strikeForce = 2f;
                damage = 0.3f;
                RemoveOnHit = true;
                setModel(bulletModel);

                // Settings for the bullet's motion swing trail.
                MotionSwingComponent.BaseAlpha = 100;
                MotionSwingComponent.SwingRemoveTime = 0.8f;
            }
        }
    }
}
