// Stand-in for XNA Framework 3.1's ContentManager, not the original: it loads the game's placeholder content.
//
// Load<T>(name) reads ROOT/NAME.EXT, ROOT being RootDirectory under the exe's folder and NAME matched without
// regard to case, with '/' or '\' between folders. Each name is read once; later loads hand out the same object.
//   Texture2D    NAME.png         any image System.Drawing reads.
//   SpriteFont   NAME.spritefont  XNA's font description XML: FontName, Size, Spacing, Style (Regular, Bold,
//                                 Italic, "Bold, Italic"), CharacterRegions/CharacterRegion with one Start and
//                                 one End character each (e.g. &#32; and &#126;), DefaultCharacter if any.
//   SoundEffect  NAME.wav         a PCM WAV, silent; nothing is read from it.
//   Song         NAME.wav         as above.
//   Effect       NAME.fx          empty; the effect hands out whatever parameter or technique is asked of it.
//   Model        NAME.xml         <Model> holding, bones parents first:
//     <Bone Name="n" Parent="i" Translation="x y z" Rotation="x y z" />
//         the transform relative to bone i (Rotation in degrees about X, then Y, then Z, then the
//         Translation); no Parent = no parent (the root is bone 0; a skinned model has no other).
//     <Mesh Bone="i" Vertices="x y z nx ny nz ..." Indices="0 1 2 ..." />
//         a mesh whose ParentBone is bone i, with one part whose effect is a BasicEffect with no texture;
//         vertex buffer of position and normal (24 bytes a vertex), 16-bit index buffer. Other attributes
//         (Name, Radius) are not read.
//     <Skinning Frames="N" />
//         Tag = SkinningData: the bind pose is the bones' transforms, the inverse bind pose the inverses of
//         their absolute transforms, the hierarchy their parents; one clip "AnimationSet0" keys every bone
//         with its bind pose at every 1/25 s frame from 0 to N, sorted by time (a skeleton standing still).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using SkinnedModel;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        readonly Game game;
        /// <summary>Loaded assets by name ('/' between folders); also the lock for loading.</summary>
        readonly Dictionary<string, object> assets = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Files under the root by relative path ('/' between folders), made on first need.</summary>
        Dictionary<string, string> files;
        string rootDirectory = "";

        internal ContentManager(Game game)
        {
            this.game = game;
        }

        public string RootDirectory
        {
            get { return rootDirectory; }
            set { lock (assets) { rootDirectory = value; files = null; } }
        }

        public virtual T Load<T>(string assetName)
        {
            string name = assetName.Replace('\\', '/');
            lock (assets)
            {
                object asset;
                if (!assets.TryGetValue(name, out asset))
                {
                    asset = read(typeof(T), name);
                    assets.Add(name, asset);
                }
                return (T)asset;
            }
        }

        object read(Type type, string name)
        {
            GraphicsDevice device = game.GraphicsDevice;
            if (type == typeof(Texture2D))
            {
                // A copy, so that the file is not held open.
                using (Bitmap bitmap = new Bitmap(find(name, ".png")))
                    return new Texture2D(device, new Bitmap(bitmap));
            }
            if (type == typeof(SpriteFont)) return readFont(find(name, ".spritefont"));
            if (type == typeof(SoundEffect))
            {
                find(name, ".wav");
                return new SoundEffect();
            }
            if (type == typeof(Song))
            {
                find(name, ".wav");
                return new Song();
            }
            if (type == typeof(Effect))
            {
                find(name, ".fx");
                return new Effect(device);
            }
            if (type == typeof(Model)) return readModel(device, find(name, ".xml"));
            throw new ContentLoadException("Cannot load " + name + " as " + type.Name + ".");
        }

        string find(string name, string extension)
        {
            if (files == null)
            {
                string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, rootDirectory));
                root = root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (Directory.Exists(root))
                    foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                        files[file.Substring(root.Length).Replace('\\', '/')] = file;
            }
            string path;
            if (!files.TryGetValue(name + extension, out path))
                throw new ContentLoadException("File not found: " + Path.Combine(rootDirectory, name + extension) + ".");
            return path;
        }

        static SpriteFont readFont(string path)
        {
            // Whitespace kept, so that <Start>&#32;</Start> stays a space.
            XmlDocument xml = new XmlDocument { PreserveWhitespace = true };
            xml.Load(path);
            List<char> characters = new List<char>();
            foreach (XmlElement region in xml.GetElementsByTagName("CharacterRegion"))
                for (int c = fontChar(region["Start"].InnerText); c <= fontChar(region["End"].InnerText); c++)
                    characters.Add((char)c);
            string style = text(xml, "Style") ?? "";
            string defaultCharacter = text(xml, "DefaultCharacter");
            return new SpriteFont(text(xml, "FontName").Trim(), float.Parse(text(xml, "Size"), CultureInfo.InvariantCulture),
                float.Parse(text(xml, "Spacing"), CultureInfo.InvariantCulture), style.Contains("Bold"), style.Contains("Italic"),
                characters, defaultCharacter == null ? (char?)null : fontChar(defaultCharacter));
        }

        static string text(XmlDocument xml, string tag)
        {
            XmlNodeList nodes = xml.GetElementsByTagName(tag);
            return nodes.Count == 0 ? null : nodes[0].InnerText;
        }

        /// <summary>The one character of an element, which may sit between line breaks and indents.</summary>
        static char fontChar(string text)
        {
            return text.Length == 1 ? text[0] : text.Trim()[0];
        }

        static Model readModel(GraphicsDevice device, string path)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(path);
            List<ModelBone> bones = new List<ModelBone>();
            List<ModelMesh> meshes = new List<ModelMesh>();
            int frames = -1;
            foreach (XmlElement e in xml.DocumentElement.SelectNodes("*"))
            {
                if (e.Name == "Bone")
                {
                    Vector3 rotation = vector(e.GetAttribute("Rotation"));
                    Matrix transform = Matrix.CreateRotationX(MathHelper.ToRadians(rotation.X)) *
                        Matrix.CreateRotationY(MathHelper.ToRadians(rotation.Y)) *
                        Matrix.CreateRotationZ(MathHelper.ToRadians(rotation.Z)) *
                        Matrix.CreateTranslation(vector(e.GetAttribute("Translation")));
                    ModelBone parent = e.HasAttribute("Parent") ? bones[int.Parse(e.GetAttribute("Parent"))] : null;
                    bones.Add(new ModelBone(e.HasAttribute("Name") ? e.GetAttribute("Name") : null, bones.Count, parent, transform));
                }
                else if (e.Name == "Mesh")
                {
                    float[] vertices = Array.ConvertAll(words(e.GetAttribute("Vertices")), w => float.Parse(w, CultureInfo.InvariantCulture));
                    ushort[] indices = Array.ConvertAll(words(e.GetAttribute("Indices")), w => ushort.Parse(w));
                    byte[] vertexData = new byte[vertices.Length * 4], indexData = new byte[indices.Length * 2];
                    Buffer.BlockCopy(vertices, 0, vertexData, 0, vertexData.Length);
                    Buffer.BlockCopy(indices, 0, indexData, 0, indexData.Length);
                    List<ModelMeshPart> parts = new List<ModelMeshPart> { new ModelMeshPart(new BasicEffect(device, null)) };
                    meshes.Add(new ModelMesh(bones[int.Parse(e.GetAttribute("Bone"))],
                        new VertexBuffer(device, vertexData), new IndexBuffer(device, indexData), parts));
                }
                else if (e.Name == "Skinning")
                    frames = int.Parse(e.GetAttribute("Frames"));
            }
            Model model = new Model(bones, meshes);
            if (frames >= 0) model.Tag = skinningData(model, frames);
            return model;
        }

        static SkinningData skinningData(Model model, int frames)
        {
            Matrix[] absolute = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(absolute);
            List<Matrix> bindPose = new List<Matrix>(), inverseBindPose = new List<Matrix>();
            List<int> hierarchy = new List<int>();
            foreach (ModelBone bone in model.Bones)
            {
                bindPose.Add(bone.transform);
                inverseBindPose.Add(Matrix.Invert(absolute[bone.Index]));
                hierarchy.Add(bone.Parent == null ? -1 : bone.Parent.Index);
            }
            // Frame f at f * 40 ms, as DrawableObject.frameToTimeSpan counts them.
            List<Keyframe> keyframes = new List<Keyframe>();
            for (int frame = 0; frame <= frames; frame++)
                foreach (ModelBone bone in model.Bones)
                    keyframes.Add(new Keyframe(bone.Index, TimeSpan.FromTicks(frame * TimeSpan.TicksPerSecond / 25), bone.transform));
            Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
            clips.Add("AnimationSet0", new AnimationClip(TimeSpan.FromTicks(frames * TimeSpan.TicksPerSecond / 25), keyframes));
            return new SkinningData(clips, bindPose, inverseBindPose, hierarchy);
        }

        static string[] words(string text)
        {
            return text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>"x y z", or zero when the attribute is absent.</summary>
        static Vector3 vector(string text)
        {
            string[] w = words(text);
            if (w.Length == 0) return Vector3.Zero;
            return new Vector3(float.Parse(w[0], CultureInfo.InvariantCulture), float.Parse(w[1], CultureInfo.InvariantCulture),
                float.Parse(w[2], CultureInfo.InvariantCulture));
        }
    }
}
