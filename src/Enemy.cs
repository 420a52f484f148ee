/*
 * Runs one enemy per instance. The constructor picks a model and texture by type and drops the
 * enemy at a random point in the level. After that, update eases its speed, reselects a target on
 * a random timer, steers toward it and runs timed attacks that deal damage once per swing. The die
 * method awards score and cash, may drop an item and spawns entrails for the exploding type. It
 * also flags ragdollUpdate, which then blends the body into a pooled ragdoll and returns it once
 * it settles. loadContent must fill the static models, textures and hit sound before any enemy is
 * built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Snakes.PhysicObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Snakes
{
    public class Enemy : Character
    {
        /// <summary>
        /// Tutorial enemies never search for a target and instead pace along X near the level
        /// center; Exploding enemies scatter entrails on death.
        /// </summary>
        public enum EnemyType
        {
            Default,
            Soldier,
            Exploding,
            Tutorial
        };

        private const int numTextures = 12;
        /// <summary>
        /// Of the twelve slots, loadContent fills only 0, 10 and 11, which are the ones the
        /// constructor reads.
        /// </summary>
        static Texture2D[] zombieTextures = new Texture2D[numTextures];

        /// <summary>
        /// baseSpeed plus extraSpeed is the target that speed eases toward; extraSpeed is a
        /// temporary burst that lasts while extraSpeedTimeLeft stays above zero.
        /// </summary>
        float baseSpeed;
        float extraSpeed;
        float extraSpeedTimeLeft;

        private bool fadeMeOut = false;
        public bool FadeMeOut
        {
            get { return fadeMeOut; }
            set { fadeMeOut = value; }
        }

        /// <summary>
        /// Captured in die so the ragdoll launch in ragdollUpdate carries the motion the enemy had
        /// when it died.
        /// </summary>
        private Vector2 dyingMovementVector;

        /// <summary>
        /// Scaled by the live enemy count on each retarget: with 0.1 and 20 enemies the chance is
        /// 0.1 * (1 + 0.5) = 0.15, with 40 it is 0.1, and with 80 or more it is zero or below, so
        /// no burst happens.
        /// </summary>
        private float baseExtraSpeedChance;
        public float BaseExtraSpeedChance
        {
            get { return baseExtraSpeedChance; }
            set { baseExtraSpeedChance = value; }
        }

        static Model animationModel;
        static Model strongModel;
        static Model explodingModel;

        static Model animationModel2;
        static Model animationModel3;

        EnemyType type;

        /// <summary>
        /// Current eased speed; it scales the length of MovementVector in chooseMovementDirection
        /// and picks run versus walk animation.
        /// </summary>
        float speed = 1;

        static SoundEffect hitSound;

        /// <summary>
        /// Static pair shared by all enemies: the frame number ensures the hit-sound timer advances
        /// only once per frame, no matter how many enemies update in it.
        /// </summary>
        static int lastEnemyHitSoundUpdated;
        static float lastEnemyHitSoundTime;

        /// <summary>
        /// Either a player or an obstacle chosen by findTarget, or null, in which case the enemy
        /// wanders.
        /// </summary>
        GameObject target;

        Vector2 flankingPosition;
        /// <summary>
        /// Counts down to the next findTarget call and is reset to a random 0 to 2 seconds.
        /// </summary>
        float timeLeftForTargetUpdate;

        /// <summary>
        /// Attack state: timeLeftForNextAttack is the 1 to 2 second cooldown, attackTime counts
        /// from the start of a swing, and wasDamageDealt limits each swing to one hit, landed 0.4
        /// seconds in.
        /// </summary>
        float timeLeftForNextAttack;
        float attackTime;
        bool wasDamageDealt;

        /// <summary>
        /// Set by die and consumed on the next ragdollUpdate call, which creates the ragdoll once.
        /// </summary>
        bool diedThisFrame;

        bool goingLeft;

        /// <summary>
        /// deadTime drives the ragdoll blend and its 10 second limit; isTorsoDownTime totals the
        /// time the torso limb spends near the ground.
        /// </summary>
        float deadTime;
        float isTorsoDownTime;

        Vector3 lastHitPosition;
        Vector3 lastHitStrikeForce;

        /// <summary>
        /// Seconds since the last hit. Because it starts at infinity, a fresh enemy moves at full
        /// speed.
        /// </summary>
        float wasHitTime;

        float damage;
        public float BaseSpeed
        {
            get { return baseSpeed; }
            set { baseSpeed = value; }
        }
        public float Damage
        {
            get { return damage; }
            set { damage = value; }
        }

        /// <summary>
        /// Empties the static neighbor list; chooseMovementDirection clears both scratch lists
        /// itself before each use anyway.
        /// </summary>
        static public void clear()
        {
            neighbors.Clear();
        }

        public Enemy(EnemyType enemyType)
        {
            type = enemyType;

            if (enemyType == EnemyType.Default)
            {

                // Two independent rolls: the first picks model 2 about 10% of the time; otherwise
                // the second picks model 3 (about 9% overall); the base model covers the remaining
                // 81%.
                if (Extensions.randomFloat(TheGame.Random) < 0.1f)
                    setModel(animationModel2);
                else if (Extensions.randomFloat(TheGame.Random) < 0.1f)
                    setModel(animationModel3);
                else
                    setModel(animationModel);

                textures[0] = zombieTextures[0];
            }

            if (enemyType == EnemyType.Soldier)
            {
                setModel(strongModel);
                textures[0] = zombieTextures[10];
            }

            if (enemyType == EnemyType.Exploding)
            {
                setModel(explodingModel);
                textures[0] = zombieTextures[11];
            }

            IsAnimated = true;

            // Frame ranges inside the shared model animation; the die clip plays only when no
            // ragdoll can be obtained.
            addAnimation("tpose", 2, 3);
            addAnimation("walk", 6, 26);
            addAnimation("die", 27, 48);
            addAnimation("attack", 51, 67);
            addAnimation("run", 68, 84);
            addAnimation("stand", 85, 95);

            blendToAnimation("walk", 0.1f, true);

            // Scales a random vector by the level size to pick a spawn point, then gives the enemy
            // a random wandering heading.
            Position = Extensions.randomVector2(TheGame.Random) * Level.Get.Size;
            randomizeMovementVector();

            BaseSpeed = 1;
            speed = 1;
        }
        /// <summary>
        /// Produces a unit-length random heading used for wandering; chooseMovementDirection later
        /// replaces it with a speed-scaled vector when there is a target.
        /// </summary>
        protected void randomizeMovementVector()
        {
            MovementVector = Extensions.normalizedCopy(Extensions.randomHalfVector2(TheGame.Random));
        }

        public static void loadContent()
        {
            hitSound = TheGame.Get.Content.Load<SoundEffect>("Player/hit");
            animationModel = TheGame.Get.Content.Load<Model>("Zombie/zombie");
            animationModel2 = TheGame.Get.Content.Load<Model>("Zombie/zombie2");
            animationModel3 = TheGame.Get.Content.Load<Model>("Zombie/zombie3");
            strongModel = TheGame.Get.Content.Load<Model>("Zombie/zombie_strong");
            explodingModel = TheGame.Get.Content.Load<Model>("Zombie/zombie_exploding");
            zombieTextures[0] = TheGame.Get.Content.Load<Texture2D>("Zombie/zombie01");
            zombieTextures[10] = TheGame.Get.Content.Load<Texture2D>("Zombie/zombie_strong_tx");
            zombieTextures[11] = TheGame.Get.Content.Load<Texture2D>("Zombie/zombie_exploding_tx");
        }
        /// <summary>
        /// Resets per-life state so an instance can be reused: full life, no pending attack, no
        /// death timers, and a never-hit wasHitTime so movement is not slowed.
        /// </summary>
        public override void construct()
        {
            base.construct();
            lifePoints = MaxLifePoints;
            wasDamageDealt = true;
            attackTime = 0;
            timeLeftForNextAttack = 0;

            wasDamageDealt = false;
            deadTime = 0;
            target = null;

            wasHitTime = float.PositiveInfinity;
            isTorsoDownTime = 0;
        }

        /// <summary>
        /// Each model swap also rebuilds the extra bone transforms for the new skeleton.
        /// </summary>
        public override void setModel(Model model)
        {
            base.setModel(model);

            createAdditionalBonesTransforms();
        }


        public void ragdollUpdate(float time)
        {


            if (diedThisFrame)
            {
                diedThisFrame = false;
                // Takes a pooled ragdoll rotated to the enemy's facing; when none is available the
                // enemy falls back to the die animation instead.
                Ragdoll = RagdollObject.getOne(Matrix.CreateRotationZ(Rotation));
                if (Ragdoll != null)
                {
                    // A zero force is replaced by a tiny one so that Normalize below has a
                    // direction to work with.
                    if (lastHitStrikeForce == Vector3.Zero)
                        lastHitStrikeForce = new Vector3(0.001f);

                    // Clamps the force length to at most 5 while keeping its direction, so a
                    // length-12 hit launches like a length-5 one.
                    float strikeLength = lastHitStrikeForce.Length();
                    lastHitStrikeForce.Normalize();
                    strikeLength = MathHelper.Clamp(strikeLength, 0, 5);
                    lastHitStrikeForce *= strikeLength;
                    // Picks the limb to launch: limb 0 half the time, and limbs 7 and 6 a quarter
                    // each. The chosen limb gets (force plus dying movement) times 10 as velocity.
                    int i = 0;
                    if (Extensions.randomFloat(TheGame.Random) < 0.5f)
                        if (Extensions.randomFloat(TheGame.Random) < 0.5f)
                            i = 7;
                        else
                            i = 6;

                    Ragdoll.limbs[i].PhysicsBody.Velocity = (lastHitStrikeForce + dyingMovementVector.toVector3()) * 10;
                }
                else
                    blendToAnimation("die", 0.2f, false);
            }

            if (IsDead && Ragdoll != null) //blend
            {
                deadTime += time;
                // The ragdoll blend ramps from 0 to 1 over the first 0.05 seconds after death.
                ragdollBlend = MathHelper.Clamp(deadTime / 0.05f, 0, 1);
                if (Ragdoll.limbs[0].PhysicsBody.Transform.Position.Z < 0.2f)
                    isTorsoDownTime += time;

                // After 10 seconds dead, or 1 second with the torso below 0.2, the final pose is
                // copied onto the model and the ragdoll goes back to the pool.
                if (deadTime > 10 || isTorsoDownTime > 1) //gone ragdoll
                {
                    copyFromRagdoll(ragdollBlend);
                    Ragdoll.release();
                    Ragdoll = null;
                }

                if (Ragdoll != null)
                    Transform = Matrix.CreateRotationZ(Rotation);
            }
        }
        /// <summary>
        /// Order matters: the shared sound timer ticks, base.update runs, the hit timer advances,
        /// and dead enemies stop there. Living enemies then animate, retarget, attack or wander,
        /// and finally face their movement direction.
        /// </summary>
        public override void update(float time)
        {
            Profiler.start("Enemy.update()");

            // Only the first enemy updated in a frame advances the shared hit-sound timer.
            if (lastEnemyHitSoundUpdated < TheGame.FrameCounter)
            {
                lastEnemyHitSoundTime += time;
                lastEnemyHitSoundUpdated = TheGame.FrameCounter;
            }

            base.update(time);

            wasHitTime += time;



            if (IsDead)
            {
                Profiler.end("Enemy.update()");
                return;

            }

            // Eases speed toward its target by time * 3 per update: at 60 fps, going from 1 toward
            // 2.5 moves it to about 1.07 in one frame.
            float targetSpeed = BaseSpeed + extraSpeed;
            if (targetSpeed > speed)
                speed = MathHelper.Lerp(speed, targetSpeed, time * 3);
            else
                speed = MathHelper.Lerp(speed, targetSpeed, time * 3);

            if (isWalking)
            {
                float realSpeed = (previousUpdatePosition - Position).Length() / time;

                if (realSpeed > speed * time * 0.1f)
                {
                    // Runs at speed 2.2 and above; for example, speed 2.5 gives animation speed
                    // 0.8 + 1.7 * 0.1 = 0.97. Walking at a real speed of 1.4 gives 1.0 + 0.4 * 0.5
                    // = 1.2.
                    if (speed >= 2.2f)
                    {
                        blendToAnimation("run", 0.21f, true);
                        animationSpeed = 0.8f + (speed-0.8f)*0.1f;
                    }
                    else
                    {
                        blendToAnimation("walk", 0.21f, true);
                        animationSpeed = 1.0f + (realSpeed-1) * 0.5f;
                    }
                }
                else
                {
                    animationSpeed = 1;
                    blendToAnimation("stand", 0.05f, false);

                }
            }
            else
            {
                animationSpeed = 1;
            }



            // When the base class clamped the position at the level border, the enemy picks a
            // fresh heading so it does not keep pushing into the edge.
            if (wasPositionClamped)
            {
                randomizeMovementVector();
            }


            timeLeftForTargetUpdate -= time;

            // Tutorial enemies never reach findTarget, so their target stays null and they only
            // pace.
            if (timeLeftForTargetUpdate < 0 && type != EnemyType.Tutorial)
            {
                timeLeftForTargetUpdate = Extensions.randomFloat(TheGame.Random) * 2;
                findTarget();
                float chance;
                chance = baseExtraSpeedChance * (1 + (1 - Level.Get.Enemies.Count / 40f));
                if (Extensions.randomFloat(TheGame.Random) < chance && target != null)
                {
                    // A burst adds 1.5 to the target speed for 4 to 8 seconds, and only when a
                    // target exists.
                    extraSpeedTimeLeft = 4 + Extensions.randomFloat(TheGame.Random) * 4;
                    extraSpeed = 1.5f;
                }
            }

            extraSpeedTimeLeft -= time;
            if (extraSpeedTimeLeft <= 0)
                extraSpeed = 0;



            timeLeftForNextAttack -= time;
            if (target != null)
            {
                // Beyond 0.71 units the enemy steers toward the target. During the attack cooldown
                // its movement is zeroed, so it pauses after each swing.
                if (Vector2.Distance(Position, target.Position) > 0.71f)
                {
                    chooseMovementDirection(time);

                    if (timeLeftForNextAttack > 0)
                        MovementVector = Vector2.Zero;
                }
                else
                {
                    Rotation = CommonTools.blendToAngle(Rotation, CommonTools.angleFrom(target.Position - Position), time * 9);

                    // Within reach, a swing starts once the cooldown has expired. It sets a new 1
                    // to 2 second cooldown, stops movement and rearms the single damage hit.
                    if (timeLeftForNextAttack <= 0)
                    {
                        timeLeftForNextAttack = 1 + Extensions.randomFloat(TheGame.Random) * 1;
                        animationSpeed = 1;
                        blendToAnimation("attack", 0.3f, false);
                        MovementVector = Vector2.Zero;

                        wasDamageDealt = false;
                        attackTime = 0;
                    }
                }

                attackTime += time;

                // Damage lands once per swing, 0.4 seconds after it starts. It is passed with the
                // offset from the target to the enemy and a hit point 0.7 above the target's
                // position.
                if (!wasDamageDealt && attackTime > 0.4f)
                {
                    wasDamageDealt = true;
                    target.getHit(Damage, (Position - target.Position), (target.Position).toVector3(0.7f));
                }
            }
            else
                if (flankingPosition != Vector2.Zero)
                {
                    Rotation = CommonTools.blendToAngle(Rotation, CommonTools.angleFrom(flankingPosition - Position), time * 9);
                }
                else
                {
                    // Without a target the enemy wanders, picking a new heading when it has none
                    // or when it barely moved last frame.
                    if (MovementVector == Vector2.Zero)
                    {
                        randomizeMovementVector();
                    }

                    if ((previousUpdatePosition - Position).Length() < speed * time * 0.1f) // moved angainst wall
                    {
                        randomizeMovementVector();
                    }
                }


            if (type == EnemyType.Tutorial)
            {
                // Tutorial enemies bounce between half the level width minus 4 and half the level
                // width, writing the fields directly.
                if (position.X < Level.Get.Size.X / 2 - 4)
                    movementVector = new Vector2(1, 0);
                if (position.X > Level.Get.Size.X / 2)
                    movementVector = new Vector2(-1, 0);
            }

            if (MovementVector != Vector2.Zero)
            {
                Rotation = CommonTools.blendToAngle(Rotation, CommonTools.angleFrom(MovementVector), time * 9);
            }

            Transform = Matrix.CreateRotationZ(Rotation);

            Profiler.end("Enemy.update()");
        }

        /// <summary>
        /// Picks a target in stages, where each stage can override the last. First comes the
        /// nearest living player, replaced by any obstacle closer by squared distance. Next, the
        /// closest turret with a clear line overrides that. After that, a living player with a
        /// clear line who is closer than that turret wins, and player 1 beats player 0 when nearer
        /// or when player 0 is dead.
        /// </summary>
        private void findTarget()
        {
            if (TheGame.Get.Players[0] == null)
                return;

            GameObject oldTarget = target;

            float minDistance = (Position - TheGame.Get.Players[0].Position).LengthSquared();
            // When both players are dead, minDistance stays at player 0's distance and target ends
            // up null unless an obstacle is closer than that.
            if (!TheGame.Get.Players[1].IsDead && (TheGame.Get.Players[0].IsDead || (Position - TheGame.Get.Players[1].Position).LengthSquared() < minDistance))
                minDistance = (Position - TheGame.Get.Players[1].Position).LengthSquared();


            target = null;
            if (!TheGame.Get.Players[0].IsDead)
                target = TheGame.Get.Players[0];

            if (!TheGame.Get.Players[1].IsDead)
            {
                if (minDistance == (Position - TheGame.Get.Players[1].Position).LengthSquared())
                    target = TheGame.Get.Players[1];
            }

            foreach (Obstacle obstacle in Level.Get.Obstacles)
            {
                float distance = (Position - obstacle.Position).LengthSquared();
                if (distance < minDistance)
                {
                    target = obstacle;
                    minDistance = distance;

                }

            }


            // Uses plain distance rather than squared distance. It starts at infinity, so with no
            // visible turret any visible living player below takes the target from a closer
            // obstacle.
            float bestTurret = float.PositiveInfinity;
            foreach (Obstacle obstacle in Level.Get.Obstacles)
            {
                if (obstacle is Turret)
                {
                    if (Level.Get.lineContainsObstacles(Position, obstacle.Position))
                        continue;

                    if (Vector2.Distance(obstacle.Position, Position) < bestTurret)
                    {
                        target = obstacle;
                        bestTurret = Vector2.Distance(obstacle.Position, Position);
                    }
                }
            }


            if (!TheGame.Get.Players[0].IsDead)
                if (!Level.Get.lineContainsObstacles(Position, TheGame.Get.Players[0].Position))
                    if (Vector2.Distance(TheGame.Get.Players[0].Position, Position) < bestTurret)
                    {
                        target = TheGame.Get.Players[0];
                    }


            if (!TheGame.Get.Players[1].IsDead)
                if (!Level.Get.lineContainsObstacles(Position, TheGame.Get.Players[1].Position))
                    if (Vector2.Distance(TheGame.Get.Players[1].Position, Position) < bestTurret)
                        if (TheGame.Get.Players[0].IsDead ||
                            (TheGame.Get.Players[1].Position - position).LengthSquared() <
                            (TheGame.Get.Players[0].Position - position).LengthSquared())
                        {
                            target = TheGame.Get.Players[1];
                        }

            // A new target cancels any pending hit from the current swing and clears the cooldown,
            // so the next swing can start at once.
            if (target != oldTarget)
            {
                wasDamageDealt = true;
                timeLeftForNextAttack = 0;
            }
        }
        public override void draw(DrawParameters drawParameters)
        {
            DrawParameters newDP = drawParameters;
            drawParameters.lightningEnabled = true;
            Profiler.start("Enemy.draw()");

            base.draw(newDP);
            Profiler.end("Enemy.draw()");
            drawParameters.depthTestFunction = CompareFunction.Equal;
        }

        public override void die()
        {

            // A repeated call only logs a trace line; the rest of the death handling still runs.
            if (IsDead)
                Trace.WriteLine("IS ALREADY DEAD");
            dyingMovementVector = MovementVector;
            base.die();

            diedThisFrame = true;

            // Rewards count only while at least one player lives: a kill adds 1000, 3000 or 5000
            // score by type and 100 cash for every non-tutorial enemy.
            if (!TheGame.Get.Players[0].IsDead ||
                !TheGame.Get.Players[1].IsDead)
            {
                Store.Get.Killed += 1;

                if (type == EnemyType.Default)
                    Store.Get.Score += 1000;
                else
                    if (type == EnemyType.Exploding)
                        Store.Get.Score += 3000;
                    else
                        if (type == EnemyType.Soldier)
                            Store.Get.Score += 5000;
                if (type != EnemyType.Tutorial)
                    Store.Get.Cash += 100;
            }

            // Drop chance is 5 divided by the enemies to release, plus 0.2: with 50 enemies that
            // is 0.3. A total of zero gives positive infinity, so the roll always passes.
            if (Extensions.randomFloat(TheGame.Random) < 5f / NightMode.Get.TotalEnemiesToRelease + 0.2f)
                dropItem();


            if (type == EnemyType.Exploding)
            {
                // Scatters 30 entrails forward along the facing, each with a random offset and a
                // speed of 6 to 8. They start 0.7 to 0.85 high and each deal a tenth of this
                // enemy's damage.
                int numEntrails = 30;
                for (int i = 0; i < numEntrails; i++)
                {
                    Entrails entrails = new Entrails();
                    entrails.construct();
                    entrails.ZPosition = 0.7f + Extensions.randomFloat(TheGame.Random) * 0.15f;
                    entrails.Position = Position;
                    entrails.MovementVector = Extensions.normalizedSafeCopy(Vector2.Transform(new Vector2(1, 0), Matrix.CreateRotationZ(Rotation)) + Extensions.randomHalfVector2(TheGame.Random) * 0.7f)
                        * (6 + Extensions.randomFloat(TheGame.Random) * 2);
                    entrails.Damage = damage * 0.1f;
                    Level.Get.addGameObject(entrails);
                    TheGame.Get.Level.ParticleManager.addParticleInstance("entrails", entrails.EntrailsParticle);
                }
            }
        }

        /// <summary>
        /// Health is withheld while any HealthItem exists or player 0's health bar is above 0.8.
        /// One roll below 0.4 gives money (40%). From 0.4 to 0.8 a second roll gives ammo or
        /// nothing (20% each). The top 20% gives health, or money when health is withheld.
        /// </summary>
        private void dropItem()
        {

            Item itemToDrop;

            bool canDropHealth = true;

            foreach (GameObject item in Level.Get.GameObjects)
            {
                if (item is HealthItem)
                    canDropHealth = false;
            }

            if (TheGame.Get.Players[0].HealthBarValue > 0.8f)
                canDropHealth = false;

            float random = Extensions.randomFloat(TheGame.Random);
            if (random < 0.4f)
                itemToDrop = new MoneyItem();
            else
                if (random < 0.8f)
                    if (Extensions.randomFloat(TheGame.Random) < 0.5f)
                        itemToDrop = new AmmoItem();
                    else
                        return;
                    else
                        if (canDropHealth)
                            itemToDrop = new HealthItem();
                        else
                            itemToDrop = new MoneyItem();


            itemToDrop.Position = Position;
            Level.Get.addGameObject(itemToDrop);
        }

        public override void getHit(float damage, Vector3 strikeForce, Vector3 position)
        {
            // The stored force and position feed the ragdoll launch if this hit kills. Resetting
            // wasHitTime slows this enemy briefly in chooseMovementDirection.
            lastHitStrikeForce = strikeForce;
            lastHitPosition = position;

            wasHitTime = 0;


            // Plays only for positive damage when no enemy has played the sound in the last 0.2
            // seconds. Volume is damage / 0.1 capped at 0.3, so 0.02 damage gives 0.2.
            if (damage > 0)
                if (lastEnemyHitSoundTime > 0.2f)
                {
                    SoundManager.Get.playSingleSound(hitSound, Math.Min(0.3f, damage / 0.1f));
                    lastEnemyHitSoundTime = 0;
                }

            base.getHit(damage, strikeForce, position);
        }


        /// <summary>
        /// Requires a non-null target. It gathers every other enemy within 10 units, turns the
        /// current heading toward a blend of the target direction and a crowd term, and sets
        /// MovementVector to that heading scaled by speed and by recent-hit slowdown.
        /// </summary>
        private void chooseMovementDirection(float time)
        {
            Vector2 toTarget = Extensions.normalizedSafeCopy(target.Position - Position);

            Vector2 centroid = Vector2.Zero;


            neighbors.Clear();
            neighborsDistances.Clear();
            foreach (Enemy enemy in Level.Get.Enemies)
                if ((enemy.Position - Position).LengthSquared() < 100 && enemy != this)
                {
                    neighbors.Add(enemy);
                    if (neighborsDistances.Count < 200)
                        neighborsDistances.Add((enemy.Position - Position).Length());
                    centroid += enemy.Position;
                }

            centroid /= neighbors.Count; 

            Vector2 alignmentVector = Vector2.Zero;
            Vector2 separationVector = Vector2.Zero;
            Vector2 cohesionVector = Vector2.Zero;

            int separationUsedEnemies = 0;
            float separationWeightSum = 0;

            for (int i = 0; i < neighbors.Count; i++)
            {
                Enemy enemy = neighbors[i];
                // Weight falls linearly from 1 at distance 0 to 0 at 10 units; a neighbor 4 units
                // away weighs 0.6.
                float weight = (1 - neighborsDistances[i] / 10);
                alignmentVector += enemy.MovementVector * weight;


                if (enemy.wasHitTime < 2)
                {
                    // A neighbor hit within the last 2 seconds pushes this enemy away, fading to
                    // nothing at 2 seconds: hit 0.5 seconds ago at weight 0.6 gives a factor of
                    // 0.45.
                    separationVector += (Position - enemy.Position) *
                                               weight * (1 - enemy.wasHitTime / 2);

                    separationUsedEnemies++;
                    separationWeightSum += weight;
                }
            }
            if (neighbors.Count > 0)
                if (separationUsedEnemies > 0)
                {
                    separationVector = Extensions.normalizedSafeCopy(separationVector / separationUsedEnemies);
                }

            cohesionVector = Vector2.Zero;

            // With more than 5 neighbors, the offset from the crowd centroid is reflected across
            // the direction perpendicular to the centroid-to-target line, then negated and
            // normalized.
            if (neighbors.Count > 5)
            {
                Vector2 toCentr = Position - centroid;
                Vector2 toTargt = Extensions.normalizedSafeCopy(Extensions.perpendicular(target.Position - centroid));
                cohesionVector = -Extensions.normalizedSafeCopy(Vector2.Reflect(toCentr, toTargt));
            }
            // The coefficient is min(3, (n - 4) / 5) minus (1 - distance / 10), floored at 0. With
            // 14 neighbors and the target 5 away it is 2 - 0.5 = 1.5, so the crowd term weakens as
            // the target gets close.
            float coheshionCoeff = Math.Max(0, Math.Min(3, (neighbors.Count - 4) / 5f)
                        - (1 - Vector2.Distance(target.Position, Position) / 10));

            Vector2 idealMovementVector = Extensions.normalizedSafeCopy(toTarget * 3
                     + cohesionVector * coheshionCoeff);

            // Turns the current heading toward the ideal by time * 5. Length is speed times 0.5
            // right after a hit, recovering to full 0.5 seconds later; 0.25 seconds after a hit it
            // is 0.75.
            float movementAngle = CommonTools.blendToAngle(CommonTools.angleFrom(MovementVector), CommonTools.angleFrom(idealMovementVector), time * 5);

            MovementVector = Vector2.Transform(new Vector2(1, 0), Matrix.CreateRotationZ((movementAngle))) * speed 
                * (0.5f + 0.5f * MathHelper.Min(wasHitTime * 2, 1));




        }
        /// <summary>
        /// Static scratch lists shared by every enemy and refilled on each chooseMovementDirection
        /// call.
        /// </summary>
        static List<Enemy> neighbors = new List<Enemy>();
        static List<float> neighborsDistances = new List<float>();
    }
}
