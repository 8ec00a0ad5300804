/*
 * Shows the screen that closes a trial session: a full-screen background image, a centred list of
 * full-version features, and prompts to continue or, in trial mode, to get the full game.
 * LoadContent loads the image, fills the feature text and switches the selected song to the menu
 * song, clearing the song-started flag. HandleInput either replaces this screen with the main menu
 * or opens the marketplace on an X press. Draw darkens whatever lies beneath, then draws the
 * background and outlined text in one sprite batch and the pulsing button prompts in a second.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace DualZone360
{
    class EndTrialScreen : GameScreen
    {
        /// <summary>
        /// The game and graphics manager are kept only so that HandleInput can pass them to the
        /// MainMenuScreen it creates.
        /// </summary>
        public EndTrialScreen(Game game, GraphicsDeviceManager graphics )
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            m_Game = game;
            m_Graphics = graphics;

            m_sText = "";

        }


        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backTexture = content.Load<Texture2D>("Images\\Game_TrialCompleted");

            // The feature text is filled here instead of in the constructor, which leaves it empty
            // until the screen is loaded.
            SetText();
            ScreenManager.m_SelectedSong = ScreenManager.m_MenuSong;
            ScreenManager.m_bSongStarted = false;


        }

        public void SetText()
        {
            m_sText = "ON THE FULL VERSION:\n";
            m_sText += "   > 50 Campaign levels.\n";
            m_sText += "   > Unlimited Panic gameplay.\n";
            m_sText += "   > Lots of Awards to unlock.\n";
            m_sText += "   > Up to 7 different enemies.\n";
        }


        #region Handle Input


        /// <summary>
        /// Responds to user input, returning to the main menu or opening the marketplace.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Replaces the screen stack with a BackgroundScreen and a fresh MainMenuScreen
                // built from the game and graphics objects kept by the constructor.
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen(m_Game, m_Graphics));
            }
            else if( input.IsNewButtonPress( Buttons.X, null, out playerIndex) )
            {
                // Any exception from the Guide calls is caught and ignored, so a failed
                // marketplace request leaves this screen as it is.
                try
                {
                    if (Guide.IsTrialMode)
                        Guide.ShowMarketplace(playerIndex); 
                } 
                catch
                {
                }
            }
        }



        #endregion

        #region Draw

        /// <summary>
        /// Draws the trial end screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            SpriteFont fontSmall = ScreenManager.FontSmall;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle viewRect = viewport.TitleSafeArea;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // Both colours carry TransitionAlpha, so the background and text fade together with
            // the screen transition.
            Color color = new Color( Color.White, TransitionAlpha);
            Color colorBlack = new Color(Color.Black, TransitionAlpha);


            // Draw the background rectangle.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // The texture is stretched over the whole viewport, not just the title-safe area.
            Rectangle viewRectFull = new Rectangle(0, 0, viewport.Width, viewport.Height );
            spriteBatch.Draw(backTexture, viewRectFull, color);

            Vector2 textSize = font.MeasureString(m_sText);
            // The block is centred on the viewport and then moved 50 pixels down, below the middle
            // of the background.
            Vector2 textPosition = (viewportSize / 2) - (textSize / 2) + new Vector2(0, 50);
            // Four black copies offset by (1,1), (-1,-1), (0,1) and (0,-1) form an outline, and
            // the khaki copy drawn last sits on top of them.
            spriteBatch.DrawString(font, m_sText, textPosition + Vector2.One, colorBlack);
            spriteBatch.DrawString(font, m_sText, textPosition - Vector2.One, colorBlack);
            spriteBatch.DrawString(font, m_sText, textPosition + Vector2.UnitY, colorBlack);
            spriteBatch.DrawString(font, m_sText, textPosition - Vector2.UnitY, colorBlack);
            spriteBatch.DrawString(font, m_sText, textPosition, new Color( Color.Khaki, TransitionAlpha));
            spriteBatch.End();

            // Draw the buttons
            double time = gameTime.TotalGameTime.TotalSeconds;
             float popupY = viewportSize.Y / 2 + backTexture.Height / 2;
            // pulsate runs from 0 to 2, so scale swings between 0.5 and 0.6, with one full cycle
            // about every 1.05 seconds (2π/6).
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 0.5f + pulsate * 0.05f;
            float scaleText = 0.75f;

            //Edit: Print Interface
            Vector2 origin;
            Color itemColor = new Color((byte)255, (byte)255, (byte)255, TransitionAlpha);
            Vector2 position;
            SpriteFont fontMedium = this.ScreenManager.FontButtons;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            float fHeight = 40.0f;

            // Draw the continue option
            String strText = "";

            position = new Vector2(viewport.TitleSafeArea.Left + 100, popupY);
            strText = "Continue";

            // The continue prompt is placed 100 pixels in from the right edge of the title-safe
            // area.
            position.X = viewport.TitleSafeArea.Right - 100;
            origin = fontMedium.MeasureString("'") / 2;
            // origin is half the glyph's measured size, so origin.Y / 2 is a quarter of its
            // height. For a glyph 32 pixels high, its centre sits 40 + 8 = 48 pixels above the
            // title-safe bottom.
            position.Y = viewRect.Bottom - fHeight - origin.Y / 2;
            spriteBatch.DrawString(fontMedium, "'", position, itemColor, 0, origin, scale, SpriteEffects.None, 0);
            origin = font.MeasureString(strText) / 2;
            // The label is centred 40 pixels below the glyph. In the example above, that puts it 8
            // pixels above the title-safe bottom.
            position.Y += fHeight;
            // A black copy shifted one pixel down and right acts as a drop shadow under the white
            // label.
            spriteBatch.DrawString(font, strText, position + Vector2.One, new Color((byte)0, (byte)0, (byte)0, TransitionAlpha), 0, origin, scaleText, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, strText, position, itemColor, 0, origin, scaleText, SpriteEffects.None, 0);


            //trialmode
            if (Guide.IsTrialMode)
            {
                strText = "Get Full Game";

                position.X = viewport.Width/2;
                origin = fontMedium.MeasureString("&") / 2;
                position.Y = viewRect.Bottom - fHeight - origin.Y / 2;
                spriteBatch.DrawString(fontMedium, "&", position, itemColor, 0, origin, scale, SpriteEffects.None, 0);
                origin = font.MeasureString(strText) / 2;
                position.Y += fHeight;
                spriteBatch.DrawString(font, strText, position + Vector2.One, new Color((byte)0, (byte)0, (byte)0, TransitionAlpha), 0, origin, scaleText, SpriteEffects.None, 0);

                spriteBatch.DrawString(font, strText, position, itemColor, 0, origin, scaleText, SpriteEffects.None, 0);

            }

            spriteBatch.End();
        }



        #endregion

        Texture2D backTexture;
        string m_sText;

        Game m_Game;
        GraphicsDeviceManager m_Graphics; 

    }
}
