/*
 * Simulates a flung chunk of entrails: a game object under gravity, given a random upward speed,
 * that slows horizontally and can hit characters. On touching a Player or Obstacle it deals its
 * damage once and turns its collision off. It is removed after 0.75 time units or on reaching
 * height zero; the ground case also adds a mark to the level's entrails mark collection.
 * EntrailsMarks reuses the blood decal code with its own texture and a far shorter fade.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Snakes
{
    class Entrails : GameObject
    {
        /// <summary>
        /// Amount passed to getHit on the first Player or Obstacle touched.
        /// </summary>
        private float damage;

        public float Damage
        {
            get { return damage; }
            set { damage = value; }
        }

        Particle entrailsParticle;

        public Particle EntrailsParticle
        {
            get { return entrailsParticle; }
            set { entrailsParticle = value; }
        }

        static Texture2D entrailsMarkTexture;

        float size = 0;

        public Entrails()
            : base()
        {
            entrailsParticle = new Particle();
        }

        Vector2 movementVectorBeforeCollision = Vector2.Zero;

        public override void construct()
        {
            base.construct();

            movementVectorBeforeCollision = Vector2.Zero;
            size = 0;
            IsAffectedByGravity = true;
            actionOnLevelCollision = ActionOnLevelCollision.STOP;
            UseMovingPointCollision = true;

            entrailsParticle.construct();
            entrailsParticle.Position = Position.toVector3();
            entrailsParticle.Size = 1.5f * (TheGame.Random.randomFloat() / 2 + 0.5f);

            // Random initial upward speed; GameObject gravity reduces it by 10 per time unit.
            ZMovementVector = 1.0f * TheGame.Random.randomFloat();

            CollisionEnabled = true;
        }

        public override Vector2 Position
        {
            set
            {
                base.Position = value;
                entrailsParticle.Position = value.toVector3(ZPosition);
            }
        }

        public override void onGameObjectCollision(GameObject gameObject, List<Vector2> collisionResults)
        {
            if (gameObject is Player || gameObject is Obstacle)
            {
                // The hit direction points against the chunk's motion at half length; disabling
                // collision makes later frames skip the check entirely.
                gameObject.getHit(damage, - MovementVector.normalizedSafeCopy() * 0.5f, Position.toVector3(ZPosition));
                CollisionEnabled = false;
            } 
        }

        public float Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        public override void update(float time)
        {
            if (LifeTime > 0.75f)
            {
                MarkedForRemove = true;
            }
            base.update(time);
            // Runs after base.update so PreviousPosition to Position spans exactly this frame's
            // movement.
            doCharactersCollision(time);
            entrailsParticle.Position = Position.toVector3(ZPosition);

            // Slows by 12 units per time unit along the current direction: speed 6 with time 0.1
            // becomes 4.8.
            MovementVector -= MovementVector.normalizedSafeCopy() * 12.0f * time;
            if (this.ZPosition <= 0)
            {
                entrailsParticle.MarkedForRemove = true;
                MarkedForRemove = true;
                Vector3 markPos = entrailsParticle.Position;
                markPos.Z = 0;
                // The mark's size follows the particle's base size, 0.35 times it.
                Level.Get.existingEntrailsMarks.addBloodMark(markPos, 0, 0.35f * entrailsParticle.BaseSize);
            }
        }

        public override void draw(DrawParameters drawParameters)
        {
            if (MovementVector != new Vector2(0))
                entrailsParticle.Rotation = -CommonTools.angleFrom(MovementVector);
        }

        public static void loadContent(ContentManager contentManager)
        {
            ParticleType pt = new ParticleType();
            pt.texture = contentManager.Load<Texture2D>(@"Models\entrails_tx");
            pt.name = "entrails";
            pt.depthTestFunction = CompareFunction.LessEqual;
            TheGame.Get.Level.ParticleManager.addParticleType(pt);

            entrailsMarkTexture = contentManager.Load<Texture2D>(@"Models\entrails_mark");
        }

        /// <summary>
        /// Fade limits are set after the base constructor runs, so marks start fading at age 20 and
        /// vanish at 25 instead of 800 and 805.
        /// </summary>
        public class EntrailsMarks : Blood.BloodMarks
        {
            public override void setTexture()
            {
                texture = Entrails.entrailsMarkTexture;
            }  

            public EntrailsMarks()
            {
                startFade = 20;
                endFade = 25;
            }
        }

    }
}
