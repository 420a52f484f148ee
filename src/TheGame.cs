/*
 * Runs the whole game as a single instance that the static Get returns. The constructor reads
 * saved settings, picks a display mode, sets up graphics, bloom and the JigLibX physics system,
 * and starts a background thread that integrates physics. LoadContent shows a loading screen and
 * starts a second thread, doLoading, which loads each content class and raises loadingProgress;
 * when it is done, LoadedContent enters the demo mode and the first menu and clears isLoading.
 * From then on, each Update runs input, level, menu and mode, waits for the physics thread,
 * prepares bones, and then hands it the frame time through isPhysicsIntegrating, so physics runs
 * while Draw renders a shadow pass, a lit pass and the 2D overlay. Settings are kept in isolated
 * storage as eight space-separated integers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.IsolatedStorage;
using System.Globalization;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using JigLibX.Physics;
using JigLibX.Collision;
using JigLibX.Geometry;

using System.Diagnostics;
using System.Net;
using Snakes;
namespace Snakes
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class TheGame : Microsoft.Xna.Framework.Game
    {
        public const int NumLevels = 5;
        const int MaxPlayers = 4;
        /// <summary>
        /// Size of the window of frame timestamps that countFPS averages over, which gives 29
        /// intervals per reading.
        /// </summary>
        const int NumFramesForFPS = 30;
        static Random random = new Random();

        /// <summary>
        /// Loaded in LoadContent before the loading thread starts, so Draw can show it for as long
        /// as isLoading is true.
        /// </summary>
        public static  Texture2D loadingScreen;
        /// <summary>
        /// Counts Update calls, loading frames included; it paces the profiler readout every
        /// NumFramesForFPS frames.
        /// </summary>
        static int frameCounter = 0;
        public static float screenScale = 1f;

        private Controller mainController;
        /// <summary>
        /// Saved as the second integer of the save file. Full screen is its inverse, except on
        /// Xbox, where full screen is forced.
        /// </summary>
        public bool windowed = false;

        /// <summary>
        /// Created by CreateShadowMap at 1024x1024, or 2048x2048 on Xbox. The separate depth buffer
        /// matches the target's size, so the shadow pass does not depend on the back buffer's depth
        /// buffer.
        /// </summary>
        RenderTarget2D shadowMapRenderTarget;
        DepthStencilBuffer shadowMapDepthStencilBuffer;

        /// <summary>
        /// Resolved from shadowMapRenderTarget each frame after the shadow pass, then passed to the
        /// lit pass through DrawParameters.
        /// </summary>
        Texture2D shadowMap;
        /// <summary>
        /// Set to 0..4 in LoadContent and read by Draw to choose the loading-text suffix.
        /// </summary>
        int randomJoke = 0;

        PhysicsSystem physicSystem;

        DebugDrawer debugDrawer;
        Camera camera;

        static Texture2D cursor;
        int currentRefreshRate;
        /// <summary>
        /// Handshake with integratePhysics: Update writes integratePhysicsTime and then sets
        /// isPhysicsIntegrating, and the thread clears the flag once it has stepped that time.
        /// </summary>
        Thread physicsIntegrateThread;
        bool isPhysicsIntegrating = false;
        float integratePhysicsTime = 0f;

        /// <summary>
        /// Bgr32 modes of the first adapter. displayModeIndex indexes this list and is saved as the
        /// first integer of the save file.
        /// </summary>
        public List<DisplayMode> displayModes;
        /// <summary>
        /// Once set, Update skips all game logic and Draw shows the crash text with the message and
        /// stack trace.
        /// </summary>
        Exception unhandledException = null;

        /// <summary>
        /// Set by UnloadContent; integratePhysics returns when it sees it.
        /// </summary>
        bool finished;

        /// <summary>
        /// Passed as the async state to BeginGetResponse so that the callback can reach the
        /// request; the callback shown here reads only Request from it.
        /// </summary>
        public class RequestState
        {
            private const int BufferSize = 1024;

            public StringBuilder RequestData;
            public byte[] BufferRead;
            public WebRequest Request;
            public Stream ResponseStream;

            public Decoder StreamDecode = Encoding.UTF8.GetDecoder();

            public RequestState()
            {
                BufferRead = new byte[BufferSize];
                RequestData = new StringBuilder(String.Empty);
                Request = null;
                ResponseStream = null;
            }
        }

        public DebugDrawer DebugDrawer
        {
            get { return debugDrawer; }
        }
        private PlayerIndex mainPlayerIndex;
        private AnyController anyController = new AnyController();

        public bool IsMultiplayer
        {
            get;
            set;
        }

        public Camera Camera
        {
            get { return camera; }
        }

        /// <summary>
        /// Completion callback for ReportFirstLaunch. It ends the request and closes the response
        /// without reading it, and discards any exception.
        /// </summary>
        private static void nothing( IAsyncResult async )
        {
            try
            {
                ( (RequestState)async.AsyncState ).Request.EndGetResponse( async ).Close();
            }
            catch( Exception ) { }
        }

        /// <summary>
        /// Assigned once in the constructor; Trace.Assert checks that no second game is built.
        /// </summary>
        private static TheGame instance;
        private Menu currentMenu;
        private GameMode currentMode;
        private GraphicsDeviceManager graphics;
        private Vector3 cameraPosition;
        private Matrix projectionMatrix;
        private Matrix viewMatrix;
        public BloomComponent bloom;
        private bool isPaused = false;
        /// <summary>
        /// Zero in deviceID1 means no id has been made yet; GetDeviceID fills both, and both are
        /// saved.
        /// </summary>
        private int deviceID1 = 0;
        private int deviceID2 = 0;
        /// <summary>
        /// Updated by OnActivated and OnDeactivated; updateCrosshair reads and recenters the mouse
        /// only while this is true.
        /// </summary>
        bool hasGotFocus = true;
        private List<Player> players = new List<Player>();
        private Level level;
        private GameUI gameUI;
        static ResolveTexture2D motionBlurTexture;
        public int displayModeIndex = -1;
        private KeyboardState previousKeyboardState;
        private GamePadState[] previousGamePadState = new GamePadState[MaxPlayers];
        private float fps;
        private float previousTimeDelta;
        private float speedChange = 1f;
        private int lastGarbageCollection;
        private float gameStartedTime;
        public int loadingProgress = 0;
        double updateEndTime;
        double drawEndTime;
        private float time = 0f;
        Viewport screenViewport;
        /// <summary>
        /// Ring of timestamps shifted by countFPS; the newest value is at the last index.
        /// </summary>
        double[] lastFrames = new double[ NumFramesForFPS ];
        /// <summary>
        /// Camera rotations in radians and zoom factor, applied to the camera offset in
        /// drawGameplay; setCamera and applyDebugKeys change them.
        /// </summary>
        private float screenRotateY = 0f;
        private float screenRotateX = 0f;
        private float screenRotateZ = 0f;
        private float zoom = 1f;
        private float lastSaveTime = 10f;
        private string previousUpdate = "";
        private bool loadGameNeeded = false;
        private GameTime gameTime;
        private Vector2[] screenResolutions = {
          new Vector2( 1024, 768 ),
          new Vector2( 1280, 720 )
        };
        private SpriteBatch spriteBatch;
        /// <summary>
        /// True until LoadedContent finishes. While true, Update runs only the components and Draw
        /// shows only the loading screen and progress.
        /// </summary>
        private bool isLoading = true;

        public static TheGame Get
        {
            get { return instance; }
        }

        public Controller MainController
        {
            get { return mainController; }
            set { mainController = value; }
        }

        public PlayerIndex MainPlayerIndex
        {
            get
            {
                return mainPlayerIndex;
            }
            // Replaces mainController with a gamepad controller for the new index, so the keyboard
            // controller set on PC is dropped.
            set
            {
                mainPlayerIndex = value;
                mainController = new GamePadController(mainPlayerIndex);
            }
        }

        public GameMode CurrentMode
        {
            get { return currentMode; }
            // Calls onLeave on the old mode and onEnter on the new one. Assigning the same mode
            // again calls both. EnterGame and startMode do not go through this setter.
            set
            {
                if (currentMode != null)
                {
                    currentMode.onLeave();
                }
                currentMode = value;
                if (currentMode != null)
                {
                    currentMode.onEnter();
                }
            }
        }

        public static System.Random Random
        {
            get { return TheGame.random; }
        }

        public List<Player> Players
        {
            get { return players; }
            set { players = value; }
        }

        public AnyController AnyController
        {
            get { return anyController; }
            set { anyController = value; }
        }

        public string userName = "";
        GameMode targetGameMode = null;

        /// <summary>
        /// Steps run in this order: saved settings first, so displayModeIndex and windowed come
        /// from the save; then mode selection, graphics, bloom, physics, camera, debug drawer, and
        /// finally the physics thread. Any exception shows a message box and exits.
        /// </summary>
        public TheGame()
        {
            try
            {
                Trace.Assert(instance == null);
                instance = this;
                // displayModes is still null here, so the saved index is taken as it stands and
                // checked against the list just below.
                LoadStateFromFile();

                currentRefreshRate = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.RefreshRate;

                displayModes = GraphicsAdapter.Adapters[ 0 ].SupportedDisplayModes[ SurfaceFormat.Bgr32 ].ToList();

                this.IsMouseVisible = true;
                this.IsFixedTimeStep = false;

                Profiler.CreateProfilers();

                // Two empty slots. Players[0] and Players[1] are read by Update, drawGameplay and
                // the debug keys, so the list has to be filled before gameplay starts.
                Players.Add( null );
                Players.Add( null );

                graphics = new GraphicsDeviceManager( this );
                graphics.SynchronizeWithVerticalRetrace = true;

                // A saved index past the current list (another monitor or driver) counts as none.
                if( displayModeIndex >= displayModes.Count )
                {
                    displayModeIndex = -1;
                }

                // With no valid saved index, looks for the mode equal to the desktop's width,
                // height and refresh rate. If several match, the last one wins.
                if( displayModeIndex == -1 )
                {
                    for( int lp = 0; lp < displayModes.Count; lp++ )
                    {
                        DisplayMode displayMode = displayModes[ lp ];
                        if( displayMode.Format == SurfaceFormat.Bgr32 )
                        {
                            if( displayMode.Width == GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width )
                            {
                                if( displayMode.Height == GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height )
                                {
                                    if( displayMode.RefreshRate == GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.RefreshRate )
                                    {
                                        displayModeIndex = lp;
                                    }
                                }
                            }
                        }
                    }
                }

                // Falls back to the first listed mode when nothing matches the desktop.
                if( displayModeIndex == -1 )
                {
                    displayModeIndex = 0;
                }

                graphics.PreferredBackBufferWidth = displayModes[ displayModeIndex ].Width;
                graphics.PreferredBackBufferHeight = displayModes[ displayModeIndex ].Height;
                graphics.IsFullScreen = !windowed;

                if( IsXbox )
                {
                    graphics.IsFullScreen = true;
                }

                bool testMode = false;
                if( testMode )
                {
                    graphics.IsFullScreen = false;
                    this.TargetElapsedTime = new TimeSpan( 0, 0, 0, 0, 66 );
                    speedChange = 0.25f;
                }

                graphics.PreferMultiSampling = false;


                graphics.ApplyChanges();
                Content.RootDirectory = "Content";


                zoom = 1f;

                bloom = new BloomComponent( this );
                Components.Add( bloom );
                bloom.Enabled = false;

                // Bloom starts disabled; the saved bloom flag can turn it on later, through
                // LoadStateFromFile.
                bloom.Settings = new BloomComponent.BloomSettings( "Subtle", 0.5f, 2, 0.9f, 1f, 1.0f, 1.0f );

                physicSystem = new PhysicsSystem();

                //  Physics
                physicSystem.Gravity = new Vector3( 0.0f, 0.0f, -10.0f );

                //  set sweep prewnt penetration
                physicSystem.CollisionSystem = new CollisionSystemGrid( 10, 10, 1, 10, 10, 10 );
                physicSystem.EnableFreezing = true;
                physicSystem.SolverType = PhysicsSystem.Solver.Fast;
                physicSystem.CollisionSystem.UseSweepTests = true;
                physicSystem.NumCollisionIterations = 4;
                physicSystem.NumContactIterations = 4;
                physicSystem.NumPenetrationRelaxtionTimesteps = 8;

                camera = new Camera( this );

                // Load the debug drawer
                debugDrawer = new DebugDrawer( this );
                debugDrawer.Enabled = false;

                // The thread starts now and waits in integratePhysics until the first gameplay
                // Update sets isPhysicsIntegrating.
                physicsIntegrateThread = new Thread( integratePhysics );
                physicsIntegrateThread.Start();

                debugDrawer.DrawOrder = 3;
            }
            catch( Exception e )
            {
                ShowUnhandledExceptionMessage( e );
            }
        }

        /// <summary>
        /// Used for failures in the constructor, Initialize, LoadContent and doLoading. It shows
        /// the inner exception first, if there is one, then the outer exception, and then exits the
        /// game.
        /// </summary>
        private void ShowUnhandledExceptionMessage( Exception e )
        {
            if( e.InnerException != null )
            {
                System.Windows.Forms.MessageBox.Show( e.InnerException.ToString() );
            }

            System.Windows.Forms.MessageBox.Show( e.ToString() );
            this.Exit();
        }

        public bool IsPaused
        {
            get { return isPaused; }
            set
            {
                isPaused = value;
            }
        }

        /// <summary>
        /// Lazily creates two random non-negative ints, saves them, and returns their decimal
        /// digits joined with no separator; for example, 123 and 45 give "12345". A first value of
        /// zero would be drawn again on the next call, because zero marks "not yet generated".
        /// </summary>
        public string GetDeviceID()
        {
            if( deviceID1 == 0 )
            {
                deviceID1 = Random.Next();
                deviceID2 = Random.Next();

                SaveStateToFile();
            }

            return deviceID1.ToString( CultureInfo.InvariantCulture ) + deviceID2.ToString( CultureInfo.InvariantCulture );
        }
        /// <summary>
        /// Fire-and-forget request: the callback closes the response unread and any exception is swallowed,
        /// so startup never depends on the network.
        /// </summary>
        private void ReportFirstLaunch()
        {
            try
            {
                // The address comes from the ScoreServer app setting plus the device id.
                // GetDeviceID may create and save the ids at this point.
                Uri requestURL = new Uri( System.Configuration.ConfigurationManager.AppSettings[ "ScoreServer" ] + "/yazd_pc_hs/add_gamer_878.php5?device=" + GetDeviceID() );
                WebRequest request = WebRequest.Create( requestURL );

                RequestState state = new RequestState();
                state.Request = request;
                request.BeginGetResponse( nothing, state );
            }
            catch( Exception ) { }
        }
        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            try
            {
                // In XNA, base.Initialize calls LoadContent, so the loading thread is already
                // running when the shadow map is created below.
                base.Initialize();
                previousKeyboardState = Keyboard.GetState();
                CreateShadowMap();
            }
            catch( Exception e )
            {
                ShowUnhandledExceptionMessage( e );
            }
        }

        /// <summary>
        /// Creates the shadow-map target with its depth buffer, the 1280x720 resolve texture and
        /// the sprite batch, and takes screenViewport from the device. A non-null spriteBatch marks
        /// an earlier run, whose resources are disposed first; ApplyDisplayMode relies on this.
        /// </summary>
        private void CreateShadowMap()
        {
            DisplayMode mode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;

            // Run again, it first releases what the last run made.
            if( spriteBatch != null )
            {
                motionBlurTexture.Dispose();
                shadowMapRenderTarget.Dispose();
                shadowMapDepthStencilBuffer.Dispose();
                spriteBatch.Dispose();
            }

            graphics.ApplyChanges();
            screenViewport = graphics.GraphicsDevice.Viewport;

            motionBlurTexture = new ResolveTexture2D( base.GraphicsDevice, 1280, 720, 1, SurfaceFormat.Bgr32 );


            int shadowMapBackbufferWidth = 1024;
            int shadowMapBackbufferHeight = 1024;

            if( IsXbox )
            {
                shadowMapBackbufferWidth = 2048;
                shadowMapBackbufferHeight = 2048;
            }


            shadowMapRenderTarget = new RenderTarget2D( base.GraphicsDevice, shadowMapBackbufferWidth, shadowMapBackbufferHeight, 1, SurfaceFormat.Single );
            shadowMapDepthStencilBuffer = new DepthStencilBuffer( shadowMapRenderTarget.GraphicsDevice, shadowMapRenderTarget.Width, shadowMapRenderTarget.Height, shadowMapRenderTarget.GraphicsDevice.DepthStencilBuffer.Format, shadowMapRenderTarget.MultiSampleType, shadowMapRenderTarget.MultiSampleQuality );

            spriteBatch = new SpriteBatch( base.GraphicsDevice );
        }

        /// <summary>
        /// Starts day music, the demo mode and the first menu: PressStartMenu on Xbox, MainMenu
        /// elsewhere. A current mode other than DemoMode is dropped without its onLeave. On Xbox,
        /// Update calls this whenever the current menu is not PressStartMenu, and this sets that
        /// menu back.
        /// </summary>
        public void EnterGame()
        {
            MusicManager.Get.playDayMusic( true );
            if( !( currentMode is DemoMode ) )
            {
                currentMode = null;
            }
            startMode( DemoMode.Get );

            if( IsXbox )
            {
                setCurrentMenu( PressStartMenu.Get );
            }
            else
            {
                setCurrentMenu( MainMenu.Get );
            }

        }

        /// <summary>
        /// Runs on the loading thread once every class has loaded. The second LoadStateFromFile now
        /// finds the sound managers, bloom and displayModes in place, so the saved volumes, bloom
        /// flag and best score apply over doLoading's 0.5 defaults. Clearing IsLoading lets Update
        /// and Draw switch to the game.
        /// </summary>
        protected void LoadedContent()
        {
            EnterGame();
            LoadStateFromFile();
            IsLoading = false;
            System.GC.Collect();
        }

        public Level Level
        {
            get { return level; }
        }

        public GameUI GameUI
        {
            get { return gameUI; }
            set { gameUI = value; }
        }

        public ContentManager getContent()
        {
            return Content;
        }


        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {

            try
            {
                base.LoadContent();

                // Picks 0..4 for the loading text.
                randomJoke = Random.Next() % 5;

                loadingScreen = Content.Load<Texture2D>( "UI/LoadingScreen" );

                GameUI.loadContent();
                RenderTools.loadContent();
                Profiler.nextFrame();
                Menu.loadContent();

                // The ground plane is added here, on the game's thread, since Update and Draw go
                // through the components while the loading thread runs.
                Snakes.PhysicObjects.PlaneObject plane = new Snakes.PhysicObjects.PlaneObject( this, null, 0 );
                Components.Add( plane );

                // doLoading runs on this thread and returns after LoadedContent; LoadContent does
                // not wait for it.
                Thread t = new Thread( doLoading );
                t.Start();

                // Together with doLoading's 18 steps this makes 19 increments. Draw shows
                // loadingProgress * 100 / 20, so the last loading frame reads at most 95%.
                loadingProgress++;
            }
            catch( Exception e )
            {
                ShowUnhandledExceptionMessage( e );
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Ends the physics thread's loop.
            finished = true;
        }

        public float SpeedChange
        {
            get { return speedChange; }
            set { speedChange = value; }
        }

        public float Fps
        {
            get { return fps; }
            set { fps = value; }
        }
        /// <summary>
        /// Drops the oldest timestamp, appends Profiler.sw() and treats it as milliseconds.
        /// Example: 29 intervals over 483 ms gives 29 / 0.483 ≈ 60 fps. Until 30 frames have been
        /// recorded, the oldest entry is still 0, so early readings come out low.
        /// </summary>
        void countFPS( GameTime gameTime )
        {

            for( int lp = 1; lp < NumFramesForFPS; lp++ )
            {
                lastFrames[ lp - 1 ] = lastFrames[ lp ];
            }

            lastFrames[ NumFramesForFPS - 1 ] = (float)Profiler.sw();

            fps = (float)( ( NumFramesForFPS - 1 ) / ( ( lastFrames[ NumFramesForFPS - 1 ] - lastFrames[ 0 ] ) / 1000.0f ) );

        }


        public float GameStartedTime
        {
            get { return gameStartedTime; }
            set { gameStartedTime = value; }
        }

        /// <summary>
        /// Runs on its own thread, started by LoadContent. It calls each class's static loader in a
        /// fixed order and advances loadingProgress after each group. On failure it shows the
        /// message and exits, and isLoading stays true.
        /// </summary>
        protected void doLoading()
        {
            try
            {
                loadingProgress++;

                DrawableObject.loadContent();
                Particle.loadContent();
                ParticleManager.loadContent();
                Character.loadContent();
                Player.loadContent();
                loadingProgress++;

                // Level's static content is loaded before the Level instance is built.
                Level.loadContent();
                level = new Level();
                Blood.loadContent( Content );
                Entrails.loadContent( Content );
                loadingProgress++;

                Enemy.loadContent();
                loadingProgress++;
                 
                gameUI = new GameUI();
                GameObject.loadContent();
                Pistol.loadContent();
                RocketLauncher.loadContent();
                loadingProgress++;
                Flamethrower.loadContent();
                MoneyItem.loadContent();
                HealthItem.loadContent();
                loadingProgress++;
                AmmoItem.loadContent();
                Item.loadContent();
                SmokeParticle.loadContent();
                ExplosionParticle.loadContent();
                Minigun.loadContent();
                loadingProgress++;
                SniperRifle.loadContent();
                TeslaCoil.loadContent();
                Uzi.loadContent();
                Laser.loadContent();
                loadingProgress++;
                UnlockMenu.loadContent();
                MotionSwingComponent.loadContent();
                Obstacle.loadContent();
                loadingProgress++;

                Shotgun.loadContent();
                ShootingWeapon.loadContent();
                loadingProgress++;
                ChoiceMenu.Frame.loadContent();
                ChoiceMenu.loadContent();
                CreditsMenu.loadContent();
                HighscoresMenu.loadContent();
                loadingProgress++;
                MainMenu.loadContent();
                Weapon.loadContent();
                LevelIntroMenu.loadContent();
                loadingProgress++;
                StoryGameEndedMenu.loadContent();
                Store.loadContent();
                loadingProgress++;
                WoodenObstacle.loadContent();
                SteelObstacle.loadContent();
                Turret.loadContent();
                loadingProgress++;
                SoundManager.loadContent();
                MusicManager.loadContent();
                OptionsMenu.loadContent();
                PauseMenu.loadContent();
                loadingProgress++;

                NightMode.loadContent();
                DayMode.loadContent();
                loadingProgress++;

                PressStartMenu.loadContent();
                Controller.loadContent();
                MessageMenu.loadContent();

                lastGarbageCollection = 0;
                lastGarbageCollection += lastGarbageCollection;

                Snakes.PhysicObjects.RagdollObject.loadContent();

                loadingProgress++;

                // Defaults only; LoadedContent reads the saved volumes over these.
                SoundManager.Get.UserSoundVolume = 0.5f;
                MusicManager.Get.UserMusicVolume = 0.5f;

                cursor = Content.Load<Texture2D>( "UI/cursor" );

                // PC starts with keyboard control. On Xbox, MainController stays unset until
                // MainPlayerIndex is assigned.
                if( !IsXbox )
                {
                    MainController = new KeyboardController( 1 );
                }

                camera.Position = new Vector3( 0.0f, 0.75f, 3.0f );
                loadingProgress++;

                LoadedContent();
            }
            catch( Exception e )
            {
                ShowUnhandledExceptionMessage( e );
            }
        }


        /// <summary>
        /// File format: eight integers in invariant culture, each followed by a space. The order
        /// must match LoadStateFromFile. Any failure is swallowed; the file is closed in any case,
        /// so later loads and saves can open it.
        /// </summary>
        public void SaveStateToFile()
        {
            IsolatedStorageFileStream stream = null;
            try
            {
                IsolatedStorageFile storeFile = IsolatedStorageFile.GetStore( IsolatedStorageScope.User | IsolatedStorageScope.Assembly | IsolatedStorageScope.Domain, null, null ); // Obtain the virtual store for the application

                // Create overwrites any earlier save.
                stream = new IsolatedStorageFileStream( "savegame", FileMode.Create, storeFile );

                StreamWriter writer = new StreamWriter( stream );

                writer.Write( displayModeIndex.ToString( CultureInfo.InvariantCulture ) + " " );
                writer.Write( (
                        windowed ? 1 : 0
                    ).ToString( CultureInfo.InvariantCulture ) + " " );
                writer.Write( deviceID1.ToString( CultureInfo.InvariantCulture ) + " " );
                writer.Write( deviceID2.ToString( CultureInfo.InvariantCulture ) + " " );
                // Volumes are stored as truncated tenths, so 0.55 is written as 5 and loads back
                // as 0.5.
                writer.Write( ( (int)( SoundManager.Get.UserSoundVolume * 10 ) ).ToString( CultureInfo.InvariantCulture ) + " " );
                writer.Write( ( (int)( MusicManager.Get.UserMusicVolume * 10 ) ).ToString( CultureInfo.InvariantCulture ) + " " );
                writer.Write( (
                    bloom.Enabled ? 1 : 0
                ).ToString( CultureInfo.InvariantCulture ) + " " );
                writer.Write( NightMode.Get.bestScore.ToString( CultureInfo.InvariantCulture ) + " " );
                writer.Close();
                stream.Close();
            }
            catch( Exception ) { }
            finally
            {
                if( stream != null )
                    stream.Close();
            }
        }
        /// <summary>
        /// Skips leading spaces, takes the text up to the next space, and removes that token and
        /// the space from the ref string; for example, "3 1 " returns 3 and leaves "1 ". With no
        /// space left, IndexOf gives -1 and Substring throws, so every value needs the trailing
        /// space that SaveStateToFile writes. A token that is not a number throws from int.Parse.
        /// </summary>
        public static int readInt( ref string aString )
        {
            while( aString.Length > 0 && aString[ 0 ] == ' ' )
            {
                aString = aString.Substring( 1 );
            }

            int index = aString.IndexOf( ' ' );

            string parseString = aString.Substring( 0, index );
            aString = aString.Substring( index + 1 );

            return int.Parse( parseString, CultureInfo.InvariantCulture );
        }
        /// <summary>
        /// Reads fields in the order SaveStateToFile writes them. Any exception, from a missing
        /// file, a short file or a bad number, leads to the catch; fields read before the failure
        /// stay applied.
        /// </summary>
        private void LoadStateFromFile()
        {
            try
            {
                IsolatedStorageFile storeFile = IsolatedStorageFile.GetStore( IsolatedStorageScope.User | IsolatedStorageScope.Assembly | IsolatedStorageScope.Domain, null, null ); // Obtain the virtual store for the application

                IsolatedStorageFileStream stream = new IsolatedStorageFileStream( "savegame", FileMode.Open, storeFile );

                StreamReader reader = new StreamReader( stream );

                string input = reader.ReadToEnd();
                reader.Close();

                stream.Close();

                int savedDisplayModeIndex = readInt( ref input );
                // The constructor's read comes before the mode list is built and checks the index
                // itself; a later read keeps the current mode if the saved one is past the list.
                if( displayModes == null || savedDisplayModeIndex < displayModes.Count )
                    displayModeIndex = savedDisplayModeIndex;

                windowed = readInt( ref input ) == 1;


                deviceID1 = readInt( ref input );

                deviceID2 = readInt( ref input );
                // The last four fields are read only once SoundManager.Get exists, so an earlier
                // call leaves them for a later one.
                if( SoundManager.Get != null )
                {
                    SoundManager.Get.UserSoundVolume = (float)readInt( ref input ) / 10.0f;

                    MusicManager.Get.UserMusicVolume = (float)readInt( ref input ) / 10.0f;

                    bloom.Enabled = readInt( ref input ) == 1;

                    NightMode.Get.bestScore = readInt( ref input );
                }
            }
            catch( Exception ) 
            {
                // Sends the first-launch report and then writes a new save from the current
                // values, so the next start finds the file.
                ReportFirstLaunch();
                SaveStateToFile();
            }
            
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update( GameTime gameTime )
        {
            if( unhandledException == null )
            {
                try
                {
                    frameCounter++;
                    if( FrameCounter % 60 == 0 )
                    {
                        Debug.perUpdateCounter = 0;
                    }
                    Debug.perUpdateCounter = 0;

                    // Every NumFramesForFPS frames, puts the profiler results and the last fps
                    // value into the on-screen debug text.
                    if( Profiler.Enabled && frameCounter % NumFramesForFPS == 0 )
                    {
                        string resultString = Profiler.getResults();
                        Debug.screenDrawString = resultString + "\n FPS: " + fps + "\n";
                    }

                    updatePresence();

                    previousUpdate = Profiler.getResults();

                    Profiler.nextFrame();

                    this.GameTime = gameTime;

                    float time = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // During loading only the components update. Returning here also skips the
                    // physics handshake, so the physics thread stays idle.
                    if( isLoading )
                    {
                        base.Update( gameTime );
                        return;
                    }
                    gameStartedTime += time;
                    // MusicManager is passed the running total, before this frame's delta is
                    // added, not the delta itself.
                    MusicManager.Get.update( this.time );

                    Profiler.start( "SnakesGame.Update" );
                    this.time += time;
                    this.previousTimeDelta = time;

                    this.AnyController.update();

                    Controller.UpdateMouseState();

                    if( MainController != null )
                    {
                        MainController.update( time );
                    }
                    if( IsMultiplayer )
                    {
                        Get.Players[ 1 ].Controller.update( time );
                    }

                    if( AnyController.Start && currentMenu == null )
                    {
                        this.AnyController.Back = false;
                        setCurrentMenu( PauseMenu.Get );
                    }

                    if( !isPaused )
                    {
                        // The level step is scaled by speedChange and capped at 0.1 s, so a 0.3 s
                        // hitch at speed 1 advances it only 0.1 s. Menu and mode below get the
                        // scaled time without the cap.
                        level.update( Math.Min( time * speedChange, 0.1f ) );
                    }

                    Profiler.start( "updateMenu" );
                    updateMenu( time * speedChange );
                    Profiler.end( "updateMenu" );

                    Profiler.start( "updateMode" );
                    if( currentMode != null && !isPaused )
                    {
                        currentMode.update( time * speedChange );
                    }

                    Profiler.end( "updateMode" );
                    Controller.updateVibration( time );

                    SoundManager.Get.update( time );

                    updateCrosshair();

                    if( IsXbox && !( CurrentMenu is PressStartMenu ) )
                    {
                        EnterGame();
                    }



                    Profiler.start( "while( isPhysicsIntegrating )" );
                    // Waits for the physics thread to finish the previous frame's integration
                    // before ragdolls and bones are touched. On PC it yields with Sleep(0); on
                    // Xbox it spins.
                    while(isPhysicsIntegrating)
                    {
                        if(!IsXbox)
                        {
                            Thread.Sleep( 0 );
                        }
                    }

                    Profiler.end( "while( isPhysicsIntegrating )" );

                    // Ragdoll updates and bone preparation happen while no integration is running.
                    Snakes.Level.Get.ragdollUpdate( time );

                    foreach( Player player in players )
                    {
                        player.prepareBones();
                    }

                    foreach( Enemy enemy in Snakes.Level.Get.Enemies)
                    {
                        enemy.prepareBones();
                    }
                    foreach( GameObject go in Snakes.Level.Get.GameObjects )
                    {
                        if( go is Obstacle )
                        {
                            go.prepareBones();
                        }
                    }
                    if( Snakes.Level.Get.ObstacleGhost != null )
                    {
                        Snakes.Level.Get.ObstacleGhost.prepareBones();
                    }

                    // The time is written before the flag is raised, so the thread picks up this
                    // frame's delta when it sees the flag.
                    integratePhysicsTime = time;
                    isPhysicsIntegrating = true;
                    Profiler.end( "SnakesGame.Update" );
                }
                catch( Exception e )
                {
                    // From here on Update only runs base.Update, and the physics thread gets no
                    // more work.
                    unhandledException = e;
                    Trace.WriteLine( unhandledException.Message + "\n" + unhandledException.StackTrace );
                }
            }

            base.Update( gameTime );
        }

        void updateMenu( float time )
        {
            if( currentMenu != null )
            {
                currentMenu.update( time );
            }
        }

        /// <summary>
        /// Maps held keys and pad buttons to debug actions and returns the keyboard state
        /// unchanged. Effects repeat on every frame a key is held.
        /// </summary>
        KeyboardState applyDebugKeys( KeyboardState keyboardState )
        {
            Debug.Breakpoint = keyboardState.IsKeyDown( Keys.Scroll );

            GamePadState gamePadState = GamePad.GetState( PlayerIndex.One );
            // Compounds per frame: holding O for 10 frames multiplies speed by 1.05^10 ≈ 1.63. P
            // resets speed to 0.25.
            if( keyboardState.IsKeyDown( Keys.O ) )
            {
                speedChange *= 1.05f;
            }
            if( keyboardState.IsKeyDown( Keys.I ) )
            {
                speedChange *= 0.95f;
            }
            if( keyboardState.IsKeyDown( Keys.P ) )
            {
                speedChange = 0.25f;
            }
            if( keyboardState.IsKeyDown( Keys.F ) )
            {
                CommonTools.AdjustmentFloat *= 0.99f;
            }
            if( keyboardState.IsKeyDown( Keys.G ) )
            {
                CommonTools.AdjustmentFloat *= 1.01f;
            }
            if( keyboardState.IsKeyDown( Keys.H ) )
            {
                screenRotateY += 0.05f;
            }
            if( keyboardState.IsKeyDown( Keys.J ) )
            {
                screenRotateY -= 0.05f;
            }
            if( keyboardState.IsKeyDown( Keys.K ) )
            {
                screenRotateX += 0.05f;
            }
            if( keyboardState.IsKeyDown( Keys.L ) )
            {
                screenRotateX -= 0.05f;
            }
            GamePadState gamePad1State = GamePad.GetState( PlayerIndex.One );
            // Pad one's D-pad down exits the game.
            if( gamePad1State.DPad.Down == ButtonState.Pressed )
            {
                this.Exit();
            }

            {
                GamePadState gamePadStateForPause = GamePad.GetState( PlayerIndex.One );
                // The right stick click pauses; X on the same pad unpauses.
                if( gamePadStateForPause.Buttons.RightStick == ButtonState.Pressed )
                {
                    IsPaused = true;
                }

                if( IsPaused )
                {
                    if( GamePad.GetState( PlayerIndex.One ).IsButtonDown( Buttons.X ) )
                    {
                        IsPaused = false;
                    }
                }

                if( keyboardState.IsKeyDown( Keys.B ) )
                {
                    Debug.disableLevelBody = true;
                }

                if( keyboardState.IsKeyDown( Keys.Z ) )
                {
                    Debug.drawSafeArea = true;
                }

                if( keyboardState.IsKeyDown( Keys.X ) )
                {
                    Get.Players[ 0 ].die();
                    Get.Players[ 1 ].die();
                }
                if( keyboardState.IsKeyDown( Keys.C ) || gamePadState.IsButtonDown( Buttons.DPadRight ) )
                {
                    Store.Get.Cash = 50000;
                    Store.Get.Score = 212000;
                }
                // Kills every enemy that is still alive and then tells NightMode that all enemies
                // are released.
                if( keyboardState.IsKeyDown( Keys.V ) || gamePadState.IsButtonDown( Buttons.DPadLeft ) )
                {
                    foreach( Enemy enemy in Snakes.Level.Get.Enemies )
                    {
                        if( !enemy.IsDead )
                        {
                            enemy.die();
                        }
                    }

                    NightMode.Get.allReleasedNow();
                }
                // B does two things: it sets disableLevelBody above and also sets the night to 9.
                if( keyboardState.IsKeyDown( Keys.B ) || gamePadState.IsButtonDown( Buttons.Back ) )
                {
                    NightMode.Get.CurrentNight = 9;
                }

                if( keyboardState.IsKeyDown( Keys.N ) )
                {
                    zoom *= 1.02f;
                }

                if( keyboardState.IsKeyDown( Keys.M ) )
                {
                    zoom /= 1.02f;
                }

                return keyboardState;
            }
        }

        public GraphicsDeviceManager Graphics
        {
            get { return graphics; }
        }

        /// <summary>
        /// Raw, unscaled seconds summed by Update since loading ended; it can be set from outside.
        /// </summary>
        public float TotalGameTime
        {
            get { return time; }
            set { time = value; }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw( GameTime gameTime )
        {
            Profiler.start( "SnakesGame.Draw" );


            this.gameTime = gameTime;
            bool gamePlayed = !isLoading;
            countFPS( gameTime );

            graphics.GraphicsDevice.Clear( ClearOptions.Target | ClearOptions.DepthBuffer, Color.DarkGreen, 1f, 0 );

            if( unhandledException == null )
            {
                try
                {
                    if( gamePlayed )
                    {
                        drawGameplay( gameTime );
                    }
                }
                catch( AppDomainUnloadedException e )
                {
                    unhandledException = e;
                }
            }

            base.Draw( gameTime );

            if( unhandledException == null )
            {
                try
                {

                    if( isLoading )
                    {
                        spriteBatch.Begin();
                        // Scales the loading image to the viewport height, keeps its aspect ratio,
                        // and centres it.
                        Vector2 size2d = new Vector2( RenderTools.CurrentViewportSize.Y * loadingScreen.Width / loadingScreen.Height, RenderTools.CurrentViewportSize.Y );
                        RenderTools.drawTexture2D( spriteBatch, loadingScreen, ( RenderTools.CurrentViewportSize - size2d ) / 2f, size2d, Color.White );

                        // Integer percentage of 20 steps; a progress of 7 shows "Loading 35%".
                        string loadingText = "Loading " + ( loadingProgress * 100 / 20 ) + "%";

                        if( randomJoke == 0 )
                        {
                            loadingText += "";
                        }
                        if( randomJoke == 1 )
                        {
                            loadingText += "";
                        }
                        if( randomJoke == 2 )
                        {
                            loadingText += "";
                        }
                        if( randomJoke == 3 )
                        {
                            loadingText += "";
                        }
                        if( randomJoke == 4 )
                        {
                            loadingText += "";
                        }

                        // The text is placed 385 px left of the viewport's right edge, on the top
                        // row.
                        RenderTools.drawTextLine(
                            spriteBatch,
                            new Vector2(
                             RenderTools.CurrentViewportSize.X - 385f,
                             0
                            ),
                            new Vector2( 150f, 50f ),
                            false,
                            loadingText,
                            Color.White,
                            0.3f
                        );
                        spriteBatch.End();
                    }
                    if( gamePlayed )
                    {
                        gameUI.drawCommon( spriteBatch );
                        if( currentMode != null )
                        {
                            currentMode.draw( spriteBatch );
                        }

                        if( currentMenu != null )
                        {
                            currentMenu.draw( spriteBatch );
                        }

                        drawMouse();
                    }

                }
                catch( AppDomainUnloadedException e )
                {
                    unhandledException = e;
                }
            }

            // Crash screen: the message and the stack trace of the stored exception, drawn over
            // the frame.
            if( unhandledException != null )
            {
                spriteBatch.Begin( SpriteBlendMode.AlphaBlend );
                spriteBatch.DrawString( GameUI.SystemFont, "Code 4 crash\nWe are very sorry for your inconvinience.\nIf you'd like to help to fix the game, please post the following data\non game's Xbox forum\n" + unhandledException.Message + "\n" + unhandledException.StackTrace, new Vector2( 100 ), Color.White, 0f, Vector2.Zero, 1.5f, SpriteEffects.None, 0f );
                spriteBatch.End();
            }

            DrawableObject.displayChanged = true;

            Profiler.end( "SnakesGame.Draw" );

        }

        public bool IsLoading
        {
            get { return isLoading; }
            set { isLoading = value; }
        }

        public bool LoadGameNeeded
        {
            get { return loadGameNeeded; }
            set { loadGameNeeded = value; }
        }

        /// <summary>
        /// Renders the level twice: first into the shadow map with isRenderingShadowMap set, then
        /// to the back buffer with that map attached. Both passes use the same view and projection
        /// matrices.
        /// </summary>
        private void drawGameplay( GameTime gameTime )
        {
            cameraPosition = new Vector3( 0, -10, 10 );
            base.GraphicsDevice.Viewport = screenViewport;


            base.GraphicsDevice.RenderState.DepthBufferEnable = true;
            base.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            base.GraphicsDevice.RenderState.AlphaTestEnable = false;
            base.GraphicsDevice.SamplerStates[ 0 ].AddressU = TextureAddressMode.Wrap;
            base.GraphicsDevice.SamplerStates[ 0 ].AddressV = TextureAddressMode.Wrap;

            screenViewport = graphics.GraphicsDevice.Viewport;
            Microsoft.Xna.Framework.Graphics.Viewport newViewport = screenViewport;

            base.GraphicsDevice.Viewport = newViewport;

            // 30° vertical field of view, aspect ratio taken from the viewport, and a near/far
            // range of 1 to 100.
            this.projectionMatrix = Matrix.CreatePerspectiveFieldOfView( MathHelper.ToRadians( 30.0f ), (float)( newViewport.Width ) / (float)( newViewport.Height ), 1.0f, 100.0f );

            Vector3 position = Vector3.Zero;
            int numPlayers = 0;
            // The camera focus is the average position of living players. In DemoMode it is player
            // 0 instead.
            foreach( Player player in Get.Players )
            {
                if( !player.IsDead )
                {
                    position += player.Position.v3();
                    numPlayers++;
                }
            }
            if( numPlayers > 0 )
            {
                position /= numPlayers;
            }

            if( currentMode is DemoMode )
            {
                position = Players[ 0 ].Position.toVector3();
            }

            // Keeps the focus 4 units from the level's X edges and 3.5 from its Y edges; on a
            // level 20 wide, X is clamped to 4..16.
            position.X = MathHelper.Clamp( position.X, 4f, Level.Size.X - 4f );
            position.Y = MathHelper.Clamp( position.Y, 3.5f, Level.Size.Y - 3.5f );

            // When every player is dead in GameOverMode, the view matrix keeps last frame's value,
            // so the camera stays still.
            if( numPlayers > 0 || !( Get.CurrentMode is GameOverMode ) )
            {
                // The offset (0,-10,10) is scaled by zoom and rotated about Z, then Y, then X, and
                // added to the focus point, which the camera looks at.
                this.viewMatrix = Matrix.CreateLookAt( position + Vector3.Transform( cameraPosition * zoom, Matrix.CreateRotationZ( screenRotateZ ) * Matrix.CreateRotationY( screenRotateY ) * Matrix.CreateRotationX( screenRotateX ) ), position, Vector3.UnitZ );
            }

            DrawParameters drawParameters = new DrawParameters();
            drawParameters.cullMode = CullMode.CullCounterClockwiseFace;
            drawParameters.alpha = 1.0f;
            drawParameters.depthTestFunction = CompareFunction.LessEqual;
            drawParameters.lightningEnabled = true;
            drawParameters.specularColor = new Vector3( 0, 0, 0 );
            drawParameters.lightDirection = Level.LightDirection;
            drawParameters.transparencyMode = DrawParameters.TransparencyMode.Solid;
            drawParameters.cameraMovementVector = Players[ 0 ].MovementVector;
            drawParameters.gameTime = gameTime;
            drawParameters.projectionMatrix = projectionMatrix;
            drawParameters.viewMatrix = viewMatrix;

            RenderTools.lastRenderStateSetter = RenderTools.RenderStateSetter.None;

            Profiler.start( "Setting shadowMapRenderTarget" );
            drawParameters.isRenderingShadowMap = true;
            base.GraphicsDevice.SetRenderTarget( 0, shadowMapRenderTarget );
            Profiler.end( "Setting shadowMapRenderTarget" );

            Profiler.start( "Setting shadowMap settings" );
            {
                // The device's depth buffer is swapped for the shadow map's own buffer during the
                // shadow pass and restored right after it.
                DepthStencilBuffer previousDepthStencilBuffer = base.GraphicsDevice.DepthStencilBuffer;
                base.GraphicsDevice.DepthStencilBuffer = shadowMapDepthStencilBuffer;
                base.GraphicsDevice.Clear( ClearOptions.DepthBuffer | ClearOptions.Target, Color.Black, 1.0f, 0 );

                Profiler.end( "Setting shadowMap settings" );
                Profiler.start( "Rendering shadowMap" );
                level.draw( drawParameters );
                Profiler.end( "Rendering shadowMap" );
                Profiler.start( "SetRenderTarget( 0, null );" );
                base.GraphicsDevice.SetRenderTarget( 0, (RenderTarget2D)null );
                Profiler.end( "SetRenderTarget( 0, null );" );
                Profiler.start( "shadowMapRenderTarget.GetTexture();" );
                shadowMap = shadowMapRenderTarget.GetTexture();
                Profiler.end( "shadowMapRenderTarget.GetTexture();" );
                base.GraphicsDevice.DepthStencilBuffer = previousDepthStencilBuffer;

                base.GraphicsDevice.Clear( ClearOptions.DepthBuffer | ClearOptions.Target, Color.DarkSlateBlue, 1.0f, 0 );

                drawParameters.isRenderingShadowMap = false;
                drawParameters.shadowMap = shadowMap;
                level.draw( drawParameters );

                spriteBatch.Begin( SpriteBlendMode.AlphaBlend );
                spriteBatch.End();
                // Gives the camera the matrices of this frame.
                camera.copyCamera( drawParameters );



                base.GraphicsDevice.Viewport = screenViewport;


            }
        }

        public Menu CurrentMenu
        {
            get { return currentMenu; }
            set { currentMenu = value; }
        }

        public GameTime GameTime
        {
            get { return gameTime; }
            set { gameTime = value; }
        }

        public static int FrameCounter
        {
            get { return TheGame.frameCounter; }
        }

        /// <summary>
        /// Unlike the CurrentMenu setter, this also calls setActive on the new menu.
        /// </summary>
        public void setCurrentMenu( Menu menu )
        {
            currentMenu = menu;
            if( currentMenu != null )
            {
                currentMenu.setActive();
            }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
            set { spriteBatch = value; }
        }

        public void clear()
        {
            level.clear();
            Enemy.clear();
        }

        /// <summary>
        /// Records the target and calls its start at once on the calling thread; currentMode is not
        /// assigned here.
        /// </summary>
        public void startMode( GameMode mode )
        {
            targetGameMode = mode;
            startModeThread();
        }

        void startModeThread()
        {
            targetGameMode.start();
        }

        /// <summary>
        /// True when the runtime reports the Xbox platform.
        /// </summary>
        public static bool IsXbox
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Xbox;
            }
        }

        public bool IsFullGameUnlocked
        {
            get
            {
                return true;
            }
        }

        public void buy()
        {
        }

        public void tellAFriend()
        {
        }

        /// <summary>
        /// Body of the physics thread. It waits for Update's flag, steps integratePhysicsTime in
        /// slices of at most 0.017 s, each scaled by speedChange, and clears the flag. A remainder
        /// of 0.005 s or less is dropped: 0.04 runs as 0.017, 0.017 and 0.006, while 0.038 runs as
        /// 0.017 and 0.017. There is no 0.1 s cap here. While paused the slices are counted but not
        /// integrated.
        /// </summary>
        void integratePhysics()
        {
            while( !finished )
            {
                // wait until integration will be needed
                while( !isPhysicsIntegrating )
                {
                    if( finished )
                    {
                        return;
                    }

                    if( !IsXbox )
                    {
                        Thread.Sleep( 0 );
                    }
                }

                for( float time = integratePhysicsTime; time > 0.005f; time -= 0.017f )
                {
                    if( !IsPaused )
                    {
                        float stepTime = Math.Min( 0.017f, time );
                        physicSystem.Integrate( speedChange * stepTime );
                    }
                }
                isPhysicsIntegrating = false;
            }
        }

        void updatePresence()
        {
            try
            {
                if( IsXbox )
                {
                    if( currentMenu == PressStartMenu.Get )
                    {
                    }
                }
            }
            catch( Exception e )
            {
                Trace.WriteLine( e );
            }
        }

        /// <summary>
        /// The demo view zooms in to 0.855 and tilts 0.37 rad about X; gameplay restores zoom 1 and
        /// no tilt.
        /// </summary>
        public void setCamera( bool demo )
        {
            if( demo )
            {
                zoom = 0.855f;
                screenRotateX = 0.37f;
            }
            else
            {
                zoom = 1f;
                screenRotateX = 0.00f;
            }
        }

        protected override void OnActivated( object sender, EventArgs args )
        {
            base.OnActivated( sender, args );

            hasGotFocus = true;
            // The system cursor stays hidden whether or not the window has focus; drawMouse draws
            // its own cursor instead.
            this.IsMouseVisible = false;
        }

        protected override void OnDeactivated( object sender, EventArgs args )
        {
            base.OnDeactivated( sender, args );

            hasGotFocus = false;
            this.IsMouseVisible = false;
        }

        /// <summary>
        /// Uses the mouse as relative input: the offset from the viewport centre is added to
        /// crosshairPosition, which is clamped to the viewport, and then the mouse is put back at
        /// the centre. At 1280x720, a mouse at (650,355) moves the crosshair by (+10,-5).
        /// </summary>
        void updateCrosshair()
        {
            if( hasGotFocus )
            {
                MouseState mouseState = Microsoft.Xna.Framework.Input.Mouse.GetState();
                int mouseMotionVectorX = ( mouseState.X - (int)RenderTools.CurrentViewportSize.X / 2 );
                int mouseMotionVectorY = ( mouseState.Y - (int)RenderTools.CurrentViewportSize.Y / 2 );
                crosshairPosition = crosshairPosition + new Vector2( mouseMotionVectorX, mouseMotionVectorY );
                {
                    int widthToKeep = 0;
                    crosshairPosition.X = MathHelper.Clamp( crosshairPosition.X, widthToKeep, RenderTools.CurrentViewportSize.X - widthToKeep );
                    crosshairPosition.Y = MathHelper.Clamp( crosshairPosition.Y, widthToKeep, RenderTools.CurrentViewportSize.Y - widthToKeep );
                }

                Microsoft.Xna.Framework.Input.Mouse.SetPosition( (int)RenderTools.CurrentViewportSize.X / 2, (int)RenderTools.CurrentViewportSize.Y / 2 );
            }
        }


        /// <summary>
        /// Draws the 40 px cursor sprite at the crosshair, shifted 5 px up and left, except in
        /// NightMode with no menu open.
        /// </summary>
        void drawMouse()
        {
            if( !( currentMode is NightMode ) ||
                currentMenu != null
            )
            {
                spriteBatch.Begin();
                RenderTools.drawTexture2D( spriteBatch, cursor, crosshairPosition - new Vector2( 5 ), new Vector2( 40 ), Color.White );
                spriteBatch.End();
            }
        }

        public Vector2 crosshairPosition;

        public bool IsTrial()
        {
            return false;
        }

        /// <summary>
        /// Applies displayModes[displayModeIndex] and the windowed flag, so the index must be
        /// valid. It then rebuilds the size-dependent resources: shadow map targets, resolve
        /// texture, sprite batch and bloom render targets. Bloom is added back to the components
        /// after its targets are recreated.
        /// </summary>
        public void ApplyDisplayMode()
        {
            graphics.PreferredBackBufferWidth = displayModes[ displayModeIndex ].Width;
            graphics.PreferredBackBufferHeight = displayModes[ displayModeIndex ].Height;

            Microsoft.Xna.Framework.Graphics.Viewport newViewport = new Microsoft.Xna.Framework.Graphics.Viewport();
            newViewport.Width = graphics.PreferredBackBufferWidth;
            newViewport.Height = graphics.PreferredBackBufferHeight;
            TheGame.Get.GraphicsDevice.Viewport = newViewport;
            screenViewport = newViewport;

            graphics.IsFullScreen = !windowed;
            graphics.ApplyChanges();

            CreateShadowMap();

            bloom.Dispose();
            bloom.CreateRenderTargets();
            Components.Add( bloom );

            DrawableObject.displayChanged = true;
        }
    }
}
