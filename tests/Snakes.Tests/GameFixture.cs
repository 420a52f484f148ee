using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Snakes.Tests
{
    /// <summary>
    /// The real game, started as Program.Main starts it (new TheGame(), Run) on its own thread, once
    /// for every test in the "Game" collection (TheGame is a singleton), with the score-server
    /// stand-in at App.config's address started first, as the README orders, so that it gets the
    /// first launch's report. Construction returns when the loading is done and the main menu is
    /// up. Dispose quits through the main menu's Quit and fails if that does not end Run (Quit ends
    /// the one game, so no test can run after it).
    /// </summary>
    public class GameFixture : IDisposable
    {
        /// <summary>Runs the queued actions on the game thread, after each frame's TheGame.Update.</summary>
        class ActionPump : GameComponent
        {
            public readonly Queue<Action> Queue = new Queue<Action>();

            public ActionPump(Game game) : base(game) { }

            public override void Update(GameTime gameTime)
            {
                while (true)
                {
                    Action action;
                    lock (Queue)
                    {
                        if (Queue.Count == 0)
                            return;
                        action = Queue.Dequeue();
                    }
                    action();
                }
            }
        }

        readonly Thread thread;
        readonly ActionPump pump;
        readonly ScoreServer server = new ScoreServer(new Uri(ConfigurationManager.AppSettings["ScoreServer"]).Port);
        readonly string saveFolder = Path.Combine(Path.GetTempPath(), "snakes-tests-" + Guid.NewGuid());
        Exception runException;

        public GameFixture()
        {
            // Mono keeps IsolatedStorage (the savegame) under XDG_CONFIG_HOME: every run starts
            // from a first launch and leaves the user's savegame alone.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", saveFolder);
            server.Start();
            thread = new Thread(() =>
            {
                try
                {
                    using (TheGame game = new TheGame())
                        game.Run();
                }
                catch (Exception e)
                {
                    runException = e;
                }
            });
            thread.IsBackground = true;
            thread.Start();
            Wait(() => TheGame.Get != null && TheGame.Get.GraphicsDevice != null, 30);
            pump = new ActionPump(TheGame.Get);
            TheGame.Get.Components.Add(pump);
            WaitFor(() => !Game.IsLoading && Game.CurrentMenu is MainMenu, 60);
        }

        public TheGame Game
        {
            get { return TheGame.Get; }
        }

        /// <summary>The screen's size, read between frames (Draw sets other viewports while it draws).</summary>
        public Vector2 ScreenSize
        {
            get { return Run(() => RenderTools.CurrentViewportSize); }
        }

        /// <summary>Runs the function on the game thread between two frames and returns its result.</summary>
        public T Run<T>(Func<T> function)
        {
            T result = default(T);
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            lock (pump.Queue)
                pump.Queue.Enqueue(() =>
                {
                    try { result = function(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
            Wait(() => done.IsSet, 30);
            if (error != null)
                throw new TargetInvocationException(error);
            return result;
        }

        /// <summary>Runs the action on the game thread between two frames.</summary>
        public void Run(Action action)
        {
            Run(() => { action(); return true; });
        }

        /// <summary>
        /// Checks the condition on the game thread once a frame until it holds; fails the test
        /// after the timeout, or at once when the game has caught an exception in Update.
        /// </summary>
        public void WaitFor(Func<bool> condition, double seconds = 30)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!Run(condition))
            {
                Exception crash = (Exception)typeof(TheGame).GetField("unhandledException", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game);
                if (crash != null)
                    throw new Exception("The game crashed", crash);
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "Timed out waiting on the game");
            }
        }

        /// <summary>Starts a new game wherever the game is, as the main menu's Play Game does.</summary>
        public void NewGame()
        {
            Run(() =>
            {
                Game.IsPaused = false;
                NightMode.Get.newGame();
                Game.startMode(NightMode.Get);
            });
        }

        /// <summary>Holds a key down in the game's window, or lets it go (as the window's key events do).</summary>
        public void Key(Keys key, bool down)
        {
            Run(() => typeof(Keyboard).GetMethod("Set", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { key, down }));
        }

        /// <summary>Holds the left mouse button down in the game's window, or lets it go.</summary>
        public void LeftButton(bool down)
        {
            mouseButton(0x100000, down);
        }

        /// <summary>Holds the right mouse button down in the game's window, or lets it go.</summary>
        public void RightButton(bool down)
        {
            mouseButton(0x200000, down);
        }

        /// <summary>Rolls the mouse wheel one step up (away from the player).</summary>
        public void WheelStepUp()
        {
            FieldInfo wheel = typeof(Mouse).GetField("ScrollWheel", BindingFlags.Static | BindingFlags.NonPublic);
            Run(() => wheel.SetValue(null, (int)wheel.GetValue(null) + 120));
        }

        /// <summary>Sets a button (its WinForms MouseButtons value) as the window's mouse events do.</summary>
        void mouseButton(int button, bool down)
        {
            MethodInfo setButton = typeof(Mouse).GetMethod("SetButton", BindingFlags.Static | BindingFlags.NonPublic);
            Run(() => setButton.Invoke(null, new object[] { Enum.ToObject(setButton.GetParameters()[0].ParameterType, button), down }));
        }

        /// <summary>The value of a field of the game's, public or not.</summary>
        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>Moves the crosshair (which the mouse moves) to a point of the screen and clicks there.</summary>
        public void Click(Vector2 at)
        {
            Run(() => { Game.crosshairPosition = at; });
            LeftButton(true);
            LeftButton(false);
        }

        /// <summary>Waits on the test thread; fails when the game thread has ended or after the timeout.</summary>
        void Wait(Func<bool> condition, double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (!thread.IsAlive)
                    throw new Exception("The game ended", runException);
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "Timed out waiting on the game");
                Thread.Sleep(10);
            }
        }

        /// <summary>Quit, the main menu's last option (each option is 50 px below the one above it, from y 20).</summary>
        public void Dispose()
        {
            try
            {
                Run(() =>
                {
                    Game.IsPaused = false;
                    Game.setCurrentMenu(MainMenu.Get);
                });
                Run(() => { Game.crosshairPosition = new Vector2(60, 20 + 5 * 50 + 10); });
                LeftButton(true);
                Assert.True(thread.Join(30000), "Quit did not end the game");
            }
            finally
            {
                Game.Exit();
                thread.Join(30000);
                server.Stop();
                if (Directory.Exists(saveFolder))
                    Directory.Delete(saveFolder, true);
            }
        }
    }

    /// <summary>Every test that uses the game runs in this collection, one after another.</summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
