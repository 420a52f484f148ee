// Stand-in for XNA Framework 3.1's DrawableGameComponent, not the original.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game)
        {
            Visible = true;
        }

        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }
        /// <summary>Game.Draw draws the component only while this is set, in DrawOrder.</summary>
        public bool Visible { get; set; }
        public int DrawOrder { get; set; }

        /// <summary>Loads the content once the device exists, as XNA does on every Initialize.</summary>
        public override void Initialize()
        {
            base.Initialize();
            if (GraphicsDevice != null)
                LoadContent();
        }

        public virtual void Draw(GameTime gameTime) { }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                UnloadContent();
            base.Dispose(disposing);
        }
    }
}
