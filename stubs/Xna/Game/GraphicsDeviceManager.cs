// Stand-in for XNA Framework 3.1's GraphicsDeviceManager, not the original.
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceManager
    {
        readonly Game game;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game;
            game.graphicsDeviceManager = this;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            SynchronizeWithVerticalRetrace = true;
        }

        /// <summary>Null until the first ApplyChanges (Game.Run makes one if the game has not).</summary>
        public GraphicsDevice GraphicsDevice { get; private set; }
        public bool IsFullScreen { get; set; }
        public bool PreferMultiSampling { get; set; }
        public bool SynchronizeWithVerticalRetrace { get; set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }

        /// <summary>
        /// Sizes the window (full screen: the whole screen) and its back buffer, making both on the first
        /// call, and resets the viewport to the whole back buffer.
        /// </summary>
        public void ApplyChanges()
        {
            Size size = IsFullScreen ? Screen.PrimaryScreen.Bounds.Size : new Size(PreferredBackBufferWidth, PreferredBackBufferHeight);
            game.Window.SetSize(size, IsFullScreen);
            if (GraphicsDevice == null)
                GraphicsDevice = new GraphicsDevice(game.Window);
            GraphicsDevice.Reset(size.Width, size.Height, SynchronizeWithVerticalRetrace);
        }
    }
}
