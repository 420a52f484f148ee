/*
 * A continuous beam weapon. Instead of creating bullets, each shot tests the beam segment against
 * every living enemy, and the beam model is drawn stretched while firing. The enabled flag links
 * the three calls: update clears it, shoot sets it when ammo and cooldown allow, and draw shows
 * the beam only if shoot succeeded after the latest update. Damage scales with the frame time
 * stored by update, so it builds per second rather than per call.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Snakes
{
    public class Laser : ShootingWeapon
    {
        /// <summary>
        /// Separate drawable for the beam model, repositioned and rescaled each time draw shows the
        /// beam.
        /// </summary>
        DrawableObject laserBeam;

        private static Model weaponModel;
        private static Model bulletModel;

        private static SoundEffect thisShootSound;

        float deltaTime;

        Vector2 target;
        bool enabled;
        float shootTime;

        public Laser()
            : base()
        {
            // With these values shoot fires on nearly every frame and drains 0.02 ammo per
            // successful call.
            ammoPerShoot = 0.02f;
            cooldownTime = 0.001f;

            setModel(weaponModel);
            reloadTime = 3.00f;
            Accuracy = 0;
            laserBeam = new DrawableObject();
            laserBeam.setModel(bulletModel);
            effectiveRange = 40;
            shootSound = thisShootSound;
            IsShootSoundContinuous = true;
        }

        /// <summary>
        /// Loads the static assets shared by all lasers. It must run before any Laser is built,
        /// because the constructor reads weaponModel, bulletModel and thisShootSound.
        /// </summary>
        public static new void loadContent()
        {
            weaponModel = TheGame.Get.Content.Load<Model>("Models/Weapons/laser");
            bulletModel = TheGame.Get.Content.Load<Model>("Models/Weapons/laser_beam");

            thisShootSound = TheGame.Get.Content.Load<SoundEffect>("Weapons/Laser/laser_shoot");
        }

        /// <summary>
        /// No bullet is made; hits are resolved directly in shoot.
        /// </summary>
        public override Bullet createBullet()
        {
            return null;
        }

        public override void update(float time)
        {
            deltaTime = time;
            base.update(time);
            // Cleared after base.update, so the beam stays visible only in frames where shoot
            // succeeds after this call.
            enabled = false;
        }

        public override void shoot()
        {
            if (ammoLeft > 0 && cooldown <= 0)
            {
                enabled = true;
                ammoLeft -= ammoPerShoot;
                cooldown = cooldownTime;

                playShootSound();

                // extend the target
                target = Owner.Position + getOutPosition().toVector2() + Owner.getShootDirection() * 12;
                // The beam end point is the muzzle (owner position plus weapon out position)
                // pushed 12 units along the shoot direction. target holds the same point for draw.
                Vector2 extendedTarget = Owner.Position + getOutPosition().toVector2() + Owner.getShootDirection() * 12;

                foreach (Enemy enemy in TheGame.Get.Level.Enemies)
                {
                    if( !enemy.IsDead )
                    {
                        // Reuses the shared collider by moving its first polygon onto each enemy
                        // before the segment test. The collider is left at the position of the
                        // last enemy tested.
                        GameObject.characterColliders[0].Position = enemy.Position;
                        bool hit;
                        Vector2 hitPosition = Polygon.movingPointCollision(GameObject.characterColliders, Owner.Position + getOutPosition().toVector2(), extendedTarget, out hit );
                        if (hit)
                        {
                            // Damage is 5 times the frame time, so 5 per second of contact; at 60
                            // frames per second each hit deals about 0.083. The push direction
                            // points from the enemy toward the owner, plus random jitter.
                            enemy.getHit(5 * deltaTime, (Owner.Position - enemy.Position).normalizedSafeCopy() + TheGame.Random.randomHalfVector2(), hitPosition.toVector3(ZPosition));
                        }
                    }
                }
            }
        }

        public override void draw(DrawParameters drawParameters)
        {
            base.draw(drawParameters);

            // The beam is skipped in the shadow-map pass. In that pass, and whenever the beam is
            // off, shootTime goes back to 0.
            if (enabled && !drawParameters.isRenderingShadowMap)
            {
                shootTime += (float)drawParameters.gameTime.ElapsedGameTime.TotalSeconds;

                Vector3 outPosition = getOutPosition();

                laserBeam.Position = outPosition.toVector2() + Owner.getCurrentWeapon().Position;
                // X scale is the muzzle-to-target length. Y thickness pulses as 0.04 +
                // 0.015*sin(7t), between 0.025 and 0.055. The beam is then turned to the shoot
                // angle and raised to the muzzle height plus the weapon's Z.
                laserBeam.Transform = Matrix.CreateScale(new Vector3((Owner.Position + getOutPosition().toVector2() - target).Length(), 0.04f + 0.015f * (float)Math.Sin(shootTime * 7), 1))
                                * Matrix.CreateRotationZ(CommonTools.angleFrom(Owner.getShootDirection()))
                                * Matrix.CreateTranslation(0, 0, outPosition.Z + Owner.getCurrentWeapon().ZPosition);

                // The beam is drawn unlit and alpha-blended.
                DrawParameters parameters = drawParameters;
                parameters.lightningEnabled = false;
                parameters.transparencyMode = DrawParameters.TransparencyMode.Blend;

                laserBeam.draw(parameters);
            }
            else
            {
                shootTime = 0;
            }
        }
    }
}
