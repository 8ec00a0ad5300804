/*
 * Shows a popup over level selection that waits for another controller to press Start, gets that
 * pad signed in, and reports the outcome through the Accepted or Cancelled events. LoadContent
 * seeds m_NewPlayerIndex with the controlling player, and HandleInput reads that value as "no pad
 * chosen yet". Once another pad presses Start, later calls either accept the pad if a gamer is
 * signed in on it or open the sign-in guide a single time. Update closes the popup without raising
 * any event if the guide was dismissed and the pad is still not signed in.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DualZone360
{
    /// <summary>
    /// A popup message box that ask for a new player to join in the game in a level selection
    /// </summary>
    class AskNewPlayerScreen : GameScreen
    {
        #region Fields
        string message;
        Texture2D backTexture;

        /// <summary>
        /// Pad chosen as the new player. While it equals the controlling player, no other pad has
        /// pressed Start yet.
        /// </summary>
        PlayerIndex m_NewPlayerIndex;
        /// <summary>
        /// Set when the sign-in guide is opened. This keeps the guide from opening twice and lets
        /// Update tell that the guide was shown and then closed.
        /// </summary>
        Boolean m_bSignInShowed;
        #endregion

        #region Events

        /// <summary>
        /// Event raised when the new player is signed in and joins.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;


        /// <summary>
        /// Event raised when the user exits the new player select.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization
        /// <summary>
        /// Constructor with the message to show.
        /// </summary>
        public AskNewPlayerScreen(string message)
            : this(message, true)
        {  
        }


        /// <summary>
        /// Constructor with the message to show and a usage text flag.
        /// </summary>
        public AskNewPlayerScreen(string message, bool includeUsageText)
        {
            this.message = message;

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        /// <summary>
        /// Loads graphics content for this screen.
        /// </summary>
        public override void  LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            // ControllingPlayer must have a value here, because Nullable.Value throws when it is
            // null. Copying the controlling index marks the "nobody chosen" state that HandleInput
            // and Update test.
            m_NewPlayerIndex = ControllingPlayer.Value;
            m_bSignInShowed = false;

            backTexture = content.Load <Texture2D>("Images\\popup_small");
           
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or canel the select player screen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // First phase: poll all four pads directly, since InputState is used here only for
            // cancel.
            if (m_NewPlayerIndex == ControllingPlayer.Value)
            {
                // Pads are scanned from One to Four, and the loop stops at the first match. If
                // pads Two and Three both hold Start in the same frame, Two is chosen. Start on
                // the controlling pad is ignored.
                for (PlayerIndex iPlayerIndex = PlayerIndex.One; iPlayerIndex <= PlayerIndex.Four; iPlayerIndex++)
                {
                    if (GamePad.GetState(iPlayerIndex).Buttons.Start == ButtonState.Pressed)
                    {
                        if (iPlayerIndex != ControllingPlayer.Value)
                        {
                            m_NewPlayerIndex = iPlayerIndex;

                            break;
                        }
                    }
                }
            }
            else
            {
                // Second phase, repeated on every call until the popup closes: check whether a
                // gamer is signed in on the chosen pad.
                SignedInGamer gamer = Gamer.SignedInGamers[m_NewPlayerIndex];

                if (gamer != null)
                {
                    if (Accepted != null)
                    {
                        Accepted(this, new PlayerIndexEventArgs(m_NewPlayerIndex));
                    }

                    ExitScreen();
                }
                else
                {
                    if (m_bSignInShowed == false)
                    {
                        m_bSignInShowed = true;

                        // Opens the sign-in guide with one pane and without requiring online
                        // profiles. The flag set just above keeps this to one request.
                        Guide.ShowSignIn(1, false);                        
                    }
                }                
            }

            // Cancel new player select
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Cancel is checked in both phases and only on the controlling player's input. The
                // event carries the index reported by IsMenuCancel.
                if (Cancelled != null)
                {
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                }

                ExitScreen();
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


            SignedInGamer gamer = Gamer.SignedInGamers[m_NewPlayerIndex];


            if (m_NewPlayerIndex != ControllingPlayer.Value)
            {
                // Together these mean the guide was opened and has closed with nobody signed in on
                // the chosen pad. The popup then closes and raises neither event.
                if (gamer == null && m_bSignInShowed && !Guide.IsVisible)
                {
                    ExitScreen();
                }                
            }
        }

        #endregion

        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            
            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 backSize = new Vector2(backTexture.Width, backTexture.Height);

            Vector2 textSize = ScreenManager.Font.MeasureString(message);
            // The message and the panel share the viewport center. Example: a 1280x720 viewport
            // with 400x30 text puts the text at (440, 345).
            Vector2 textPosition = (viewportSize - textSize) / 2;

            Vector2 v2fButtonTextSize = ScreenManager.FontButtons.MeasureString("%");


            Color color = new Color(Color.White, TransitionAlpha);
            Color shadowColor = new Color(Color.Black, TransitionAlpha);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont spriteFont = ScreenManager.Font;



            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Draw Background Panel
            spriteBatch.Draw(backTexture, (viewportSize / 2) - (backSize / 2), color);

            // Display the text with a shadow
            spriteBatch.DrawString(spriteFont, message, textPosition + Vector2.One, shadowColor);
            spriteBatch.DrawString(spriteFont, message, textPosition, color);

            // Draw the start button glyph
            Vector2 v2fButtonPos = (viewportSize / 2) + new Vector2((textSize.X / 2.0f) + 15, -(v2fButtonTextSize.Y / 2) - 5);
            // The glyph starts 15 pixels past the message's right edge and is vertically centered
            // 5 pixels above the screen center.
            spriteBatch.DrawString(ScreenManager.FontButtons, "%", v2fButtonPos, color);       


            spriteBatch.End();

            double TimeInSeconds = gameTime.TotalGameTime.TotalSeconds;
            // Bottom edge of the centered panel. backTexture.Height / 2 is integer division, so an
            // odd height such as 201 contributes 100.
            float bottom = viewportSize.Y / 2 + backTexture.Height / 2;

            float pulsate = (float)Math.Sin(TimeInSeconds * 6) + 1;

            // pulsate lies in 0..2 and repeats about every 1.05 seconds (2π/6), so the scale
            // swings between 0.5 and 0.6. At time 0, pulsate is 1 and the scale is 0.55.
            float scale = .5f + pulsate * 0.05f;
            float scaleOption = .75f;

            Vector2 v2fPosition, v2fAuxOrigin;
            Color colorOption = new Color(255, 255, 255, (int)TransitionAlpha);
                   

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Draw the ')' button.
            float fOffsetY = 40;

            v2fPosition = new Vector2(viewport.TitleSafeArea.Left + 100, bottom);

            String buttonInteraction = "";
            buttonInteraction = "Cancel";
            // Replaces the title-safe X set above with the panel's left edge. Y stays on the
            // panel's bottom edge.
            v2fPosition.X = (viewportSize.X / 2) - (backTexture.Width / 2);


            // Using half the measured size as the origin centers the ')' glyph on the panel's
            // bottom-left corner, and the pulsing scale grows around that point.
            v2fAuxOrigin = ScreenManager.FontButtons.MeasureString(")") / 2;
            spriteBatch.DrawString(ScreenManager.FontButtons, ")", v2fPosition, colorOption,
                0.0f, v2fAuxOrigin, scale, SpriteEffects.None, 0.0f);

            v2fAuxOrigin = ScreenManager.Font.MeasureString(buttonInteraction) / 2;

            // The "Cancel" label is centered 40 pixels below the glyph on the same X. Its shadow
            // is drawn first so the white copy covers it.
            v2fPosition.Y += fOffsetY;

            spriteBatch.DrawString(ScreenManager.Font, buttonInteraction, v2fPosition + Vector2.One, new Color(0, 0, 0, (int)TransitionAlpha),
                0.0f, v2fAuxOrigin, scaleOption, SpriteEffects.None, 0.0f);


            spriteBatch.DrawString(ScreenManager.Font, buttonInteraction, v2fPosition, colorOption,
                0.0f, v2fAuxOrigin, scaleOption, SpriteEffects.None, 0.0f);
            
            spriteBatch.End();
        }


        #endregion
    }
}
