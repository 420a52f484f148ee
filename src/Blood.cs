/*
 * Simulates a falling drop of blood: a game object under gravity, with character collision off,
 * whose position is mirrored into a Particle that does the drawing. When the drop reaches height
 * zero, or lives longer than five seconds, it marks itself and its particle for removal; a ground
 * hit also adds a decal to the level's blood mark collection. BloodMarks keeps all decals in one
 * vertex list, six vertices per mark, parallel to a list of ages, fades and trims them
 * oldest-first each update and draws them in one textured call. loadContent registers the "blood"
 * particle type and loads the mark texture and sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Snakes
{
    public class Blood : GameObject
    {
        /// <summary>
        /// Created once in the constructor and reinitialised by every construct call rather than
        /// replaced.
        /// </summary>
        Particle bloodParticle;
        float size;
        protected static SoundEffect bloodFall;

        public Particle BloodParticle
        {
            get { return bloodParticle; }
            set { bloodParticle = value; }
        }

        Vector2 movementVectorBeforeCollision = Vector2.Zero;

        static Texture2D bloodMarkTexture;

        public Blood()
            : base()
        {
            bloodParticle = new Particle();
            // Scaled by randomFloat()/2 + 0.5, so a draw of 0.5 gives 0.15; construct later
            // overwrites this with a 0.8 base.
            bloodParticle.Size = 0.2f * (TheGame.Random.randomFloat() / 2 + 0.5f);
        }

        public override void construct()
        {
            base.construct();

            movementVectorBeforeCollision = Vector2.Zero;
            // Size must be set after construct, otherwise the ground decal is added with size 0.
            size = 0;
            IsAffectedByGravity = true;
            actionOnLevelCollision = ActionOnLevelCollision.STOP;
            UseMovingPointCollision = true;

            bloodParticle.construct();
            bloodParticle.Position = Position.toVector3();
            bloodParticle.Size = 0.8f * (TheGame.Random.randomFloat() / 2 + 0.5f);

            // With collision off, GameObject.doCharactersCollision would return at once for drops.
            CollisionEnabled = false;
        }

        /// <summary>
        /// Keeps the particle at the same spot whenever the position changes, using the current
        /// height.
        /// </summary>
        public override Vector2 Position
        {
            set
            {
                base.Position = value;
                bloodParticle.Position = value.toVector3(ZPosition);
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
            // Removal is only flagged here; base.update still runs this frame.
            if (LifeTime > 5.0f)
            {
                bloodParticle.MarkedForRemove = true;
                MarkedForRemove = true;
            }
            base.update(time);
            movementVectorBeforeCollision = MovementVector;

            // Needed because updateMovement sets Position before ZPosition, so the setter synced
            // the particle with last frame's height.
            bloodParticle.Position = Position.toVector3(ZPosition);

            // The decal is laid at height 0 below the drop, sized 2.5 times Size: a Size of 0.4
            // gives a mark of 1.0.
            if (this.ZPosition <= 0)
            {
                bloodParticle.MarkedForRemove = true;
                MarkedForRemove = true;
                Vector3 markPos = bloodParticle.Position;
                markPos.Z = 0;
                Level.Get.existingBloodMarks.addBloodMark(markPos, 0, 2.5f * Size);
            }
        }

        public override void draw(DrawParameters drawParameters)
        {
            // Drawing itself is left to the particle; this only turns it to face the movement,
            // skipped when still since a zero vector has no angle.
            if (MovementVector != new Vector2(0))
                bloodParticle.Rotation = -CommonTools.angleFrom(MovementVector);
        }

        /// <summary>
        /// TheGame.Get.Level must already exist because the particle type is registered with its
        /// ParticleManager.
        /// </summary>
        public static void loadContent(ContentManager contentManager)
        {
            ParticleType pt = new ParticleType();
            pt.texture = contentManager.Load<Texture2D>(@"Models\blood_tx");
            pt.name = "blood";
            pt.depthTestFunction = CompareFunction.LessEqual;
            TheGame.Get.Level.ParticleManager.addParticleType(pt);

            bloodMarkTexture = contentManager.Load<Texture2D>(@"Models\blood_mark");

            bloodFall = TheGame.Get.Content.Load<SoundEffect>("Player/blood_fall");
        }

        /// <summary>
        /// Each mark's age sits at the same index in lifeTimes as its six vertices in vertices;
        /// marks are appended, so index 0 is always the oldest.
        /// </summary>
        public class BloodMarks : DrawableObject
        {
            /// <summary>
            /// Mark i occupies vertices i*6 through i*6+5; update relies on that layout when fading
            /// and trimming.
            /// </summary>
            private List<VertexPositionColorTexture> vertices = new List<VertexPositionColorTexture>();
            const int initVerticesCapacity = 4000;
            private List<float> lifeTimes = new List<float>();

            protected Texture2D texture;

            /// <summary>
            /// Ages are in the same units as update's time: a mark starts fading at age 800 and is
            /// fully gone at 805.
            /// </summary>
            protected float startFade = 800;
            protected float endFade = 805;

            const float baseAlpha = 0.5f;

            public BloodMarks() : base()
            {
                vertices.Capacity = initVerticesCapacity;
                texture = bloodMarkTexture;
            }

           public void addBloodMark(Vector3 position, float rotation, float size)
            {
                // Above 3200 live marks new ones are dropped without any signal to the caller.
                if (lifeTimes.Count > 3200)
                    return;
                lifeTimes.Add(0);

                // Flips the quad's texture about X, then spins it by a random angle about Z so
                // repeated marks don't look identical.
                Matrix textureMatrix = Matrix.CreateRotationX((float)Math.PI)
                     *Matrix.CreateRotationZ(TheGame.Random.randomFloat() * 2 * (float)Math.PI);

                // Picks one quarter-size atlas cell: Next(4) chooses column 0 to 3 and Next(2) row
                // 0 or 1, so eight cells are possible.
                Vector2 offset = new Vector2((float)TheGame.Random.Next(4) / 4, (float)TheGame.Random.Next(2) / 4);
                Vector2 scale = new Vector2(1.0f / 4, 1.0f / 4);

                Color color = Color.White;
                // Alpha 127 is about half, matching the 127.5 the fade starts from.
                color = new Color(color, 127);

                List<VertexPositionColorTexture> list = RenderTools.createQuad(position, size, textureMatrix, offset, scale, color);

                foreach(VertexPositionColorTexture v3 in list)
                    vertices.Add(v3);
            }

            public virtual void setTexture()
            {
                texture = bloodMarkTexture;
            }
            public override void update(float time)
            {
                // Called every update so subclasses such as EntrailsMarks apply their own texture
                // after the base constructor assigned the blood one.
                setTexture();
                Profiler.start("BloodMarks.update");
                for (int i = 0; i < lifeTimes.Count; i++)
                {
                    lifeTimes[i] += time;
                    if (lifeTimes[i] > startFade)
                    {
                        // Linear fade: at age 802.5 alpha is 127.5 × 0.5, about 63; past 805
                        // Math.Max clamps it to 0.
                        byte alpha = (byte)(127.5f * Math.Max(0, 1 - (lifeTimes[i] - startFade) / (endFade - startFade)));
                        for (int j = 0; j < 6; j++)
                        {
                            VertexPositionColorTexture v = vertices[i * 6 + j];
                            v.Color.A = alpha;
                            vertices[i * 6 + j] = v;
                        }
                    }
                }
                // Ages never increase toward the back of the list, so removing everything before
                // the first mark younger than endFade drops only finished marks; if every mark has
                // finished, both lists are cleared.
                for (int i = 0; i < lifeTimes.Count; i++)
                {
                    if (lifeTimes[i] < endFade)
                    {
                        lifeTimes.RemoveRange(0, i);
                        vertices.RemoveRange(0, i * 6);
                        break;
                    }
                    if (i == lifeTimes.Count - 1)
                    {
                        lifeTimes.Clear();
                        vertices.Clear();
                    }
                }
                // Beyond 3000 marks the 100 oldest are discarded at once, vertices included, to
                // keep the lists parallel.
                if (lifeTimes.Count > 3000)
                {
                    lifeTimes.RemoveRange(0, 100);
                    vertices.RemoveRange(0, 100 * 6);
                }

                // Beyond 2000 marks the oldest surplus jump straight to the start of their fade,
                // so they vanish 5 time units later; raising front ages keeps their order intact.
                if (lifeTimes.Count > 2000)
                    for (int i = 0; i < lifeTimes.Count - 2000; i++)
                        if (lifeTimes[i] < startFade)
                            lifeTimes[i] = startFade;
                Profiler.end("BloodMarks.update");
            }

            /// <summary>
            /// Reused between frames; when too small it grows to twice the vertex count, and only
            /// vertices.Count entries are drawn, so stale entries past that are ignored.
            /// </summary>
            private VertexPositionColorTexture[] verticesArray = new VertexPositionColorTexture[initVerticesCapacity];


            public override void draw(DrawParameters drawParameters)
            {
                // Decals cast no shadows, so the shadow map pass skips them.
                if (drawParameters.isRenderingShadowMap)
                    return;
                Profiler.start("BloodMarks.draw");
                if (verticesArray.Length < vertices.Count)
                {
                    verticesArray = new VertexPositionColorTexture[vertices.Count * 2];
                }
                vertices.CopyTo(verticesArray);

                // The cull, depth and blend settings are written into drawParameters before
                // setRenderState and the draw call.
                drawParameters.cullMode = CullMode.CullClockwiseFace;
                drawParameters.depthTestFunction = CompareFunction.LessEqual;
                drawParameters.transparencyMode = DrawParameters.TransparencyMode.Blend;

                RenderTools.setRenderState();
                RenderTools.drawTexturedMesh(drawParameters, verticesArray, vertices.Count, texture);
                Profiler.end("BloodMarks.draw");
            }

            /// <summary>
            /// Both lists are cleared together so the six-vertices-per-age layout stays valid.
            /// </summary>
            public void clear()
            {
                vertices.Clear();
                lifeTimes.Clear();
            }
        }
    }
}
