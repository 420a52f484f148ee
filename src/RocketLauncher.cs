/*
 * Rocket launcher weapon and its projectile. The launcher fires one round per shot with a long
 * reload, and createBullet supplies RocketLauncherBullet instances. Each rocket speeds up every
 * frame, trails pooled smoke puffs and plays a looping flight sound, and it explodes with range
 * 2.7 on hitting level geometry or an enemy. loadContent must run before any launcher or rocket is
 * built, because the constructors read the static models and the rocket calls CreateInstance on
 * the static shoot sound.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Snakes
{
    public class RocketLauncher : ShootingWeapon
    {
        /// <summary>
        /// Shared by all launchers and rockets; filled by loadContent.
        /// </summary>
        static SoundEffect explosionSound;
        static SoundEffect thisShootSound;
        static Model weaponModel;
        static Model bulletModel;

        public RocketLauncher()
        {
            ammoPerShoot = 1;
            cooldownTime = 0.2f;
            setModel(weaponModel);
            effectiveRange = 16;
            reloadTime = 5.7f;
            createExpectedBullets(1);
        }

        public static void loadContent()
        {
            weaponModel = TheGame.Get.Content.Load<Model>("Models/Weapons/Rocket_Launcher");
            bulletModel = TheGame.Get.Content.Load<Model>("Models/Weapons/Rocket_Launcher_bullet");
            explosionSound = TheGame.Get.Content.Load<SoundEffect>("Weapons/RocketLauncher/rocketlauncher_explosion");
            thisShootSound = TheGame.Get.Content.Load<SoundEffect>("Weapons/RocketLauncher/rocketlauncher_shoot");
        }

        public override ShootingWeapon.Bullet createBullet()
        {
            return new RocketLauncherBullet();
        }

        public class RocketLauncherBullet : ShootingWeapon.Bullet
        {
            const float range = 2.7f;
            SoundEffectInstance shootSoundInstance;
            /// <summary>
            /// Pool owned by each rocket; a puff marked for removal is reconstructed and reused
            /// before a new one is made.
            /// </summary>
            List<SmokeParticle> smokeParticles = new List<SmokeParticle>();

            public RocketLauncherBullet()
            {
                speed = 25f;
                strikeForce = 14;
                damage = 2.5f;
                RemoveOnHit = true;
                setModel(bulletModel);
                shootSoundInstance = thisShootSound.CreateInstance();
                useBigCollision = true;
            }

            public override void update(float time)
            {
                base.update(time);
                // After a hit only the base update runs until the rocket is removed.
                if (!targetHit)
                {
                    // Adds 20 units/s² along the current heading: at 0.02 s per frame each frame
                    // adds 0.4 to the speed.
                    Vector2 direction = MovementVector;
                    direction.Normalize();
                    MovementVector += direction*20f*time;

                    // Four puffs per frame, spaced back along this frame's travel: at speed 25 and
                    // 0.02 s the travel is 0.5, so puffs sit 0, 0.125, 0.25 and 0.375 behind the
                    // rocket.
                    for (int i = 0; i < 4; i++)
                    {
                        SmokeParticle sp = null;
                        foreach (SmokeParticle p in smokeParticles)
                            if (p.MarkedForRemove)
                            {
                                sp = p;
                                sp.construct();
                                break;
                            }
                        if (sp == null)
                        {
                            sp = new SmokeParticle();
                            smokeParticles.Add(sp);
                            sp.construct();
                        }
                        Level.Get.ParticleManager.addParticleInstance("rocket_smoke", sp);
                        sp.Position = (Position - MovementVector * time * i / 4f).toVector3(ZPosition);
                    }
                    SoundManager.Get.playContinuousSound(shootSoundInstance, 1f);
                    // Lifts the model to the rocket's height.
                    Transform *= Matrix.CreateTranslation(0, 0, ZPosition);
                }
            }

            public override void draw(DrawParameters drawParameters)
            {
                // The rocket is left out of the shadow map pass.
                if (!drawParameters.isRenderingShadowMap)
                    base.draw(drawParameters);
            }

            public override void onLevelCollision(List<Vector2> collisionResults)
            {
                removeInNextFrame = true;
                targetHit = true;
                SoundManager.Get.playSingleSound(explosionSound, 1f);
                explode(range);
            }

            public override void onGameObjectCollision(GameObject gameObject, List<Vector2> collisionResults)
            {
                // Ignores the shooter and any non-enemy object. The shared big collider is moved
                // onto the enemy before stopOnCollision, so the stop is worked out against it.
                if (gameObject != Owner && gameObject is Enemy)
                {
                    GameObject.bigCharacterColliders[0].Position = gameObject.Position;
                    stopOnCollision(GameObject.bigCharacterColliders, collisionResults);
                    removeInNextFrame = true;
                    targetHit = true;
                    explode(range);
                    SoundManager.Get.playSingleSound(explosionSound, 1f);
                }
            }
        }
    }
}
