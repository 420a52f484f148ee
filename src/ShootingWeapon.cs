/*
 * Implements ammo-based ranged weapons that fire pooled bullets from a muzzle point on the weapon
 * model, along with the shared bullet behaviour. shoot() takes a free bullet from bulletsList (or
 * makes a new one), positions it at the muzzle and launches it. It can also add smoke, a point
 * light and a flash quad. update() counts down the cooldown and refills the single magazine after
 * a reload that only progresses while the Store reports spare ammo. Bullets run their own physics
 * in sub-steps. On hitting an enemy they damage it and keep updating until their trail fades, then
 * mark themselves for removal so the weapon can reuse them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;


namespace Snakes
{
    public abstract class ShootingWeapon : Weapon
    {
        protected Vector3 outPosition;
        /// <summary>
        /// Fraction of the magazine spent per shot; the magazine always refills to 1, so 0.5 gives
        /// two shots per reload.
        /// </summary>
        protected float ammoPerShoot;
        /// <summary>
        /// Magazine fill from 0 to 1; at or below zero the weapon cannot fire and update() may
        /// start reloading.
        /// </summary>
        protected float ammoLeft;

        protected float reloadTime;
        /// <summary>
        /// Grows by time times Owner.ReloadingSpeed; reload completes when it reaches reloadTime.
        /// </summary>
        protected float reloadProgress;

        /// <summary>
        /// Seconds left before the next shot is allowed; set to cooldownTime on each shot and
        /// counted down in update().
        /// </summary>
        protected float cooldown;
        protected float cooldownTime;

        private bool isShootSoundContinuous;

        protected SoundEffect shootSound;
        protected SoundEffectInstance shootSoundEffectInstance;
        public static SoundEffect throwSound;

        protected bool doCreateSmokeOnShoot;
        protected float smokeOnShootSize;
        /// <summary>
        /// Set on a shot and cleared at the start of every update(), so draw() shows the flash only
        /// until the next update.
        /// </summary>
        protected bool didShoot;

        private Matrix[] bonesTransforms;

        public abstract Bullet createBullet();

        /// <summary>
        /// Bullet pool: an entry with MarkedForRemove set is free for reuse by shoot().
        /// </summary>
        protected List<Bullet> bulletsList = new List<Bullet>();
        /// <summary>
        /// Smoke pool, reused the same way as bulletsList via MarkedForRemove.
        /// </summary>
        protected List<SmokeParticle> smokesList = new List<SmokeParticle>();

        protected bool shootFlashEnabled;
        protected float shootFlashSize;

        private static Texture2D shootFlash;

        /// <summary>
        /// Shared by all shooting weapons; shoot() moves it to each new bullet's position.
        /// </summary>
        private static GameObject smallCollider;

        public ShootingWeapon()
        {
            ammoPerShoot = 1;
            ammoLeft = 1;
            reloadProgress = 0;
            reloadTime = 1;
            cooldown = 0;
            cooldownTime = 1;

            // Default spread for subclasses that do not set their own Accuracy.
            Accuracy = MathHelper.PiOver4 * 0.04f;

            shootFlashSize = 1;
            smokeOnShootSize = 1;
        }

        public override void setModel(Model model)
        {
            base.setModel(model);

            bonesTransforms = new Matrix[model.Bones.Count];
            model.CopyBoneTransformsTo(bonesTransforms);
            outPosition = getBonePosition("OUT");
        }

        /// <summary>
        /// Setting this creates a looped instance from shootSound, so shootSound must be assigned
        /// before the property is set.
        /// </summary>
        protected bool IsShootSoundContinuous
        {
            get { return isShootSoundContinuous; }
            set
            {
                isShootSoundContinuous = value;
                shootSoundEffectInstance = shootSound.CreateInstance();
                shootSoundEffectInstance.IsLooped = true;
            }
        }

        /// <summary>
        /// Rotates the model's muzzle offset about Z by the owner's facing, giving the muzzle
        /// relative to the weapon's position.
        /// </summary>
        public override Vector3 getOutPosition()
        {
            return Vector3.Transform(outPosition, Matrix.CreateRotationZ(Owner.Rotation));
        }

        public void useThrowingSound()
        {
            this.shootSound = throwSound;
        }

        public void playShootSound()
        {
            if (shootSound == null)
                return;

            if (!isShootSoundContinuous)
                SoundManager.Get.playSingleSound(shootSound, 1);
            else
            {
                SoundManager.Get.playContinuousSound(shootSoundEffectInstance, 1);
            }
        }

        /// <summary>
        /// Preallocates smoke particles already marked as free, so early shots recycle them instead
        /// of allocating.
        /// </summary>
        public void createExpectedSmokes(int numSmokes)
        {
            for (int i = 0; i < numSmokes; ++i)
            {
                SmokeParticle smoke = new SmokeParticle();
                smokesList.Add(smoke);
                smoke.MarkedForRemove = true;
            }
        }


        /// <summary>
        /// Fills the pool with numBullets free bullets from the subclass factory, plus matching
        /// smokes when smoke on shoot is enabled.
        /// </summary>
        public void createExpectedBullets(int numBullets)
        {
            for (int i = 0; i < numBullets; ++i)
            {
                Bullet bullet = createBullet();
                bulletsList.Add(bullet);
                bullet.MarkedForRemove = true;
            }
            if (doCreateSmokeOnShoot)
                createExpectedSmokes(numBullets);
        }

        public override void shoot()
        {
            // A looping sound keeps being requested on every call while ammo remains, even during
            // cooldown; one-shot sounds play only when a bullet actually fires.
            if (ammoLeft > 0 && isShootSoundContinuous)
                playShootSound();

            // Ammo can go below zero when ammoPerShoot does not divide 1 evenly; the next shot is
            // still blocked because ammoLeft must be positive.
            if (ammoLeft > 0 && cooldown <= 0)
            {

                ammoLeft -= ammoPerShoot;
                cooldown = cooldownTime;

                Bullet bullet = null;

                // Takes the first free pooled bullet; construct() resets its per-shot state so it
                // behaves like a new one.
                foreach (Bullet b in bulletsList)
                {
                    if (b.MarkedForRemove)
                    {
                        bullet = b;
                        bullet.MarkedForRemove = false;
                        bullet.Owner = Owner;
                        bullet.construct();
                        break;
                    }
                }

                // No free bullet: the pool grows by one, so it never runs out but can keep growing
                // under sustained fire.
                if (bullet == null)
                {
                    bullet = createBullet();
                    bullet.construct();
                    bullet.Owner = Owner;
                    bulletsList.Add(bullet);
                }

                // Position must be set before bullet.shoot(), which adds the bullet to the level
                // with its velocity.
                setPositionOnShoot(bullet);

                bullet.shoot(Owner);
                if (!isShootSoundContinuous)
                    playShootSound();

                smallCollider.Position = bullet.Position;

                didShoot = true;

                if (doCreateSmokeOnShoot)
                    createSmokeOnShoot();

                createShootFlash();

            }
        }

        protected void createShootFlash()
        {
            if (shootFlashEnabled)
            {
                PointLight pointLight = new PointLight();

                pointLight.position = this.getOutPosition() + Position.toVector3(ZPosition);
                pointLight.color = new Vector3(1, 1, 1);
                // Light range is 2 plus twice a random float, so each flash looks slightly
                // different.
                pointLight.range = 2.0f * TheGame.Random.randomFloat() + 2.0f;
                pointLight.duration = 0.02f;
                pointLight.isOneFrame = true;
                pointLight.oneFrameValue = 0.15f;
                Level.Get.addLight(pointLight);
            }
        }

        /// <summary>
        /// Places the bullet at the owner's current weapon position plus the rotated muzzle offset,
        /// with the height kept separate in ZPosition.
        /// </summary>
        protected void setPositionOnShoot(Bullet bullet)
        {
            Vector3 outPositionRotated = this.getOutPosition();

            bullet.Position = outPositionRotated.toVector2() + Owner.getCurrentWeapon().Position;
            bullet.ZPosition = outPositionRotated.Z + Owner.getCurrentWeapon().ZPosition;
        }

        /// <summary>
        /// Only a recycled smoke gets construct(); a newly created one is used as created. Either
        /// way it is registered with the level's particle manager under "rocket_smoke".
        /// </summary>
        public void createSmokeOnShoot()
        {
            SmokeParticle smoke = null;

            foreach (SmokeParticle s in smokesList)
            {
                if (s.MarkedForRemove)
                {
                    smoke = s;
                    smoke.construct();
                    break;
                }
            }

            if (smoke == null)
            {
                smoke = new SmokeParticle();
                smokesList.Add(smoke);
            }

            TheGame.Get.Level.ParticleManager.addParticleInstance("rocket_smoke", smoke);
            smoke.Position = (getOutPosition().toVector2() + Position).toVector3(getOutPosition().Z + ZPosition);
            smoke.BaseSize *= smokeOnShootSize;
            smoke.BlendOneTime = 0;
            // Drift is a small upward bias plus the shoot direction jittered by a random
            // half-vector, scaled by 0.07 plus up to 0.04 times a random float, then multiplied by
            // 4.
            smoke.MovementVector = 4 * (new Vector2(0, 0.05f) + (Owner.getShootDirection(false) + TheGame.Random.randomHalfVector2()) * (0.07f + TheGame.Random.randomFloat() * 0.04f)).toVector3();
        }

        public override void update(float time)
        {
            base.update(time);
            // Requires the cooldown not to be longer than the reload time for every shooting
            // weapon.
            Trace.Assert(cooldownTime <= this.reloadTime);
            didShoot = false;

            if (cooldown > 0)
            {
                cooldown -= time;
            }

            // Reloading only advances while the magazine is empty and the Store entry for this
            // weapon still has ammo. For example, with reloadTime 2.4 and ReloadingSpeed 1, the
            // reload takes 2.4 seconds.
            if (ammoLeft <= 0 && Store.Get.findItem(this.getWeaponId(), Store.StoreItem.ItemType.Weapon).availableAmmo > 0)
                reloadProgress += time * Owner.ReloadingSpeed;
            if (reloadProgress >= this.reloadTime)
            {
                reloadProgress = 0;
                // A finished reload always refills to a full magazine. Every weapon except Pistol
                // then removes an entry from its Store item.
                ammoLeft = 1;
                if (!(this is Pistol))
                    Store.Get.removeItem(Store.Get.findItemIndex(this.getWeaponId(), Store.StoreItem.ItemType.Weapon), true);
            }

        }

        /// <summary>
        /// Must run before any shooting weapon fires or draws, because shoot() and drawShootFlash()
        /// use the static collider and flash texture.
        /// </summary>
        public static void loadContent()
        {
            shootFlash = TheGame.Get.Content.Load<Texture2D>("Models/shoot_flash");

            smallCollider = new GameObject();
            smallCollider.setModel(TheGame.Get.Content.Load<Model>("Models/Weapons/small_collider"));
            throwSound = TheGame.Get.Content.Load<SoundEffect>("Weapons/throw");

        }

        public void drawShootFlash(DrawParameters drawParameters)
        {
            List<VertexPositionColorTexture> quads;
            // Builds a quad centred half a flash length ahead of the muzzle along the owner's
            // facing, sized by shootFlashSize and rotated with the owner.
            quads = RenderTools.createQuad((getOutPosition().toVector2() + Position + Vector2.Transform(new Vector2(1, 0), Matrix.CreateRotationZ(Owner.Rotation)) * shootFlashSize * 0.5f).toVector3(ZPosition + getOutPosition().Z), shootFlashSize, Matrix.CreateRotationZ(Owner.Rotation), Vector2.Zero, Vector2.One, Color.White);
            float multiplier = 0.6f * shootFlashSize;
            VertexPositionColorTexture vertex = quads[1];
            // Randomly moves the far corners so each flash has a different shape; vertices 2 and 5
            // get the same offset so they stay together.
            vertex.Position += (TheGame.Random.randomHalfVector2() * multiplier).toVector3();

            quads[1] = vertex;

            Vector3 pos = (TheGame.Random.randomHalfVector2() * multiplier).toVector3();
            vertex = quads[2];
            vertex.Position += pos;
            quads[2] = vertex;

            vertex = quads[5];
            vertex.Position += pos;
            quads[5] = vertex;

            drawParameters.cullMode = CullMode.None;
            drawParameters.transparencyMode = DrawParameters.TransparencyMode.Additive;
            // quadArray holds 8 vertices, so the quad list must not be longer than that.
            quads.CopyTo(quadArray);
            if (!drawParameters.isRenderingShadowMap)
                RenderTools.drawTexturedMesh(drawParameters, quadArray, quads.Count, shootFlash);
        }

        VertexPositionColorTexture[] quadArray = new VertexPositionColorTexture[8];
        public override void draw(DrawParameters drawParameters)
        {
            base.draw(drawParameters);

            // Two flashes with independent jitter are layered for a fuller effect.
            if (shootFlashEnabled && didShoot)
                for (int i = 0; i < 2; i++)
                    drawShootFlash(drawParameters);
        }

        /// <summary>
        /// Returns the remaining magazine, or the reload fraction once it is empty; for example,
        /// 1.2 of 2.4 seconds reloaded gives 0.5.
        /// </summary>
        public override float getAmmoBarValue()
        {
            if (ammoLeft > 0)
                return ammoLeft;
            else
                return reloadProgress / this.reloadTime;
        }

        /// <summary>
        /// Picking up ammo refills at once and cancels any reload in progress.
        /// </summary>
        public override void ammoCollected()
        {
            ammoLeft = 1;
            reloadProgress = 0;
        }

        /// <summary>
        /// Projectile fired by a ShootingWeapon, moved in sub-steps with a swing trail that also
        /// carries its collision points. It is reused through the weapon's pool: construct() resets
        /// it and MarkedForRemove returns it.
        /// </summary>
        public abstract class Bullet : GameObject
        {
            protected float speed;
            protected float strikeForce;
            protected float damage;
            protected bool hitOwner;
            protected bool targetHit;

            MotionSwingComponent motionSwingComponent;

            int updateSteps;

            private bool removeOnHit;
            private bool includePlayerMovement;

            protected bool hasOwnBulletTransform;
            /// <summary>
            /// Set after hitting an enemy. The bullet stops damaging and drawing its body, but
            /// keeps updating its trail until it fades.
            /// </summary>
            protected bool removeInNextFrame;

            private IWeaponHandler owner;

            public Bullet()
            {
                motionSwingComponent = new MotionSwingComponent(this);
                motionSwingComponent.IsOwnerDamaging = true;
                this.IsAffectedByGravity = true;
                this.actionOnLevelCollision = ActionOnLevelCollision.STOP;
                RemoveOnHit = true;
                this.UseMovingPointCollision = true;
                includePlayerMovement = false;
                hasOwnBulletTransform = false;

                strikeForce = 1;
                damage = 0.1f;
                updateSteps = 1;
            }

            /// <summary>
            /// Resets everything a previous shot changed (hit flags, lifetime, explosion flag,
            /// collision) so a pooled bullet can be fired again.
            /// </summary>
            public override void construct()
            {
                base.construct();

                removeInNextFrame = false;
                targetHit = false;

                motionSwingComponent.construct();
                motionSwingComponent.IsOwnerDamaging = true;
                this.LifeTime = 0;
                targetHit = false;

                exploded = false;

                this.CollisionEnabled = true;
            }

            public MotionSwingComponent MotionSwingComponent
            {
                get { return motionSwingComponent; }
                set { motionSwingComponent = value; }
            }
            public int UpdateSteps
            {
                get { return updateSteps; }
                set { updateSteps = value; }
            }

            public override void setModel(Model model)
            {
                base.setModel(model);
                motionSwingComponent.readCollisionPoints(model);
            }

            public bool RemoveOnHit
            {
                get { return removeOnHit; }
                set { removeOnHit = value; }
            }



            public bool IncludePlayerMovement
            {
                get { return includePlayerMovement; }
                set { includePlayerMovement = value; }
            }

            protected virtual void updateOwnTransform()
            {

            }


            public override void update(float time)
            {
                motionSwingComponent.ZPosition = ZPosition;

                // A zero first trail point means the trail has no history yet. The bullet is aimed
                // along its motion first so the initial collision points start in the right
                // direction.
                if (motionSwingComponent.PreviousCollisionPointsPositions[0] == Vector2.Zero)
                {
                    if (this.MovementVector != Vector2.Zero)
                        this.Transform = Matrix.CreateRotationZ(CommonTools.angleFrom(this.MovementVector));
                    motionSwingComponent.updateCollisionPoints(time);
                }

                if (removeInNextFrame)
                {
                    motionSwingComponent.IsOwnerDamaging = false;
                    motionSwingComponent.updateCollisionPoints(time);
                    // Only once the trail has faded is the bullet marked for removal, which also
                    // frees it for the weapon's pool.
                    if (motionSwingComponent.hasFadedAway())
                        MarkedForRemove = true;
                }
                else
                {
                    // Splits the frame into equal steps so fast bullets test collisions along
                    // their path; for example, 0.02 s with 4 steps gives four 0.005 s moves.
                    float deltaTime = time / updateSteps;

                    for (int i = 0; i < updateSteps; ++i)
                    {

                        base.update(deltaTime);
                        // A moving bullet faces its movement direction unless the subclass sets
                        // its own transform; otherwise updateOwnTransform() is called.
                        if (MovementVector != Vector2.Zero && !hasOwnBulletTransform)
                            this.Transform = Matrix.CreateRotationZ(CommonTools.angleFrom(this.MovementVector));
                        else
                            this.updateOwnTransform();

                        if (!UseMovingPointCollision)
                        {
                            Trace.WriteLine("NOT IMPLEMENTED");
                        }
                        else
                            doCharactersCollision(deltaTime);
                        motionSwingComponent.updateCollisionPoints(deltaTime);
                    }
                }
            }

            public override void draw(DrawParameters drawParameters)
            {
                if (!drawParameters.isRenderingShadowMap)
                {
                    motionSwingComponent.draw(drawParameters);
                }
                if (!removeInNextFrame)
                    base.draw(drawParameters);
            }

            public IWeaponHandler Owner
            {
                get { return owner; }
                set { owner = value; }
            }

            /// <summary>
            /// Launch speed is the shoot direction times speed, plus the owner's motion when
            /// IncludePlayerMovement is set. It is raised to at least half of speed; with speed 40
            /// and a combined length of 10, it is scaled up to 20.
            /// </summary>
            public virtual void shoot(IWeaponHandler player)
            {
                owner = player;

                MovementVector = player.getShootDirection() * speed + (IncludePlayerMovement ? player.MovementVector : Vector2.Zero);

                if (MovementVector.Length() < speed * 0.5f)
                    MovementVector *= speed * 0.5f / MovementVector.Length();
                TheGame.Get.Level.addGameObject(this);
            }

            /// <summary>
            /// Only enemies react. The knockback is the unit movement direction times strikeForce.
            /// </summary>
            public override void onGameObjectCollision(GameObject gameObject, List<Vector2> collisionResults)
            {
                if (gameObject is Enemy)
                {
                    Vector2 hitMovement;

                    hitMovement = MovementVector;
                    if (hitMovement != Vector2.Zero)
                        hitMovement.Normalize();
                    hitMovement *= strikeForce;

                    // Sniper bullets keep flying through enemies. Other bullets stop 0.15 short of
                    // the distance from their previous position to the enemy's centre and switch
                    // to the fading state.
                    if (!(this is SniperRifle.SniperRifleBullet))
                    {
                        CollisionEnabled = false;
                        Position = PreviousPosition
                            + MovementVector.normalizedSafeCopy()*((PreviousPosition - gameObject.Position).Length() - 0.15f);
                        MovementVector = new Vector2(0);
                        removeInNextFrame = true;

                    }

                    Vector2 pointOfCollision = Position;
                    // Moves the shared character collider to the enemy and traces the path from
                    // the previous to the current position against it. A hit there replaces the
                    // bullet position as the impact point.
                    GameObject.characterColliders[0].Position = gameObject.Position;

                    bool hit;
                    Vector2 hitPoint = Polygon.movingPointCollision(useBigCollision ? GameObject.bigCharacterColliders : GameObject.characterColliders, PreviousPosition, Position, out hit);
                    if (hit)
                        pointOfCollision = hitPoint;
                    gameObject.getHit(damage, hitMovement.toVector3(), pointOfCollision.toVector3(ZPosition));
                }
            }

            bool exploded;
            /// <summary>
            /// Runs at most once per shot, because construct() clears the exploded flag. Damage and
            /// knockback fall off linearly with distance.
            /// </summary>
            public void explode(float range)
            {
                if (!exploded)
                {
                    foreach (Enemy enemy in TheGame.Get.Level.Enemies)
                    {
                        Vector2 distance = enemy.Position - this.Position;
                        if (distance.Length() < range)
                        {
                            Vector2 hitMovement = distance;
                            if (hitMovement != Vector2.Zero)
                                hitMovement.Normalize();
                            // For example, range 4 and distance 1 give a multiplier of 0.75, so
                            // 75% of damage; enemies at or beyond range are skipped.
                            float multiplier = 1 - distance.Length() / range;
                            enemy.getHit(damage * multiplier, (hitMovement * multiplier * strikeForce).toVector3(10), enemy.Position.toVector3(ZPosition));

                        }

                    }
                    Vector3 pos = this.Position.toVector3(ZPosition);
                    // Adds an orange light with range 15 lasting 2 and an explosion effect sized
                    // at half the blast range.
                    PointLight lux = new PointLight();
                    lux.position = pos;
                    lux.color = new Vector3(1.0f, 0.36862746f, 0);
                    lux.range = 15;
                    lux.duration = 2;
                    Level.Get.addLight(lux);
                    ParticleAction.createExplosion(pos, range * 0.5f);
                    exploded = true;
                }


            }
        }
    }
}
