// Stand-in for XNA Framework 3.1's Game, not the original. Run shows a WinForms window whose client
// area is the back buffer and loops Update and Draw until Exit.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphicsDeviceManager;
        GameForm window;
        volatile bool exitRequested;
        bool contentUnloaded;

        public Game()
        {
            Components = new GameComponentCollection();
            Content = new ContentManager(this);
            IsFixedTimeStep = true;
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        }

        public GameComponentCollection Components { get; private set; }
        public ContentManager Content { get; private set; }
        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDeviceManager == null ? null : graphicsDeviceManager.GraphicsDevice; }
        }
        public TimeSpan TargetElapsedTime { get; set; }
        public bool IsFixedTimeStep { get; set; }
        public bool IsMouseVisible { get; set; }
        /// <summary>Whether the window has the focus.</summary>
        public bool IsActive { get; private set; }

        /// <summary>The window, made on first need (GraphicsDeviceManager.ApplyChanges or Run).</summary>
        internal GameForm Window
        {
            get { return window ?? (window = new GameForm(this)); }
        }

        /// <summary>
        /// Shows the window, initialises (which loads the content), then updates and draws with the
        /// time since the last frame (a whole TargetElapsedTime apart with IsFixedTimeStep) and shows
        /// each frame, until Exit. Unloads the content at the end.
        /// </summary>
        public void Run()
        {
            try
            {
                if (graphicsDeviceManager != null && GraphicsDevice == null)
                    graphicsDeviceManager.ApplyChanges();
                Window.Show();
                Window.Activate();
                Initialize();
                Stopwatch clock = Stopwatch.StartNew();
                TimeSpan last = TimeSpan.Zero, total = TimeSpan.Zero;
                while (!exitRequested)
                {
                    Application.DoEvents();
                    TimeSpan now = clock.Elapsed;
                    if (IsFixedTimeStep && now - last < TargetElapsedTime)
                    {
                        Thread.Sleep(1);
                        continue;
                    }
                    TimeSpan elapsed = IsFixedTimeStep ? TargetElapsedTime : now - last;
                    total += elapsed;
                    GameTime gameTime = new GameTime(now, now - last, total, elapsed);
                    last = now;
                    Update(gameTime);
                    if (exitRequested)
                        break;
                    Draw(gameTime);
                    if (GraphicsDevice != null)
                        GraphicsDevice.Present();
                }
            }
            finally
            {
                unloadContentOnce();
            }
        }

        /// <summary>Ends Run after the current frame; may be called from any thread, or before Run.</summary>
        public void Exit()
        {
            exitRequested = true;
        }

        /// <summary>Initialises the components added so far, then loads the content.</summary>
        protected virtual void Initialize()
        {
            Components.InitializePending();
            if (GraphicsDevice != null)
                LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in Components.Snapshot().OfType<GameComponent>())
                if (component.Enabled)
                    component.Update(gameTime);
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (DrawableGameComponent component in Components.Snapshot().OfType<DrawableGameComponent>().OrderBy(c => c.DrawOrder))
                if (component.Visible)
                    component.Draw(gameTime);
        }

        protected virtual void OnActivated(object sender, EventArgs args) { }
        protected virtual void OnDeactivated(object sender, EventArgs args) { }

        /// <summary>The window gained or lost the focus.</summary>
        internal void SetActive(bool active)
        {
            if (IsActive == active)
                return;
            IsActive = active;
            if (active)
                OnActivated(this, EventArgs.Empty);
            else
                OnDeactivated(this, EventArgs.Empty);
        }

        void unloadContentOnce()
        {
            if (contentUnloaded)
                return;
            contentUnloaded = true;
            UnloadContent();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Unloads the content if Run has not, and closes the window.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            unloadContentOnce();
            if (window != null)
                window.Dispose();
        }
    }
}
