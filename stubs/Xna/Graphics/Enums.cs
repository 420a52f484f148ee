// Stand-in for XNA Framework 3.1's graphics enums, not the originals.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum Blend { Zero, One, SourceAlpha, InverseSourceAlpha }
    public enum BlendFunction { Add }
    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }
    public enum CompareFunction { Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }
    public enum DepthFormat { Depth24Stencil8 }
    public enum MultiSampleType { None }
    public enum PrimitiveType { PointList, LineList, LineStrip, TriangleList }
    public enum SaveStateMode { None, SaveState }
    /// <summary>Additive draws as AlphaBlend (System.Drawing has no additive blending).</summary>
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    [Flags]
    public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 256 }
    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }
    public enum SurfaceFormat { Color, Bgr32, Single }
    public enum TextureAddressMode { Wrap, Clamp }
    public enum TextureFilter { Point, Linear, Anisotropic }
    public enum VertexElementFormat { Single, Vector2, Vector3, Color }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, Color, TextureCoordinate, PointSize }
}
