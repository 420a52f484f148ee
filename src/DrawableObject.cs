/*
 * Renders XNA models for game objects and drives their skeletal animation and ragdoll blending.
 * setModel has to run first: it swaps the model's BasicEffects for one shared effect, caches that
 * effect's parameter handles and per-mesh textures, and flags meshes to skip or draw unlit based
 * on their bone names. Setting IsAnimated then builds the animation players, after which
 * addAnimation and blendToAnimation choose keyframe ranges. Each frame, update advances the
 * players, prepareBones turns their output (or a ragdoll pose) into bonesAnimations and
 * modelTransform, and draw uploads these together with the static light and render-state data
 * shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using SkinnedModel;
using Snakes.PhysicObjects;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;

namespace Snakes
{
    // base class for object that will be displayed in the game
    // it dosn't have any game logic, and physics 
    // all properties need to be set
    // drawable object can be moved by referencing drawableObject.position.X / position.Y
	public class DrawableObject
	{

        #region variables

        // every object can be tested to static box
        public static GameObject box = new GameObject();

        #region Render options

        // changed from last frame
        public static bool displayChanged = false;

        // point ligth properities
        public const int MaxPointLights = 8;
        /// <summary>
        /// Point light data shared by every instance. draw uploads the position, color and range
        /// arrays whole, MaxPointLights entries each, so unused slots still reach the shader;
        /// PointLightsEnabled is not sent by this class.
        /// </summary>
        public static Vector4[] PointLightsPositions = new Vector4[MaxPointLights];
        public static float[] PointLightsRanges = new float[MaxPointLights];
        public static Vector4[] PointLightsColors = new Vector4[MaxPointLights];
        public static bool[] PointLightsEnabled = new bool[MaxPointLights];

        /// <summary>
        /// Scratch buffer shared by all instances. draw and getBonePosition each overwrite it with
        /// a model's absolute bone transforms and then read one entry, so its contents are valid
        /// only right after that copy, for models of up to 50 bones.
        /// </summary>
        private static Matrix[] absoluteBoneTransforms = new Matrix[50];
        /// <summary>
        /// Cache of the last render state set by draw: index 0 is transparency mode, 1 is solid
        /// mode, and 2 is depth function, culling and sampler addressing. Only Enemy draws consult
        /// it to skip repeated state changes. Every draw that sets a group records it here, and
        /// entering one mode marks the other as Disabled.
        /// </summary>
        public static RenderOptionState[] renderOptionState = new RenderOptionState[3];

        /// <summary>
        /// Unknown is the default value of a new array entry, so the cache starts in neither mode
        /// and the first Enemy draw always sets the state.
        /// </summary>
        public enum RenderOptionState
        {
            Unknown = 0,
            Enabled,
            Disabled
        };
        #endregion

        #region Object properties
        // position flat
        protected Vector2 position;

        private float transparency = 1.0f;
        /// <summary>
        /// 1 means opaque. Any other value makes draw use alpha blending and skip the shadow-map
        /// pass for this object.
        /// </summary>
        public float Transparency { get { return transparency; } set { transparency = value; } }

		// object translation
		private Matrix transform = Matrix.Identity;

        /// <summary>
        /// Multiplies the frame time passed to update; for example, 2 plays animations at double
        /// speed.
        /// </summary>
        protected float animationSpeed = 1.0f;

        // reference to ragdoll object
        private RagdollObject ragdoll;
        /// <summary>
        /// Ragdoll whose limb orientations copyFromRagdoll blends into the pose; while it is null,
        /// copyFromRagdoll returns without changing anything.
        /// </summary>
        public RagdollObject Ragdoll { get { return ragdoll; } set { ragdoll = value; } }

        // used to blend from animation to ragdoll lerp 0-1
        protected float ragdollBlend;

        #region protected variables

        // object model
        protected Model model;

        // array of matrix for holding the bone positions. overwriten when using skinnedModel
        protected Matrix[] bonesRotations;

        // where those bones are taked from (from blender)
        protected Matrix[] bonesAnimations;
        // where those bones are taked from (from blender)
        protected Matrix[] bonesAnimationsCopy;

        // is this mesh "no light"; used for invisible collision boxes etc
        private bool[] meshesNoDraw;
        /// <summary>
        /// Per-mesh flags indexed by mesh index and set in setModel from bone names. Both arrays
        /// are left null when no mesh needs the flag, so draw only tests the reference.
        /// </summary>
        private bool[] meshesNoLight;

        /// <summary>
        /// Translation placing the model at position or at the ragdoll root. It is rebuilt by
        /// prepareBones, by copyFromRagdoll and, for non-skinned models, by draw, and is uploaded
        /// as the last factor of ModelTransform.
        /// </summary>
        private Matrix modelTransform;
        /// <summary>
        /// Stored for callers only; draw does not read it, and drawBox takes its own height
        /// argument.
        /// </summary>
        private float zPosition;
        /// <summary>
        /// Loaded once by the static loadContent and assigned to every BasicEffect part in
        /// setModel, so all such objects share one Effect and its parameter values.
        /// </summary>
        private static Effect mainEffect;
        /// <summary>
        /// Effect taken from the first Enemy's model and reused for later enemies, which lets draw
        /// set the frame-wide enemy parameters only once per frame.
        /// </summary>
        private static Effect enemyEffect;

        #endregion

        #region other variables

        // used to find meshes with the same texture, so we can call the XNA Draw() less times
        protected Texture[] textures;

        // blending variables
        private bool doBlending;

        // model effect parameters
        private EffectParameter pBones;
        /// <summary>
        /// Handles looked up by name in setModel. Each pass of the part loop overwrites them, so
        /// they belong to the last part's effect, and setting them reaches every part when all
        /// parts use that same effect.
        /// </summary>
        private EffectParameter pTexture;
        private EffectParameter pDisableLightning;
        private EffectParameter pPointLightsPositions;
        private EffectParameter pPointLightsColors;
        private EffectParameter pPointLightsRanges;
        private EffectParameter pLight0Direction;
        private EffectParameter pLight0Color;
        private EffectParameter pAmbientColor;
        private EffectParameter pView;
        private EffectParameter pProjection;
        private EffectParameter pWorld;
        private EffectParameter pModelTransform;
        /// <summary>
        /// Light-space matrices for the shadow map; draw uploads them only on the first draw or
        /// when displayChanged is set.
        /// </summary>
        private EffectParameter pLightView;
        private EffectParameter pLightProjection;
        private EffectParameter pxShadowMap;
        /// <summary>
        /// Set on every colour pass, so each object sharing the effect gets its own transparency.
        /// </summary>
        private EffectParameter pTransparency;

        // reset rasterizer at first drawn mesh of this object
        private bool isFirstDraw;

        // enemy
        private static int enemyEffectSetInFrame = 0;

        #endregion

        #region animation variables

        /// <summary>
        /// Set through IsAnimated, whose setter also builds the animation players.
        /// </summary>
        private bool isAnimated;

        // saved when seting model
        SkinningData skinningData;

        // the animation player that will update this objects skinning transforms
        AnimationPlayer animationPlayer;
        /// <summary>
        /// Target of a blend. When the blend ends, update swaps it with animationPlayer, so the
        /// target clip continues as the primary player.
        /// </summary>
        AnimationPlayer blendAnimationPlayer;
        /// <summary>
        /// Used only by copyPoseFromAnimation to sample a single pose without disturbing the other
        /// two players.
        /// </summary>
        AnimationPlayer copyPoseAnimationPlayer;

        // stores current animations by name
        // when first read, the name is asociated to a structure containing start and end positions
        Dictionary<string, Animation> animations;

        // blending time
        float blendTime;

        // how much was already blended
        float blendDone;

        // name of current animation
        private string currentAnimation;

        /// <summary>
        /// When true, draw uses alpha blending even when Transparency is 1.
        /// </summary>
        private bool enableTransparency;

        // animation structure used to associate names to animations
        // only start and end position are enought
        struct Animation
        {
            /// <summary>
            /// Keyframe indices returned by the player's search, not times.
            /// </summary>
            public int begin;
            public int end;
        }

        #endregion

        #endregion

        #endregion

        #region properties

        public bool EnableTransparency
        {
            get { return enableTransparency; }
            set { enableTransparency = value; }
        }

        /// <summary>
        /// Virtual so derived objects can react to moves. draw uses the property for viewport
        /// culling but reads the field for modelTransform.
        /// </summary>
        public virtual Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Puts the object back at the origin with an identity transform and full opacity; model
        /// and animation state are left as they are.
        /// </summary>
        public virtual void construct()
        {
            Position = Vector2.Zero;
            Transform = Matrix.Identity;

            transparency = 1f;
        }

        public float ZPosition
        {
            get { return zPosition; }
            set { zPosition = value; }
        }

        #endregion

        #region world

        // load content that is shared between instances
        public static void loadContent()
        {
            // Has to run before any setModel call, because setModel assigns mainEffect to parts.
            // The shared box is set up here too, which is why the effect is loaded first.
            mainEffect = TheGame.Get.Content.Load<Effect>("Effects/MainEffect");

            // The static box used by drawBox gets its model here, once for all instances.
            box.setModel(TheGame.Get.Content.Load<Model>("Misc/box"));
        }

        // funciton that finds material parameters from model and stores them 
        // for fast acess
        public virtual void setModel(Model model)
        {
            this.model = model;

            if (model == null)
            {
                System.Diagnostics.Trace.Fail("Model argument in setModel is null, probably loadContent() not called.");
            }

            // it's enemy so use special material
            if (this is Enemy)
            {
                // The first Enemy stores its first mesh's first effect. Every later Enemy has all
                // its parts set to that stored effect before the texture pass below.
                if (enemyEffect == null)
                {
                    // initialize first time const emissive material
                    enemyEffect = model.Meshes[0].Effects[0];
                }
                else
                {
                    // set saved const emissive effect
                    foreach (ModelMesh mesh in model.Meshes)
                    {
                        foreach (ModelMeshPart part in mesh.MeshParts)
                        {
                            part.Effect = enemyEffect;
                        }
                    }
                }
            }

            // create texture array
            textures = new Texture[model.Meshes.Count];

            // First pass: for parts still using BasicEffect, keep the texture per mesh, switch the
            // part to mainEffect and park the texture in the part's Tag.
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                ModelMesh mesh = model.Meshes[i];

                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // get model texture
                    if (part.Effect is BasicEffect)
                    {
                        BasicEffect currentEffect = part.Effect as BasicEffect;
                        // A part without a texture leaves the entry alone, so another textured
                        // part of the same mesh can still fill it.
                        if (currentEffect.Texture != null)
                        {
                            textures[i] = currentEffect.Texture;
                        }

                        // change the effect from the model to general model effect
                        part.Effect = mainEffect;
                        // The Tag keeps the texture after the BasicEffect is replaced, so a later
                        // setModel on this same model can still find it.
                        part.Tag = currentEffect.Texture;
                    }



                    // store paramaters for drawing
                    pTransparency = part.Effect.Parameters["Transparency"];
                    pTexture = part.Effect.Parameters["Texture"];
                    pDisableLightning = part.Effect.Parameters["DisableLightning"];
                    pBones = part.Effect.Parameters["Bones"];
                    pPointLightsPositions = part.Effect.Parameters["PointLightsPositions"];
                    pPointLightsColors = part.Effect.Parameters["PointLightsColors"];
                    pPointLightsRanges = part.Effect.Parameters["PointLightsRanges"];
                    pLight0Direction = part.Effect.Parameters["Light0Direction"];
                    pLight0Color = part.Effect.Parameters["Light0Color"];
                    pAmbientColor = part.Effect.Parameters["AmbientColor"];
                    pView = part.Effect.Parameters["View"];
                    pProjection = part.Effect.Parameters["Projection"];
                    pWorld = part.Effect.Parameters["World"];
                    pModelTransform = part.Effect.Parameters["ModelTransform"];
                    pLightView = part.Effect.Parameters["lightView"];
                    pLightProjection = part.Effect.Parameters["lightProjection"];
                    pxShadowMap = part.Effect.Parameters["xShadowMap"];
                }
            }

            // check meshes for tags
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                // Second pass: a part switched on an earlier call is no longer a BasicEffect, so
                // its texture is recovered from the Tag. When a mesh has several textured parts,
                // the last part wins.
                ModelMesh mesh = model.Meshes[i];

                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    if (part.Tag is Texture)
                    {
                        textures[i] = part.Tag as Texture;
                    }
                }
            }

            // Only Character and Obstacle get pose buffers. prepareBones, copyPoseFromAnimation
            // and copyFromRagdoll write into them, so those methods need an object of one of these
            // types.
            if (this is Character || this is Obstacle)
            {
                //buffer for animation transformations
                bonesAnimations = new Matrix[model.Bones.Count];
                bonesAnimationsCopy = new Matrix[model.Bones.Count];
            }

            // "no light" and bounding box meshes enabler
            meshesNoDraw = new bool[model.Bones.Count];
            meshesNoLight = new bool[model.Bones.Count];
            bool anyNoDraw = false;
            bool anyNoLight = false;
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                meshesNoDraw[i] = meshesNoLight[i] = false;
                ModelMesh mesh = model.Meshes[i];
                // A mesh whose parent bone name starts with COL, OUT or NAV is never drawn; for
                // example, a parent bone named COL_wall hides its mesh.
                if (mesh.ParentBone.Parent.Name.StartsWith("COL") || mesh.ParentBone.Parent.Name.StartsWith("OUT") || mesh.ParentBone.Parent.Name.StartsWith("NAV"))
                {
                    meshesNoDraw[i] = true;
                    anyNoDraw = true;
                }

                // NO_LIGHT anywhere in the parent bone's name or the mesh bone's name marks the
                // mesh as unlit, and draw then sends DisableLightning for it.
                if (mesh.ParentBone.Parent.Name.IndexOf("NO_LIGHT") != -1 || mesh.ParentBone.Name.IndexOf("NO_LIGHT") != -1)
                {
                    meshesNoLight[i] = true;
                    anyNoLight = true;
                }
            }

            // Dropping unused arrays lets draw test a null reference instead of checking each
            // entry.
            if (!anyNoDraw) meshesNoDraw = null;
            if (!anyNoLight) meshesNoLight = null;

            // Makes the next draw upload the light direction, light matrices and shadow map for
            // this model.
            isFirstDraw = true;
        }

        // draw the model
        public static void drawBox(DrawParameters drawParameters, Vector2 position2D, float zPosition, float scale)
        {
            // setup box'es position
            box.Position = position2D;

            // and scale to needed size
            box.Transform = Matrix.CreateScale(scale) * Matrix.CreateTranslation(0.0f, 0.0f, zPosition);

            // and display
            box.draw(drawParameters);
        }

        // create array of additional bone rotations (default rotation is aproperiate joint axis)
        // user could set them in derived class
        public void createAdditionalBonesTransforms()
        {
            // One extra rotation per bone, all identity at the start. draw picks the entry for
            // each mesh's parent bone and multiplies it in front of Transform. Until this runs,
            // bonesRotations stays null and draw uses identity.
            bonesRotations = new Matrix[model.Bones.Count];

            for (int i = 0; i < bonesRotations.Length; i++)
            {
                bonesRotations[i] = Matrix.Identity;
            }
        }
        // object wide transformation is in this matrix
        public Matrix Transform
        {
            get { return transform; }
            set { transform = value; }
        }

        #endregion

        #region Animations

        /// <summary>
        /// Advances animation only while no ragdoll is blended in; above 0, the players freeze and
        /// copyFromRagdoll drives the pose. The step is scaled: time 0.016 s with animationSpeed
        /// 1.5 gives 0.024 s, which is 240000 ticks.
        /// </summary>
        public virtual void update(float time)
        {
            if (IsAnimated && ragdollBlend == 0)
            {
                // blending
                if (doBlending)
                {
                    // Blend progress in seconds. Once it passes blendTime the players are swapped,
                    // so the blended-to clip continues on animationPlayer and the source clip
                    // stops being updated.
                    blendDone += time;

                    if (blendDone > blendTime)
                    {
                        blendDone = blendTime;
                        AnimationPlayer temp = animationPlayer;
                        animationPlayer = blendAnimationPlayer;
                        blendAnimationPlayer = temp;
                        blendDone = 0;
                        doBlending = false;
                    }
                }
                // update animation
                float animationTime = time * animationSpeed;
                // The step is kept in ticks, so no fraction of a millisecond is lost.
                animationPlayer.Update(TimeSpan.FromTicks((long)(animationTime * TimeSpan.TicksPerSecond)), true, Matrix.Identity);

                // While blending, both players advance by the same scaled step, so the source clip
                // keeps moving while it fades out.
                if (doBlending)
                {
                    blendAnimationPlayer.Update(TimeSpan.FromTicks((long)(animationTime * TimeSpan.TicksPerSecond)), true, Matrix.Identity);
                }

            }
        }

        // update animation bone matrices
        public void prepareBones()
        {
            // Returns without touching the pose when IsAnimated was never set, since only that
            // setter creates the player.
            if (animationPlayer != null)
            {

                Matrix[] transformMatrixes = animationPlayer.GetSkinTransforms();
                // The flags mark bones written since the last reset. Bones that were not written
                // keep their previous matrix in bonesAnimations.
                bool[] wasBoneTransformed = animationPlayer.WasBoneTransformed();

                // if not animated to 100% copy bone transforms from animation
                if (ragdollBlend < 1f)
                {
                    // blending
                    if (doBlending)
                    {
                        Matrix[] secondaryTrans = blendAnimationPlayer.GetSkinTransforms();
                        bool[] secondaryWasBone = blendAnimationPlayer.WasBoneTransformed();

                        // Fraction of the blend that is done. For example, blendDone 0.1 s of
                        // blendTime 0.4 s gives 0.25, a quarter of the way to the target clip.
                        float blendValue = blendDone / blendTime;

                        for (int i = 0; i < transformMatrixes.Length; i++)
                        {
                            if (wasBoneTransformed[i] || secondaryWasBone[i])
                            {
                                // A bone moved by only one player takes that player's matrix
                                // fully: 1 selects the target, 0 the source.
                                float boneBlendValue = blendValue;
                                if (!wasBoneTransformed[i]) boneBlendValue = 1f;
                                if (!secondaryWasBone[i]) boneBlendValue = 0f;
                                bonesAnimations[i] = Matrix.Lerp(transformMatrixes[i], secondaryTrans[i], boneBlendValue);
                            }
                        }
                        // Flags are cleared after reading, so the next frame reports only bones
                        // changed since then.
                        blendAnimationPlayer.resetWasBoneTransformed();
                    }
                    else
                    {
                        // copy wasBone animations transforms to this object array
                        for (int i = 0; i < transformMatrixes.Length; i++)
                        {
                            // Without blending, only bones the player moved are copied; the others
                            // keep last frame's matrix.
                            if (wasBoneTransformed[i])
                            {
                                bonesAnimations[i] = transformMatrixes[i];
                            }
                        }
                    }
                }
                animationPlayer.resetWasBoneTransformed();

                // ragdoll activation blending
                if (ragdollBlend != 0)
                {
                    // Any nonzero ragdollBlend hands the pose and modelTransform to
                    // copyFromRagdoll, which blends from the animated pose just built above.
                    copyFromRagdoll(ragdollBlend);
                }
                else
                {
                    // control stance position
                    modelTransform = Matrix.CreateTranslation(new Vector3(position.X, position.Y, 0f));
                }
            }
        }

        // draw object (animated or just triangle mesh)
        public virtual void draw(DrawParameters drawParameters)
        {
            // do nothing with transparent shadows
            if (drawParameters.isRenderingShadowMap && transparency != 1.0f)
            {
                return;
            }

            {
                // Skips objects whose projected origin lies more than 600 pixels outside the
                // viewport. An object whose Position is exactly zero is never skipped by this
                // test.
                Viewport viewport = TheGame.Get.GraphicsDevice.Viewport;

                Vector3 projectedPosition = viewport.Project(Position.toVector3(),
                    drawParameters.projectionMatrix, drawParameters.viewMatrix, Matrix.Identity);

                float offset = 600;
                if (projectedPosition.X < -offset || projectedPosition.X > viewport.Width + offset ||
                    projectedPosition.Y < -offset || projectedPosition.Y > viewport.Height + offset)
                {
                    if (Position != Vector2.Zero)
                    {
                        return;
                    }
                }

            }

            // Records this class as the last one to change device state.
            RenderTools.lastRenderStateSetter = RenderTools.RenderStateSetter.DrawableObject;
            // Each render-state group is skipped only for an Enemy whose group the static cache
            // already marks Enabled. Other objects always set the group and update the cache, so
            // enemies drawn in a row change state only once.
            RenderState renderState = TheGame.Get.GraphicsDevice.RenderState;

            // change render settings in case of transparent material
            if (drawParameters.transparencyMode == DrawParameters.TransparencyMode.Blend || EnableTransparency || transparency != 1f)
            {
                // enter transparency mode
                if (!(this is Enemy) || renderOptionState[0] != RenderOptionState.Enabled)
                {
                    // Standard alpha blend: result = source * sourceAlpha + destination * (1 -
                    // sourceAlpha).
                    renderState.AlphaBlendEnable = true;
                    renderState.AlphaBlendOperation = BlendFunction.Add;
                    renderState.SourceBlend = Blend.SourceAlpha;
                    renderState.DestinationBlend = Blend.InverseSourceAlpha;

                    // The alpha test with reference 0 discards fully transparent pixels.
                    renderState.AlphaTestEnable = true;
                    renderState.AlphaFunction = CompareFunction.Greater;
                    renderState.ReferenceAlpha = 0;

                    // Depth is tested but not written, so transparent surfaces do not hide what is
                    // drawn after them.
                    renderState.DepthBufferEnable = true;
                    renderState.DepthBufferWriteEnable = false;

                    renderOptionState[0] = RenderOptionState.Enabled;
                    renderOptionState[1] = RenderOptionState.Disabled;
                }
            }
            else
            {
                // enter solid mode
                if (!(this is Enemy) || renderOptionState[1] != RenderOptionState.Enabled)
                {
                    // Solid mode restores depth writes and turns blending and the alpha test off.
                    renderState.DepthBufferEnable = true;
                    renderState.DepthBufferWriteEnable = true;

                    renderState.AlphaBlendEnable = false;
                    renderState.AlphaTestEnable = false;

                    renderOptionState[1] = RenderOptionState.Enabled;
                    renderOptionState[0] = RenderOptionState.Disabled;
                }
            }

            if (!(this is Enemy) || renderOptionState[2] != RenderOptionState.Enabled)
            {
                // Depth function and cull mode come from drawParameters, so one pass can change
                // them for all objects.
                renderState.DepthBufferFunction = drawParameters.depthTestFunction;
                renderState.CullMode = drawParameters.cullMode;

                // Clamp addressing on samplers 0 and 1 stops texture coordinates at the edge from
                // wrapping around.
                TheGame.Get.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Clamp;
                TheGame.Get.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Clamp;
                TheGame.Get.GraphicsDevice.SamplerStates[1].AddressU = TextureAddressMode.Clamp;
                TheGame.Get.GraphicsDevice.SamplerStates[1].AddressV = TextureAddressMode.Clamp;
                renderOptionState[2] = RenderOptionState.Enabled;
            }

            // iterate though model attachments
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                // Meshes flagged COL, OUT or NAV in setModel are skipped here.
                if (meshesNoDraw != null && meshesNoDraw[i]) continue;

                Matrix boneTransform;

                ModelMesh mesh = model.Meshes[i];

                // boneTransform only carries a flag: identity means lit, and a zero matrix means
                // unlit or lighting off. It becomes DisableLightning below for non-skinned models.
                if (drawParameters.lightningEnabled && !(meshesNoLight != null && meshesNoLight[i] ))
                {
                    boneTransform = Matrix.Identity;
                }
                else
                {
                    boneTransform = new Matrix();
                }

                // set effect values
                foreach (Effect effect in mesh.Effects)
                {
                    // skinned model
                    if (animationPlayer != null)
                    {
                        // The Profiler calls time named sections for Enemy objects only.
                        if (this is Enemy) Profiler.start("Enemy.setEffects.Bones");
                        // The whole pose array built by prepareBones is uploaded for each effect.
                        pBones.SetValue(bonesAnimations);
                        if (this is Enemy) Profiler.end("Enemy.setEffects.Bones");

                        // Light matrices are sent only on the first draw after setModel or when
                        // displayChanged is set; otherwise the values already in the shared effect
                        // are kept.
                        if (isFirstDraw || displayChanged)
                        {
                            pLightView.SetValue(drawParameters.lightViewMatrix);
                            pLightProjection.SetValue(drawParameters.lightProjectionMatrix);
                        }
                        // draw actual texture only if not shadow mapping
                        if (!drawParameters.isRenderingShadowMap)
                        {
                            // Transparency is not set during the shadow pass, since transparent
                            // objects already returned at the top.
                            pTransparency.SetValue(transparency);
                        }
                    }
                    else
                    {
                        // non-skinned model
                        modelTransform = Matrix.CreateTranslation(new Vector3(position.X, position.Y, 0f));
                        if (!drawParameters.isRenderingShadowMap)
                        {
                            pTransparency.SetValue(transparency);
                        }
                    }

                    // set current tehcnique
                    if (drawParameters.isRenderingShadowMap)
                    {
                        // The shadow pass also uploads the light matrices, because isFirstDraw is
                        // cleared only after a colour pass.
                        if (isFirstDraw || displayChanged)
                        {
                            pLightView.SetValue(drawParameters.lightViewMatrix);
                            pLightProjection.SetValue(drawParameters.lightProjectionMatrix);
                        }
                        effect.CurrentTechnique = effect.Techniques["ShadowMap"];
                    }
                    else
                    {
                        // Colour pass. The shadow map is bound only on the first draw or when
                        // displayChanged is set.
                        effect.CurrentTechnique = effect.Techniques["SkinnedModelTechnique"];

                        if (isFirstDraw || displayChanged)
                        {
                            pxShadowMap.SetValue(drawParameters.shadowMap);
                        }

                    }

                    // Non-skinned models set the texture and the lighting flag per mesh. Skinned
                    // ones set textures[i] only if mesh 0 has a texture.
                    if (animationPlayer == null)
                    {
                        pTexture.SetValue(textures[i]);
                        // True when the mesh is unlit or when lighting is off for this pass.
                        pDisableLightning.SetValue(boneTransform != Matrix.Identity);
                    }
                    else
                        if (textures[0] != null)
                        {
                            pTexture.SetValue(textures[i]);
                        }
                    // The enemy effect is shared, so only the first Enemy drawn in a frame sets
                    // lights, view and projection; later enemies find enemyEffectSetInFrame equal
                    // to FrameCounter and skip. Other objects set these values for every effect.
                    if (this is Enemy) Profiler.start("Enemy.setEffects.common");
                    // common parametrs
                    if ((!(this is Enemy)) || (enemyEffectSetInFrame < TheGame.FrameCounter))
                    {
                        pPointLightsPositions.SetValue(PointLightsPositions);
                        pPointLightsColors.SetValue(PointLightsColors);
                        pPointLightsRanges.SetValue(PointLightsRanges);
                        pLight0Color.SetValue(drawParameters.diffuseColor);
                        pAmbientColor.SetValue(drawParameters.ambientColor);
                        pView.SetValue(drawParameters.viewMatrix);
                        pProjection.SetValue(drawParameters.projectionMatrix);
                        if (this is Enemy) enemyEffectSetInFrame = TheGame.FrameCounter;
                    }

                    if (this is Enemy) Profiler.end("Enemy.setEffects.common");

                    // optimalization in order
                    if (isFirstDraw || displayChanged)
                    {
                        // The light direction is uploaded only on the first draw or when
                        // displayChanged is set.
                        pLight0Direction.SetValue(drawParameters.lightDirection);
                    }

                    // Per-mesh rotation taken from bonesRotations by parent bone index. It stays
                    // identity until createAdditionalBonesTransforms runs.
                    Matrix bonesRot = Matrix.Identity;
                    if (bonesRotations != null) bonesRot = bonesRotations[mesh.ParentBone.Parent.Index];

                    // In XNA row-vector order the mesh rotation is applied first, then the object
                    // Transform, then the translation to the object's position.
                    pModelTransform.SetValue(bonesRot * transform * modelTransform);

                    // World is the absolute bone transform of the mesh's parent bone, recomputed
                    // from the model for each effect.
                    model.CopyAbsoluteBoneTransformsTo(absoluteBoneTransforms);

                    pWorld.SetValue(absoluteBoneTransforms[mesh.ParentBone.Parent.Index]);
                }
                // rendering of objects can be managed by meshes in the object as well
                mesh.Draw();
            }
            // no longer first drawing of this object in this frame
            if (!drawParameters.isRenderingShadowMap)
            {
                // Only a colour pass ends the first draw, so a shadow pass before it still sends
                // the once-only values.
                isFirstDraw = false;
            }
        }

        #endregion

        #region animation properties

        // is animation finished?
        public bool IsAnimationFinished
        {
            get
            {
                // While blending, both the source clip and the target clip must have finished.
                return animationPlayer.IsFinished && (!doBlending || blendAnimationPlayer.IsFinished);
            }
        }

        // is this object animated?
        public bool IsAnimated
        {
            get { return isAnimated; }
            // Any assignment, true or false, rebuilds the animation state and discards registered
            // animations. It needs a model already set by setModel with a SkinningData tag, and
            // throws otherwise.
            set
            {
                isAnimated = value;
                animations = new Dictionary<string, Animation>();
                skinningData = model.Tag as SkinningData;

                if (skinningData == null)
                {
                    throw new InvalidOperationException("This model does not contain a SkinningData tag.");
                }

                // create players
                animationPlayer = new AnimationPlayer(skinningData);
                blendAnimationPlayer = new AnimationPlayer(skinningData);
                copyPoseAnimationPlayer = new AnimationPlayer(skinningData);

                // create animation
                AnimationClip clip = skinningData.AnimationClips["AnimationSet0"];

                // make keyframe times non-decreasing
                clip.moveToStructs();
                // A keyframe earlier than the one before it is moved to that earlier keyframe's
                // time; for example, times 0, 40, 30, 80 ms become 0, 40, 40, 80 ms, so the list
                // never goes backwards.
                TimeSpan lastTime = new TimeSpan();
                for (int i = 0; i < clip.KeyframesStructs.Count; i++)
                {
                    if (clip.KeyframesStructs[i].Time < lastTime)
                    {
                        KeyframeStruct k = clip.KeyframesStructs[i];
                        clip.KeyframesStructs[i] = new KeyframeStruct(new Keyframe(k.Bone, lastTime, k.Transform));
                    }
                    lastTime = clip.KeyframesStructs[i].Time;
                }
                // All three players start, not looped, on the keyframes of the clip's first 40 ms,
                // so they hold a valid pose before any named animation is chosen.
                animationPlayer.StartClip(clip, animationPlayer.findStartKeyframe(clip, new TimeSpan(0, 0, 0, 0, 0)), animationPlayer.findEndKeyframe(clip, new TimeSpan(0, 0, 0, 0, 40)), false);
                blendAnimationPlayer.StartClip(clip, animationPlayer.findStartKeyframe(clip, new TimeSpan(0, 0, 0, 0, 0)), animationPlayer.findEndKeyframe(clip, new TimeSpan(0, 0, 0, 0, 40)), false);
                copyPoseAnimationPlayer.StartClip(clip, animationPlayer.findStartKeyframe(clip, new TimeSpan(0, 0, 0, 0, 0)), animationPlayer.findEndKeyframe(clip, new TimeSpan(0, 0, 0, 0, 40)), false);
            }
        }

        // transform time from 1/25 seconds format to milliseconds format
        public TimeSpan frameToTimeSpan(int frame)
        {
            // Frames run at 25 per second, 40 ms each. For example, frame 37 gives 1 s plus 12 *
            // 40 ms, which is 1.48 s.
            return new TimeSpan(0, 0, 0, frame / 25, (frame % 25) * 40);
        }

        // save animation position in the skeleton
        public void addAnimation(string name, int startFrame, int endFrame)
        {
            // The range is widened by 1 ms on each side before the keyframe search; for example,
            // frames 25 to 50 search from 999 ms to 2001 ms.
            addAnimation(name, frameToTimeSpan(startFrame) - new TimeSpan(0, 0, 0, 0, 1), frameToTimeSpan(endFrame) + new TimeSpan(0, 0, 0, 0, 1));
        }

        // save animation path in the skeleton
        public void addAnimation(string name, TimeSpan begin, TimeSpan end)
        {
            Animation animation = new Animation();

            // Needs IsAnimated to have been set, because that creates the dictionary and the
            // players. Dictionary.Add throws on a name that is already used.
            animation.begin = animationPlayer.findStartKeyframe(skinningData.AnimationClips["AnimationSet0"], begin);
            animation.end = animationPlayer.findEndKeyframe(skinningData.AnimationClips["AnimationSet0"], end);

            animations.Add(name, animation);
        }

        // what is currently played
        public string CurrentAnimation
        {
            get { return currentAnimation; }
            set { currentAnimation = value; }
        }

        // copy pose from current animation and put it to animationPlayer
        public void copyPoseFromAnimation(string name)
        {
            // The copy player starts looped on the named range and advances 1 ms to evaluate its
            // first pose. Only bones it moved overwrite bonesAnimations, and a name that was never
            // added makes the lookup throw.
            copyPoseAnimationPlayer.StartClip(skinningData.AnimationClips["AnimationSet0"],
                animations[name].begin, animations[name].end, true);

            copyPoseAnimationPlayer.Update(new TimeSpan(0, 0, 0, 0, 1), true, Matrix.Identity);

            Matrix[] transformMatrixes = copyPoseAnimationPlayer.GetSkinTransforms();
            bool[] wasBoneTransformed = copyPoseAnimationPlayer.WasBoneTransformed();

            for (int i = 0; i < transformMatrixes.Length; i++)
            {
                if (wasBoneTransformed[i])
                {
                    bonesAnimations[i] = transformMatrixes[i];
                }
            }
        }

        // play or configure blending
        public void blendToAnimation(string name, float time, bool looped)
        {
            // A looped request for the clip already playing, or null for both names, returns at
            // once so the loop is not restarted.
            if (looped)
            {
                // loop forever, so don't blend
                if (currentAnimation != null && name != null && currentAnimation.Equals(name)) return;
                if (currentAnimation == null && name == null) return;
            }

            AnimationClip clip = skinningData.AnimationClips["AnimationSet0"];

            // With no current animation, the clip starts directly on the primary player and
            // nothing is blended.
            if (currentAnimation == null)
            {
                // no blending if not started animation yet
                animationPlayer.StartClip(clip, animations[name].begin, animations[name].end, looped);
            }
            else
            {
                // start blending
                blendAnimationPlayer.StartClip(clip, animations[name].begin, animations[name].end, looped);
                // A zero step makes the target player compute its first pose, so prepareBones has
                // matrices to blend toward on the next frame.
                blendAnimationPlayer.Update(new TimeSpan(), true, Matrix.Identity);
                doBlending = true;
            }
            // Blend progress restarts; update and prepareBones read blendDone and blendTime from
            // here on.
            currentAnimation = name;
            blendDone = 0;
            blendTime = time;
        }

        #endregion

        #region Misc

        // get the position of bone in the skeleton
        // usefull for attaching flying swords, weapons etc..
        public Vector3 getBonePosition(string boneName)
        {
            // Uses the model's bone transforms, not the animated pose. It returns Vector3.Zero for
            // an unknown name, which cannot be told apart from a bone at the origin.
            ModelBone bone = null;
            
            // recalculate bone positions
            if (model.Bones.TryGetValue(boneName, out bone))
            {
                model.CopyAbsoluteBoneTransformsTo(absoluteBoneTransforms);

                return Vector3.Transform(Vector3.Zero, absoluteBoneTransforms[bone.Index]);
            }
            return Vector3.Zero;
        }

        /// <summary>
        /// Builds a ragdoll pose on top of the t-pose and blends it with the current animated pose
        /// by blend, from 0 to 1. It needs an animation named tpose and the pose buffers created in
        /// setModel.
        /// </summary>
        public void copyFromRagdoll(float blend)
        {
            if (blend == 0) return;
            if (Ragdoll == null) return;

            // get model position
            modelTransform = Matrix.CreateTranslation(new Vector3(position.X, position.Y, 0f));
            // Kept so the final model transform can blend from the plain position toward the
            // ragdoll root.
            Matrix modelTransformOriginal = modelTransform;

            // make copy
            bonesAnimations.CopyTo(bonesAnimationsCopy, 0);

            // get the t-pose
            copyPoseFromAnimation("tpose");
            // bonesAnimations now holds the t-pose, while the animated pose waits in
            // bonesAnimationsCopy until the final lerp.
            Matrix originalRootMatrix = bonesAnimations[0];

            // for every limb
            Matrix[] limbMatrix = new Matrix[bonesAnimations.Length];
            // World-space limb transforms for mapped bones; entries for unmapped bones stay
            // identity.
            for (int i = 0; i < limbMatrix.Length; i++)
            {
                limbMatrix[i] = Matrix.Identity;
            }

            // for every bone
            for (int i = 0; i < bonesAnimations.Length; i++)
            {
                Vector3 pivot = Vector3.Zero;
                int boneIndex = 0;
                int parentIndex = -1;

                // select a bone to copy
                switch (i)
                {
                    // Each mapped skin bone gets a fixed pivot, the ragdoll limb index it follows,
                    // and the bone whose limb matrix carries it. Other bones skip and keep the
                    // t-pose. Parents always have lower indices than their children, so their
                    // limbMatrix is ready first.
                    case 0: pivot = new Vector3(0f, 0f, 0.67f); boneIndex = 0; parentIndex = -1; break; // c_pelvis_c_0
                    case 1: pivot = new Vector3(0f, 0f, 0.67f); boneIndex = 0; parentIndex = -1; break; // c_torso_c_0
                    case 3: pivot = new Vector3(0f, 0.11f, 0.95f); boneIndex = 6; parentIndex = 0; break; // l_arm_c_0
                    case 4: pivot = new Vector3(0f, 0.30f, 0.95f); boneIndex = 8; parentIndex = 3; break; // l_forearm_c_0
                    case 6: pivot = new Vector3(0f, -0.11f, 0.94f); boneIndex = 7; parentIndex = 0; break; // r_arm_c_0
                    case 7: pivot = new Vector3(0f, -0.30f, 0.95f); boneIndex = 9; parentIndex = 6; break; // r_forearm_c_0
                    case 9: pivot = new Vector3(0f, 0f, 1f); boneIndex = 1; parentIndex = 0; break; // head_c_0
                    case 11: pivot = new Vector3(0f, 0.05f, 0.59f); boneIndex = 2; parentIndex = 0; break; // l_upper_leg_c_0
                    case 12: pivot = new Vector3(0f, 0.08f, 0.34f); boneIndex = 4; parentIndex = 11; break; // l_upper_leg_c_end_0
                    case 14: pivot = new Vector3(0f, -0.05f, 0.59f); boneIndex = 3; parentIndex = 0; break; // r_upper_leg_c_0
                    case 15: pivot = new Vector3(0.06f, -0.08f, 0.34f); boneIndex = 5; parentIndex = 14; break; // r_upper_leg_c_end_0
                    default:
                        {
                            continue;
                        }
                }

                // what is the host bone of current bone?
                // parent limb matrix with inverse parent animation transform
                Matrix parentAninmationTransform = Matrix.Identity;
                // The child follows its parent by the offset that the parent's limb matrix gives
                // its pivot: translation = parentLimb(pivot) - pivot.
                if (parentIndex != -1)
                {
                    parentAninmationTransform = Matrix.CreateTranslation(Vector3.Transform(pivot, limbMatrix[parentIndex]) -
                        ( pivot ) );
                }
                // create inverted
                Matrix root = Matrix.CreateTranslation(-pivot);
                // Translate to the pivot, apply the limb's physics orientation, then translate
                // back: a rotation about the pivot.
                Matrix rootInverse = Matrix.CreateTranslation(pivot);

                Matrix ragdollTransform = root * ragdoll.limbs[boneIndex].PhysicsBody.Transform.Orientation * rootInverse * parentAninmationTransform;

                // what the limb transform should be after the ragdoll bone
                limbMatrix[i] = ragdollTransform;

                // The ragdoll transform is applied after the t-pose bone matrix.
                bonesAnimations[i] = bonesAnimations[i] * ragdollTransform;
            }

            // blend the ragdoll pose with the saved animated pose
            for (int i = 0; i < bonesAnimations.Length; i++)
                bonesAnimations[i] = Matrix.Lerp(bonesAnimationsCopy[i], bonesAnimations[i], blend);

            // After the pose lerp above (where blend 0.25 keeps three quarters of the animated
            // pose), the model root follows ragdoll limb 0, lowered by 0.7 and shifted from the
            // ragdoll's BasePosition to the object's position.
            Vector3 ragdollPosition = Ragdoll.limbs[0].PhysicsBody.Transform.Position;

            // control stance position
            modelTransform = Matrix.CreateTranslation(ragdollPosition - new Vector3(0, 0, 0.7f) - Ragdoll.BasePosition.toVector3() + Position.toVector3());

            // interpolate and set transform
            modelTransform = Matrix.Lerp(modelTransformOriginal, modelTransform, blend);
            // The transform field itself is overwritten, so repeated calls keep pulling it toward
            // identity; at blend 1 it becomes identity.
            transform = Matrix.Lerp(transform, Matrix.Identity, blend);
        }
        #endregion

    }
}
