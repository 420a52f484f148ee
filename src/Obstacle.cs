/*
 * Models a destructible, animated obstacle that starts with one life point. Each hit subtracts
 * damage and plays the hit animation; at zero or below it leaves the level's obstacle list, plays
 * one of three destruction animations, turns collision off and calls the onDestroyed hook.
 * addToLevel registers it with the level's object list, collision grid and obstacle list.
 * loadContent must run before any instance is built, since the constructor uses the shared model.
 */
using System;
using System.Collections.Generic;

using JigLibX.Collision;
using JigLibX.Math;
using JigLibX.Physics;
using JigLibX.Geometry;

using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Snakes
{
    public class Obstacle : GameObject
    {
        protected float lifePoints;
        private bool isDestroyed;

        public bool IsDestroyed
        {
            get
            {
                return isDestroyed;
            }
            set
            {
                isDestroyed = value;
            }
        }

        static Model thisModel;

        public Obstacle()
        {
            setModel(thisModel);
            CollisionEnabled = true;
            CollisionRadius = 0.35f;
            lifePoints = 1;
            isDestroyed = false;
        }

        public static void loadContent()
        {
            thisModel = TheGame.Get.Content.Load<Model>("Obstacles/wooden");
        }

        protected void addObstacleAnimations()
        {
            IsAnimated = true;
            // Frame ranges are passed directly to addAnimation; getHit refers to these animations
            // by name.
            addAnimation("stand", 1, 2);
            addAnimation("hit", 2, 12);
            addAnimation("destroyed1", 13, 25);
            addAnimation("destroyed2", 26, 38);
            addAnimation("destroyed3", 39, 51);

            blendToAnimation("stand", 0.1f, true);
        }

        public void addToLevel()
        {
            Level.Get.addGameObject(this);
            // The grid cell is the floored position, so an obstacle at (3.7, 2.2) sits in cell (3,
            // 2).
            Level.Get.addToCollisionGrid(this, Position.floor());
            Level.Get.Obstacles.Add(this);
        }

        protected virtual void onDestroyed()
        {
        }

        public override void getHit(float damage, Vector3 hitDirection, Vector3 hitPosition)
        {
            base.getHit(damage, hitDirection, hitPosition);
            // Once destroyed, further hits neither reduce life nor replay animations.
            if (!isDestroyed)
            {
                lifePoints -= damage;
                blendToAnimation("hit", 0.1f, false);
                if (lifePoints <= 0)
                {
                    Level.Get.Obstacles.Remove(this);
                    // A first draw under 0.33 picks destroyed1; otherwise a second draw under 0.5
                    // picks destroyed2, else destroyed3.
                    string anim = TheGame.Random.randomFloat() < 0.33f ? "destroyed1" : (TheGame.Random.randomFloat() < 0.5f ? "destroyed2" : "destroyed3");
                    blendToAnimation(anim, 0.2f, false);
                    CollisionEnabled = false;
                    isDestroyed = true;
                    onDestroyed();
                }
            }
        }

        /// <summary>
        /// Restores life only; isDestroyed, collision and membership in the obstacle list stay as
        /// they are.
        /// </summary>
        public virtual void heal()
        {
            lifePoints = 1;
        }
    }
}
