/*
 * Shotgun weapon that fires a volley of ten pellets per shot from the shared ShootingWeapon bullet
 * pool. Each pellet gets a random speed between 70% and 100% of its launch speed. A volley plays
 * one sound and adds one flash and one smoke. loadContent() must run before any Shotgun is
 * constructed, because the constructor and pellets use its static model and sound.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes
{
    public class Shotgun : ShootingWeapon
    {
        private static SoundEffect thisShootSound;
        const int numBullets = 10;

        private static Model weaponModel;
        private static Model bulletModel;

        private Bullet[] bullets = new Bullet[numBullets];

        

        public Shotgun()
            : base()
        {
            // Half a magazine per volley gives two volleys per 2.4 second reload; the 0.5 second
            // cooldown stays within the reload time, as update() requires.
            this.ammoPerShoot = 0.5f;
            this.cooldownTime = 0.5f;
            Accuracy = 0.35f;
            this.reloadTime = 2.4f;
            this.setModel(weaponModel);
            this.shootFlashEnabled = true;
            this.shootFlashSize = 0.5f;
            this.doCreateSmokeOnShoot = true;
            this.smokeOnShootSize = 4f;
            this.effectiveRange = 6f;
            shootSound = thisShootSound;
            // Preallocates two volleys' worth of pellets, plus matching smokes because smoke on
            // shoot is enabled.
            this.createExpectedBullets(numBullets * 2);
        }

        public override void shoot()
        {
            if (ammoLeft > 0 && cooldown <= 0)
            {

                ammoLeft -= ammoPerShoot;
                cooldown = cooldownTime;
                playShootSound();

                for (int i = 0; i < numBullets; ++i)
                {
                    Bullet bullet = bullets[0];

                    foreach (Bullet b in bulletsList)
                    {
                        if (b.MarkedForRemove)
                        {
                            bullet = b;
                            bullet.construct();
                            break;
                        }
                    }

                    // When no pellet is free, a random pooled pellet is restarted instead of
                    // growing the pool.
                    if (bullet == null)
                    {
                        int m = TheGame.Random.Next() % bulletsList.Count;
                        bullet = bulletsList[m];
                        bullet.construct();
                    }

                    setPositionOnShoot(bullet);

                    bullet.shoot(Owner);
                    // Scales each pellet's launch speed by a factor from 0.7 up to 1.0, spreading
                    // the volley along its path.
                    bullet.MovementVector *= TheGame.Random.randomFloat() * 0.3f + 0.7f;
                }

                didShoot = true;

                createShootFlash();
                createSmokeOnShoot();
            }
        }

        public static void loadContent()
        {
            weaponModel = TheGame.Get.Content.Load<Model>("Models/Weapons/Shotgun");
            bulletModel = TheGame.Get.Content.Load<Model>("Models/Weapons/pistol_bullet");
            thisShootSound = TheGame.Get.Content.Load<SoundEffect>("Weapons/Shotgun/Shotgun_shoot");
        }


        public override Bullet createBullet()
        {
            return new ShotgunBullet();
        }
        private class ShotgunBullet : Bullet
        {
            public ShotgunBullet()
                : base()
            {
                speed = 40;
                this.strikeForce = 8;
                this.damage = 0.15f;
                RemoveOnHit = true;
                this.setModel(bulletModel);
                this.MotionSwingComponent.BaseAlpha = 50;
                this.MotionSwingComponent.SwingRemoveTime = 0.5f;
                this.UseMovingPointCollision = true;

            }

            public override void draw(DrawParameters drawParameters)
            {
                // Replaces the base rotation with a plain height translation, so pellets are drawn
                // without being turned toward their movement.
                this.Transform = Matrix.CreateTranslation(0, 0, ZPosition);
                base.draw(drawParameters);
            }
        }
    }
}
