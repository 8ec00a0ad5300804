using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DualZone360
{
    /// <summary>
    /// End-of-game screen, shown once level 50 is completed outside trial mode: a congratulation
    /// over the darkened game, and select goes back to the main menu.
    /// </summary>
    class EndGameScreen : GameScreen
    {
        public EndGameScreen(Game game, GraphicsDeviceManager graphics)
        {
            // As a popup, the finished level stays drawn beneath.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            m_Game = game;
            m_Graphics = graphics;

            m_sText = "CONGRATULATIONS!\n\n";
            m_sText += "You have completed all 50 levels.\n";
            m_sText += "Thanks for playing DUAL ZONE.\n";
        }


        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backTexture = content.Load<Texture2D>("Images\\popup_big");

            ScreenManager.m_SelectedSong = ScreenManager.m_MenuSong;
            ScreenManager.m_bSongStarted = false;
        }


        #region Handle Input


        /// <summary>
        /// Responds to user input, returning to the main menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen(m_Game, m_Graphics));
            }
        }


        #endregion

        #region Draw

        /// <summary>
        /// Draws the end game screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            SpriteFont fontButtons = ScreenManager.FontButtons;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 backSize = new Vector2(backTexture.Width, backTexture.Height);

            Color color = new Color(Color.White, TransitionAlpha);
            Color colorBlack = new Color(Color.Black, TransitionAlpha);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // The background and the text are centred on the viewport.
            spriteBatch.Draw(backTexture, viewportSize / 2 - backSize / 2, color);

            Vector2 textPosition = viewportSize / 2 - font.MeasureString(m_sText) / 2;
            spriteBatch.DrawString(font, m_sText, textPosition + Vector2.One, colorBlack);
            spriteBatch.DrawString(font, m_sText, textPosition, new Color(Color.Khaki, TransitionAlpha));

            // The A glyph sits 100 px inside the bottom right of the title-safe area, pulsing
            // between scale 0.5 and 0.6, with "Continue" 40 px below it.
            Rectangle viewRect = viewport.TitleSafeArea;
            double time = gameTime.TotalGameTime.TotalSeconds;
            float scale = 0.5f + ((float)Math.Sin(time * 6) + 1) * 0.05f;
            string strText = "Continue";
            Vector2 position = new Vector2(viewRect.Right - 100, viewRect.Bottom - 80);

            spriteBatch.DrawString(fontButtons, "'", position, color, 0, fontButtons.MeasureString("'") / 2, scale, SpriteEffects.None, 0);
            position.Y += 40.0f;
            Vector2 origin = font.MeasureString(strText) / 2;
            spriteBatch.DrawString(font, strText, position + Vector2.One, colorBlack, 0, origin, 0.75f, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, strText, position, color, 0, origin, 0.75f, SpriteEffects.None, 0);

            spriteBatch.End();
        }


        #endregion

        Texture2D backTexture;
        string m_sText;

        Game m_Game;
        GraphicsDeviceManager m_Graphics;
    }
}
