using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DualZone360
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class DualZone : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager m_Graphics;
        SpriteBatch m_SpriteBatch;
        ScreenManager m_ScreenManager;

        public DualZone()
        {
            m_Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            m_Graphics.PreferredBackBufferWidth = 1280;
            m_Graphics.PreferredBackBufferHeight = 720;
            // MonoGame asks for 32 samples before the device exists, which no GL context offers.
            m_Graphics.PreferMultiSampling = false;
            m_Graphics.ApplyChanges();

            m_ScreenManager = new ScreenManager(this);
            Components.Add(m_ScreenManager);
            // SplashScreen is added before Initialize, so AddScreen skips its LoadContent;
            // ScreenManager.LoadContent loads it later through its loop over screens.
            m_ScreenManager.AddScreen(new SplashScreen(m_Graphics), null);

            GamerServicesComponent gamerServices = new GamerServicesComponent(this);
            Components.Add(gamerServices);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            m_SpriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Back on player one's pad exits the whole game from any screen, before any screen
            // sees the input.
            if (ButtonState.Pressed == GamePad.GetState(PlayerIndex.One).Buttons.Back)
            {
                this.Exit();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }

    /// <summary>
    /// Keeps screens in a list ordered bottom to top, updates them from the top down and draws them
    /// from the bottom up. Also owns the fonts, XACT banks and songs that all screens share.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        SpriteBatch spriteBatch;

        SpriteFont font;
        SpriteFont fontSmall;
        SpriteFont fontButtons;

        Texture2D blankTexture;

        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        bool isInitialized;

        bool traceEnabled;

        public AudioEngine m_AudioEngine;
        public SoundBank m_SoundBankInterface;
        public WaveBank m_WaveBankInterface;
        public SoundBank m_SoundBankGameplay;
        public WaveBank m_WaveBankGameplay;

        public Microsoft.Xna.Framework.Media.Song m_MenuSong;
        public Microsoft.Xna.Framework.Media.Song m_GameplaySong;
        public Microsoft.Xna.Framework.Media.Song m_SelectedSong;
        /// <summary>
        /// True once the selected song has been handed to MediaPlayer. It must be cleared for a
        /// newly selected song to start.
        /// </summary>
        public bool m_bSongStarted;
        #endregion

        #region Properties


        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }
        /// <summary>
        /// A default font shared by all the screens. This saves
        /// each screen having to bother loading their own local copy.
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
        }

        /// <summary>
        /// A default font shared by all the screens. This saves
        /// each screen having to bother loading their own local copy.
        /// </summary>
        public SpriteFont FontSmall
        {
            get { return fontSmall; }
        }
        /// <summary>
        /// A default font shared by all the screens. This saves
        /// each screen having to bother loading their own local copy.
        /// </summary>
        public SpriteFont FontButtons
        {
            get { return fontButtons; }
        }

        /// <summary>
        /// If true, the manager prints out a list of all the screens
        /// each time it is updated. This can be useful for making sure
        /// everything is being added and removed at the right times.
        /// </summary>
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game) : base(game)
        {
        }


        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Set only after base.Initialize, which runs LoadContent. Screens added before then
            // are loaded once by that loop, and later ones are loaded by AddScreen.
            isInitialized = true;
        }

        protected override void LoadContent()
        {
            // Load content belonging to the screen manager.
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = content.Load<SpriteFont>(@"Fonts\FontGame");
            fontSmall = content.Load<SpriteFont>(@"Fonts\FontGameSmall"); 
            fontButtons = content.Load<SpriteFont>(@"Images\Buttons\xboxControllerSpriteFont");
            blankTexture = content.Load<Texture2D>("blank");

            // Create the AudioEngine
            m_AudioEngine = new AudioEngine(@"Content\Audio\DualZoneAudio.xgs");

            // Load the wave banks and sound banks
            m_WaveBankInterface = new WaveBank(m_AudioEngine, @"Content\Audio\Interface.xwb");
            m_SoundBankInterface = new SoundBank(m_AudioEngine, @"Content\Audio\Interface.xsb");

            m_WaveBankGameplay = new WaveBank(m_AudioEngine, @"Content\Audio\Gameplay.xwb");
            m_SoundBankGameplay = new SoundBank(m_AudioEngine, @"Content\Audio\Gameplay.xsb");

            m_MenuSong = content.Load<Microsoft.Xna.Framework.Media.Song>(@"Audio\DualMenu");
            m_GameplaySong = content.Load<Microsoft.Xna.Framework.Media.Song>(@"Audio\Dual01");
            
            m_SelectedSong = null;
            m_bSongStarted = false;
            // Every song played through MediaPlayer loops until it is stopped.
            MediaPlayer.IsRepeating = true;

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game.
        /// </summary>
        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
            {
                screensToUpdate.Add(screen);
            }

            // While the window is inactive, no screen gets input this frame.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Screens that are transitioning off or hidden are updated but neither take input
                // nor cover the screens below.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);

                        // Only the topmost active screen handles input; screens below it see
                        // otherScreenHasFocus as true.
                        otherScreenHasFocus = true;
                    }


                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }


            // Print debug trace?
            if (traceEnabled)
                TraceScreens();

            // Music starts on the first update after m_SelectedSong is set. Changing
            // m_SelectedSong later has no effect unless m_bSongStarted is reset to false.
            if(!m_bSongStarted)
            {
                if(m_SelectedSong != null)
                {
                    MediaPlayer.Play(m_SelectedSong);
                    m_bSongStarted = true;
                }
            }

            // The XACT engine must be updated every frame for cues to advance.
            m_AudioEngine.Update();
        }


        /// <summary>
        /// Prints a list of all the screens, for debugging.
        /// </summary>
        private void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            System.Diagnostics.Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }

        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                // Drawing runs in list order, so later screens draw over earlier ones.
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            // Clearing IsExiting lets a screen that exited earlier be added again.
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }


        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Also dropping it from the pending list stops a screen removed during Update from
            // being updated later in the same frame.
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color(0, 0, 0, (int)(byte)alpha));

            spriteBatch.End();
        }

        #endregion

    }
}
