/*
 * Short-range weapon whose bullets are slowing, growing flame particles that light the scene. Each
 * FlamethrowerBullet owns one Particle, registered with the level's particle manager under the
 * "flame" type that loadContent adds. The bullet moves that particle along with itself every
 * update and draws nothing on its own. The weapon's update averages the live bullets' positions,
 * weighted by flame alpha, into one orange point light per frame. loadContent must run after the
 * level's ParticleManager exists and before any weapon is built, because the constructor uses the
 * static model.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Snakes.PhysicObjects;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Snakes;

namespace Snakes
{
    public class Flamethrower : ShootingWeapon
    {

        /// <summary>
        /// Very small ammo cost per shot with an almost zero cooldown gives a continuous stream; 60
        /// bullets are requested up front through createExpectedBullets.
        /// </summary>
        public Flamethrower()
        {
            ammoPerShoot = 0.03f;
            cooldownTime = 0.001f;
            setModel(weaponModel);
            effectiveRange = 4;
            reloadTime = 3.0f;
            Accuracy = 0.4f;

            createExpectedBullets(60);
        }

        /// <summary>
        /// Bullet that keeps flying after hitting something and carries its own flame particles.
        /// Its flames, offsets and sizes arrays are parallel, all numFlames long.
        /// </summary>
        public class FlamethrowerBullet : Bullet
        {
            const int numFlames = 1;
            /// <summary>
            /// Runs each time the bullet is fired. It re-enables collision and re-registers the
            /// particles allocated in the constructor, so one set of Particle objects serves every
            /// firing of this bullet.
            /// </summary>
            public override void construct()
            {
                base.construct();

                CollisionEnabled = true;
                for (int i = 0; i < numFlames; i++)
                {
                    Particle flame = flames[i];

                    flame.construct();
                    TheGame.Get.Level.ParticleManager.addParticleInstance("flame", flame);

                    flames[i] = flame;

                    flame.MarkedForRemove = false;
                    flame.BlendOneTime = 0;
                    // Each flame fades to zero over 0.5 seconds plus a random extra.
                    flame.BlendZeroTime = 0.5f + TheGame.Random.randomFloat();

                    sizes[i] = TheGame.Random.randomFloat() + 1.5f;

                    // Each flame is offset forward along the shoot direction by a random fraction,
                    // plus a small jitter of 0.05 times a random vector recentred around zero.
                    offsets[i] = Owner.getShootDirection() * TheGame.Random.randomFloat() + 0.05f *
                        (TheGame.Random.randomVector2() - new Vector2(0.5f));

                }
	        }

            /// <summary>
            /// Returns the first flame's colour alpha, in 0..255; the weapon divides it by 255 to
            /// use as a light weight.
            /// </summary>
            public float getLight()
            {
                return flames[0].ParticleColor.A;
            }
            const float removeAfter = 2.0f;

            Particle[] flames;
            Vector2[] offsets;
            float[] sizes;
            public FlamethrowerBullet(IWeaponHandler owner)
            {
                flames = new Particle[numFlames];
                offsets = new Vector2[numFlames];
                sizes = new float[numFlames];

                Owner = owner;
                speed = 3.0f;
                strikeForce = 0.03f;
                damage = 0.14f;

                RemoveOnHit = false;
                IsAffectedByGravity = false;

                useBigCollision = true;

                for (int i = 0; i < numFlames; i++)
                {
                    flames[i] = new Particle();
                }

            }

            private Enemy [] targetsHit = new Enemy[6];
            public override void update(float time)
            {
                base.update(time);

                if (MovementVector != Vector2.Zero)
                {
                    Vector2 dir = MovementVector;
                    dir.Normalize();

                    float speed = 2.5f;

                    if (!CollisionEnabled)
                    {
                        speed = 1.0f;
                    }

                    // The speed falls with the square of age: at LifeTime 0 it is 2.5 / 0.25 = 10,
                    // at 0.5 it is 2.5, and at 1.5 it is 2.5 / 4 = 0.625. After a hit, the 1.0
                    // base makes the spent flame drift slower.
                    MovementVector = dir * (speed / (float)Math.Pow(LifeTime + 0.5f, 2));
                }

                for (int i = 0; i < numFlames; i++)
                {
                    // Flames follow the bullet and grow linearly with age, starting at 0.3 times
                    // their random size.
                    flames[i].Position = (Position + offsets[i]).toVector3(ZPosition);
                    flames[i].Size = ((LifeTime * 2.0f) + 0.3f) * sizes[i];
                }

                // Bullets live at most 2 seconds.
                if (LifeTime > removeAfter)
                {
                    MarkedForRemove = true;
                }

                // Only young bullets feed the shared looping sound, at a volume that drops from 1
                // to 0 over the first second.
                if (LifeTime < 1.0f)
                {
                    SoundManager.Get.playContinuousSound(thisShootSoundInstance, 1.0f - LifeTime);
                }
            }

            public override void onLevelCollision(List<Vector2> collisionResults)
            {
                base.onLevelCollision(collisionResults);
            }

            /// <summary>
            /// Only enemies take damage, with knockback along the current motion. Collision is then
            /// disabled, so a flame damages at most one target while RemoveOnHit false lets it keep
            /// flying.
            /// </summary>
            public override void onGameObjectCollision(GameObject gameObject, List<Vector2> collisionResults)
            {
                if (!(gameObject is Enemy))
                {
                    return;
                }

                gameObject.getHit(damage, MovementVector * strikeForce, Position.toVector3(ZPosition));
                CollisionEnabled = false;
            }

            /// <summary>
            /// Left empty because the flame particles do all the rendering.
            /// </summary>
            public override void draw(DrawParameters drawParameters)
            {
            }
        }

        public override ShootingWeapon.Bullet createBullet()
        {
            return new FlamethrowerBullet(this.Owner);
        }
        /// <summary>
        /// One sound instance is shared by every bullet through playContinuousSound.
        /// </summary>
        static SoundEffect thisShootSound;
        static SoundEffectInstance thisShootSoundInstance;
        static Model weaponModel;
        public static void loadContent()
        {
            weaponModel = TheGame.Get.Content.Load<Model>("Models/Weapons/Flamethrower");

            // Flame particles blend additively and ignore scene lighting; a black_smoke type is
            // registered alongside it.
            ParticleType flame = new ParticleType();
            flame.blendMode = ParticleType.Mode.Additive;
            flame.name = "flame";
            flame.texture = TheGame.Get.Content.Load<Texture2D>("Models/Particles/flame");
            flame.disableLightning = true;
            TheGame.Get.Level.ParticleManager.addParticleType(flame);

            ParticleType black_smoke = new ParticleType();
            black_smoke.blendMode = ParticleType.Mode.Blend;
            black_smoke.name = "black_smoke";
            black_smoke.texture = TheGame.Get.Content.Load<Texture2D>("Models/Particles/smoke");
            TheGame.Get.Level.ParticleManager.addParticleType(black_smoke);

            thisShootSound = TheGame.Get.Content.Load<SoundEffect>("Weapons/Flamethrower/flamethrower_shoot");
            thisShootSoundInstance = thisShootSound.CreateInstance();
        }

        public override void update(float time)
        {
            base.update(time);

            var weight = 0.0f;
            Vector2 accPos = new Vector2();
            // Light-weighted centroid of the live bullets. For example, two fully opaque flames at
            // (0,0) and (2,0) give accPos (2,0) and weight 2, so the light sits at (1,0).
            foreach (FlamethrowerBullet b in bulletsList)
            {
                if (b.MarkedForRemove)
                {
                    continue;
                }

                accPos += b.Position * b.getLight() / 255.0f;
                weight += b.getLight() / 255.0f;
            }

            if (weight > 0)
            {
                PointLight pointLight = new PointLight();

                pointLight.position = (accPos / weight).toVector3(ZPosition);
                pointLight.color = new Vector3(255 / 255.0f, 94 / 255.0f, 0 / 255.0f);

                // Brightness reaches full at a combined weight of 3, which is about three opaque
                // flames; the weight 2 from the example gives two thirds.
                pointLight.color = pointLight.color * Math.Min(1.0f, weight / 3.0f);

                pointLight.range = 8;
                pointLight.duration = 0.02f;

                // A one-frame light uses power 0.45 and is removed after two updates, so a new
                // light each frame follows the stream.
                pointLight.isOneFrame = true;
                pointLight.oneFrameValue = 0.45f;

                Level.Get.addLight(pointLight);
            }
        }
    }
}
