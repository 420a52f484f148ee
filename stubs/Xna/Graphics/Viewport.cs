// Stand-in for XNA Framework 3.1's Viewport, not the original.
namespace Microsoft.Xna.Framework.Graphics
{
    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }

        /// <summary>On Windows the whole viewport is safe.</summary>
        public Rectangle TitleSafeArea { get { return new Rectangle(X, Y, Width, Height); } }

        /// <summary>World to screen: x, y in pixels (y down) within the viewport, z in MinDepth..MaxDepth.</summary>
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Vector3 v = transform(source, world * view * projection);
            return new Vector3((v.X + 1f) * 0.5f * Width + X, (1f - v.Y) * 0.5f * Height + Y, v.Z * (MaxDepth - MinDepth) + MinDepth);
        }

        /// <summary>Screen to world, the inverse of Project.</summary>
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Vector3 device = new Vector3((source.X - X) / Width * 2f - 1f, 1f - (source.Y - Y) / Height * 2f,
                (source.Z - MinDepth) / (MaxDepth - MinDepth));
            return transform(device, Matrix.Invert(world * view * projection));
        }

        /// <summary>Transforms as a point with w = 1 and divides by the resulting w.</summary>
        static Vector3 transform(Vector3 position, Matrix m)
        {
            Vector3 v = Vector3.Transform(position, m);
            float w = position.X * m.M14 + position.Y * m.M24 + position.Z * m.M34 + m.M44;
            return w == 1f ? v : v / w;
        }
    }
}
