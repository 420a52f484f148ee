// Stand-in for XNA Framework 3.1's IGameComponent and GameComponent, not the originals.
using System;

namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }

    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game)
        {
            Game = game;
            Enabled = true;
        }

        public Game Game { get; private set; }
        /// <summary>Game.Update updates the component only while this is set.</summary>
        public bool Enabled { get; set; }

        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>As in XNA, a disposed component leaves the game's component list.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Game != null)
                Game.Components.Remove(this);
        }
    }
}
