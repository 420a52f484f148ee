/*
 * Provides particles that carry position, velocity, size, rotation and a colour whose alpha fades
 * over their life, with smoke and explosion variants that grow and fade on their own curves, plus
 * ParticleAction, which spawns explosion bursts. update advances life and position and sets
 * MarkedForRemove either after removeAfterTime or once lifeTime passes blendZeroTime.
 * ParticleAction reuses pooled particles that are marked for removal by calling construct on them,
 * so construct has to put back every field a fresh particle needs. Particles are handed to the
 * level's ParticleManager under type names that the subclasses' loadContent methods register, so
 * those must run before createExplosion.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Snakes
{
    #region Basic Particle
    public class Particle
    {
        float removeAfterTime;   // after some time, delete the particle - set 0f to ignore
        protected float lifeTime;
        /// <summary>
        /// Life time at which fading starts; the particle stays fully opaque before it.
        /// </summary>
        protected float blendOneTime;
        /// <summary>
        /// Life time at which alpha reaches zero and the particle is marked for removal; 0 turns
        /// fading off.
        /// </summary>
        protected float blendZeroTime;
        bool markedForRemove;
        Vector3 position;
        protected Color particleColor = Color.White;
        float size;
        float baseSize;
        float rotation;

        Vector3 movementVector;

        private static VertexDeclaration vertexPositionColorDeclaration;
        private static Texture2D particleTexture;

        public float RemoveAfterTime
        {
            get { return removeAfterTime; }
            set { removeAfterTime = value; }
        }

        public Particle()
        {
            lifeTime = 0f;
            particleColor = Color.White;
            Size = 1f;
            BaseSize = 1f;
        }

        /// <summary>
        /// Puts a pooled particle back into a fresh state before reuse. The later size = 0f
        /// overrides the Size = 1f above, so a reused particle starts at size 0 until update sets
        /// Size.
        /// </summary>
        public virtual void construct()
        {
            lifeTime = 0f;
            particleColor = Color.White;
            Size = 1f;
            BaseSize = 1f;

            removeAfterTime = 0f;
            blendOneTime = 0f;
            blendZeroTime = 0f;
            markedForRemove = false;
            position = Vector3.Zero;
            particleColor = Color.White;
            MovementVector = Vector3.Zero;
            size = 0f;
            rotation = 0f;
        }

        public Particle(string type)
            : this()
        {
        }

        public float BlendZeroTime
        {
            get { return blendZeroTime; }
            set { blendZeroTime = value; }
        }

        public float BlendOneTime
        {
            get { return blendOneTime; }
            set { blendOneTime = value; }
        }

        public bool MarkedForRemove
        {
            get { return markedForRemove; }
            set { markedForRemove = value; }
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public float BaseSize
        {
            get { return baseSize; }
            set { baseSize = value; }
        }

        public Color ParticleColor
        {
            get { return particleColor; }
            set { particleColor = value; }
        }

        public Vector3 MovementVector
        {
            get { return movementVector; }
            set { movementVector = value; }
        }

        /// <summary>
        /// Advances the particle by time seconds; both removal rules can mark it, and neither one
        /// clears the mark again.
        /// </summary>
        public virtual void update(float time)
        {
            lifeTime += time;
            Position += MovementVector * time;
            if (removeAfterTime != 0f && lifeTime > removeAfterTime)
            {
                MarkedForRemove = true;
            }

            if (blendZeroTime != 0f)
            {
                // Needs the fade end to come after the fade start, or the division below would be
                // by zero or a negative span.
                Trace.Assert(blendZeroTime > blendOneTime);
                // Example: blendOneTime 0.5 and blendZeroTime 2 at lifeTime 1.25 give 1 - 0.75 /
                // 1.5 = 0.5; before 0.5 the value is above 1 and clamps to 1, and after 2 it
                // clamps to 0.
                var alpha = MathHelper.Clamp(1 - (lifeTime - blendOneTime) / (blendZeroTime - blendOneTime), 0, 1);
                if (lifeTime > blendZeroTime)
                {
                    MarkedForRemove = true;
                }
                // Overwrites alpha on every update while fading is on, so any alpha set through
                // ParticleColor is replaced.
                particleColor.A = (byte)(alpha * 255);
            }
        }

        public static void loadContent()
        {
            vertexPositionColorDeclaration = new VertexDeclaration(TheGame.Get.GraphicsDevice, VertexPositionColor.VertexElements);
            particleTexture = TheGame.Get.Content.Load<Texture2D>("Models/blood_tx");
        }

        public float Size
        {
            get { return size; }
            set { size = value; }
        }

        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }
    }
    #endregion

    #region Smoke Particle
    public class SmokeParticle : Particle
    {
        public static void loadContent()
        {
            // Registers the smoke texture under the name rocket_smoke, which createExplosion uses;
            // this needs the current level and its ParticleManager to exist already.
            ParticleType type = new ParticleType();
            type.texture = TheGame.Get.Content.Load<Texture2D>("Models/Particles/smoke");
            type.name = "rocket_smoke";
            TheGame.Get.Level.ParticleManager.addParticleType(type);
        }

        public override void construct()
        {
            base.construct();
            BaseSize = 3f;
            BlendOneTime = 0.5f;
            BlendZeroTime = 2;
        }

        public SmokeParticle()
        {
            BaseSize = 3f;
            BlendOneTime = 0.5f;
            BlendZeroTime = 2;
        }

        public override void update(float time)
        {
            base.update(time);
            // Cubes the faded alpha: with a = A / 255 the new A is 255 * a³, so half alpha (a =
            // 0.5) becomes 0.125, or 31, and smoke thins out sooner than the linear fade.
            particleColor.A = (byte)(255 * (ParticleColor.A / 255.0f * ParticleColor.A / 255.0f * ParticleColor.A / 255.0f));
            // Only the growth term scales with BaseSize: with BaseSize 3 the size goes from 0.6 at
            // birth to 0.6 + 1.8 = 2.4 at blendZeroTime.
            Size = 0.6f + lifeTime / blendZeroTime * 0.6f * BaseSize;

            // Slows horizontal drift by 0.65 per second until it stops at zero.
            MovementVector -= new Vector3(Math.Min(0.65f * time, Math.Abs(MovementVector.X)) * Math.Sign(MovementVector.X), 0, 0);

        }
    }
    #endregion

    #region Explosion Particle
    class ExplosionParticle : Particle
    {
        public static void loadContent()
        {
            ParticleType type = new ParticleType();
            type.texture = TheGame.Get.Content.Load<Texture2D>("Models/Particles/Explosion");
            type.name = "explosion";
            // Additive blending with lighting off; the depth test passes on equal depth as well as
            // nearer depth.
            type.blendMode = ParticleType.Mode.Additive;
            type.disableLightning = true;
            type.depthTestFunction = CompareFunction.LessEqual;
            TheGame.Get.Level.ParticleManager.addParticleType(type);
        }

        public override void construct()
        {
            base.construct();
            BaseSize = 3f;
            // The same fade times as a new explosion particle gets from the constructor.
            BlendOneTime = 0.3f;
            BlendZeroTime = 1.5f;
        }

        public ExplosionParticle()
        {
            BlendOneTime = 0.3f;
            BlendZeroTime = 1.5f;
        }

        public override void update(float time)
        {
            base.update(time);
            particleColor.A = (byte)(255 * (ParticleColor.A / 255.0f * ParticleColor.A / 255.0f * ParticleColor.A / 255.0f));
            // Grows from 3 to 6 times BaseSize over the fade: halfway to blendZeroTime with
            // BaseSize 1 the size is 4.5.
            Size = (3.0f + (lifeTime / blendZeroTime) * 3) * BaseSize;
        }
    }
    #endregion

    public class ParticleAction
    {
        /// <summary>
        /// Pools of every particle this class has made, kept across calls so that finished
        /// particles are reused instead of allocated again.
        /// </summary>
        static List<ExplosionParticle> explosionParticlesList = new List<ExplosionParticle>();
        static List<SmokeParticle> smokeParticlesList = new List<SmokeParticle>();

        public static void createExplosion(Vector3 position, float size)
        {
            // Of the 10 particles, i < 10 - 10 / 5 = 8 sends the first 8 to the explosion branch
            // and the last 2 to the smoke branch.
            int particles = 10;
            for (int i = 0; i < particles; i++)
            {
                Particle part = null;

                if (i < particles - particles / 5)
                {
                    // Takes the first pooled particle already marked for removal and resets it;
                    // the scan is linear in the pool size.
                    foreach (var p in explosionParticlesList)
                    {
                        if (p.MarkedForRemove)
                        {
                            part = p;
                            p.construct();
                            break;
                        }
                    }
                    // No finished particle was found, so a new one is made and kept in the pool
                    // for later bursts.
                    if (part == null)
                    {
                        part = new ExplosionParticle();
                        explosionParticlesList.Add(part as ExplosionParticle);
                    }
                    part.BaseSize = size;
                    Level.Get.ParticleManager.addParticleInstance("explosion", part);
                }
                else
                {
                    foreach (var p in smokeParticlesList)
                    {
                        if (p.MarkedForRemove)
                        {
                            part = p;
                            p.construct();
                            break;
                        }
                    }
                    if (part == null)
                    {
                        part = new SmokeParticle();
                        smokeParticlesList.Add(part as SmokeParticle);
                    }
                    // Explosion smoke uses 20 times the burst size and slower fade times than the
                    // 0.5 and 2 that construct gives it.
                    part.BaseSize = 20.0f * size;
                    part.BlendOneTime = 1.0f;
                    part.BlendZeroTime = 3.5f;
                    Level.Get.ParticleManager.addParticleInstance("rocket_smoke", part);
                }
                // Adds a random extension to the fade end so the particles in one burst do not
                // vanish together.
                part.BlendZeroTime += 0.3f * TheGame.Random.randomFloat();
                part.Position = position + 0.25f * TheGame.Random.randomHalfVector3();

                // The value returned here is discarded; the call only advances the random sequence
                // before the next draw.
                TheGame.Random.NextDouble();
                // Velocity points along the particle's random offset from the centre, so particles
                // fly outward at a randomly scaled speed.
                part.MovementVector = TheGame.Random.randomFloat() * 5 * (part.Position - position);
            }
        }
        /// <summary>
        /// Empties both pools; this does not take particles out of the ParticleManager, it only
        /// stops them from being reused.
        /// </summary>
        public static void clear()
        {
            explosionParticlesList.Clear();
            smokeParticlesList.Clear();
        }
    }
}
