/*
 * Base class for moving, damageable characters. Each frame, update pushes the character out of
 * overlapping characters, keeps it inside the level and moves its entry in the level collision
 * grid when its floored cell changes, then animates it. getHit takes away life, sprays pooled
 * Blood drops in proportion to the damage and calls die at or below 0.001 life; respawn undoes
 * death and puts the character at the level centre. Blood comes from a static pool of 200 that
 * generateBlood (via loadContent) must fill before any hit, since createBlood indexes into it.
 * Collision queries share one static results list, so a returned list holds only until the next
 * query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Snakes
{
    public class Character : GameObject
    {
        /// <summary>
        /// Size of the static blood pool; also the modulus used to pick a random pooled drop when
        /// none is free.
        /// </summary>
        private const int numExpectedBlood = 200;

        /// <summary>
        /// Max. lifepoints.
        /// </summary>
        private float maxLifePoints = 1;

        /// <summary>
        /// How fast character turns.
        /// </summary>
        protected const float rotationSpeed = 9;

        /// <summary>
        /// Character's rotation in radians.
        /// </summary>
        private float rotation;

        /// <summary>
        /// Character's current lifepoints.
        /// </summary>
        protected float lifePoints;

        /// <summary>
        /// Is character currently walking (moving).
        /// </summary>
        protected bool isWalking;

        /// <summary>
        /// Grows by the frame time in update while the character is alive; starting at 10 makes it
        /// read as a long time before any hit.
        /// </summary>
        protected float lastHitSoundTime = 10;


        /// <summary>
        /// Character's rotation in radians.
        /// </summary>
        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        /// <summary>
        /// Floored cell the character is filed under in the level collision grid; construct sets it
        /// to (-1,-1) so the first update always files the character in its real cell.
        /// </summary>
        private Vector2 lastUpdatedGridPosition;

        public override void construct()
        {
            base.construct();
            lastUpdatedGridPosition = new Vector2(-1, -1);
        }

        /// <summary>
        /// Character's max. lifepoints.
        /// </summary>
        public float MaxLifePoints
        {
            get { return maxLifePoints; }
            set { maxLifePoints = value; }
        }

        /// <summary>
        /// Shared by every character: the list returned by collideWithOtherCharacters is cleared by
        /// the next call, so callers must finish with it first.
        /// </summary>
        private static List<GameObject> charactersCollisionResultsList = new List<GameObject>();
        /// <summary>
        /// Returns the candidates, other than this character and those with collision disabled,
        /// whose centres are closer than the sum of both radii, e.g. radii 0.3 and 0.4 collide
        /// below distance 0.7; exactly 0.7 does not count.
        /// </summary>
        public List<GameObject> collideWithOtherCharacters(List<GameObject> possibleCollisions)
        {
            charactersCollisionResultsList.Clear();
            foreach (GameObject gameObject in possibleCollisions)
                if (gameObject != this && gameObject.CollisionEnabled)
                {
                    float distance = (gameObject.Position - this.Position).Length();
                    if (distance < collisionRadius + gameObject.CollisionRadius)
                        charactersCollisionResultsList.Add(gameObject);
                }
            return charactersCollisionResultsList;
        }

        /// <summary>
        /// Clamps each axis on its own into [0, Level size]; (-2, 5) in a 10x10 level becomes (0,
        /// 5). wasPositionClamped is only set here, never cleared, so update resets it before
        /// clamping.
        /// </summary>
        protected void checkClampPosition()
        {
            Vector2 pos = Position;
            if (Position.X < 0)
            {
                pos.X = 0;
                Position = pos;
                wasPositionClamped = true;
            }
            if (Position.Y < 0)
            {
                pos.Y = 0;
                Position = pos;
                wasPositionClamped = true;
            }
            if (Position.X > Level.Get.Size.X)
            {
                pos.X = Level.Get.Size.X;
                Position = pos;
                wasPositionClamped = true;
            }
            if (Position.Y > Level.Get.Size.Y)
            {
                pos.Y = Level.Get.Size.Y;
                Position = pos;
                wasPositionClamped = true;
            }
        }

        private static List<Blood> bloodList = new List<Blood>();
        protected bool wasPositionClamped = false;

        /// <summary>
        /// Refills the pool with 200 new Blood objects marked for removal, which createBlood treats
        /// as free slots.
        /// </summary>
        public static void generateBlood()
        {
            bloodList.Clear();
            for (int i = 0; i < numExpectedBlood; i++)
            {
                Blood blood = new Blood();
                bloodList.Add(blood);
                blood.MarkedForRemove = true;
            }

        }

        public static void loadContent()
        {
            generateBlood();
        }


        public override void setModel(Model model)
        {
            base.setModel(model);
            createAdditionalBonesTransforms();
        }

        public virtual void animate()
        {

        }

        /// <summary>
        /// Moves the grid entry only when the floored position changes, e.g. going from (3.9, 2.1)
        /// to (4.0, 2.2) changes the cell from (3,2) to (4,2).
        /// </summary>
        private void updateCollisions()
        {
            Vector2 pos = Extensions.floor(Position);
            if (lastUpdatedGridPosition != pos)
            {
                Level.Get.removeFromCollisionGrid(this, lastUpdatedGridPosition);
                Level.Get.addToCollisionGrid(this, pos);
                lastUpdatedGridPosition = pos;
            }
        }

        public override void update(float time)
        {
            // Position before base.update moved the character; the second collision pass falls
            // back to it.
            Vector2 oldPost = Position;
            base.update(time);
            // Runs even while dead, so TimeAfterDeath keeps counting after die resets it to 0.
            timeAfterDeath += time;
            // Dead characters skip collision, animation and the grid update.
            if (isDead)
                return;
            // Cleared before the first clamp so the flag reports only clamps made during this
            // frame.
            wasPositionClamped = false;
            checkClampPosition();
            // At most two passes: the first pushes the character out of the first overlapping
            // character to the sum of radii plus 1e-3, which sits strictly above the test's
            // threshold; if any overlap remains on the second pass, this frame's movement is
            // undone.
            int iter = 0;
            List<GameObject> collisions;
            do
            {
                iter++;
                collisions = collideWithOtherCharacters(Level.Get.getPossibleCollisions(Position));
                if (collisions.Count > 0)
                {
                    if (iter == 1)
                    {
                        GameObject collision = collisions[0];
                        float minDist = collisionRadius + collision.CollisionRadius + 1e-3f;
                        // ensureNotZero keeps the direction defined when both centres coincide.
                        Vector2 Vnor = (Position - collision.Position).ensureNotZero().normalizedCopy();

                        Position = collision.Position + Vnor * minDist;
                    }
                    else
                        Position = oldPost;
                }
            } while (collisions.Count > 0 && iter <2);
            // Pushing out can move the character past the level edge, so it is clamped again.
            checkClampPosition();

            updateCollisions();
            // Walking state comes from the movement vector after collision handling, just before
            // animate runs.
            isWalking = MovementVector != Vector2.Zero;
            animate();
            lastHitSoundTime += time;
        }

        public override void draw(DrawParameters drawParameters)
        {
            base.draw(drawParameters);
        }

        public override void getHit(float damage, Vector3 hitDirection, Vector3 hitPosition)
        {
            if (isDead)
                return;
            Profiler.start("Player.getHit");
            lifePoints -= damage;
            // One drop per 0.005 damage, capped at 23: damage 0.05 gives 10 drops, damage 0.2
            // gives 40, cut to 23.
            int toCreate = (int)(damage/0.005f);
            toCreate = Math.Min(23, toCreate);
            Profiler.start("Player.getHit.createBlood");
            for (int i = 0; i < toCreate; i++)
            {
                Blood newBlood = createBlood();
                newBlood.ZPosition = hitPosition.Z;
                newBlood.Position = hitPosition.toVector2();
                // A hit exactly at the character's centre has each drop offset by a random vector
                // scaled by 0.2, so the drops do not start stacked.
                if (Position == hitPosition.toVector2())
                    newBlood.Position += Extensions.randomVector2(TheGame.Random) * 0.2f;
                newBlood.Size = 0.12f;
                // Push along the hit direction is doubled and capped at length 4; a direction of
                // length 3 gives 6, cut to 4. Each axis is then scaled by a random factor in [0.6,
                // 1.4) and added to a random base spread.
                Vector2 multiplier = hitDirection.toVector2() * 2f;
                if (multiplier.Length() > 4f)
                    multiplier = multiplier.normalizedSafeCopy() * 4f;
                newBlood.MovementVector = (Extensions.randomHalfVector2(TheGame.Random) * 1f
                    + multiplier *
                    new Vector2((float)TheGame.Random.NextDouble() * 0.8f + 0.6f, (float)TheGame.Random.NextDouble() * 0.8f + 0.6f));
            }
            Profiler.end("Player.getHit.createBlood");
            // Life at or below 0.001, not only at or below zero, counts as dead.
            if (lifePoints <= 0.001f)
            {
                die();
            }
            Profiler.end("Player.getHit");
        }

        /// <summary>
        /// Takes the first free (MarkedForRemove) drop, reconstructs it and registers it with the
        /// level and the particle manager. When all 200 are in use it reconstructs a random pooled
        /// drop, which is already registered, so it is not added again.
        /// </summary>
        private Blood createBlood()
        {
            Blood blood = null;
            foreach (Blood b in bloodList)
                if (b.MarkedForRemove)
                {
                    blood = b;
                    blood.construct();
                    break;
                }
            if (blood == null)
            {
                blood = bloodList[TheGame.Random.Next() % numExpectedBlood];
                blood.construct();
            }
            else
            {
                TheGame.Get.Level.addGameObject(blood);
                TheGame.Get.Level.ParticleManager.addParticleInstance("blood", blood.BloodParticle);
            }
            return blood;
        }

        /// <summary>
        /// How full is character's health bar.
        /// </summary>
        public float HealthBarValue
        {
            // Not clamped: damage beyond the remaining life leaves lifePoints negative, so this
            // can drop below 0; it is 1 right after heal or respawn.
            get { return lifePoints / maxLifePoints; }
        }

        /// <summary>
        /// Is this character dead?
        /// </summary>
        public bool IsDead
        {
            get { return isDead; }
            set { isDead = value; }
        }
        private bool isDead = false;

        public float TimeAfterDeath
        {
            get { return timeAfterDeath; }
            set { timeAfterDeath = value; }
        }
        private float timeAfterDeath = 0;

        /// <summary>
        /// Kills a character.
        /// </summary>
        public virtual void die()
        {
            // With collision disabled the body is skipped by other characters' overlap tests;
            // update also returns early for dead characters.
            isDead = true;
            CollisionEnabled = false;
            timeAfterDeath = 0;
            MovementVector = Vector2.Zero;
            animationSpeed = 1f;
            blendToAnimation("die", 0.1f, false);
        }
        public virtual void respawn()
        {
            // Restores full life, enables collision again and moves the character to the level
            // centre; TimeAfterDeath is set to 1 rather than 0.
            lifePoints = maxLifePoints;
            MovementVector = new Vector2(0);
            CollisionEnabled = true;
            Position = Level.Get.Size/2f;
            timeAfterDeath = 1;
            isDead = false;
        }
        /// <summary>
        /// Fills life points of a character.
        /// </summary>
        public void heal()
        {
            lifePoints = maxLifePoints;
        }
    }
}
