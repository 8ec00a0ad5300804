#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BloomPostprocess;
#endregion

namespace DualZone360
{
    /// <summary>
    /// The splash screen shows a full-screen image, fades it out and then
    /// replaces itself with the background and main menu screens.
    /// </summary>
    class SplashScreen : GameScreen
    {
        #region Fields

        ContentManager content;
        Texture2D backgroundTexture;
        /// <summary>
        /// Seconds counted while the screen is active.
        /// </summary>
        float m_fTime;
        /// <summary>
        /// Image brightness from 0 to 255. While it is 255, the transition fade drives drawing
        /// instead.
        /// </summary>
        float m_fAlpha;
        GraphicsDeviceManager m_Graphics;

        BloomComponent m_Bloom;
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public SplashScreen( GraphicsDeviceManager graphics  )
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.5);

            m_fTime = 0.0f;
            m_fAlpha = 255.0f;

            m_Graphics = graphics;
            m_Bloom = null;
        }


        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>("Images\\CydeTec_big");
            // Reset here so that reloading content restarts the splash timing.
            m_fTime = 0.0f;
            m_fAlpha = 255.0f;
        }


        /// <summary>
        /// Unload graphics content for the screen.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion


        #region Update and Draw


        /// <summary>
        /// Updates the splash screen. This overload forces the
        /// coveredByOtherScree parameter to false so the screen does not
        /// transition off while covered, and fades the image out before
        /// switching to the menu screens.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Passing false keeps the splash from transitioning off when covered before its timer
            // runs out.
            base.Update(gameTime, otherScreenHasFocus, false);

            if (IsActive)
            {
      
                // Time accumulates only while the screen is active, not during its transitions.
                m_fTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                // Full brightness for 2 s, then a linear fade over the third second. At 2.5 s,
                // alpha = 255 × 0.5 = 127.5.
                if (m_fAlpha > 0 && m_fTime > 2.0f && m_fTime <= 3.0f)
                {
                    m_fAlpha = 255.0f * (3.0f - m_fTime);
                }
                else if (m_fTime > 3.0f)
                {
                    m_fAlpha = 0.0f;


                    // Update keeps running while this screen transitions off. The null check makes
                    // the bloom and screen swap happen only once.
                    if (m_Bloom == null)
                    {
                        m_Bloom = new BloomComponent(this.ScreenManager.Game);

                        m_Bloom.Settings = BloomSettings.PresetSettings[6];
                        // Registered as a game component, so bloom keeps running after this screen
                        // exits.
                        this.ScreenManager.Game.Components.Add(m_Bloom);

                        // Added before the main menu so the background is drawn beneath it.
                        this.ScreenManager.AddScreen(new BackgroundScreen(), null);

                        // Activate the first screens.
                        this.ScreenManager.AddScreen(new MainMenuScreen( this.ScreenManager.Game, m_Graphics ), null);

                        // Exits only after its replacements are queued, so there is never a frame
                        // without a screen.
                        ExitScreen();
                    }
                }
            }
        }

        /// <summary>
        /// Draws the splash screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            byte fade = TransitionAlpha;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
    
            // Once the fade starts, m_fAlpha replaces TransitionAlpha. The byte cast truncates, so
            // 127.5 becomes 127.
            if (m_fAlpha < 255.0f)
            {
                fade = (byte)m_fAlpha;
            }

            spriteBatch.Draw(backgroundTexture, fullscreen,
                             new Color(fade, fade, fade));

            spriteBatch.End();
        }


        #endregion
    }
}
