/*
 * Defines a rapid-fire weapon. Its constructor sets fire rate, ammo cost, accuracy, flash, smoke,
 * sound and reload on the ShootingWeapon base and prepares 30 bullets. createBullet hands out
 * bullets that share one static model. loadContent must run first, because constructors read the
 * static model and sound.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Snakes
{
    public class Uzi : ShootingWeapon
    {
        static SoundEffect thisShootSound;
        static Model weaponModel;
        static Model bulletModel;

        public static void loadContent()
        {
            weaponModel = TheGame.Get.Content.Load<Model>("Weapons/Uzi/uzi");
            bulletModel = TheGame.Get.Content.Load<Model>("Models/Weapons/pistol_bullet");

            thisShootSound = TheGame.Get.Content.Load<SoundEffect>("Weapons/Uzi/uzi_shoot");
        }

        public override ShootingWeapon.Bullet createBullet()
        {
            return new UziBullet();
        }



        public Uzi()
        {
            // Fires every 0.06 seconds at 0.06 ammo per shot, with a looping shot sound and a 2.2
            // second reload.
            ammoPerShoot = 0.06f;
            cooldownTime = 0.06f;
            Accuracy = 0.25f;
            setModel(weaponModel);

            shootFlashEnabled = true;
            shootFlashSize = 0.4f;

            doCreateSmokeOnShoot = true;
            smokeOnShootSize = 0.4f;
            effectiveRange = 6.0f;
            shootSound = thisShootSound;
            IsShootSoundContinuous = true;

            reloadTime = 2.2f;

            createExpectedBullets(30);
        }


        /// <summary>
        /// Fast bullet (speed 40, damage 0.2) that is removed on its first hit and shows a short
        /// motion trail.
        /// </summary>
        private class UziBullet : ShootingWeapon.Bullet
        {
            public UziBullet()
            {
                speed = 40f;

                strikeForce = 1.3f;
                damage = 0.2f;
                RemoveOnHit = true;
                setModel(bulletModel);

                MotionSwingComponent.BaseAlpha = 100;
                MotionSwingComponent.SwingRemoveTime = 0.8f;
            }
        }
    }
}
