/*
 * Runs a stealth game on the XNA Framework Game loop: Update sends each frame to a handler chosen
 * by CurrentState, and Draw shows either a full-screen screen or the lit level with its HUD.
 * During play HandleGameState reads the mouse and updates the player, map and sentries. It
 * switches to LOSE_GAME on a wrong objective, a sounded alert or an expired timer. PrepareLights
 * draws the lights into lightMap, which Draw multiplies over the scene and CheckPlayerLighting
 * samples. Several methods share the camera offset globalX/globalY, the mouseLeftButtonState click
 * latch and the timer-set stairsDue flag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Timers;

using System.IO;
using System.Text;
using System.Xml;

namespace Minetix.Slink
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class SlinkGame : Microsoft.Xna.Framework.Game
    {
        #region Member Fields
        /// <summary>
        /// Path of the settings file, in a Data folder under the application's base directory.
        /// LoadGameSettings reads it and SaveGameSettings rewrites it. Being static readonly, it is
        /// worked out once per process, not once per game instance.
        /// </summary>
        private static readonly string FILENAME = Path.Combine(AppContext.BaseDirectory, "Data", "settings.dat");

        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private SpriteFont handwrittenFont;
        private SpriteFont menuFont;
        private SpriteFont timerFont;
        private SpriteFont textFont;
        private SpriteFont testFont;
        private SpriteFont titleFont;
        private SpriteFont levelFont;
        private SpriteFont sublevelFont;
        private SpriteFont stencilFont;
        private SpriteFont font;
        private SpriteFont progressFont;
        private SpriteFont introFont;
        /// <summary>
        /// Effect passed to the sprite batch for the pass that multiplies the lightmap over the
        /// scene. Draw sets its "Texture" parameter to lightMap first.
        /// </summary>
        private Effect blurEffect;
        /// <summary>
        /// Render target that PrepareLights fills with every visible light each frame.
        /// CreateRenderTarget sizes it to the back buffer, and UnloadContent disposes it.
        /// </summary>
        private RenderTarget2D lightMap;
        /// <summary>
        /// Texture that ClearAlphaToOne stretches over the whole drawing area. With the alpha-only
        /// blend, only its alpha reaches the target.
        /// </summary>
        private Texture2D alphaClearTexture;
        private Texture2D playerTexture;
        private Texture2D tileTexture;
        private Texture2D clickTexture;
        /// <summary>
        /// Holds lightMap once PrepareLights has run. Until the first PrepareLights it is null, and
        /// CheckPlayerLighting then does nothing and leaves RanOnce false.
        /// </summary>
        private Texture2D sceneTexture;
        
        private Player player;
        private PlayerInterface ui;
        private Map map;
        private GameMessage gameMessage;
        private GameCursor cursor;
        private Tutorial tutorial;
        private IntroScreen intro;
        private MenuScreen menu;
        private BootScreen boot;
        private DemoSplashScreen demo;
        private SettingsScreen settings;
        private LoadScreen load;
        private BMGLibrary.SoundManager sound;
        private QuitScreen quit;
        private GameTimer gameTimer;
        private System.Random random;

        /// <summary>
        /// TUTORIAL for level 0 and GAME for every other level, set by LoadCurrentLevel. It enables
        /// the tutorial tip spheres in UpdateMouse and picks the end-of-level message.
        /// </summary>
        private Constants.GameModes CurrentMode;
        /// <summary>
        /// Key of the state machine. Update's switch and Draw's if-chain both branch on it, and the
        /// mouse handlers change it when buttons are clicked.
        /// </summary>
        private Constants.GameStates CurrentState;
        /// <summary>
        /// The fps, timeSinceLastUpdate, updateInterval and framecount fields belong to
        /// CalculateFPS, which averages the frame count over windows of at least updateInterval
        /// seconds.
        /// </summary>
        private float fps;
        private float timeSinceLastUpdate;
        private float updateInterval = 1f;
        private float framecount;
        /// <summary>
        /// Horizontal shift applied after scaling in the widescreen fullscreen matrix. It stays 0
        /// when the desktop is not wider than the fixed drawing area.
        /// </summary>
        private float offset;
        /// <summary>
        /// Seconds spent in LOSE_GAME. A release there is acted on only once this reaches 5, and it
        /// is reset to 0 when the menu is entered.
        /// </summary>
        private float pauseTime;
        /// <summary>
        /// Seconds spent on the boot screen. HandleBootState compares it with 3 and 5 and resets it
        /// when the menu opens.
        /// </summary>
        private float time;
        private float scale = 1f;
        /// <summary>
        /// Desktop resolution read in the constructor. Only the ratio USER_WIDTH / USER_HEIGHT is
        /// used, to decide IsWideScreen.
        /// </summary>
        private float USER_WIDTH;
        private float USER_HEIGHT;
        private int viewportWidth;
        private int viewportHeight;
        /// <summary>
        /// Camera offset: screen position = world position + globalX/globalY. HandleGameState sets
        /// it so the player lands at the centre of the fixed drawing area. Mouse handlers subtract
        /// it to turn screen clicks into world points.
        /// </summary>
        private int globalX;
        private int globalY;
        /// <summary>
        /// Camera offset saved at the moment of a move click. DrawMouseClickAnimation subtracts it
        /// from the current offset so the click marker follows the world as the camera scrolls.
        /// </summary>
        private int lastGlobalX;
        private int lastGlobalY;
        /// <summary>
        /// Last cumulative scroll-wheel value seen. Only the change since the previous frame is
        /// passed to player.SetRotation.
        /// </summary>
        private int prevWheelValue;
        /// <summary>
        /// Seconds component (0 to 59) of total game time at the end of the last full game update.
        /// The timer step is the difference from this value.
        /// </summary>
        private int previousSecs;
        private int mouseX;
        private int mouseY;
        /// <summary>
        /// Index of the stair door in the current room's Doors list. HandleObjectManipulation
        /// writes it just before starting actionTimer, and HandleAction reads it when the timer is
        /// due.
        /// </summary>
        private int actionIndex;
        /// <summary>
        /// CurrentLevel is the level to load next. SavedLevel is the highest level written to the
        /// save, so LoadCurrentLevel saves only when progress goes past it.
        /// </summary>
        private int CurrentLevel;
        private int SavedLevel;
        /// <summary>
        /// Click latch shared by every mouse handler: a press sets it and the next release acts on
        /// it and clears it. Holding the button therefore triggers one action, not one per frame.
        /// </summary>
        private bool mouseLeftButtonState;
        private bool mouseRightButtonState;
        /// <summary>
        /// True once an action needing a target (steal, pick lock, disarm) has been chosen from the
        /// action menu. The next left click is then taken as the target instead of a move.
        /// </summary>
        private bool awaitingTarget;
        /// <summary>
        /// Set when a click moves the player. Draw then calls DrawMouseClickAnimation, which draws
        /// only while player.bMove is true.
        /// </summary>
        private bool drawClick;
        /// <summary>
        /// False until CheckPlayerLighting reads the lightmap pixel once. Until then
        /// HandleGameState runs the lighting check on every GAME frame.
        /// </summary>
        private bool RanOnce;
        /// <summary>
        /// Set when the player escapes through a window holding a stolen item that is not the
        /// objective. HandleGameState turns it into the objective-fail message and LOSE_GAME.
        /// </summary>
        private bool WrongObjective;
        /// <summary>
        /// Makes the "transmission" cue play once for each time a game message is shown. Draw
        /// clears it when the message is hidden.
        /// </summary>
        private bool PlayedOnce;
        /// <summary>
        /// Set when a steal happens while the alarm is not disarmed. HandleGameState uses it to
        /// show the disarm-fail message once the alert is sounded.
        /// </summary>
        private bool FailedSteal;
        private Vector2 centerScreen;
        private Vector2 clickPosition;
        private string hintText = string.Empty;

        /// <summary>
        /// Timer whose Elapsed event runs on a thread-pool thread after ACTION_INTERVAL. It is
        /// started by a stair click and stopped in HandleAction and LoadCurrentLevel, and left
        /// running it would keep firing.
        /// </summary>
        System.Timers.Timer actionTimer;
        // Set on the timer's thread when actionTimer fires; HandleGameState then runs HandleAction.
        private volatile bool stairsDue;

        /// <summary>
        /// Set once in the constructor from the desktop's aspect ratio. Static, so other types can
        /// read it without a reference to the game.
        /// </summary>
        public static bool IsWideScreen = false;
        /// <summary>
        /// Copied from settings.IsFullScreen at the start of every Update. Draw, ClearAlphaToOne
        /// and DrawBackground read it to choose the matrix and region sizes.
        /// </summary>
        public static bool IsFullScreen = false;
        /// <summary>
        /// Transform passed to the sprite batch when drawing fullscreen: a scale and offset in
        /// widescreen, plain translation by zero otherwise.
        /// </summary>
        public static Matrix matrix;

        // Batch states that XNA 3.1 set on the device after Begin (see DrawLightMap,
        // ClearAlphaToOne and the lightmap pass in Draw).
        private readonly BlendState LightBlend = new BlendState
        {
            ColorSourceBlend = Blend.DestinationAlpha, ColorDestinationBlend = Blend.One, ColorBlendFunction = BlendFunction.Add,
            AlphaSourceBlend = Blend.One, AlphaDestinationBlend = Blend.Zero
        };
        /// <summary>
        /// Copy blend in which source replaces destination. The write mask limits it to the alpha
        /// channel, so the colour of lights already drawn to the lightmap is kept.
        /// </summary>
        private readonly BlendState AlphaClearBlend = new BlendState
        {
            ColorSourceBlend = Blend.One, ColorDestinationBlend = Blend.Zero, AlphaSourceBlend = Blend.One,
            AlphaDestinationBlend = Blend.Zero, ColorWriteChannels = ColorWriteChannels.Alpha
        };
        /// <summary>
        /// Makes the colour result source × destination. Alpha is also multiplied by the source
        /// alpha, which ClearAlphaToOne set to one in the lightmap. Example: a lightmap pixel of
        /// (0.5, 0.5, 0.5, 1) over a scene pixel of (0.8, 0.6, 0.4) gives (0.4, 0.3, 0.2).
        /// </summary>
        private readonly BlendState MultiplyBlend = new BlendState
        {
            ColorSourceBlend = Blend.Zero, ColorDestinationBlend = Blend.SourceColor, ColorBlendFunction = BlendFunction.Add,
            AlphaSourceBlend = Blend.Zero, AlphaDestinationBlend = Blend.SourceColor
        };

        #endregion

        #region Constructor (Initialize, Start)
        /// <summary>
        /// Create an instance of the Game class
        /// </summary>
        public SlinkGame()
        {
            // The GraphicsDeviceManager has to be made in the constructor, so that the device
            // exists by the time Initialize runs.
            graphics = new GraphicsDeviceManager(this);

            // The desktop's current display mode is read before any window or device changes it,
            // so the aspect test below sees the real screen.
            DisplayMode screen = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
            USER_WIDTH = screen.Width;
            USER_HEIGHT = screen.Height;

            // Compares the desktop's width-to-height ratio with the fixed drawing area's. For
            // example, a 1920x1080 desktop gives about 1.78, which counts as widescreen against a
            // 4:3 area's 1.33 but not against an area that is already as wide.
            if ((USER_WIDTH / USER_HEIGHT) > ((float)Constants.FIXED_DRAWING_WIDTH / (float)Constants.FIXED_DRAWING_HEIGHT))
            {
                IsWideScreen = true;
                // Vertical scale is the ratio of the widescreen drawing height to the normal
                // drawing height.
                scale = (float)Constants.FIXED_DRAWING_WIDESCREEN_HEIGHT / (float)Constants.FIXED_DRAWING_HEIGHT;

                // Half the difference between the widescreen and normal drawing widths, which
                // centres the normal area horizontally, less FUDGE_FACTOR.
                offset = ((Constants.FIXED_DRAWING_WIDESCREEN_WIDTH - Constants.FIXED_DRAWING_WIDTH) / 2f) - Constants.FUDGE_FACTOR;

                // Scales x by a fixed factor and y by scale, then shifts right by offset. Begin
                // calls use this matrix only when IsFullScreen is true.
                matrix = Matrix.CreateScale(1.0667f, scale, 0f) * Matrix.CreateTranslation(offset, 0f, 0f);
            }
            else
            {
                // On a desktop no wider than the drawing area the matrix is a zero translation, so
                // fullscreen drawing is left unmoved.
                matrix = Matrix.CreateTranslation(0f, 0f, 0f);
            }

            // The back buffer is always the fixed drawing size whatever the desktop size. Screen
            // coordinates and the lightmap are therefore in these units.
            graphics.PreferredBackBufferWidth = Constants.FIXED_DRAWING_WIDTH;
            graphics.PreferredBackBufferHeight = Constants.FIXED_DRAWING_HEIGHT;

            // Multisampling is not requested: a display without multisampled visuals (Xvfb)
            // cannot create the device. The lightmap copies the device's sample count.
            graphics.PreferMultiSampling = false;
            // With a variable time step, Update and Draw run once per frame with the real elapsed
            // time. That is why timers here add ElapsedGameTime instead of counting frames.
            IsFixedTimeStep = false;

            Content.RootDirectory = "Content";
            // The timer is only created here. Its Elapsed handler is attached in Initialize, and
            // it does not run until a stair click starts it.
            actionTimer = new System.Timers.Timer(Constants.ACTION_INTERVAL);

            // Registered as a game component, so base.Initialize and base.Update drive the sound
            // manager along with the game.
            sound = new BMGLibrary.SoundManager(this, "Slink_Audio");
            Components.Add(sound);

            // Used only by LoadCurrentLevel to pick the hint shown on the intro screen.
            random = new System.Random();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The graphics device exists by Initialize. Its viewport is read here, before
            // base.Initialize, so centerScreen is ready when LoadContent and BuildObjectList place
            // the cursor.
            viewportWidth = graphics.GraphicsDevice.Viewport.Width;
            viewportHeight = graphics.GraphicsDevice.Viewport.Height;

            // Integer division before the conversion to Vector2, so an odd viewport size rounds
            // the centre down.
            centerScreen = new Vector2(viewportWidth / 2, viewportHeight / 2);

            // The handler is attached once. It only flags the firing, and HandleAction then runs on
            // the game's thread in HandleGameState.
            actionTimer.Elapsed += delegate { stairsDue = true; };

            // In the XNA Game class, base.Initialize calls LoadContent. All content loading
            // therefore happens after the viewport fields above are set.
            base.Initialize();
        }
        #endregion

        #region Methods

        #region HandleAction Method
        /// <summary>
        /// Moves the player up or down the stairs of a building.
        /// Calls itself iteratively until arriving at the top or bottom floor
        /// </summary>
        /// <param name="sender">The Object that sent the event</param>
        /// <param name="e">The Event object</param>
        private void HandleAction(object sender, ElapsedEventArgs e)
        {
            // This runs in HandleGameState once actionTimer has fired. actionIndex must already hold
            // the chosen stair door, which HandleObjectManipulation sets just before it starts the
            // timer.
            player.CurrentAction = Constants.PlayerActions.USE_STAIRS;

            // The three assignments read the same door before CurrentRoom is replaced. If
            // CurrentRoom changed first, the next two reads would index the destination room's
            // Doors list with the old actionIndex.
            player.Position = map.Rooms[player.CurrentRoom].Doors[actionIndex].StairDestination;
            player.CurrentLevel = map.Rooms[player.CurrentRoom].Doors[actionIndex].DestinationLevel;
            player.CurrentRoom = map.Rooms[player.CurrentRoom].Doors[actionIndex].ConnectsTo;
            // Clears any walk still in progress, so the player does not keep heading for a target
            // clicked before climbing the stairs.
            player.bMove = false;

            // The timer would fire again every interval if left running, and each firing would
            // queue another stair move.
            actionTimer.Stop();
        }
        #endregion

        #region BuildObjectList Method
        private void BuildObjectList()
        {
            // Each screen's static members must be set before its first instance is built, because
            // the instances draw with those shared objects. The sprite batch and fonts come from
            // LoadContent, which has to load them before calling this method.
            DemoSplashScreen.InitializeStaticMembers(spriteBatch, testFont, Content.Load<Texture2D>(@"Textures//demo_screen"));
            demo = new DemoSplashScreen();

            QuitScreen.InitializeStaticMembers(spriteBatch, Content.Load<Texture2D>(@"Textures//abort_screen"), textFont);
            quit = new QuitScreen();

            LoadScreen.InitializeStaticMembers(spriteBatch, Content.Load<Texture2D>(@"Textures//load_screen"), textFont);
            load = new LoadScreen();

            SettingsScreen.InitializeStaticMembers(spriteBatch, Content.Load<Texture2D>(@"Textures//settings_screen"),
                Content.Load<Texture2D>(@"Textures//fullscreenOn"), Content.Load<Texture2D>(@"Textures//button"),
                Content.Load<Texture2D>(@"Textures//fullscreenBox"), textFont);
            // settings is created here, before LoadGameSettings at the end of this method writes
            // its volume and fullscreen values into it. The map is built only after those settings
            // are applied.
            settings = new SettingsScreen();

            BootScreen.InitializeStaticMembers(spriteBatch, testFont, Content.Load<Texture2D>(@"Textures//boot_logo"));
            boot = new BootScreen();

            MenuScreen.InitializeStaticMembers(spriteBatch, Content.Load<Texture2D>(@"Textures//background"), Content.Load<Texture2D>(@"Textures//title_sheet"),
                Content.Load<Texture2D>(@"Textures//start_game"), Content.Load<Texture2D>(@"Textures//quit_game"),
                Content.Load<Texture2D>(@"Textures//title_highlight"), testFont);
            menu = new MenuScreen();

            IntroScreen.InitializeStaticMembers(spriteBatch, Content.Load<Texture2D>(@"Textures//background"), introFont,
                levelFont, Content.Load<Texture2D>(@"Textures//continue"));
            intro = new IntroScreen();

            Tutorial.InitializeStaticMembers(spriteBatch);
            tutorial = new Tutorial();

            Text.InitializeStaticMembers(spriteBatch);

            // The game timer draws with timerFont, which LoadContent loads before calling this
            // method.
            gameTimer = new GameTimer(timerFont);

            GameMessage.InitializeStaticMembers(spriteBatch, Content.Load<Texture2D>(@"Textures//dialog"),
                Content.Load<Texture2D>(@"Textures//speaker"), textFont);
            gameMessage = new GameMessage();

            GameCursor.InitializeStaticMembers(spriteBatch, Content.Load<Texture2D>(@"Textures//cursor_sheet"));
            cursor = new GameCursor();
            // The cursor starts at the viewport centre worked out in Initialize, before any mouse
            // state has been read.
            cursor.Position = centerScreen;


            // Room's shared textures and fonts are given once here, and every room built later by
            // the Map draws with them.
            Room.InitializeStaticMembers(this, spriteBatch, Content.Load<Texture2D>(@"Textures//ceiling_light"),
                Content.Load<Texture2D>(@"Textures//skylight"),
                Content.Load<Texture2D>(@"Textures//wall_light"), Content.Load<Texture2D>(@"Textures//glass_light"),
                Content.Load<Texture2D>(@"Textures//flourescent_light"), Content.Load<Texture2D>(@"Textures//window_light"),
                Content.Load<Texture2D>(@"Textures//basement_light"), Content.Load<Texture2D>(@"Textures//wall_sheet"),
                Content.Load<Texture2D>(@"Textures//door_light"), Content.Load<Texture2D>(@"Textures//decal"),
                Content.Load<Texture2D>(@"Textures//art_sheet"), Content.Load<Texture2D>(@"Textures//missingart"),
                Content.Load<Texture2D>(@"Textures//alarm"), Content.Load<Texture2D>(@"Textures//door_sheet"),
                Content.Load<Texture2D>(@"Textures//debug"), Content.Load<Texture2D>(@"Textures//pillar"),
                Content.Load<Texture2D>(@"Textures//display"), Content.Load<Texture2D>(@"Textures//plant"),
                Content.Load<Texture2D>(@"Textures//desk"), Content.Load<Texture2D>(@"Textures//chair"),
                Content.Load<Texture2D>(@"Textures//exit_sign"), Content.Load<Texture2D>(@"Textures//sign"),
                Content.Load<Texture2D>(@"Textures//filecabinet"), Content.Load<Texture2D>(@"Textures//velvet_rope"),
                Content.Load<Texture2D>(@"Textures//sm_rug"), Content.Load<Texture2D>(@"Textures//lg_rug"),
                Content.Load<Texture2D>(@"Textures//art"), Content.Load<Texture2D>(@"Textures//beam"),
                Content.Load<Texture2D>(@"Textures//alert_light"), Content.Load<Texture2D>(@"Textures//floor_sheet"),
                Content.Load<Texture2D>(@"Textures//window_sheet"), Content.Load<Texture2D>(@"Textures//exit_sign_light"),
                Content.Load<Texture2D>(@"Textures//alarm_light"), Content.Load<Texture2D>(@"Textures//message"),
                Content.Load<Texture2D>(@"Textures//sign2"), Content.Load<Texture2D>(@"Textures//warning"),
                Content.Load<Texture2D>(@"Textures//window"), Content.Load<Texture2D>(@"Textures//postit"),
                font, handwrittenFont, Content.Load<Texture2D>(@"Textures//tapestry"));

            // Sentry and Guard share the same sheet, flashlight, footprints and sonar textures and
            // the same size value. Only Sentry also receives the sound manager.
            Sentry.InitializeStaticMembers(spriteBatch, Content.Load<Texture2D>(@"Textures//guardSheet"),
                Content.Load<Texture2D>(@"Textures//flashlight"), Content.Load<Texture2D>(@"Textures//footprints"),
                Content.Load<Texture2D>(@"Textures//sonar"), 32f, sound);

            Guard.InitializeStaticMembers(spriteBatch, Content.Load<Texture2D>(@"Textures//guardSheet"),
                Content.Load<Texture2D>(@"Textures//flashlight"), Content.Load<Texture2D>(@"Textures//footprints"),
                Content.Load<Texture2D>(@"Textures//sonar"), 32f);

            // Cameras get only the sprite batch and their own texture.
            SecurityCamera.InitializeStaticMembers(spriteBatch, Content.Load<Texture2D>(@"Textures//camera"));

            // Load save game settings.
            LoadGameSettings();

            // Create the defined map layout.
            map = new Map(sound);
        }

        #endregion

        #region LoadContent Method

        /// <summary>
        /// Loads assets in the order later code needs them. The sprite batch and fonts come first,
        /// then the Player and ProgressBar statics, then BuildObjectList, which uses those fonts.
        /// The interface, render target and alpha texture follow, and the state is set to BOOT
        /// last.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // MonoGame's SpriteEffect stands in for the Blur shader, which can't be built here.
            blurEffect = new SpriteEffect(GraphicsDevice);

            // Load Fonts.
            introFont = Content.Load<SpriteFont>(@"Fonts//introFont");
            // Every font is loaded before BuildObjectList runs, since the static initializers
            // there take textFont, testFont, introFont, levelFont, handwrittenFont and font.
            sublevelFont = Content.Load<SpriteFont>(@"Fonts//sublevelFont");
            levelFont = Content.Load<SpriteFont>(@"Fonts//levelFont");
            testFont = Content.Load<SpriteFont>(@"Fonts//testFont");
            textFont = Content.Load<SpriteFont>(@"Fonts//textFont");
            handwrittenFont = Content.Load<SpriteFont>(@"Fonts//handwrittingFont");
            menuFont = Content.Load<SpriteFont>(@"Fonts//menuFont");
            timerFont = Content.Load<SpriteFont>(@"Fonts//timerFont");
            titleFont = Content.Load<SpriteFont>(@"Fonts//titleFont");
            stencilFont = Content.Load<SpriteFont>(@"Fonts//stencilFont");
            font = Content.Load<SpriteFont>(@"Fonts//font");
            progressFont = Content.Load<SpriteFont>(@"Fonts//progressFont");

            // Load Textures.
            clickTexture = Content.Load<Texture2D>(@"Textures//click");

            // The player sheet is kept in a field and also handed to Player's shared members,
            // together with the flashlight and spray textures.
            playerTexture = Content.Load<Texture2D>(@"Textures//playerSheet");
            Player.InitializeStaticMembers(spriteBatch, playerTexture,
                Content.Load<Texture2D>(@"Textures//flashlight"), Content.Load<Texture2D>(@"Textures//spray"));

            // ProgressBar statics are set here, before any Player exists, because the player draws
            // its progress bar with them.
            ProgressBar.InitializeStaticMembers(spriteBatch, Content.Load<Texture2D>(@"Textures//progressbar"), progressFont);

            // Builds the screens, shared object statics and the map, and loads the saved settings.
            // It needs the sprite batch and fonts above.
            BuildObjectList();

            // Tile used by DrawBackground. It is drawn with a wrapping sampler to fill the drawing
            // area.
            tileTexture = Content.Load<Texture2D>(@"Textures//tile");

            // PlayerInterface statics must be set before the constructor on the next line, which
            // uses the same fonts and the graphics device.
            PlayerInterface.InitializeStaticMembers(spriteBatch, Content.Load<Texture2D>(@"Textures//icon_sheet"),
                Content.Load<Texture2D>(@"Textures//polaroid"), Content.Load<Texture2D>(@"Textures//paperclip"),
                Content.Load<Texture2D>(@"Textures//player_ui"), Content.Load<Texture2D>(@"Textures//level_ui"),
                Content.Load<Texture2D>(@"Textures//player_state"), Content.Load<Texture2D>(@"Textures//listen"),
                Content.Load<Texture2D>(@"Textures//joystick"), Content.Load<Texture2D>(@"Textures//controls"),
                Content.Load<Texture2D>(@"Textures//settings"),
                sublevelFont, textFont, Content.Load<Texture2D>(@"Textures//postit"),
                Content.Load<Texture2D>(@"Textures//abort"), Content.Load<Texture2D>(@"Textures//sidebar"),
                Content.Load<Texture2D>(@"Textures//bottombar"), Content.Load<Texture2D>(@"Textures//load_icon"));
            // The single interface instance, updated each game frame with the camera offset and
            // drawn over the lit scene.
            ui = new PlayerInterface(levelFont, sublevelFont, graphics.GraphicsDevice);

            // Decibel meter statics, used when the player draws its noise meter in Draw.
            DecibelMeter.InitializeStaticMembers(spriteBatch, Content.Load<Texture2D>(@"Textures//meter"));

            // Creates lightMap for the current back buffer. If the saved settings turned
            // fullscreen on inside BuildObjectList, a lightMap was already made there and this
            // call replaces it.
            CreateRenderTarget();

            // The alpha texture must be loaded before the first level is drawn, because
            // PrepareLights calls ClearAlphaToOne on every light.
            alphaClearTexture = Content.Load<Texture2D>(@"Textures//AlphaOne");

            // The game always starts on the boot screen. HandleBootState moves it to the menu
            // after 5 seconds or on a click.
            CurrentState = Constants.GameStates.BOOT;
        }
        #endregion

        #region UnloadContent Method

        protected override void UnloadContent()
        {
            // The effect, timer and render target are disposed here, while the content manager
            // keeps ownership of the textures and fonts it loaded.
            blurEffect.Dispose();
            actionTimer.Dispose();
            lightMap.Dispose();

            base.UnloadContent();
        }
        #endregion

        #region Draw Methods

        #region Animation Methods

        /// <summary>
        /// Draws a transparent circle around where the user clicked
        /// to indicate the players' position on the map and at what angle
        /// the player is facing, whether they should move forward or not.
        /// </summary>
        /// <param name="gameTime"></param>
        private void DrawMouseClickAnimation(GameTime gameTime)
        {
            // The marker is drawn only while the player is still walking toward the click.
            if (player.bMove)
            {
                // Camera travel since the click. Added to the click's screen position, it gives
                // clickPosition − lastGlobalX, the click's fixed world point. For example, a click
                // at screen x 500 with lastGlobalX −600 is world x 1100 however far the camera
                // moves afterwards.
                int xCamTravel = globalX - lastGlobalX;
                int yCamTravel = globalY - lastGlobalY;

                // The distance is capped at 100 so the opacity stays within a byte. Opacity grows with
                // it: a distance of 50 gives (50/100)*255 = 127.
                float distance = Math.Min(100f, Vector2.Distance(player.Position,
                    new Vector2(clickPosition.X - globalX + xCamTravel, clickPosition.Y - globalY + yCamTravel)));
                // The distance is capped at 100, so the product stays within 0 to 255 before the
                // byte cast. At the click point the marker fades to 0.
                byte opacity = (byte)((distance / 100f) * 255f);

                // Fullscreen drawing goes through the scale/offset matrix, so the marker lines up
                // with the rest of the fullscreen scene.
                if (IsFullScreen)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive,
                        null, null, null, null, matrix);
                }
                else
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null);
                }

                // The screen position follows the camera by adding its travel since the click, and
                // is dropped by half a player frame height. The origin is the texture centre, so
                // the marker is centred on that point at 0.6 scale.
                spriteBatch.Draw(clickTexture, new Vector2(clickPosition.X + xCamTravel, clickPosition.Y + yCamTravel + (Constants.FRAME_HEIGHT / 2f)),
                    null, new Color((byte)255, (byte)255, (byte)255, opacity), 0, new Vector2(clickTexture.Width / 2f,
                    clickTexture.Height / 2f), .6f, SpriteEffects.None, 1);

                spriteBatch.End();
            }
        }

        #endregion

        #region LoadCurrentLevel Method

        /// <summary>
        /// A method to load the informaiton regarding the current level.
        /// This loads the map data, as well as the objects in the 
        /// levels
        /// </summary>
        private void LoadCurrentLevel()
        {
            // The map is cleared before loading, so no rooms, sentries or alert state carry over
            // from the previous level.
            map.ResetMap();
            // Per-level failure flags are cleared before any lose checks run for the new level.
            FailedSteal = false;
            WrongObjective = false;
            // A half-chosen steal, pick-lock or disarm action from the last level is discarded.
            awaitingTarget = false;
            // A stair move still waiting from the last level is dropped with it.
            actionTimer.Stop();
            // Cleared together with the timer stop above, because a stair move already flagged by
            // the timer thread would otherwise still run on the next game update.
            stairsDue = false;
            if (gameMessage != null)
            {
                // The tutorial tip index and the message box are reset, so the new level opens
                // without last level's message.
                gameMessage.TipIndex = 0;
                gameMessage.DisplayMessage = false;
            }

            // Pick a random hint.
            if (random != null)
            {
                // Random.Next's upper bound is exclusive, so the index runs from 0 to the last
                // hint.
                hintText = Constants.HINTS[random.Next(0, Constants.HINTS.GetLength(0))];
            }

            // If Level was loaded successfully.
            if (map.LoadLevel(CurrentLevel))
            {
                // Build the objective list from the map data.

                if ((CurrentLevel).Equals(0))
                {
                    // Level 0 is the tutorial, and every other level is played in GAME mode.
                    CurrentMode = Constants.GameModes.TUTORIAL;
                }
                else
                {
                    CurrentMode = Constants.GameModes.GAME;
                }

                // The countdown restarts with the loaded level's own time limit.
                gameTimer.ResetTimer(map.TimeLimit);

                // The player starts at the first window in room 0 marked IsStart. If no window
                // there is marked, no Player is created and player keeps its previous value.
                for (int i = 0; i < map.Rooms[0].Windows.Count; i++)
                {
                    if (map.Rooms[0].Windows[i].IsStart)
                    {
                        // A new Player is built per level, on room 0's level, so no position,
                        // action or stolen item carries over.
                        player = new Player(map.Rooms[0].Windows[i].StartPosition, map.Rooms[0].Level);

                        // In tutorial mode.
                        if ((CurrentMode).Equals(Constants.GameModes.TUTORIAL))
                        {
                            // Only tutorial players get the tutorial reference, a fresh one each
                            // run since escaping replaces its tips. In GAME mode the field is left
                            // as Player sets it.
                            tutorial = new Tutorial();
                            // The tutorial tips are available to the player only in tutorial mode.
                            player.tutorial = tutorial;
                        }

                        // Later start windows in room 0 are ignored once one has been used.
                        break;
                    }
                }

                // The intro dialog comes first, and its continue button moves the game to GAME.
                CurrentState = Constants.GameStates.DIALOG;
            }
            else
            {
                // When LoadLevel returns false, the game goes to the demo splash screen, where a
                // click exits the game. The return also skips the save below.
                CurrentState = Constants.GameStates.DEMO_SPLASH;
                return;
            }

            // Progress is saved only when the loaded level is past the last saved one. For
            // example, with SavedLevel 2, loading level 3 writes 3, while reloading level 2 from
            // the load screen writes nothing.
            if (SavedLevel < CurrentLevel)
            {
                load.SaveGame(CurrentLevel);
                SavedLevel = CurrentLevel;
            }
        }
        #endregion

        #region CalculateFPS Method

        /// <summary>
        /// Counts frames until more than updateInterval seconds have passed, then divides. For
        /// example, 61 frames over 1.01 s gives about 60.4 fps, and 0.01 s is carried into the next
        /// window.
        /// </summary>
        private void CalculateFPS(GameTime gameTime, Player player)
        {
            float timeDifference = (float)gameTime.ElapsedGameTime.TotalSeconds;
            framecount++;
            timeSinceLastUpdate += timeDifference;

            if (timeSinceLastUpdate > updateInterval)
            {
                // Uses the real time the frames took, not updateInterval, so a window that overran
                // by a frame is still averaged correctly.
                fps = framecount / timeSinceLastUpdate;
                framecount = 0;
                // The overshoot is subtracted instead of zeroing, so the counting windows do not
                // drift over time.
                timeSinceLastUpdate -= updateInterval;
            }

            // The readout includes the player's position, so it is drawn only once a level has
            // built a player.
            if (player != null)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null);
                spriteBatch.DrawString(testFont, " FPS: " + fps.ToString() + " - " + player.Position,
                    Vector2.Zero, Color.Red);

                spriteBatch.End();
            }
        }
        #endregion

        #region DrawBackground

        /// <summary>
        /// Clears the back buffer to the fill colour, then tiles the floor texture across the whole
        /// drawing area.
        /// </summary>
        private void DrawBackground()
        {
            graphics.GraphicsDevice.Clear(Constants.FILL_COLOR);

            // The normal region matches the fixed back buffer. The source rectangle, larger than
            // the tile texture, is what makes the wrapping sampler repeat it.
            Rectangle region = new Rectangle(0, 0, Constants.FIXED_DRAWING_WIDTH, Constants.FIXED_DRAWING_HEIGHT);
            Vector2 position = Vector2.Zero;

            // In widescreen fullscreen the fullscreen matrix stretches the scene, so the
            // background covers the larger widescreen area.
            if (IsFullScreen && IsWideScreen)
            {
                region = new Rectangle(0, 0, Constants.FIXED_DRAWING_WIDESCREEN_WIDTH, Constants.FIXED_DRAWING_WIDESCREEN_HEIGHT);
            }

            // Set the sampler state to wrap mode so the texture will tile instead of smear.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearWrap, null, null, null);

            // No transform matrix is passed to this batch, so the background is drawn in
            // back-buffer units whether or not the game is fullscreen.
            spriteBatch.Draw(tileTexture, position, region, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);

            spriteBatch.End();
        }
        #endregion

        #region CheckPlayerLighting

        /// <summary>
        /// Checks to see if the player is in a lighted area.
        /// </summary>
        private void CheckPlayerLighting()
        {
            // Any exception during the read is dropped. player.InLight then keeps its last value
            // and RanOnce stays false, so the check runs again on the next GAME update.
            try
            {
                if (sceneTexture != null)
                {
                    // The camera keeps the player at the screen centre, so the single lightmap
                    // pixel at the viewport centre is the light falling on the player.
                    Rectangle region = new Rectangle(viewportWidth / 2, viewportHeight / 2, 1, 1);
                    Color[] cPixel = new Color[1];

                    // Unset the texture on the device before trying to copy from it so we don't get an equal and/or opposite reaction.
                    GraphicsDevice.Textures[0] = null;

                    // Copies just that one pixel from the render target into cPixel.
                    sceneTexture.GetData(0, region, cPixel, 0, 1);
                    // The lightmap is cleared to PLAYER_IN_SHADOWS_COLOR, so any other colour
                    // means some light was drawn over the player. A lit flashlight counts as light
                    // whatever the pixel shows.
                    if (!cPixel[0].Equals(Constants.PLAYER_IN_SHADOWS_COLOR) || player.IsFlashlightOn)
                    {
                        player.InLight = true;
                    }
                    else
                    {
                        player.InLight = false;
                    }

                    // Set only after a successful read, which lets HandleGameState stop forcing
                    // the check on every frame.
                    RanOnce = true;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Listen Method
        /// <summary>
        /// Animates the Listen meter and draws footprints of sentries and NPC's
        /// </summary>
        private void Listen()
        {
            // The listen meter is drawn first. Footprints are then drawn for sentries and guards
            // outside the player's room but within the listen radius.
            ui.DrawListen();

            foreach (Sentry sentry in map.Sentries)
            {
                if (!sentry.CurrentRoom.Equals(player.CurrentRoom))
                {
                    // Squared distance against squared radius avoids a square root. For example, a
                    // radius of 100 gives 10000, so a sentry 80 across and 60 down (6400 + 3600 =
                    // 10000) is just heard.
                    float distance = Vector2.DistanceSquared(sentry.Position, player.Position);
                    if (distance <= player.GetListenSphere().Radius * player.GetListenSphere().Radius)
                    {
                        // No footprints are drawn while the adjacent room is being drawn, in this
                        // loop and in the guard loop below.
                        if (!map.bDrawAdjacentRoom)
                        {
                            sentry.DrawFootsteps(globalX, globalY);
                        }
                    }
                }
            }
            // Guards are checked room by room, only on the player's level and not in the player's
            // own room. The sentry loop above has no level test.
            for (int i = 0; i < map.Rooms.Count; i++)
            {
                if (map.Rooms[i].Level.Equals(player.CurrentLevel))
                {
                    foreach (Guard guard in map.Rooms[i].Guards)
                    {
                        if (!i.Equals(player.CurrentRoom))
                        {
                            float distance = Vector2.DistanceSquared(guard.Position, player.Position);
                            if (distance <= player.GetListenSphere().Radius * player.GetListenSphere().Radius)
                            {
                                if (!map.bDrawAdjacentRoom)
                                {
                                    guard.DrawFootsteps(globalX, globalY);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region PrepareLights Method

        /// <summary>
        /// Redraws the whole lightmap each frame. It clears to the shadow colour, draws wall
        /// blueprints of other nearby rooms on the same level, then adds the current room's lights,
        /// the actors' lights and the adjacent room's lights. Finally it fixes alpha to one and
        /// returns drawing to the back buffer.
        /// </summary>
        private void PrepareLights()
        {
            // Set the render target.
            GraphicsDevice.SetRenderTarget(lightMap);

            // Clear the lightmap.
            GraphicsDevice.Clear(Constants.PLAYER_IN_SHADOWS_COLOR);

            // Draw all walls.
            for (int i = 0; i < map.Rooms.Count; i++)
            {
                // Walls of other rooms are drawn to the lightmap only if those rooms are on the
                // player's level and within range. The current room and the adjacent room, while it
                // is drawn, are left out.
                if (!i.Equals(player.CurrentRoom) && !(map.bDrawAdjacentRoom && i.Equals(map.AdjacentRoomIndex)))
                {
                    // Rooms on other levels or outside CheckRoomRange are skipped entirely, which
                    // keeps the number of batches per frame down.
                    if (map.Rooms[i].Level.Equals(player.CurrentLevel) && map.CheckRoomRange(i, player))
                    {
                        for (int j = 0; j < map.Rooms[i].Blueprint.Count; j++)
                        {
                            // This checks to see if the blueprint being processed is too close to the player,
                            // this prevents the wall from drawing over the player's flashlight beam (fixes bug).
                            bool tooClosePlayer = false;
                            // A blueprint within 5 units (25 squared) of any blueprint of the
                            // current room is skipped, which leaves out walls shared with the room
                            // the player is in. The loop does not stop at the first match.
                            for (int k = 0; k < map.Rooms[player.CurrentRoom].Blueprint.Count; k++)
                            {
                                float distance = Vector2.DistanceSquared(map.Rooms[i].Blueprint[j].Position, map.Rooms[player.CurrentRoom].Blueprint[k].Position);
                                if (distance <= 5 * 5)
                                {
                                    tooClosePlayer = true;
                                }
                            }

                            // The adjacent room's walls are also used for the test. When
                            // AdjacentRoomIndex holds 255 the test is skipped, so 255 is not used
                            // as a room index here.
                            if (!map.AdjacentRoomIndex.Equals((byte)255))
                            {
                                for (int k = 0; k < map.Rooms[map.AdjacentRoomIndex].Blueprint.Count; k++)
                                {
                                    float distance = Vector2.DistanceSquared(map.Rooms[i].Blueprint[j].Position, map.Rooms[map.AdjacentRoomIndex].Blueprint[k].Position);
                                    if (distance <= 5 * 5)
                                    {
                                        tooClosePlayer = true;
                                    }
                                }
                            }

                            if (!tooClosePlayer)
                            {
                                DrawLightMap(map.Rooms[i].Blueprint[j]);
                            }
                        }

                    }
                }
            }

            // Door, objective, window and alarm highlights are drawn only where
            // HandleObjectDetection has set ActivateLight, so hover feedback shows up as coloured
            // light.
            for (int i = 0; i < map.Rooms[player.CurrentRoom].Doors.Count; i++)
            {
                if (map.Rooms[player.CurrentRoom].Doors[i].ActivateLight)
                {
                    DrawLightMap(map.Rooms[player.CurrentRoom].Doors[i].Light);
                }
            }
            for (int i = 0; i < map.Rooms[player.CurrentRoom].ObjectiveList.Count; i++)
            {
                if (map.Rooms[player.CurrentRoom].ObjectiveList[i].ActivateLight)
                {
                    DrawLightMap(map.Rooms[player.CurrentRoom].ObjectiveList[i].Light);
                }
            }
            for (int i = 0; i < map.Rooms[player.CurrentRoom].Windows.Count; i++)
            {
                if (map.Rooms[player.CurrentRoom].Windows[i].ActivateLight)
                {
                    DrawLightMap(map.Rooms[player.CurrentRoom].Windows[i].Light);
                }
            }
            if (map.Rooms[player.CurrentRoom].Alarm != null)
            {
                if (map.Rooms[player.CurrentRoom].Alarm.ActivateLight)
                {
                    DrawLightMap(map.Rooms[player.CurrentRoom].Alarm.Highlight);
                }
            }
            // Only objects that carry their own light add to the lightmap.
            for (int i = 0; i < map.Rooms[player.CurrentRoom].Objects.Count; i++)
            {
                if (map.Rooms[player.CurrentRoom].Objects[i].Light != null)
                {
                    DrawLightMap(map.Rooms[player.CurrentRoom].Objects[i].Light);
                }
            }
            // During an alert the room's alert light is added on top of its normal lighting.
            if (map.IsAlertSounded)
            {
                DrawLightMap(map.Rooms[player.CurrentRoom].AlertLight);
            }

            // The player's flashlight counts only while switched on. CheckPlayerLighting also
            // treats the player as lit whenever it is on.
            if (player.IsFlashlightOn)
            {
                DrawLightMap(player.Flashlight);
            }

            // Sentries roam between rooms, so a sentry's flashlight is drawn only while it is in
            // the player's room. The adjacent room is handled below.
            for (int i = 0; i < map.Sentries.Count; i++)
            {
                if (map.Sentries[i].CurrentRoom.Equals(player.CurrentRoom))
                {
                    DrawLightMap(map.Sentries[i].Flashlight);
                }
            }
            // Guards belong to a room's list and are drawn unless their flashlight is off.
            for (int i = 0; i < map.Rooms[player.CurrentRoom].Guards.Count; i++)
            {
                if (!map.Rooms[player.CurrentRoom].Guards[i].FlashlightOff)
                {
                    DrawLightMap(map.Rooms[player.CurrentRoom].Guards[i].Flashlight);
                }
            }

            // The alarm's own light is drawn whenever the room has an alarm, separately from the
            // hover highlight above.
            if (map.Rooms[player.CurrentRoom].Alarm != null)
            {
                DrawLightMap(map.Rooms[player.CurrentRoom].Alarm.Light);
            }
            // Room lights are drawn without any condition.
            for (int i = 0; i < map.Rooms[player.CurrentRoom].Lights.Count; i++)
            {
                DrawLightMap(map.Rooms[player.CurrentRoom].Lights[i]);
            }
            // A beam adds its light only while its DrawBeam flag is set.
            for (int i = 0; i < map.Rooms[player.CurrentRoom].Beams.Count; i++)
            {
                if (map.Rooms[player.CurrentRoom].Beams[i].DrawBeam)
                {
                    DrawLightMap(map.Rooms[player.CurrentRoom].Beams[i].Beamlight);
                }
            }

            // While the adjacent room is visible, its sentries, guards, alarm and fixed lights are
            // lit as well, but none of its hover highlights, objects or beams.
            if (map.bDrawAdjacentRoom)
            {
                for (int i = 0; i < map.Sentries.Count; i++)
                {
                    if (map.Sentries[i].CurrentRoom.Equals(map.AdjacentRoomIndex))
                    {
                        DrawLightMap(map.Sentries[i].Flashlight);
                    }
                }
                for (int i = 0; i < map.Rooms[map.AdjacentRoomIndex].Guards.Count; i++)
                {
                    if (!map.Rooms[map.AdjacentRoomIndex].Guards[i].FlashlightOff)
                    {
                        DrawLightMap(map.Rooms[map.AdjacentRoomIndex].Guards[i].Flashlight);
                    }
                }
                if (map.Rooms[map.AdjacentRoomIndex].Alarm != null)
                {
                    DrawLightMap(map.Rooms[map.AdjacentRoomIndex].Alarm.Light);
                }
                for (int i = 0; i < map.Rooms[map.AdjacentRoomIndex].Lights.Count; i++)
                {
                    DrawLightMap(map.Rooms[map.AdjacentRoomIndex].Lights[i]);
                }
            }
            
            // Fix the alpha to one on the light buffer.
            ClearAlphaToOne();

            // Unset texture before trying to resolve it.
            GraphicsDevice.SetRenderTarget(null);

            // This seems to work to get rid of artifact from using a render target; not to
            // mention that it's way faster than the SetData() way.
            sceneTexture = lightMap;
        }

        /// <summary>
        /// Draw a light source to the lightmap
        /// </summary>
        /// <param name="light">The lightsource to use to draw</param>
        private void DrawLightMap(LightSource light)
        {
            // Each light is preceded by its own alpha reset, so every light costs two sprite
            // batches.
            ClearAlphaToOne();

            // Light accumulation blend: result = source * destinationAlpha + destination * 1.
            // ClearAlphaToOne runs first, so destination alpha is 1 and every light is added at
            // full strength on top of the lights already drawn.
            // Separate alpha blending keeps the alpha channel out of the colour blend set above.
            spriteBatch.Begin(SpriteSortMode.Deferred, LightBlend, null, null, null, null);

            // Light positions are in world units and are shifted by the camera offset, like every
            // other object.
            light.Draw(spriteBatch, globalX, globalY);
            spriteBatch.End();
        }
        #endregion

        #endregion

        #region Get Mouse State Methods
        /// <summary>
        /// Handles the cursor in Non-Game States
        /// </summary>
        /// <param name="gameTime"></param>
        protected void UpdateNonGameMouse(GameTime gameTime)
        {
            // Get the Mouse and Rectangle state.
            MouseState mouseState = Mouse.GetState();
            // Mouse coordinates are in window pixels. The non-game screens draw without the
            // fullscreen matrix, so these are compared directly with their bounding boxes.
            mouseX = mouseState.X;
            mouseY = mouseState.Y;
            // A zero-size rectangle works as a point test. XNA's Intersects uses strict
            // comparisons, so a point on a box's left or top edge does not count as inside it.
            Rectangle mouseRect = new Rectangle(mouseX, mouseY, 0, 0);

            // The cursor is updated in every non-game state, even where the player may be null.
            cursor.Update(mouseX, mouseY, player);

            // Intro Update.
            if ((CurrentState).Equals(Constants.GameStates.DIALOG))
            {
                // Hover feedback: the continue button turns white under the cursor and black
                // otherwise.
                if (mouseRect.Intersects(intro.GetBoundingBox()))
                {
                    intro.ContColor = Color.White;
                }
                else
                {
                    intro.ContColor = Color.Black;
                }

                // Press half of the click latch. Only the release below acts, and only once per
                // press.
                if (mouseState.LeftButton.Equals(ButtonState.Pressed))
                {
                    mouseLeftButtonState = true;
                }

                if (mouseState.LeftButton.Equals(ButtonState.Released) && mouseLeftButtonState)
                {
                    mouseLeftButtonState = false;

                    if (mouseRect.Intersects(intro.GetBoundingBox()))
                    {
                        // The select cue is not restarted while it is still playing from an
                        // earlier click.
                        if (!sound.IsPlaying(Constants.SELECT_CUE))
                        {
                            sound.Play(Constants.SELECT_CUE);
                        }

                        // Continuing from the intro starts play. HandleGameState then swaps to the
                        // game music.
                        CurrentState = Constants.GameStates.GAME;
                    }
                }
            }
            // Menu Update.
            else if ((CurrentState).Equals(Constants.GameStates.MENU))
            {
                // Start and quit highlights are set independently, so each follows only its own
                // box.
                if (mouseRect.Intersects(menu.GetStartBoundingBox()))
                {
                    menu.StartColor = Color.White;
                }
                else
                {
                    menu.StartColor = Color.Black;
                }
                if (mouseRect.Intersects(menu.GetQuitBoundingBox()))
                {
                    menu.QuitColor = Color.White;
                }
                else
                {
                    menu.QuitColor = Color.Black;
                }

                if (mouseState.LeftButton.Equals(ButtonState.Pressed))
                {
                    mouseLeftButtonState = true;
                }

                if (mouseState.LeftButton.Equals(ButtonState.Released) && mouseLeftButtonState)
                {
                    mouseLeftButtonState = false;

                    if (mouseRect.Intersects(menu.GetStartBoundingBox()))
                    {
                        if (!sound.IsPlaying(Constants.SELECT_CUE))
                        {
                            sound.Play(Constants.SELECT_CUE);
                        }

                        // Starts the game straight from the menu. HandleMenuState resets
                        // CurrentLevel to 0 each frame, so this always loads level 0.
                        LoadCurrentLevel();

                        // The menu music is stopped after the level loads, and HandleDialogState
                        // then starts the dialog cue.
                        if (sound.IsPlaying(Constants.MENU_CUE))
                        {
                            sound.Stop(Constants.MENU_CUE);
                        }
                    }
                    else if (mouseRect.Intersects(menu.GetQuitBoundingBox()))
                    {
                        // Quitting goes through the demo splash, whose click closes the game.
                        sound.StopAll();
                        CurrentState = Constants.GameStates.DEMO_SPLASH;
                    }
                }
            }
            // Boot Up.
            else if ((CurrentState).Equals(Constants.GameStates.BOOT))
            {
                // A click skips the rest of the boot screen's timed display.
                if (mouseState.LeftButton.Equals(ButtonState.Pressed))
                {
                    mouseLeftButtonState = true;
                }

                if (mouseState.LeftButton.Equals(ButtonState.Released) && mouseLeftButtonState)
                {
                    mouseLeftButtonState = false;
                    CurrentState = Constants.GameStates.MENU;
                }
            }
            // Demo Splash.
            else if ((CurrentState).Equals(Constants.GameStates.DEMO_SPLASH))
            {
                if (mouseState.LeftButton.Equals(ButtonState.Pressed))
                {
                    mouseLeftButtonState = true;
                }

                if (mouseState.LeftButton.Equals(ButtonState.Released) && mouseLeftButtonState)
                {
                    mouseLeftButtonState = false;
                    // Exit asks the Game loop to close once the current frame finishes.
                    this.Exit();
                }
            }
            // Lose Game Screen.
            else if ((CurrentState).Equals(Constants.GameStates.LOSE_GAME))
            {
                // Time counts from the first LOSE_GAME frame whether or not a button is down.
                pauseTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (mouseState.LeftButton.Equals(ButtonState.Pressed))
                {
                    mouseLeftButtonState = true;
                }

                // A release before 5 s leaves the latch set, so the screen then closes on its own
                // at 5 s. For example, press at 2 s and release at 3 s leads to the menu at 5 s.
                if (mouseState.LeftButton.Equals(ButtonState.Released) && mouseLeftButtonState &&
                    pauseTime >= 5f)
                {
                    pauseTime = 0f;
                    mouseLeftButtonState = false;
                    CurrentState = Constants.GameStates.MENU;
                }
            }
            // End Level Screen.
            else if ((CurrentState).Equals(Constants.GameStates.END_LEVEL))
            {
                if (mouseState.LeftButton.Equals(ButtonState.Pressed))
                {
                    mouseLeftButtonState = true;
                }

                if (mouseState.LeftButton.Equals(ButtonState.Released) && mouseLeftButtonState)
                {
                    mouseLeftButtonState = false;
                    // Moving to LOAD makes the next Update call LoadCurrentLevel with the
                    // incremented level.
                    CurrentLevel++;
                    CurrentState = Constants.GameStates.LOAD;
                }
            }
            // End Game Screen.
            else if ((CurrentState).Equals(Constants.GameStates.END_GAME))
            {
                if (mouseState.LeftButton.Equals(ButtonState.Pressed))
                {
                    mouseLeftButtonState = true;
                }

                if (mouseState.LeftButton.Equals(ButtonState.Released) && mouseLeftButtonState)
                {
                    mouseLeftButtonState = false;
                    CurrentLevel++;
                    CurrentState = Constants.GameStates.LOAD;
                }
            }
        }
        /// <summary>
        /// Handles the clicks from the user on the screen.
        /// </summary>
        protected void UpdateSettingsMouse()
        {
            // Get the Mouse and Rectangle state.
            MouseState mouseState = Mouse.GetState();
            mouseX = mouseState.X;
            mouseY = mouseState.Y;
            // The cursor moves over the settings overlay as in play, while the game behind keeps
            // updating through HandleGameState.
            cursor.Update(mouseX, mouseY, player);
            Rectangle mouseRect = new Rectangle(mouseX, mouseY, 0, 0);

            // Change color on intersection
            // Settings Music Up.
            if (mouseRect.Intersects(settings.GetMusicUpBoundingBox()))
            {
                settings.MusicUpColor = Color.OrangeRed;
            }
            else
            {
                settings.MusicUpColor = Color.White;
            }
            // Settings Music Down.
            if (mouseRect.Intersects(settings.GetMusicDownBoundingBox()))
            {
                settings.MusicDownColor = Color.OrangeRed;
            }
            else
            {
                settings.MusicDownColor = Color.White;
            }
            // Settings Sound Up.
            if (mouseRect.Intersects(settings.GetSoundUpBoundingBox()))
            {
                settings.SoundUpColor = Color.OrangeRed;
            }
            else
            {
                settings.SoundUpColor = Color.White;
            }
            // Settings Sound Down.
            if (mouseRect.Intersects(settings.GetSoundDownBoundingBox()))
            {
                settings.SoundDownColor = Color.OrangeRed;
            }
            else
            {
                settings.SoundDownColor = Color.White;
            }
            // Settings.
            if (mouseRect.Intersects(ui.GetSettingsBoundingBox()))
            {
                // The settings icon's colours are the reverse of the other buttons: white under
                // the cursor and orange-red otherwise.
                ui.SettingsColor = Color.White;
            }
            else
            {
                ui.SettingsColor = Color.OrangeRed;
            }
            // Settings Fullscreen.
            if (mouseRect.Intersects(settings.GetFullscreenBoundingBox()))
            {
                settings.FullscreenColor = Color.OrangeRed;
            }
            else
            {
                settings.FullscreenColor = Color.White;
            }


            // Handle Mouse clicks with the mouse.
            if (mouseState.LeftButton.Equals(ButtonState.Pressed))
            {
                mouseLeftButtonState = true;
            }

            // On release, only the first box in this order that holds the cursor is acted on.
            if (mouseState.LeftButton.Equals(ButtonState.Released) && mouseLeftButtonState)
            {
                mouseLeftButtonState = false;

                // Settings Music Up.
                if (mouseRect.Intersects(settings.GetMusicUpBoundingBox()))
                {
                    // Volume changes only update the settings object here. Update calls
                    // HandleSettings every SETTINGS frame, which pushes the values to the sound
                    // manager.
                    settings.RaiseMusicVolume();
                }
                // Settings Music Down.
                else if (mouseRect.Intersects(settings.GetMusicDownBoundingBox()))
                {
                    settings.LowerMusicVolume();
                }
                // Settings Sound Up.
                else if (mouseRect.Intersects(settings.GetSoundUpBoundingBox()))
                {
                    settings.RaiseSoundVolume();
                }
                // Settings Sound Down.
                else if (mouseRect.Intersects(settings.GetSoundDownBoundingBox()))
                {
                    settings.LowerSoundVolume();
                }
                // Toggle Fullscreen.
                else if (mouseRect.Intersects(settings.GetFullscreenBoundingBox()))
                {
                    // The fullscreen change may resize the back buffer, so the lightmap is rebuilt
                    // right after from the device's presentation parameters.
                    settings.ToggleFullScreen(graphics);
                    CreateRenderTarget();
                }
                else if (mouseRect.Intersects(ui.GetSettingsBoundingBox()))
                {
                    // When the user closes the settings screen.
                    // Save the updated file.
                    SaveGameSettings();
                    // The file is written before play resumes, so closing the overlay is what
                    // makes the current values last across runs.
                    CurrentState = Constants.GameStates.GAME;
                }
            }
        }

        /// <summary>
        /// Writes music volume, sound volume and fullscreen as one small XML document.
        /// LoadGameSettings reads the same three tag names.
        /// </summary>
        private void SaveGameSettings()
        {
            StringBuilder s = new StringBuilder();
            // Values are written with ToString in the current culture, and LoadGameSettings reads
            // them back with Convert in the same culture. For example, a music value of 0.5 is
            // stored as "0.5" and true as "True", which Convert.ToBoolean accepts.
            s.AppendFormat("<SETTINGS>" +
                "<MUSIC>{0}</MUSIC><SOUND>{1}</SOUND>" +
                "<FULLSCREEN>{2}</FULLSCREEN>" +
                "</SETTINGS>",
                settings.MusicValue.ToString(),
                settings.SoundValue.ToString(),
                settings.IsFullScreen.ToString());
            // Overwrites the whole file, making its directory first if it is missing.
            Directory.CreateDirectory(Path.GetDirectoryName(FILENAME));
            // WriteAllText replaces any earlier contents in full.
            System.IO.File.WriteAllText(FILENAME, s.ToString());
        }

        /// <summary>
        /// Handles the clicks from the Abort Screen.
        /// </summary>
        protected void UpdateAbortMouse()
        {
            // Get the Mouse and Rectangle state.
            MouseState mouseState = Mouse.GetState();
            mouseX = mouseState.X;
            mouseY = mouseState.Y;
            cursor.Update(mouseX, mouseY, player);
            Rectangle mouseRect = new Rectangle(mouseX, mouseY, 0, 0);

            // Change color on intersection.
            // Quit Yes.
            if (mouseRect.Intersects(quit.GetYesBoundingBox()))
            {
                quit.YesColor = Color.OrangeRed;
            }
            else
            {
                quit.YesColor = Color.White;
            }
            // Quit No.
            if (mouseRect.Intersects(quit.GetNoBoundingBox()))
            {
                quit.NoColor = Color.OrangeRed;
            }
            else
            {
                quit.NoColor = Color.White;
            }

            // Handle Mouse clicks.
            if (mouseState.LeftButton.Equals(ButtonState.Pressed))
            {
                mouseLeftButtonState = true;
            }

            if (mouseState.LeftButton.Equals(ButtonState.Released) && mouseLeftButtonState)
            {
                mouseLeftButtonState = false;

                // Confirming goes to END_GAME, which HandleEndGameState turns into the demo splash
                // on the next update. A click there exits.
                if (mouseRect.Intersects(quit.GetYesBoundingBox()))
                {
                    CurrentState = Constants.GameStates.END_GAME;
                }
                else if (mouseRect.Intersects(quit.GetNoBoundingBox()))
                {
                    // Declining returns to play with the level untouched.
                    CurrentState = Constants.GameStates.GAME;
                }
            }
        }
        /// <summary>
        /// Handles the clicks from the user.
        /// </summary>
        protected void UpdateLoadMouse()
        {
            // Get the Mouse and Rectangle state.
            MouseState mouseState = Mouse.GetState();
            mouseX = mouseState.X;
            mouseY = mouseState.Y;
            cursor.Update(mouseX, mouseY, player);
            Rectangle mouseRect = new Rectangle(mouseX, mouseY, 0, 0);

            // Change color on intersection.
            // Load.
            if (mouseRect.Intersects(load.GetLoadBoundingBox()))
            {
                load.LoadColor = Color.OrangeRed;
            }
            else
            {
                load.LoadColor = Color.White;
            }
            // Load Cancel.
            if (mouseRect.Intersects(ui.GetLoadBoundingBox()))
            {
                ui.LoadColor = Color.White;
            }
            else
            {
                ui.LoadColor = Color.OrangeRed;
            }

            // Handle Mouse clicks.
            if (mouseState.LeftButton.Equals(ButtonState.Pressed))
            {
                mouseLeftButtonState = true;
            }

            if (mouseState.LeftButton.Equals(ButtonState.Released) && mouseLeftButtonState)
            {
                mouseLeftButtonState = false;

                if (mouseRect.Intersects(load.GetLoadBoundingBox()))
                {
                    // Loads the saved level. SavedLevel is set to match, so LoadCurrentLevel does
                    // not write the same level back to the save.
                    CurrentLevel = load.SaveLevel;
                    SavedLevel = CurrentLevel;
                    // DataLoaded is cleared on both ways out of the load screen.
                    load.DataLoaded = false;
                    // The return skips the cancel check, so a click that hits both boxes counts
                    // only as a load.
                    CurrentState = Constants.GameStates.LOAD;
                    return;
                }
                // Cancelling returns to the running level.
                if (mouseRect.Intersects(ui.GetLoadBoundingBox()))
                {
                    load.DataLoaded = false;
                    CurrentState = Constants.GameStates.GAME;
                    return;
                }
            }
        }

        /// <summary>
        /// Handles the objects the mouse is hovering over. When not
        /// hovering over an object, this resets the color to white.
        /// </summary>
        /// <param name="x">Mouse x-axis position</param>
        /// <param name="y">Mouse y-axis position</param>
        /// <param name="rMouse">The bounding rectangle of the mouse</param>
        private void HandleObjectDetection(int x, int y, Rectangle rMouse)
        {
            // x and y arrive in world coordinates, because the caller subtracts the camera offset.
            // A z of 0 lets the objects' bounding spheres test a 2D point.
            Vector3 mouse = new Vector3(x, y, 0);
            Vector2 distanceVec = Vector2.Zero;

            // Set to default cursor.
            if ((player.CurrentAction).Equals(Constants.PlayerActions.NONE))
            {
                // Without an action the cursor falls back to the default arrow. The hover checks
                // below may still change it to a door cursor.
                cursor.Type = Constants.CursorTypes.DEFAULT;
            }

            // Check for alarm.
            if (map.Rooms[player.CurrentRoom].Alarm != null)
            {
                // Alarm highlight applies only in DISARM mode: lime when within ACTION_RANGE of
                // the player, red when out of reach, and cleared once the cursor leaves the alarm.
                distanceVec = new Vector2(map.Rooms[player.CurrentRoom].Alarm.GetBoundingSphere().Center.X,
                    map.Rooms[player.CurrentRoom].Alarm.GetBoundingSphere().Center.Y);
                ContainmentType cType = map.Rooms[player.CurrentRoom].Alarm.GetBoundingSphere().Contains(mouse);
                // Squared distances are compared with ACTION_RANGE squared here and in every range
                // check below, to avoid square roots.
                float distance = Vector2.DistanceSquared(player.Position, distanceVec);

                if (!(cType).Equals(ContainmentType.Disjoint) && 
                    (player.CurrentAction).Equals(Constants.PlayerActions.DISARM))
                {
                    cursor.Type = Constants.CursorTypes.DISARM;
                    if (distance <= (Constants.ACTION_RANGE * Constants.ACTION_RANGE))
                    {
                        map.Rooms[player.CurrentRoom].Alarm.ActivateLight = true;
                        map.Rooms[player.CurrentRoom].Alarm.Highlight.Color = Color.Lime;
                    }
                    else
                    {
                        map.Rooms[player.CurrentRoom].Alarm.ActivateLight = true;
                        map.Rooms[player.CurrentRoom].Alarm.Highlight.Color = Color.Red;
                    }
                }
                else if ((cType).Equals(ContainmentType.Disjoint) &&
                    (player.CurrentAction).Equals(Constants.PlayerActions.DISARM))
                {
                    map.Rooms[player.CurrentRoom].Alarm.ActivateLight = false;
                    map.Rooms[player.CurrentRoom].Alarm.Highlight.Color = Color.White;
                }
            }

            // Check for objective.
            for (int i = 0; i < map.Rooms[player.CurrentRoom].ObjectiveList.Count; i++)
            {
                // Objective highlights show only in STEAL mode while hovered, using the sphere for
                // the current mission type. Any other case turns the objective's light off.
                distanceVec = new Vector2(map.Rooms[player.CurrentRoom].ObjectiveList[i].GetBoundingSphere(map.MissionType).Center.X,
                    map.Rooms[player.CurrentRoom].ObjectiveList[i].GetBoundingSphere(map.MissionType).Center.Y);

                ContainmentType cType = map.Rooms[player.CurrentRoom].ObjectiveList[i].GetBoundingSphere(map.MissionType).Contains(mouse);
                float distance = Vector2.DistanceSquared(player.Position, distanceVec);

                if (!(cType).Equals(ContainmentType.Disjoint) &&
                    (player.CurrentAction).Equals(Constants.PlayerActions.STEAL))
                {
                    cursor.Type = Constants.CursorTypes.STEAL;
                    if (distance <= Constants.ACTION_RANGE * Constants.ACTION_RANGE)
                    {
                        map.Rooms[player.CurrentRoom].ObjectiveList[i].ActivateLight = true;
                        map.Rooms[player.CurrentRoom].ObjectiveList[i].Light.Color = Color.Lime;
                    }
                    else
                    {
                        map.Rooms[player.CurrentRoom].ObjectiveList[i].ActivateLight = true;
                        map.Rooms[player.CurrentRoom].ObjectiveList[i].Light.Color = Color.Red;
                    }
                }
                else
                {
                    map.Rooms[player.CurrentRoom].ObjectiveList[i].ActivateLight = false;
                }
            }

            // Find out what door is being hovered over.
            for (int i = 0; i < map.Rooms[player.CurrentRoom].Doors.Count; i++)
            {
                // The door loop covers closed doors and stairs. Any door that is neither a hovered
                // closed door nor a hovered stair has its highlight and text cleared.
                distanceVec = new Vector2(map.Rooms[player.CurrentRoom].Doors[i].GetBoundingSphere().Center.X,
                    map.Rooms[player.CurrentRoom].Doors[i].GetBoundingSphere().Center.Y);
                ContainmentType cType = map.Rooms[player.CurrentRoom].Doors[i].GetBoundingSphere().Contains(mouse);
                float distance = Vector2.DistanceSquared(player.Position, distanceVec);

                // A closed door under the cursor with no action is lime when unlocked and in
                // range, and red otherwise.
                if (!(cType).Equals(ContainmentType.Disjoint) &&
                    (map.Rooms[player.CurrentRoom].Doors[i].Type).Equals(Constants.DoorTypes.CLOSED_DOOR))
                {
                    if ((player.CurrentAction).Equals(Constants.PlayerActions.NONE))
                    {
                        cursor.Type = Constants.CursorTypes.OPEN_CLOSE_DOOR;
                        if (map.Rooms[player.CurrentRoom].Doors[i].Unlocked &&
                            distance <= Constants.ACTION_RANGE * Constants.ACTION_RANGE)
                        {
                            map.Rooms[player.CurrentRoom].Doors[i].ActivateLight = true;
                            map.Rooms[player.CurrentRoom].Doors[i].Light.Color = Color.Lime;
                            map.Rooms[player.CurrentRoom].Doors[i].HighlightColor = Color.Lime;
                        }
                        else
                        {
                            if (!(player.CurrentAction).Equals(Constants.PlayerActions.PICKLOCK))
                            {
                                map.Rooms[player.CurrentRoom].Doors[i].ActivateLight = true;
                                map.Rooms[player.CurrentRoom].Doors[i].Light.Color = Color.Red;
                                map.Rooms[player.CurrentRoom].Doors[i].HighlightColor = Color.Red;
                            }
                            else
                            {
                                map.Rooms[player.CurrentRoom].Doors[i].ActivateLight = true;
                                map.Rooms[player.CurrentRoom].Doors[i].Light.Color = Color.Lime;
                                map.Rooms[player.CurrentRoom].Doors[i].HighlightColor = Color.Lime;
                            }
                            
                        }
                    }
                    else if ((player.CurrentAction).Equals(Constants.PlayerActions.PICKLOCK))
                    {
                        // In PICKLOCK mode the colours flip: a locked door in range is lime
                        // because it can be picked, and an unlocked or distant door is red.
                        if (map.Rooms[player.CurrentRoom].Doors[i].Unlocked ||
                            distance > Constants.ACTION_RANGE * Constants.ACTION_RANGE)
                        {
                            map.Rooms[player.CurrentRoom].Doors[i].ActivateLight = true;
                            map.Rooms[player.CurrentRoom].Doors[i].Light.Color = Color.Red;
                            map.Rooms[player.CurrentRoom].Doors[i].HighlightColor = Color.Red;
                        }
                        else
                        {
                            map.Rooms[player.CurrentRoom].Doors[i].ActivateLight = true;
                            map.Rooms[player.CurrentRoom].Doors[i].Light.Color = Color.Lime;
                            map.Rooms[player.CurrentRoom].Doors[i].HighlightColor = Color.Lime;
                        }
                    }
                }
                else
                {
                    // Checking for stairs.
                    if (!cType.Equals(ContainmentType.Disjoint))
                    {
                        if ((map.Rooms[player.CurrentRoom].Doors[i].Type).Equals(Constants.DoorTypes.STAIRS_UP) ||
                            (map.Rooms[player.CurrentRoom].Doors[i].Type).Equals(Constants.DoorTypes.STAIRS_DOWN))
                        {
                            if (distance <= Constants.ACTION_RANGE * Constants.ACTION_RANGE)
                            {
                                map.Rooms[player.CurrentRoom].Doors[i].ActivateLight = true;
                                map.Rooms[player.CurrentRoom].Doors[i].Light.Color = Color.Lime;
                                map.Rooms[player.CurrentRoom].Doors[i].HighlightColor = Color.Lime;
                                map.Rooms[player.CurrentRoom].Doors[i].DrawText = true;
                            }
                            else
                            {
                                map.Rooms[player.CurrentRoom].Doors[i].ActivateLight = true;
                                map.Rooms[player.CurrentRoom].Doors[i].Light.Color = Color.Red;
                                map.Rooms[player.CurrentRoom].Doors[i].HighlightColor = Color.Red;
                                map.Rooms[player.CurrentRoom].Doors[i].DrawText = true;
                            }
                            // The continue skips the reset below, which would otherwise undo the
                            // highlight just set.
                            continue;
                        }
                    }
                    // Doors not hovered lose their light, their colour and their text every frame.
                    map.Rooms[player.CurrentRoom].Doors[i].ActivateLight = false;
                    map.Rooms[player.CurrentRoom].Doors[i].HighlightColor = Color.White;
                    map.Rooms[player.CurrentRoom].Doors[i].DrawText = false;
                }
            }
            // Find out what window is being hovered over.
            for (int i = 0; i < map.Rooms[player.CurrentRoom].Windows.Count; i++)
            {
                distanceVec = new Vector2(map.Rooms[player.CurrentRoom].Windows[i].GetBoundingSphere().Center.X,
                    map.Rooms[player.CurrentRoom].Windows[i].GetBoundingSphere().Center.Y);
                ContainmentType cType = map.Rooms[player.CurrentRoom].Windows[i].GetBoundingSphere().Contains(mouse);
                float distance = Vector2.DistanceSquared(player.Position, distanceVec);

                // Only escape windows react to hover, lime in range and red beyond, with their
                // text shown. All other windows are reset every frame.
                if (!cType.Equals(ContainmentType.Disjoint) && map.Rooms[player.CurrentRoom].Windows[i].IsEscapeRoute)
                {
                    if (distance <= Constants.ACTION_RANGE * Constants.ACTION_RANGE)
                    {
                        map.Rooms[player.CurrentRoom].Windows[i].ActivateLight = true;
                        map.Rooms[player.CurrentRoom].Windows[i].Light.Color = Color.Lime;
                        map.Rooms[player.CurrentRoom].Windows[i].DrawText = true;
                        map.Rooms[player.CurrentRoom].Windows[i].HighlightColor = Color.Lime;
                    }
                    else
                    {
                        map.Rooms[player.CurrentRoom].Windows[i].ActivateLight = true;
                        map.Rooms[player.CurrentRoom].Windows[i].Light.Color = Color.Red;
                        map.Rooms[player.CurrentRoom].Windows[i].DrawText = true;
                        map.Rooms[player.CurrentRoom].Windows[i].HighlightColor = Color.Red;
                    }
                }
                else
                {
                    map.Rooms[player.CurrentRoom].Windows[i].DrawText = false;

                    map.Rooms[player.CurrentRoom].Windows[i].ActivateLight = false;
                    map.Rooms[player.CurrentRoom].Windows[i].HighlightColor = Color.White;
                }
            }
        }
        /// <summary>
        /// Handles the objects the mouse clicked on.
        /// </summary>
        /// <param name="x">Mouse x-axis position.</param>
        /// <param name="y">Mouse y-axis position.</param>
        /// <param name="gameTime">The game's elapsed time.</param>
        /// <returns>True if object was interacted with, false if not.</returns>
        private bool HandleObjectManipulation(int x, int y, GameTime gameTime)
        {
            // Find out what door being click on.
            for (int i = 0; i < map.Rooms[player.CurrentRoom].Doors.Count; i++)
            {
                // Returns true on the first door or window the click acts on. Doors are checked
                // before windows, and a false result lets UpdateMouse move the player to the click
                // instead.
                Vector3 mouse = new Vector3(x, y, 0);
                Vector2 distanceVec = new Vector2(map.Rooms[player.CurrentRoom].Doors[i].GetBoundingSphere().Center.X,
                    map.Rooms[player.CurrentRoom].Doors[i].GetBoundingSphere().Center.Y);

                ContainmentType cType = map.Rooms[player.CurrentRoom].Doors[i].GetBoundingSphere().Contains(mouse);
                float distance = Vector2.DistanceSquared(player.Position, distanceVec);
                // A locked or distant closed door does nothing here. The loop goes on, and with no
                // other hit the click becomes a move toward the door.
                if (!(cType).Equals(ContainmentType.Disjoint) && (map.Rooms[player.CurrentRoom].Doors[i].Type).Equals(Constants.DoorTypes.CLOSED_DOOR))
                {
                    if (map.Rooms[player.CurrentRoom].Doors[i].Unlocked
                        && distance <= Constants.ACTION_RANGE * Constants.ACTION_RANGE)
                    {
                        // The door on the other side of the doorway, in room ConnectsTo. It can be
                        // null, in which case only this side changes.
                        Door sister = map.GetSisterDoor(map.Rooms[player.CurrentRoom].Doors[i]);
                        byte roomIndex = map.Rooms[player.CurrentRoom].Doors[i].ConnectsTo;

                        if (map.Rooms[player.CurrentRoom].Doors[i].IsOpen)
                        {
                            // Both sides are changed together, so the doorway looks and blocks the
                            // same from either room.
                            map.Rooms[player.CurrentRoom].CloseDoorway(map.Rooms[player.CurrentRoom].Doors[i], player, false);
                            map.Rooms[player.CurrentRoom].Doors[i].IsOpen = false;

                            if (sister != null)
                            {
                                map.Rooms[roomIndex].CloseDoorway(sister, player, true);
                                sister.IsOpen = false;
                            }
                        }
                        else
                        {
                            map.Rooms[player.CurrentRoom].OpenDoorway(map.Rooms[player.CurrentRoom].Doors[i]);
                            map.Rooms[player.CurrentRoom].Doors[i].IsOpen = true;

                            if (sister != null)
                            {
                                map.Rooms[roomIndex].OpenDoorway(sister);
                                sister.IsOpen = true;
                            }
                        }
                        // Returning here stops the click from also moving the player.
                        return true;
                    }
                }
                else
                {
                    // Checking for stairs.
                    if (!cType.Equals(ContainmentType.Disjoint))
                    {
                        if ((map.Rooms[player.CurrentRoom].Doors[i].Type).Equals(Constants.DoorTypes.STAIRS_UP) ||
                            (map.Rooms[player.CurrentRoom].Doors[i].Type).Equals(Constants.DoorTypes.STAIRS_DOWN))
                        {
                            if (distance <= Constants.ACTION_RANGE * Constants.ACTION_RANGE)
                            {
                                // actionIndex is set before the timer starts, so it already holds
                                // this door when HandleAction runs on a later game update.
                                actionIndex = i;
                                // The stair move happens only after ACTION_INTERVAL has passed.
                                // The Elapsed handler sets stairsDue, and HandleGameState then
                                // calls HandleAction.
                                actionTimer.Start();
                                return true;
                            }
                        }
                    }
                }
            }
            // Find out what window being click on.
            for (int i = 0; i < map.Rooms[player.CurrentRoom].Windows.Count; i++)
            {
                Vector3 mouse = new Vector3(x, y, 0);
                Vector2 distanceVec = new Vector2(map.Rooms[player.CurrentRoom].Windows[i].GetBoundingSphere().Center.X,
                    map.Rooms[player.CurrentRoom].Windows[i].GetBoundingSphere().Center.Y);

                ContainmentType cType = map.Rooms[player.CurrentRoom].Windows[i].GetBoundingSphere().Contains(mouse);
                float distance = Vector2.DistanceSquared(player.Position, distanceVec);

                if (!cType.Equals(ContainmentType.Disjoint) && map.Rooms[player.CurrentRoom].Windows[i].IsEscapeRoute)
                {
                    if (distance <= Constants.ACTION_RANGE * Constants.ACTION_RANGE)
                    {
                        // The level is won at an escape window either in a theft mission with the
                        // real objective stolen, or at any time in a non-theft mission.
                        if ((player.StolenObjective != null && player.StolenObjective.IsObjective &&
                            (map.MissionType).Equals(Constants.MissionTypes.THEFT)) ||
                            (map.MissionType).Equals(Constants.MissionTypes.NON_THEFT))
                        {
                            CurrentState = Constants.GameStates.END_LEVEL;
                        }
                        else if (player.StolenObjective != null && !player.StolenObjective.IsObjective)
                        {
                            // A stolen item that is not the objective ends the level as a loss in
                            // the next game update. In a theft mission with nothing stolen,
                            // neither branch runs.
                            WrongObjective = true;
                        }

                        return true;
                    }
                }
            }
            // Nothing in range was clicked, so the caller treats the click as a move.
            return false;
        }

        /// <summary>
        /// Updates the Mouse on Click and based on position left, right, up and down states. 
        /// Also detects "scrollwheel" operation and does the rotate
        /// </summary>
        protected void UpdateMouse(GameTime gameTime)
        {
            // Get the Mouse and Rectangle state.
            MouseState mouseState = Mouse.GetState();
            // Handles play input in four steps: tutorial tips, hover over the interface or the
            // world, buttons and wheel, then a left release. The release either picks a target,
            // picks an action from the menu, presses a utility button, acts on an object or moves
            // the player.
            mouseX = mouseState.X;
            mouseY = mouseState.Y;

            // Input outside the back buffer is ignored, including a cursor dragged off the window.
            if (mouseX >= 0 && mouseX <= graphics.PreferredBackBufferWidth &&
                mouseY >= 0 && mouseY <= graphics.PreferredBackBufferHeight)
            {
                cursor.Update(mouseX, mouseY, player);
                Rectangle mouseRect = new Rectangle(mouseX, mouseY, 0, 0);

                // Set the text/tip based on tutorial sphere intersection.
                if ((CurrentMode).Equals(Constants.GameModes.TUTORIAL))
                {
                    // DisplayMessage is cleared first and set by any tip sphere around the player.
                    // When spheres overlap, the last one in the list decides TipIndex.
                    Vector3 playerPosition = new Vector3(player.Position, 0);
                    gameMessage.DisplayMessage = false;

                    for (int i = 0; i < tutorial.SphereList.Count; i++)
                    {
                        float distance = Vector3.DistanceSquared(tutorial.SphereList[i].Center, playerPosition);
                        if (distance <= tutorial.SphereList[i].Radius * tutorial.SphereList[i].Radius)
                        {
                            gameMessage.DisplayMessage = true;
                            gameMessage.TipIndex = i;
                        }
                    }
                }

                // Mouse intersection for acting interface.
                // Actions on click for acting interface.
                if (mouseRect.Intersects(ui.GetActionBoundingBox(player)))
                {
                    // The action icons are checked before the utility icons. HandleObjectDetection
                    // runs only when the cursor is over none of them, so world highlights are not
                    // updated while it rests on the interface.
                    ui.SetActiveIconPosition(player, Constants.PlayerActions.STEAL);
                }
                else if (mouseRect.Intersects(ui.GetFlashLightBoundingBox(player)))
                {
                    ui.SetActiveIconPosition(player, Constants.PlayerActions.FLASHLIGHT);
                }
                else if (mouseRect.Intersects(ui.GetRunBoundingBox(player)))
                {
                    ui.SetActiveIconPosition(player, Constants.PlayerActions.RUN);
                }
                else if (mouseRect.Intersects(ui.GetDisarmBoundingBox(player)))
                {
                    ui.SetActiveIconPosition(player, Constants.PlayerActions.DISARM);
                }
                else if (mouseRect.Intersects(ui.GetLockPickBoundingBox(player)))
                {
                    ui.SetActiveIconPosition(player, Constants.PlayerActions.PICKLOCK);
                }
                else if (mouseRect.Intersects(ui.GetSprayBoundingBox(player)))
                {
                    ui.SetActiveIconPosition(player, Constants.PlayerActions.SPRAY);
                }

                // Mouse intersection for utility icons.
                // Utility icon colors.
                else if (mouseRect.Intersects(ui.GetJoystickBoundingBox()))
                {
                    ui.JoystickColor = Color.OrangeRed;
                    ui.AbortColor = Color.White;
                    ui.SettingsColor = Color.White;
                    ui.LoadColor = Color.White;
                }
                else if (mouseRect.Intersects(ui.GetSettingsBoundingBox()))
                {
                    ui.SettingsColor = Color.OrangeRed;
                    ui.JoystickColor = Color.White;
                    ui.AbortColor = Color.White;
                    ui.LoadColor = Color.White;
                }
                else if (mouseRect.Intersects(ui.GetAbortBoundingBox()))
                {
                    ui.AbortColor = Color.OrangeRed;
                    ui.JoystickColor = Color.White;
                    ui.SettingsColor = Color.White;
                    ui.LoadColor = Color.White;
                }
                else if (mouseRect.Intersects(ui.GetLoadBoundingBox()))
                {
                    ui.LoadColor = Color.OrangeRed;
                    ui.JoystickColor = Color.White;
                    ui.AbortColor = Color.White;
                    ui.SettingsColor = Color.White;
                }

                // Mouse doesn't intersection with anything, set all colors back to white.
                else
                {
                    ui.JoystickColor = Color.White;
                    ui.AbortColor = Color.White;
                    ui.SettingsColor = Color.White;
                    ui.LoadColor = Color.White;
                    ui.SetActiveIconPosition(player, Constants.PlayerActions.NONE);
                    // Screen coordinates minus the camera offset give world coordinates for the
                    // object checks.
                    HandleObjectDetection(mouseRect.X - globalX, mouseRect.Y - globalY, mouseRect);
                }

                // Player Manipulation.
                if (prevWheelValue != mouseState.ScrollWheelValue)
                {   
                    // The wheel value is cumulative, so only the change is passed. For example,
                    // moving from 0 to 120 passes −120.
                    player.SetRotation(prevWheelValue - mouseState.ScrollWheelValue);
                    
                    prevWheelValue = mouseState.ScrollWheelValue;
                    player.IsListening = false;
                }
                else if (mouseState.LeftButton.Equals(ButtonState.Pressed))
                {
                    // These are else-ifs after the wheel test. In a frame where the wheel moved, a
                    // press or release is not seen, and while the left button is held a right
                    // press is not latched.
                    mouseLeftButtonState = true;
                }
                else if (mouseState.RightButton.Equals(ButtonState.Pressed))
                {
                    mouseRightButtonState = true;
                }

                // Handle Mouse clicks.
                else if (mouseState.LeftButton.Equals(ButtonState.Released) && mouseLeftButtonState)
                {   
                    // With a target pending, the release is taken as that target, and
                    // awaitingTarget is cleared only when the target is hit in range.
                    if (awaitingTarget)
                    {
                        if ((player.CurrentAction).Equals(Constants.PlayerActions.STEAL))
                        {
                            cursor.Type = Constants.CursorTypes.STEAL;
                            // Find out what object is being hovered over.
                            for (int i = 0; i < map.Rooms[player.CurrentRoom].ObjectiveList.Count; i++)
                            {
                                // World-space point of the click, tested against each objective's
                                // sphere for the current mission type.
                                Vector3 mouse = new Vector3(new Vector2(mouseRect.X - globalX, mouseRect.Y - globalY), 0);
                                ContainmentType cType = map.Rooms[player.CurrentRoom].ObjectiveList[i].GetBoundingSphere(map.MissionType).Contains(mouse);
                                float distance = Vector3.DistanceSquared(map.Rooms[player.CurrentRoom].ObjectiveList[i].GetBoundingSphere(map.MissionType).Center, mouse);

                                if (!cType.Equals(ContainmentType.Disjoint) && (player.CurrentAction).Equals(Constants.PlayerActions.STEAL))
                                {
                                    Vector2 distanceVec = new Vector2(map.Rooms[player.CurrentRoom].ObjectiveList[i].GetBoundingSphere(map.MissionType).Center.X,
                                        map.Rooms[player.CurrentRoom].ObjectiveList[i].GetBoundingSphere(map.MissionType).Center.Y);
                                    distance = Vector2.DistanceSquared(player.Position, distanceVec);

                                    // Stealing in range performs the action and clears the pending
                                    // target. The loop stops at the first objective stolen.
                                    if (distance <= (Constants.ACTION_RANGE * Constants.ACTION_RANGE))
                                    {
                                        player.PerformAction(map.Rooms[player.CurrentRoom].ObjectiveList[i]);
                                        awaitingTarget = false;

                                        // A steal with the alarm still armed marks the attempt as
                                        // failed and sets the current room's alert flag.
                                        if (!map.IsAlarmDisarmed())
                                        {
                                            FailedSteal = true;
                                            map.Rooms[player.CurrentRoom].IsAlertSounded = true;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        else if ((player.CurrentAction).Equals(Constants.PlayerActions.PICKLOCK))
                        {
                            // Pick-lock targets are the current room's doors, and the first door
                            // in range is acted on.
                            cursor.Type = Constants.CursorTypes.PICKLOCK;
                            // Find out what object is being hovered over.
                            for (int i = 0; i < map.Rooms[player.CurrentRoom].Doors.Count; i++)
                            {
                                Vector3 mouse = new Vector3(new Vector2(mouseRect.X - globalX, mouseRect.Y - globalY), 0);
                                ContainmentType cType = map.Rooms[player.CurrentRoom].Doors[i].GetBoundingSphere().Contains(mouse);
                                float distance = Vector3.DistanceSquared(map.Rooms[player.CurrentRoom].Doors[i].GetBoundingSphere().Center, mouse);

                                if (!cType.Equals(ContainmentType.Disjoint))
                                {
                                    Vector2 distanceVec = new Vector2(map.Rooms[player.CurrentRoom].Doors[i].GetBoundingSphere().Center.X,
                                        map.Rooms[player.CurrentRoom].Doors[i].GetBoundingSphere().Center.Y);
                                    distance = Vector2.DistanceSquared(player.Position, distanceVec);

                                    if (distance <= (Constants.ACTION_RANGE * Constants.ACTION_RANGE))
                                    {
                                        player.PerformAction(map.Rooms[player.CurrentRoom].Doors[i]);
                                        awaitingTarget = false;
                                        break;
                                    }
                                }
                            }
                        }
                        else if ((player.CurrentAction).Equals(Constants.PlayerActions.DISARM))
                        {
                            // Disarm compares the squared distance with the squared radius of the
                            // alarm's sphere. This matches the Contains test used for the other
                            // targets.
                            if (map.Rooms[player.CurrentRoom].Alarm != null)
                            {
                                Vector3 mouse = new Vector3(new Vector2(mouseRect.X - globalX, mouseRect.Y - globalY), 0);
                                float distance = Vector3.DistanceSquared(map.Rooms[player.CurrentRoom].Alarm.GetBoundingSphere().Center, mouse);

                                // Check to see if this is the object clicked on.
                                if (distance <= (map.Rooms[player.CurrentRoom].Alarm.GetBoundingSphere().Radius *
                                    map.Rooms[player.CurrentRoom].Alarm.GetBoundingSphere().Radius))
                                {
                                    Vector2 distanceVec = new Vector2(map.Rooms[player.CurrentRoom].Alarm.GetBoundingSphere().Center.X,
                                        map.Rooms[player.CurrentRoom].Alarm.GetBoundingSphere().Center.Y);
                                    distance = Vector2.DistanceSquared(player.Position, distanceVec);

                                    if (distance <= (Constants.ACTION_RANGE * Constants.ACTION_RANGE))
                                    {
                                        cursor.Type = Constants.CursorTypes.DISARM;
                                        player.PerformAction(map.Rooms[player.CurrentRoom].Alarm);
                                        awaitingTarget = false;
                                    }
                                }
                            }
                        }
                    }
                    else if (player.ActionMenu)
                    {
                        // The release picks the action under the cursor from the open menu.
                        // awaitingTarget is set even for flashlight, run and spray, which the
                        // block further down then performs at once.
                        if (mouseRect.Intersects(ui.GetActionBoundingBox(player)))
                        {
                            player.CurrentAction = Constants.PlayerActions.STEAL;
                            awaitingTarget = true;
                            cursor.Type = Constants.CursorTypes.STEAL;
                        }
                        else if (mouseRect.Intersects(ui.GetFlashLightBoundingBox(player)))
                        {
                            player.CurrentAction = Constants.PlayerActions.FLASHLIGHT;
                            awaitingTarget = true;
                            cursor.Type = Constants.CursorTypes.DEFAULT;
                        }
                        else if (mouseRect.Intersects(ui.GetRunBoundingBox(player)))
                        {
                            player.CurrentAction = Constants.PlayerActions.RUN;
                            awaitingTarget = true;
                            cursor.Type = Constants.CursorTypes.DEFAULT;
                        }
                        else if (mouseRect.Intersects(ui.GetDisarmBoundingBox(player)))
                        {
                            player.CurrentAction = Constants.PlayerActions.DISARM;
                            awaitingTarget = true;
                            cursor.Type = Constants.CursorTypes.DISARM;
                        }
                        else if (mouseRect.Intersects(ui.GetLockPickBoundingBox(player)))
                        {
                            player.CurrentAction = Constants.PlayerActions.PICKLOCK;
                            awaitingTarget = true;
                            cursor.Type = Constants.CursorTypes.PICKLOCK;
                        }
                        else if (mouseRect.Intersects(ui.GetSprayBoundingBox(player)))
                        {
                            player.CurrentAction = Constants.PlayerActions.SPRAY;
                            awaitingTarget = true;
                            cursor.Type = Constants.CursorTypes.DEFAULT;
                        }
                        else
                        {
                            // A click outside every icon cancels the chosen action.
                            player.CurrentAction = Constants.PlayerActions.NONE;
                            awaitingTarget = false;
                        }

                        // The menu closes after any click while open, whether or not an action was
                        // picked.
                        player.ActionMenu = false;
                    }
                    else if (!awaitingTarget)
                    {
                        // Change game state to Pause.
                        if (mouseRect.Intersects(ui.GetJoystickBoundingBox()))
                        {
                            // Each utility button clears the latch itself, because the return
                            // skips the clear at the end of this block.
                            mouseLeftButtonState = false;
                            gameMessage.DisplayMessage = false;
                            CurrentState = Constants.GameStates.PAUSE;
                            return;
                        }
                        // Change game state to Settings.
                        else if (mouseRect.Intersects(ui.GetSettingsBoundingBox()))
                        {
                            mouseLeftButtonState = false;
                            gameMessage.DisplayMessage = false;
                            CurrentState = Constants.GameStates.SETTINGS;
                            return;
                        }
                        // Change game state to Abort.
                        else if (mouseRect.Intersects(ui.GetAbortBoundingBox()))
                        {
                            mouseLeftButtonState = false;
                            gameMessage.DisplayMessage = false;
                            CurrentState = Constants.GameStates.EXIT;
                            return;
                        }
                        // Change game state to Load.
                        else if (mouseRect.Intersects(ui.GetLoadBoundingBox()))
                        {
                            mouseLeftButtonState = false;
                            gameMessage.DisplayMessage = false;
                            CurrentState = Constants.GameStates.SAVE;
                            return;
                        }

                        // A plain click cancels spraying and listening, then tries the clicked
                        // object before falling back to a move.
                        cursor.Type = Constants.CursorTypes.DEFAULT;
                        player.bUseSpray = false;
                        player.IsListening = false;

                        // The check is given world coordinates, while the move below uses screen
                        // coordinates plus the camera offset.
                        if (!HandleObjectManipulation(mouseRect.X - globalX, mouseRect.Y - globalY, gameTime))
                        {
                            // Move player to where the mouse clicked.
                            clickPosition = new Vector2(mouseState.X, mouseState.Y);
                            // The camera offset at the time of the click, which
                            // DrawMouseClickAnimation needs to keep the marker fixed in the world.
                            lastGlobalX = globalX;
                            lastGlobalY = globalY;
                            drawClick = true;

                            player.CurrentAction = Constants.PlayerActions.NONE;
                            player.bInAction = false;

                            // Any current action and progress bar are cleared first, so walking
                            // away from an object interrupts the action.
                            player.Move(new Vector2(mouseState.X, mouseState.Y), globalX, globalY);
                        }
                    }

                    // Flashlight, run and spray need no target, so they are carried out on the
                    // same release that chose them.
                    if ((player.CurrentAction).Equals(Constants.PlayerActions.SPRAY) ||
                        (player.CurrentAction).Equals(Constants.PlayerActions.FLASHLIGHT) ||
                        (player.CurrentAction).Equals(Constants.PlayerActions.RUN))
                    {
                        cursor.Type = Constants.CursorTypes.DEFAULT;
                        player.PerformAction(null);
                        awaitingTarget = false;
                    }

                    // The latch is cleared for every branch that falls through to here.
                    mouseLeftButtonState = false;
                }

                // A right release opens or closes the action menu and cancels any current action,
                // pending target, spraying and listening. This test sits outside the else-if chain
                // above.
                if (mouseState.RightButton.Equals(ButtonState.Released) && mouseRightButtonState)
                {
                    mouseRightButtonState = false;
                    player.ActionMenu = !player.ActionMenu;
                    player.bInAction = false;
                    player.IsListening = false;
                    player.bUseSpray = false;
                    player.CurrentAction = Constants.PlayerActions.NONE;
                    cursor.Type = Constants.CursorTypes.DEFAULT;
                    awaitingTarget = false;
                }
            }
        }
        #endregion

        #region Render Methods

        private void CreateRenderTarget()
        {
            // PreserveContents keeps the lightmap's pixels after SetRenderTarget(null).
            // CheckPlayerLighting depends on this when it reads the target during the next update.
            PresentationParameters pp = GraphicsDevice.PresentationParameters;

            // The depth-stencil setting is changed on the device's presentation parameters
            // before the render target is created.
            pp.DepthStencilFormat = DepthFormat.Depth24;

            // The lightmap matches the back buffer size and sample count. It is rebuilt whenever
            // fullscreen changes the buffer.
            lightMap = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false,
                SurfaceFormat.Color, DepthFormat.None, pp.MultiSampleCount, RenderTargetUsage.PreserveContents);
        }

        /// <summary>
        /// Set the alpha of the whole buffer to 1.
        /// </summary>
        private void ClearAlphaToOne()
        {
            // The region covers the normal drawing area, or the widescreen area in widescreen
            // fullscreen, to match what DrawBackground covers.
            Rectangle region = new Rectangle(0, 0, Constants.FIXED_DRAWING_WIDTH, Constants.FIXED_DRAWING_HEIGHT);

            if (IsFullScreen && IsWideScreen)
            {
                region = new Rectangle(0, 0, Constants.FIXED_DRAWING_WIDESCREEN_WIDTH, Constants.FIXED_DRAWING_WIDESCREEN_HEIGHT);
            }

            // Only the alpha channel is written, and blending is off, so the texture's alpha
            // replaces whatever alpha the buffer held across the whole region.
            spriteBatch.Begin(SpriteSortMode.Deferred, AlphaClearBlend);
            // A white tint passes the texture's own alpha through unchanged, and the alpha-only
            // write mask keeps the lightmap's colour.
            spriteBatch.Draw(alphaClearTexture, region, Color.White);
            spriteBatch.End();
        }
        #endregion

        #region LoadGameSettings
        /// <summary>
        /// An empty or missing file keeps the defaults. Otherwise the MUSIC and SOUND values are
        /// read, turned into percentages, applied to the sound manager, and fullscreen is switched
        /// on if saved.
        /// </summary>
        private void LoadGameSettings()
        {
            // An empty or missing file leaves the default settings.
            string configs = System.IO.File.Exists(FILENAME) ? System.IO.File.ReadAllText(FILENAME) : string.Empty;

            if (configs.Length > 0)
            {
                XmlDocument xDoc = new XmlDocument();
                // With no resolver, LoadXml does not load any external resources the document
                // refers to.
                xDoc.XmlResolver = null;
                xDoc.LoadXml(configs);

                this.settings.MusicValue = (float)Convert.ToDouble(xDoc.GetElementsByTagName("MUSIC")[0].InnerText);
                // The display percent is the value times 100, rounded by Convert.ToInt32 to even.
                // For example, 0.75 shows as 75, and 0.125 gives 12.5, which rounds to 12.
                this.settings.MusicDisplay = Convert.ToInt32(this.settings.MusicValue * 100);
                this.settings.SoundValue = (float)Convert.ToDouble(xDoc.GetElementsByTagName("SOUND")[0].InnerText);
                this.settings.SoundDisplay = Convert.ToInt32(this.settings.SoundValue * 100);
                // The volumes are applied right away, so menu music starts at the saved level.
                HandleSettings();

                if (Convert.ToBoolean(xDoc.GetElementsByTagName("FULLSCREEN")[0].InnerText))
                {
                    // ToggleFullScreen is called once when the saved flag is true, and the
                    // lightmap is rebuilt for the changed buffer.
                    settings.ToggleFullScreen(graphics);
                    CreateRenderTarget();
                }
            }
        }
        #endregion

        #region HandleSettings
        private void HandleSettings()
        {
            // Music volume goes to the "Music" category and sound-effect volume to the "Game"
            // category of the sound manager.
            sound.SetVolume("Music", this.settings.MusicValue);
            sound.SetVolume("Game", this.settings.SoundValue);
        }
        #endregion

        #region Update Methods

        /// <summary>
        /// This is where most of the game is played and plays an important role in the 
        /// Decision making of how the game handles the player and Mouse activity.
        /// All in-game activity as well as normal player movement is updated here,
        /// This is the key to the "in-game" updates and control scheme for the game.
        /// Checks and updates the player and map status.
        /// </summary>
        /// <param name="gameTime">Helps to update the status at an accelerated, and frame independent way controlled in the Main method</param>
        /// <see cref="UpdateMouse(GameTime)"/>
        /// <see cref="UpdateSettingsMouse"/>
        /// <see cref="UpdateAbortMouse"/>
        /// <see cref="UpdateLoadMouse"/>
        /// <see cref="CheckPlayerLighting"/>
        /// <see cref="CurrentState"/>
        protected override void Update(GameTime gameTime)
        {
            // Escape opens the quit confirmation screen and does not exit directly. It does this
            // only once a level has built the player, since that screen runs over the game.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) && player != null)
            {
                // Holding Escape sets EXIT on every frame it is down, which keeps the quit screen
                // open until the key is released.
                CurrentState = Constants.GameStates.EXIT;
            }

            // The static flag follows the settings screen, so every drawing method sees the
            // current fullscreen choice this frame.
            IsFullScreen = this.settings.IsFullScreen;

            switch (CurrentState)
            {

                case Constants.GameStates.DEMO_SPLASH:
                    sound.StopAll();
                    UpdateNonGameMouse(gameTime);
                    break;
                // LoadCurrentLevel leaves LOAD for DIALOG or DEMO_SPLASH, so it runs once per
                // level.
                case Constants.GameStates.LOAD:
                    LoadCurrentLevel();
                    break;
                case Constants.GameStates.GAME:
                    HandleGameState(gameTime);
                    break;
                // SETTINGS, SAVE and EXIT all run HandleGameState, so the level keeps updating
                // behind those overlays. Only PAUSE stops it.
                case Constants.GameStates.SETTINGS:
                    HandleSettings();
                    HandleGameState(gameTime);
                    break;
                case Constants.GameStates.SAVE:
                    HandleGameState(gameTime);
                    break;
                case Constants.GameStates.PAUSE:
                    HandlePauseState(gameTime, player);
                    break;
                case Constants.GameStates.LOSE_GAME:
                    HandleLoseState(gameTime);
                    break;
                case Constants.GameStates.DIALOG:
                    HandleDialogState(gameTime);
                    break;
                case Constants.GameStates.MENU:
                    HandleMenuState(gameTime);
                    break;
                case Constants.GameStates.BOOT:
                    HandleBootState(gameTime);
                    break;
                case Constants.GameStates.END_LEVEL:
                    HandleEndLevelState(gameTime);
                    break;
                case Constants.GameStates.END_GAME:
                    HandleEndGameState(gameTime);
                    break;
                case Constants.GameStates.EXIT:
                    HandleGameState(gameTime);
                    break;
                default:
                    UpdateNonGameMouse(gameTime);
                    break;
            }

            // base.Update updates the registered components, including the sound manager.
            base.Update(gameTime);
        }
        #endregion

        #region HandleGameState
        /// <summary>
        /// Handles what to update in the game while its running.
        /// </summary>
        /// <param name="gameTime"></param>
        private void HandleGameState(GameTime gameTime)
        {
            // Stop the menu music.
            if (sound.IsPlaying(Constants.MENU_CUE))
            {
                // The level music follows the mission type: MAIN_GAME_CUE for theft,
                // MAIN_GAME_CUE_ALT otherwise, and the menu and end-level cues are stopped first.
                sound.Stop(Constants.MENU_CUE);
            }

            if (sound.IsPlaying(Constants.END_LEVEL_CUE))
            {
                sound.Stop(Constants.END_LEVEL_CUE);
            }

            if ((map.MissionType).Equals(Constants.MissionTypes.THEFT))
            {
                if (!sound.IsPlaying(Constants.MAIN_GAME_CUE))
                {
                    sound.Play(Constants.MAIN_GAME_CUE);
                }
            }
            else if (!sound.IsPlaying(Constants.MAIN_GAME_CUE_ALT))
            {
                sound.Play(Constants.MAIN_GAME_CUE_ALT);
            }

            // The stair move waits for the game's own update, so nothing reads the player or the
            // map while it changes them.
            if (stairsDue)
            {
                // The stair move runs here, on the game's thread, and stairsDue is cleared
                // afterwards. A firing that arrives during the call is cleared along with it.
                HandleAction(actionTimer, null);
                stairsDue = false;
            }

            // Reset the camera on frame.
            this.globalX = (int)(Constants.FIXED_DRAWING_WIDTH / 2 - player.Position.X);
            this.globalY = (int)(Constants.FIXED_DRAWING_HEIGHT / 2 - player.Position.Y);

            // Reset noise level to walking.
            if (!player.bInAction && !player.bUseSpray)
            {
                // Noise falls back to STILL unless an action or spray set it this frame.
                // Player.Update can then raise it again.
                player.NoiseLevel = (byte)Constants.NoiseValues.STILL;
            }

            // Update Mouse.
            if ((CurrentState).Equals(Constants.GameStates.SETTINGS))
            {
                UpdateSettingsMouse();
            }
            else if ((CurrentState).Equals(Constants.GameStates.SAVE))
            {
                UpdateLoadMouse();
            }
            else if ((CurrentState).Equals(Constants.GameStates.EXIT))
            {
                UpdateAbortMouse();
            }

            else
            {
                UpdateMouse(gameTime);
            }

            // Update player.
            player.Update(gameTime, globalX, globalY, map, new Vector2(mouseX - globalX, mouseY - globalY), sound);
            map.Update(player, globalX, globalY, gameTime, gameMessage);
            map.UpdateSentry(player, gameTime, gameMessage, sound);

            // Preprocess lights.
            if (!RanOnce || ((player.bMove &&
                map.Rooms[player.CurrentRoom].HasLights()) ||
                (player.CurrentAction).Equals(Constants.PlayerActions.FLASHLIGHT) ||
                (player.CurrentAction).Equals(Constants.PlayerActions.USE_STAIRS) ||
                map.Rooms[player.CurrentRoom].CheckRanges(player) ||
                map.CheckSentryRange(player) ||
                (map.bDrawAdjacentRoom && map.Rooms[map.AdjacentRoomIndex].CheckRanges(player)))
                && CurrentState.Equals(Constants.GameStates.GAME))
            {
                CheckPlayerLighting();

                // The flashlight action lasts one check, long enough to read the new lighting
                // after the toggle.
                if ((player.CurrentAction).Equals(Constants.PlayerActions.FLASHLIGHT))
                {
                    player.CurrentAction = Constants.PlayerActions.NONE;
                }
            }

            // Update the player interface.
            ui.Update(globalX, globalY);
            // Update the game timer. Seconds runs from 0 to 59, so the step is taken modulo a minute.
            gameTimer.Update((gameTime.TotalGameTime.Seconds - previousSecs + 60) % 60);

            if (WrongObjective)
            {
                // Each lose check updates the map once more with the message before switching
                // state. The early return also skips the message update and the previousSecs
                // refresh.
                gameMessage.Message = Constants.OBJECTIVE_FAIL_MESSAGE;
                gameMessage.DisplayMessage = true;
                map.Update(player, globalX, globalY, gameTime, gameMessage);
                CurrentState = Constants.GameStates.LOSE_GAME;
                return;
            }

            // A sounded alert ends the level: footsteps stop, the alarm plays and the lose screen
            // follows.
            if (map.IsAlertSounded)
            {
                // Stop Footsteps.
                if (sound.IsPlaying(Constants.GUARD_FOOTSTEPS_CUE))
                {
                    sound.Stop(Constants.GUARD_FOOTSTEPS_CUE);
                }
                if (sound.IsPlaying(Constants.SENTRY_FOOTSTEPS_CUE))
                {
                    sound.Stop(Constants.SENTRY_FOOTSTEPS_CUE);
                }

                // Alarm Sound.
                if (!sound.IsPlaying("alert"))
                {
                    sound.Play("alert");
                }

                // The disarm-fail text is chosen only after a failed steal with the player not
                // caught. Otherwise whatever message is already set is shown.
                if (!map.IsAlarmDisarmed() && !map.PlayerCaught && FailedSteal)
                {
                    gameMessage.Message = Constants.DISARM_FAIL_MESSAGE;
                }

                gameMessage.DisplayMessage = true;
                map.Update(player, globalX, globalY, gameTime, gameMessage);
                CurrentState = Constants.GameStates.LOSE_GAME;
                return;
            }

            // Time is up.
            if (gameTimer.bTimeUp)
            {
                // Running out of time is the third way to lose. Draw then shows the time-up
                // caption, based on bTimeUp.
                gameMessage.Message = Constants.TIME_OUT_MESSAGE;
                gameMessage.DisplayMessage = true;
                map.Update(player, globalX, globalY, gameTime, gameMessage);
                CurrentState = Constants.GameStates.LOSE_GAME;
                return;
            }

            // Update the gameMessage.
            gameMessage.Update(gameTime, CurrentMode, map.PlayerCaught, FailedSteal);

            // Update the second count.
            previousSecs = gameTime.TotalGameTime.Seconds;
        }
        #endregion

        #region HandleDialogState
        /// <summary>
        /// Handles the intro dialog state of the game
        /// </summary>
        /// <param name="gameTime">A member of GameTime to help deal with Time Since Last Update (in milliseconds)</param>
        private void HandleDialogState(GameTime gameTime)
        {
            // Stop the menu music.
            if (sound.IsPlaying(Constants.MENU_CUE))
            {
                // The dialog uses END_LEVEL_CUE as its music, so any game or menu music is stopped
                // first.
                sound.Stop(Constants.MENU_CUE);
            }

            if (sound.IsPlaying(Constants.MAIN_GAME_CUE))
            {
                sound.Stop(Constants.MAIN_GAME_CUE);
            }

            if (sound.IsPlaying(Constants.MAIN_GAME_CUE_ALT))
            {
                sound.Stop(Constants.MAIN_GAME_CUE_ALT);
            }

            if (!sound.IsPlaying(Constants.END_LEVEL_CUE))
            {
                sound.Play(Constants.END_LEVEL_CUE);
            }


            // Keeps the game timer from counting time spent reading the intro.
            previousSecs = gameTime.TotalGameTime.Seconds;

            // Update intro screen.
            intro.Update(map.Title, map.Intro, hintText);
            // Continue clicks are handled by the shared non-game mouse handler, which sets GAME.
            UpdateNonGameMouse(gameTime);
        }
        #endregion

        #region HandleMenuState
        /// <summary>
        /// Handles the menu state of the game.
        /// </summary>
        /// <param name="gameTime"></param>
        private void HandleMenuState(GameTime gameTime)
        {
            // Prepare the game for restart.
            CurrentLevel = 0;
            // Runs on every MENU frame: the level and saved level are reset to 0 and the map is
            // cleared, so Start always begins a fresh game at level 0.
            SavedLevel = 0;
            map.ResetMap();

            // Every game cue is stopped before the menu music starts, including the alarm and
            // footsteps.
            if (sound.IsPlaying("alert"))
            {
                sound.Stop("alert");
            }

            if (sound.IsPlaying(Constants.END_LEVEL_CUE))
            {
                sound.Stop(Constants.END_LEVEL_CUE);
            }

            if (sound.IsPlaying(Constants.GUARD_FOOTSTEPS_CUE))
            {
                sound.Stop(Constants.GUARD_FOOTSTEPS_CUE);
            }

            if (sound.IsPlaying(Constants.SENTRY_FOOTSTEPS_CUE))
            {
                sound.Stop(Constants.SENTRY_FOOTSTEPS_CUE);
            }

            if (sound.IsPlaying(Constants.MAIN_GAME_CUE))
            {
                sound.Stop(Constants.MAIN_GAME_CUE);
            }

            if (sound.IsPlaying(Constants.MAIN_GAME_CUE_ALT))
            {
                sound.Stop(Constants.MAIN_GAME_CUE_ALT);
            }

            // Start the music for the menu.
            if (!sound.IsPlaying(Constants.MENU_CUE))
            {
                sound.Play(Constants.MENU_CUE);
            }

            // The cursor may still show an action type from the level that just ended, so it is
            // reset.
            cursor.Type = Constants.CursorTypes.DEFAULT;
            previousSecs = gameTime.TotalGameTime.Seconds;
            menu.Update(gameTime);
            UpdateNonGameMouse(gameTime);
        }
        #endregion

        #region HandleBootState
        /// <summary>
        /// Handles the boot up state of the game.
        /// </summary>
        /// <param name="gameTime"></param>
        private void HandleBootState(GameTime gameTime)
        {
            // The game timer does not count boot time.
            previousSecs = gameTime.TotalGameTime.Seconds;

            // Process boot time.
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // After 5 seconds the menu opens. time is reset to 0 here, so the check below passes
            // false on that frame. For example, at 5.02 s the menu is set and boot.Update gets
            // false.
            if (time > 5f)
            {
                CurrentState = Constants.GameStates.MENU;
                time = 0f;
            }

            // From 3 seconds on, the boot screen is updated with true.
            if (time > 3f)
            {
                boot.Update(gameTime, true);
            }
            else
            {
                boot.Update(gameTime, false);
            }

            // A click skips ahead to the menu.
            UpdateNonGameMouse(gameTime);
        }
        #endregion

        #region HandleLoseState
        /// <summary>
        /// Handles the lose state of the game
        /// </summary>
        /// <param name="gameTime">A member of GameTime to help deal with Time Since Last Update (in milliseconds)</param>
        private void HandleLoseState(GameTime gameTime)
        {
            // Stop the gameplay music.
            if (sound.IsPlaying(Constants.MENU_CUE))
            {
                // Game music gives way to the end-level cue on the lose screen.
                sound.Stop(Constants.MENU_CUE);
            }

            if (sound.IsPlaying(Constants.MAIN_GAME_CUE))
            {
                sound.Stop(Constants.MAIN_GAME_CUE);
            }

            if (sound.IsPlaying(Constants.MAIN_GAME_CUE_ALT))
            {
                sound.Stop(Constants.MAIN_GAME_CUE_ALT);
            }

            if (!sound.IsPlaying(Constants.END_LEVEL_CUE))
            {
                sound.Play(Constants.END_LEVEL_CUE);
            }

            // Update game with game message over on screen.
            map.Update(player, globalX, globalY, gameTime, gameMessage);
            // The map keeps animating under the lose message. Clicks are accepted only after the
            // 5-second delay in UpdateNonGameMouse.
            UpdateNonGameMouse(gameTime);

        }
        #endregion

        #region HandleEndLevelState
        /// <summary>
        /// Handles the end level state of the game
        /// </summary>
        /// <param name="gameTime">A member of GameTime to help deal with Time Since Last Update (in milliseconds)</param>
        private void HandleEndLevelState(GameTime gameTime)
        {
            // Stop the gameplay music.
            if (sound.IsPlaying(Constants.MENU_CUE))
            {
                sound.Stop(Constants.MENU_CUE);
            }

            if (sound.IsPlaying(Constants.MAIN_GAME_CUE))
            {
                sound.Stop(Constants.MAIN_GAME_CUE);
            }

            if (sound.IsPlaying(Constants.MAIN_GAME_CUE_ALT))
            {
                sound.Stop(Constants.MAIN_GAME_CUE_ALT);
            }

            if (!sound.IsPlaying(Constants.END_LEVEL_CUE))
            {
                sound.Play(Constants.END_LEVEL_CUE);
            }

            // Show the end level message.
            if ((CurrentMode).Equals(Constants.GameModes.TUTORIAL))
            {
                // The tutorial message takes priority over the mission type. Theft and non-theft
                // missions then get their own wording.
                gameMessage.Message = Constants.END_TUTORIAL_MESSAGE;
            }
            else if ((map.MissionType).Equals(Constants.MissionTypes.THEFT))
            {
                gameMessage.Message = Constants.END_OBJECTIVE_MESSAGE;
            }
            else
            {
                gameMessage.Message = Constants.END_TASK_MESSAGE;
            }

            // The message stays up until the click that loads the next level.
            gameMessage.DisplayMessage = true;

            // The world keeps animating behind the message while waiting for the click.
            map.Update(player, globalX, globalY, gameTime, gameMessage);
            UpdateNonGameMouse(gameTime);
        }
        #endregion

        #region HandleEndGameState
        /// <summary>
        /// Handles the final screen of the game.
        /// </summary>
        /// <param name="gameTime"></param>
        private void HandleEndGameState(GameTime gameTime)
        {
            // Goes straight to the demo splash on the next frame, so END_GAME lasts one update.
            CurrentState = Constants.GameStates.DEMO_SPLASH;
        }
        #endregion

        #region HandlePauseState
        /// <summary>
        /// Handles the Pause state of the game
        /// </summary>
        /// <param name="gameTime">A member of GameTime to help deal with Time Since Last Update (in milliseconds)</param>
        private void HandlePauseState(GameTime gameTime, Player player)
        {
            // Stops every cue on every paused frame. HandleGameState restarts the level music when
            // play resumes.
            sound.StopAll();
            // Keeps the game timer from counting paused time.
            previousSecs = gameTime.TotalGameTime.Seconds;

            MouseState mouseState = Mouse.GetState();
            cursor.Update(mouseState.X, mouseState.Y, player);
            Rectangle mouseRect = new Rectangle(mouseState.X, mouseState.Y, 0, 0);

            // The joystick button is white when hovered and orange-red otherwise, the reverse of
            // its colours during play.
            if (mouseRect.Intersects(ui.GetJoystickBoundingBox()))
            {
                ui.JoystickColor = Color.White;
            }
            else
            {
                ui.JoystickColor = Color.OrangeRed;
            }
            // Handle Mouse clicks.
            if (mouseState.LeftButton.Equals(ButtonState.Pressed))
            {
                mouseLeftButtonState = true;
            }

            if (mouseState.LeftButton.Equals(ButtonState.Released) && mouseLeftButtonState)
            {
                // Back to Game.
                mouseLeftButtonState = false;
                // Only a click on the joystick button resumes play.
                if (mouseRect.Intersects(ui.GetJoystickBoundingBox()))
                {
                    ui.JoystickColor = Color.White;
                    CurrentState = Constants.GameStates.GAME;
                }
            }
        }
        #endregion

        #region Game Draw
        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Boot, menu, intro and demo splash draw their own full screen over black. Every other
            // state draws the lit level.
            if ((CurrentState).Equals(Constants.GameStates.DIALOG))
            {
                GraphicsDevice.Clear(Color.Black);
                intro.Draw();
            }
            else if ((CurrentState).Equals(Constants.GameStates.MENU))
            {
                GraphicsDevice.Clear(Color.Black);
                menu.Draw();
            }
            else if ((CurrentState).Equals(Constants.GameStates.BOOT))
            {
                GraphicsDevice.Clear(Color.Black);
                boot.Draw();
            }
            else if ((CurrentState).Equals(Constants.GameStates.DEMO_SPLASH))
            {
                GraphicsDevice.Clear(Color.Black);
                demo.Draw();
            }
            else
            {
                // Prepare for lightmap rendering.
                PrepareLights();

                // PrepareLights has returned drawing to the back buffer, so this clear and
                // everything after it draw to the screen.
                GraphicsDevice.Clear(Color.White);

                // The background is filled on backbuffer.
                DrawBackground();

                // Draw the floors.
                map.DrawFloors(player);
                // First pass for drawing game objects.
                map.DrawFirstPass(player);

                // Sentries and the player are drawn before the lightmap pass, so they are darkened
                // by it like the scene.
                map.DrawSentry(player);

                player.Draw();

                // Set the lightmap as a parameter for the Shader effect.
                blurEffect.Parameters["Texture"].SetValue(lightMap);

                // Multiply blend: result = backbuffer * lightmap colour. Dark areas of the
                // lightmap darken the scene already drawn, and white leaves it unchanged. The
                // effect's pass is applied by the batch; the blend state is the batch's own, so it
                // does not stay in effect for map.DrawSecondPass and the HUD.
                if (IsFullScreen)
                {
                    // The lightmap is drawn once, at full size from the origin, multiplied over
                    // everything drawn so far.
                    spriteBatch.Begin(SpriteSortMode.Deferred, MultiplyBlend,
                        null, null, null, blurEffect, matrix);
                }
                else
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, MultiplyBlend,
                        null, null, null, blurEffect);
                }
                // White lightmap pixels leave the scene as it is, and the shadow colour darkens
                // it.
                spriteBatch.Draw(lightMap, Vector2.Zero, Color.White);
                spriteBatch.End();

                // Draw the locator for the stairs.
                player.DrawLocator();

                // The locator and spray come after the lightmap pass, so they are drawn at full
                // brightness.
                if (player.bUseSpray)
                {
                    player.spray.Draw();
                }

                // The second map pass is drawn after lighting, so it is not darkened.
                map.DrawSecondPass(player);

                // The click marker is drawn additively over the lit scene.
                if (drawClick)
                {
                    DrawMouseClickAnimation(gameTime);
                }

                // If the animation is on;
                if (player.ActionMenu)
                {
                    // The action menu shows only while the player has it open.
                    ui.Draw(player);
                }

                // The meter and the progress bar are drawn over the scene and the menu.
                player.DrawDecibelMeter();

                if (player.bInAction)
                {
                    player.DrawProgressBar();
                }

                if (player.IsListening)
                {
                    // Listening draws the meter and the footprints of actors in other rooms.
                    Listen();
                }

                // The HUD, timer and objective panel are drawn after everything in the world.
                ui.DrawHUD(player);

                gameTimer.Draw();

                // Non-theft missions show the mission text, and theft missions show the objective
                // item at ObjectiveRoomIndex and ObjectiveArtIndex.
                if ((map.MissionType).Equals(Constants.MissionTypes.NON_THEFT))
                {
                    ui.DrawNonTheftObjective(map.MissionText);
                }
                else
                {
                    ui.DrawObjective(map.Rooms[map.ObjectiveRoomIndex].ObjectiveList[map.ObjectiveArtIndex]);
                }

                // Shows the level and sublevel names of the room the player is in.
                ui.DrawLocation(map.Rooms[player.CurrentRoom].LevelName, map.Rooms[player.CurrentRoom].SubLevelName);

                // Window and stair text is drawn only where HandleObjectDetection set DrawText on
                // hover.
                for (int i = 0; i < map.Rooms[player.CurrentRoom].Windows.Count; i++)
                {
                    if (map.Rooms[player.CurrentRoom].Windows[i].DrawText &&
                        map.Rooms[player.CurrentRoom].Windows[i].IsEscapeRoute)
                    {
                        map.Rooms[player.CurrentRoom].Windows[i].DrawMessage(globalX,
                            globalY, map.MissionType);
                    }
                }
                for (int i = 0; i < map.Rooms[player.CurrentRoom].Doors.Count; i++)
                {
                    if (map.Rooms[player.CurrentRoom].Doors[i].DrawText)
                    {
                        if ((map.Rooms[player.CurrentRoom].Doors[i].Type).Equals(Constants.DoorTypes.STAIRS_DOWN) ||
                            (map.Rooms[player.CurrentRoom].Doors[i].Type).Equals(Constants.DoorTypes.STAIRS_UP))
                        {
                            map.Rooms[player.CurrentRoom].Doors[i].DrawMessage(globalX, globalY);
                        }
                    }
                }
                // Draw the game message.
                if (gameMessage.DisplayMessage)
                {
                    // The transmission cue plays once per showing of the message. PlayedOnce
                    // blocks a replay until the message is hidden.
                    if (!sound.IsPlaying("transmission") && !PlayedOnce)
                    {
                        sound.Play("transmission");
                        PlayedOnce = true;
                    }

                    gameMessage.Draw();
                }
                else
                {
                    PlayedOnce = false;
                }

                // Draw pause message.
                if ((CurrentState).Equals(Constants.GameStates.PAUSE))
                {
                    // The pause overlay shows the controls as well as the caption.
                    ui.DrawControls();
                    ui.DrawText("PAUSED");
                }
                else if ((CurrentState).Equals(Constants.GameStates.LOSE_GAME))
                {
                    // Time's Up.
                    if (gameTimer.bTimeUp)
                    {
                        // The lose caption depends only on the timer. Every other loss shows
                        // "PINCHED!".
                        ui.DrawText("TIME'S UP!");
                    }
                    else
                    {
                        ui.DrawText("PINCHED!");
                    }
                }
                else if ((CurrentState).Equals(Constants.GameStates.SETTINGS))
                {
                    // The settings, load and quit overlays are drawn last in the game view, above
                    // the message box.
                    settings.Draw();
                }
                else if ((CurrentState).Equals(Constants.GameStates.SAVE))
                {
                    load.Draw();
                }
                else if ((CurrentState).Equals(Constants.GameStates.EXIT))
                {
                    quit.Draw();
                }
            }
            // The cursor is drawn after everything else in every state, so it is always on top.
            cursor.Draw();
            // base.Draw lets any drawable components draw after the game's own drawing.
            base.Draw(gameTime);
        }

        #endregion

        #endregion
    }
}
