/*
 * Defines a rapid-fire weapon on top of ShootingWeapon, with a nested bullet type that
 * createBullet hands out. loadContent fills the static model and sound fields that both the weapon
 * constructor and the bullet constructor read, so it must run before either is constructed. Each
 * shoot call that leaves ammo remaining turns the model bone named ROTATING a little further,
 * which spins the barrel.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using JigLibX.Geometry;

namespace Snakes
{
    public class Minigun : ShootingWeapon
    {
        static Model weaponModel;
        static Model bulletModel;

        private class MinigunBullet : Bullet
        {
            public MinigunBullet()
                : base()
            {
                speed = 110;
                strikeForce = 0.4f;
                damage = 0.15f;
                RemoveOnHit = true;

                // bulletModel is the static field that loadContent sets, so every bullet shares
                // one model.
                setModel(bulletModel);
                this.MotionSwingComponent.BaseAlpha = 100;
                this.MotionSwingComponent.SwingRemoveTime = 0.8f;
            }

            public override void draw(DrawParameters drawParameters)
            {
                base.draw(drawParameters);
            }
        }

        float minigunRotation;

        static SoundEffect thisShootSound;
        public Minigun()
        {
            // Written with 100.0f so the division is done in floating point: 3 / 100 in integers
            // would give 0, while this gives 0.03.
            ammoPerShoot = 3 / 100.0f;
            cooldownTime = 0.04f;
            reloadTime = 3f;

            setModel(weaponModel);
            createAdditionalBonesTransforms();
            Accuracy = 0.25f;

            shootFlashEnabled = true;
            shootFlashSize = 0.75f;

            smokeOnShootSize = 0.75f;
            doCreateSmokeOnShoot = true;

            effectiveRange = 9;

            shootSound = thisShootSound;
            IsShootSoundContinuous = true;

            createExpectedBullets(60);
        }

        public static void loadContent()
        {
            weaponModel = TheGame.Get.Content.Load<Model>("Models/Weapons/Minigun");
            bulletModel = TheGame.Get.Content.Load<Model>("Models/Weapons/Pistol_bullet");

            thisShootSound = TheGame.Get.Content.Load<SoundEffect>("Weapons/Minigun/Minigun_shoot");
        }

        public override void shoot()
        {
            base.shoot();
            // Tested after base.shoot has run, so the barrel stops turning once that call leaves
            // no ammo.
            if (ammoLeft > 0)
            {
                // The angle grows by 0.6 radians per shot, and the bone's rotation is rebuilt from
                // the whole angle each time.
                minigunRotation += 0.6f;
                bonesRotations[model.Bones["ROTATING"].Index] = Matrix.CreateRotationX(minigunRotation);
            }
        }

        public override Bullet createBullet()
        {
            return new MinigunBullet();
        }
    }
}
