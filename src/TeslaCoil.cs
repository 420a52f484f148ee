using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Snakes
{
    /// <summary>
    /// Short-ranged coil that throws a fast stream of heavy bolts; its sound plays continuously
    /// while firing.
    /// </summary>
    public class TeslaCoil : ShootingWeapon
    {
        static SoundEffect thisShootSound;
        static Model weaponModel;
        static Model bulletModel;

        public static void loadContent()
        {
            weaponModel = TheGame.Get.Content.Load<Model>("Models/Weapons/Tesla_Coil");
            bulletModel = TheGame.Get.Content.Load<Model>("Models/Weapons/pistol_bullet");

            thisShootSound = TheGame.Get.Content.Load<SoundEffect>("Weapons/TeslaCoil/teslacoil_shoot");
        }

        public override ShootingWeapon.Bullet createBullet()
        {
            return new TeslaCoilBullet();
        }



        public TeslaCoil()
        {
            ammoPerShoot = 0.05f;
            // A cooldown of 0.1 seconds allows 10 bolts per second.
            cooldownTime = 0.1f;
            Accuracy = 0.3f;
            setModel(weaponModel);

            shootFlashEnabled = true;
            shootFlashSize = 0.8f;

            effectiveRange = 5.0f;
            shootSound = thisShootSound;
            IsShootSoundContinuous = true;

            reloadTime = 3f;

            // Pre-creates 20 bullets, one magazine.
            createExpectedBullets(20);
        }


        /// <summary>
        /// Bolt that is removed on its first hit.
        /// </summary>
        private class TeslaCoilBullet : ShootingWeapon.Bullet
        {
            public TeslaCoilBullet()
            {
                speed = 30f;

                strikeForce = 3f;
                damage = 0.6f;
                RemoveOnHit = true;
                setModel(bulletModel);

                // Settings for the bullet's motion swing trail.
                MotionSwingComponent.BaseAlpha = 200;
                MotionSwingComponent.SwingRemoveTime = 0.4f;
            }
        }
    }
}
