#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Linq;


#endregion

namespace DualZone360
{
    /// <summary>
    /// Popup that raises Accepted or Cancelled with the player who answered, then closes itself.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        Texture2D backTexture;

        #endregion

        #region Events


        /// <summary>
        /// Event raised when the user accepts the message box
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;

        /// <summary>
        /// Event raised when the user cancels the message box
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;


        #endregion

        #region Initialization

        /// <summary>
        /// Constructor automatically includes the standard A=ok, B=cancel
        /// usage text in the message.
        /// </summary>
        public MessageBoxScreen(string message) : this(message, true)
        { }


        /// <summary>
        /// Constructor lets the caller specify whether to include the standard
        /// A=ok, B=cancel usage text.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText)
        {
            if (includeUsageText)
            {
                // The usage text is appended to the message, so it is measured and centred as part
                // of it.
                this.message = message + "\nA button, Space, Enter = ok" +
                                         "\nB button, Esc = cancel";
            }
            else
            {
                this.message = message;
            }
            
 
            // As a popup, the screens beneath still show through the darkened fade in Draw.
            IsPopup = true;

            // TransitionAlpha follows these 0.2 s fades and sets the alpha of every element drawn.
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backTexture = content.Load<Texture2D>("Images\\popup_small");
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Select is tested before cancel, so a frame with both pressed raises only Accepted.
            // Exactly one event fires before the box closes.
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }



        #endregion

        #region Draw

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            // Example: a 1280x720 viewport with 400x100 text puts the text at (440, 310).
            Vector2 textPosition = (viewportSize - textSize) / 2;

            Color color = new Color((byte)255, (byte)255, (byte)255, TransitionAlpha);               

			// Draw the background rectangle.
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			// The background is centred on the viewport whatever the text size, so a long message
			// can spill past it.
			spriteBatch.Draw(backTexture, (viewportSize/2) - new Vector2(backTexture.Width, backTexture.Height)/2 , color );
            spriteBatch.DrawString(font, message, textPosition, color );
			spriteBatch.End();

            // Draw the buttons
            double time = gameTime.TotalGameTime.TotalSeconds;
            // This is the bottom edge of the centred background. Button glyphs sit on it, and
            // their labels sit fHeight lower.
            float popupY = viewportSize.Y / 2 + backTexture.Height / 2;
            // Pulsate runs from 0 to 2, so the glyph scale swings between 0.5 and 0.6, about once
            // every 1.05 s.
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

            // Draw the cancel option
            position = new Vector2(viewport.TitleSafeArea.Left + 100, popupY);
            String strText = "";

            strText = "Cancel";

            // This overrides the title-safe X set above. Cancel sits at the background's left edge
            // and Ok at its right edge.
            position.X = viewportSize.X / 2 - backTexture.Width / 2;
            // Half the measured glyph size is used as the origin, so the glyph centres on the
            // position.
            origin = fontMedium.MeasureString(")") / 2;
            spriteBatch.DrawString(fontMedium, ")", position, itemColor, 0, origin, scale, SpriteEffects.None, 0);
            origin = font.MeasureString(strText) / 2;
            position.Y += fHeight;
            // A black copy one pixel down-right is drawn first as a drop shadow under the white
            // label.
            spriteBatch.DrawString(font, strText, position + Vector2.One, new Color((byte)0, (byte)0, (byte)0, TransitionAlpha), 0, origin, scaleText, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, strText, position, itemColor, 0, origin, scaleText, SpriteEffects.None, 0);

            // Draw the ok option
            strText = "Ok";
            position.X = viewportSize.X / 2 + backTexture.Width / 2;
            // Y is reset because the cancel block moved it down by fHeight.
            position.Y = popupY;
            
            origin = fontMedium.MeasureString("'") / 2;
            spriteBatch.DrawString(fontMedium, "'", position, itemColor, 0, origin, scale, SpriteEffects.None, 0);
            origin = font.MeasureString(strText) / 2;
            position.Y += fHeight;
            spriteBatch.DrawString(font, strText, position + Vector2.One, new Color((byte)0, (byte)0, (byte)0, TransitionAlpha), 0, origin, scaleText, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, strText, position, itemColor, 0, origin, scaleText, SpriteEffects.None, 0);

            spriteBatch.End();
        }


        #endregion
    }
}
