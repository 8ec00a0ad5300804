/*
 * Switches between groups of screens: Load tells every current screen to exit and pushes a
 * LoadingScreen. Draw raises a flag once this screen is active and alone in the manager. The next
 * Update then removes this screen, adds the requested screens for the same controlling player and
 * resets the game's elapsed time. When the load is marked slow, a centred panel with a Loading
 * message fades in over half a second.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DualZone360
{
    class LoadingScreen :GameScreen
    {
        private bool loadingIsSlow;
        private bool otherScreensAreGone;

        private Texture2D m_backTexture;

        private GameScreen[] screensToLoad;
        
        /// <summary>
        /// Private, so instances are created only through Load. The backdrop texture is loaded from
        /// the manager passed in.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);

            m_backTexture = screenManager.Game.Content.Load<Texture2D>("Images\\popup_small");
        }

        public static void Load(ScreenManager screenManager, bool loadingIsSlow,PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();
            {
                LoadingScreen loadingScreen = new LoadingScreen(screenManager,loadingIsSlow, screensToLoad);

                screenManager.AddScreen(loadingScreen, controllingPlayer);
            }
        }
       
        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The flag is set in Draw, so at least one frame has been drawn with the old screens
            // gone before the new ones are added.
            if (otherScreensAreGone)
            {
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    // Null entries in the params array are skipped.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }
                
                // Resetting elapsed time keeps the time spent adding screens from reaching the
                // next Update as one large step.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // A count of 1 while this screen is active means every screen told to exit in Load has
            // been removed.
            if ((ScreenState == ScreenState.Active) && (ScreenManager.GetScreens().Length == 1))
            {
                otherScreensAreGone = true;
            }

            if (loadingIsSlow)
            {   
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;
                Viewport vp = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(vp.Width, vp.Height);

                const string message = "Loading...";

                Vector2 textSize = font.MeasureString(message);
                // Viewport size minus text size, halved, gives the top-left corner that centres
                // the text.
                Vector2 textPosition = (viewportSize - textSize) / 2;

                Color color = new Color(255, 255, 255, TransitionAlpha);

                // Draw the text.
                spriteBatch.Begin();
                spriteBatch.Draw(m_backTexture, viewportSize / 2 - new Vector2(m_backTexture.Width, m_backTexture.Height) / 2, color);
                spriteBatch.DrawString(font, message, textPosition, color);
                spriteBatch.End();
            }
        }
        #endregion
    }
}
