// Stand-in for XNA Framework 3.1's PresentationParameters, not the original: the back buffer's description.
namespace Microsoft.Xna.Framework.Graphics
{
    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
    }
}
