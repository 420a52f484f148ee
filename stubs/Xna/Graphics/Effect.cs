// Stand-in for XNA Framework 3.1's Effect and its parameters, techniques and passes, not the originals:
// an effect hands out any parameter or technique asked for by name; it draws nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : GraphicsResource
    {
        internal Effect(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection();
            // The technique is named after the effect's type, whereas XNA takes the first
            // technique compiled into the effect.
            CurrentTechnique = Techniques[GetType().Name];
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        public void Begin() { }
        public void End() { }
        public void CommitChanges() { }
    }

    public sealed class EffectParameterCollection
    {
        readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection() { }

        /// <summary>The parameter of that name, made when first asked for.</summary>
        public EffectParameter this[string name]
        {
            get
            {
                lock (parameters)
                {
                    EffectParameter parameter;
                    // An unknown name makes a new parameter here; XNA gives null.
                    if (!parameters.TryGetValue(name, out parameter))
                        parameters.Add(name, parameter = new EffectParameter(name));
                    return parameter;
                }
            }
        }
    }

    /// <summary>Takes the values set on it; nothing draws with them.</summary>
    public sealed class EffectParameter
    {
        internal EffectParameter(string name) { Name = name; }

        public string Name { get; private set; }

        public void SetValue(bool value) { }
        public void SetValue(float value) { }
        public void SetValue(float[] value) { }
        public void SetValue(Matrix value) { }
        public void SetValue(Matrix[] value) { }
        public void SetValue(Texture value) { }
        public void SetValue(Vector2[] value) { }
        public void SetValue(Vector3 value) { }
        public void SetValue(Vector4[] value) { }
    }

    public sealed class EffectTechniqueCollection
    {
        readonly Dictionary<string, EffectTechnique> techniques = new Dictionary<string, EffectTechnique>();

        internal EffectTechniqueCollection() { }

        /// <summary>The technique of that name, made when first asked for.</summary>
        public EffectTechnique this[string name]
        {
            get
            {
                lock (techniques)
                {
                    EffectTechnique technique;
                    // Unknown names likewise make a technique; XNA gives null.
                    if (!techniques.TryGetValue(name, out technique))
                        techniques.Add(name, technique = new EffectTechnique(name));
                    return technique;
                }
            }
        }
    }

    /// <summary>One pass, which draws nothing.</summary>
    public sealed class EffectTechnique
    {
        internal EffectTechnique(string name)
        {
            Name = name;
            Passes = new EffectPassCollection(new List<EffectPass> { new EffectPass("P0") });
        }

        public string Name { get; private set; }
        public EffectPassCollection Passes { get; private set; }
    }

    public sealed class EffectPassCollection : ReadOnlyCollection<EffectPass>
    {
        internal EffectPassCollection(IList<EffectPass> passes) : base(passes) { }
    }

    public sealed class EffectPass
    {
        internal EffectPass(string name) { Name = name; }

        public string Name { get; private set; }

        public void Begin() { }
        public void End() { }
    }

    public class EffectPool { }

    /// <summary>Keeps its properties; draws nothing.</summary>
    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device, EffectPool effectPool) : base(device)
        {
            World = View = Projection = Matrix.Identity;
            DiffuseColor = Vector3.One;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public bool PreferPerPixelLighting { get; set; }
        public bool VertexColorEnabled { get; set; }
        public bool LightingEnabled { get; set; }
        public Texture2D Texture { get; set; }

        /// <summary>
        /// Only turns lighting on; XNA's version also sets the ambient colour and three directional
        /// lights.
        /// </summary>
        public void EnableDefaultLighting()
        {
            LightingEnabled = true;
        }
    }
}
