// Stand-in for XNA Framework 3.1's VertexElement, VertexDeclaration, VertexPositionColor and
// VertexPositionColorTexture, not the originals.
namespace Microsoft.Xna.Framework.Graphics
{
    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod,
            VertexElementUsage elementUsage, byte usageIndex) : this()
        {
            Stream = stream;
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementMethod = elementMethod;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }

        public short Stream { get; private set; }
        public short Offset { get; private set; }
        public VertexElementFormat VertexElementFormat { get; private set; }
        public VertexElementMethod VertexElementMethod { get; private set; }
        public VertexElementUsage VertexElementUsage { get; private set; }
        public byte UsageIndex { get; private set; }
    }

    public class VertexDeclaration : GraphicsResource
    {
        /// <summary>
        /// The elements are dropped, unlike XNA, whose declaration keeps them for
        /// GetVertexElements.
        /// </summary>
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
            GraphicsDevice = graphicsDevice;
        }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0)
        };

        public VertexPositionColor(Vector3 position, Color color)
        {
            Position = position;
            Color = color;
        }
    }

    /// <summary>
    /// Unlike XNA's, this struct has no constructor taking position, colour and texture coordinate,
    /// nor a SizeInBytes constant (24 there).
    /// </summary>
    public struct VertexPositionColorTexture
    {
        public Vector3 Position;
        public Color Color;
        public Vector2 TextureCoordinate;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
            new VertexElement(0, 16, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };
    }
}
