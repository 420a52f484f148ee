using System;
using System.Collections.Generic;
#if WINDOWS_PHONE
#else

#endif
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes
{
    public class ParticleType
    {
        public enum Mode { Blend, Additive }

        public Texture2D texture;
        public Effect effect;
        public string name;
        public Mode blendMode;
        public CompareFunction depthTestFunction;
        public bool disableLightning;

        public ParticleType()
        {
            this.blendMode = Mode.Blend;
            depthTestFunction = CompareFunction.Always;
        }
    }

    public class ParticleManager
    {
        private struct VertexParticle
        {
            public Vector3 position;
            public float size;
            public float rotation;
            public Color color;
            public static readonly VertexElement[] VertexElements = new VertexElement[]
            {
                new VertexElement( 0, 0, VertexElementFormat.Vector3,VertexElementMethod.Default,VertexElementUsage.Position, 0),
                new VertexElement( 0, 12, VertexElementFormat.Single,VertexElementMethod.Default,VertexElementUsage.PointSize, 0),
                new VertexElement( 0, 16, VertexElementFormat.Single,VertexElementMethod.Default,VertexElementUsage.TextureCoordinate, 1),
                new VertexElement( 0, 20, VertexElementFormat.Color ,VertexElementMethod.Default,VertexElementUsage.Color, 0)
            };

            public static int SizeInBytes = 36;
        }
        #region attributes

        private const float SCALE = 500f;
        private Dictionary<ParticleType, List<Particle>> particles = new Dictionary<ParticleType, List<Particle>>();
        static Effect defaultEffect;
        VertexParticle[] vertices = new VertexParticle[1];
        List<Particle> removeList = new List<Particle>();
        static VertexDeclaration vertexParticleDeclaration;

        #endregion


        public static void loadContent()
        {

            vertexParticleDeclaration = new VertexDeclaration(TheGame.Get.GraphicsDevice, VertexParticle.VertexElements);
            ParticleManager.defaultEffect = TheGame.Get.Content.Load<Effect>("Effects/Particle");
        }
        /// <summary>
        /// Updates particles - changes their positions etc.
        /// </summary>
        /// <param name="time">time span in seconds</param>
        public void update(float time)
        {
#if WINDOWS_PHONE
#else
            Profiler.start("ParticleManager.update");
#endif
            foreach (List<Particle> list in particles.Values)
            { // One type of particles from all

                removeList.Clear();
                foreach (Particle particle in list)
                {
                    particle.update(time);
                    if (particle.MarkedForRemove)
                    {
                        removeList.Add(particle);
                    }
                }
                foreach (Particle particle in removeList)
                {
                    list.Remove(particle);
                }

            }
#if WINDOWS_PHONE
#else
            Profiler.end("ParticleManager.update");
#endif
        }

        /// <summary>
        /// Registers a particle type. An exception is raised if the type was already added.
        /// </summary>
        public void addParticleType(ParticleType particleType)
        {
            particles.Add(particleType, new List<Particle>());
        }

        public void addParticleInstance(ParticleType particleType, Particle particle)
        {
            particles[particleType].Add(particle);
        }

        public void addParticleInstance(string particleTypeName, Particle particle)
        {
            foreach (ParticleType item in particles.Keys)
            {
                if (item.name.Equals(particleTypeName))
                {
                    addParticleInstance(item, particle);
                    return;
                }
            }
            System.Diagnostics.Trace.Fail("Particle type " + particleTypeName + " not found");
        }

        /// <summary>
        /// Draws all present particles
        /// </summary>
        public void draw(DrawParameters drawParameters)
        {
            if (drawParameters.isRenderingShadowMap)
            {
                return;
            }
#if WINDOWS_PHONE
#else
            Profiler.start("ParticleManager.draw");
            GraphicsDevice device = TheGame.Get.GraphicsDevice;
            RenderState rs = device.RenderState;
#endif
            foreach (ParticleType particleType in particles.Keys)
            {
                List<Particle> particleList = particles[particleType];
                if (0 == particleList.Count)
                {
                    continue;
                }

                Effect effect = particleType.effect != null ? particleType.effect : ParticleManager.defaultEffect;

                effect.CurrentTechnique = effect.Techniques["PointSprites_2_0"];

#if WINDOWS_PHONE
#else
                effect.Parameters["xWorld"].SetValue(Matrix.Identity);
                effect.Parameters["xView"].SetValue(drawParameters.viewMatrix);
                effect.Parameters["xProjection"].SetValue(drawParameters.projectionMatrix);
                effect.Parameters["xTexture"].SetValue(particleType.texture);


                effect.Parameters["PointLightsPositions"].SetValue(DrawableObject.PointLightsPositions);
                effect.Parameters["PointLightsRanges"].SetValue(DrawableObject.PointLightsRanges);
                effect.Parameters["PointLightsColors"].SetValue(DrawableObject.PointLightsColors);
                effect.Parameters["AmbientColor"].SetValue(drawParameters.ambientColor + drawParameters.diffuseColor);
                effect.Parameters["DisableLightning"].SetValue(particleType.disableLightning);


                if (vertices.Length < particleList.Count)
                {
                    vertices = new VertexParticle[particleList.Count * 2];
                }

                int i = 0;
                foreach (Particle particle in particleList)
                {
                    if (!particle.MarkedForRemove)
                    {
                        vertices[i].position = new Vector3(
                            particle.Position.X,
                            particle.Position.Y,
                            particle.Position.Z);
                        vertices[i].size = SCALE * particle.Size;
                        vertices[i].color = particle.ParticleColor;
                        vertices[i].rotation = particle.Rotation;
                        i++;
                    }
                }
                if (i == 0)
                {
                    continue;
                }

                rs.CullMode = drawParameters.cullMode;
                rs.AlphaBlendEnable = true;
                rs.AlphaBlendOperation = BlendFunction.Add;
                rs.SourceBlend = Blend.SourceAlpha;
                rs.DestinationBlend = particleType.blendMode == ParticleType.Mode.Additive ? Blend.One : Blend.InverseSourceAlpha;
                rs.AlphaTestEnable = true;
                rs.AlphaFunction = CompareFunction.Greater;
                rs.ReferenceAlpha = 0;
                rs.DepthBufferFunction = particleType.depthTestFunction;
                rs.DepthBufferEnable = true;
                rs.DepthBufferWriteEnable = false;

                rs.PointSizeMax = 4092;
                device.RenderState.PointSpriteEnable = true;

                effect.CurrentTechnique = effect.Techniques[particleType.name.Equals("blood") ? "PointSpritesRot_2_0" : "PointSprites_2_0"];


                effect.Begin();
                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    device.VertexDeclaration = vertexParticleDeclaration;
                    device.DrawUserPrimitives(PrimitiveType.PointList, vertices, 0, i);
                    pass.End();
                }
                effect.End();
                device.RenderState.PointSpriteEnable = false;

                rs.DepthBufferEnable = true;
                rs.DepthBufferWriteEnable = true;
                rs.AlphaBlendEnable = false;
                rs.AlphaTestEnable = false;
#endif
            }
#if WINDOWS_PHONE
#else
            Profiler.end("ParticleManager.draw");
#endif
            RenderTools.lastRenderStateSetter = RenderTools.RenderStateSetter.ParticleManager;
        }

        public void clear()
        {
            foreach (List<Particle> list in particles.Values)
            {
                list.Clear();
                list.Capacity = 0;
            }
            ParticleAction.clear();
        }
    }
}
