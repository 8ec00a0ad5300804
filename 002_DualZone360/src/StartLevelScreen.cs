/*
 * Shows a popup before a level starts: a "Level N" title and a mission briefing picked from the
 * level number, drawn over a darkened view of the screen below, with a pulsing button prompt.
 * LoadContent loads the popup texture and builds the briefing, so the text is empty until the
 * screen is loaded. When a player presses menu select, HandleInput raises Accepted with that
 * player's index and closes the screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace DualZone360
{
    class StartLevelScreen : GameScreen
    {
        private Texture2D backTexture;

        /// <summary>
        /// Raised once, when a player confirms; the argument names the pad that pressed.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;

        int m_iLevel;
        string m_sText;

        public StartLevelScreen(int iLevel)
        {
            // Drawn as a popup over the screen beneath it; transitions in and out take 0.2 s each.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
            m_iLevel = iLevel;
            m_sText = "";
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            // Draw uses this texture's width and height to lay out the briefing and the button
            // prompt.
            backTexture = content.Load<Texture2D>("Images\\popup_big");    
            // The briefing is built here, once the level number is fixed by the constructor.
            SetText( );
        }

        /// <summary>
        /// Rebuilds m_sText from scratch, so calling it again doesn't duplicate text. Levels 1 and
        /// 2 explain which ship hunts which colour, 3 and 4 share one briefing, 36 to 39 share a
        /// stardust warning, and a few later levels add warnings or a final-battle message.
        /// </summary>
        public void SetText( )
        {
            m_sText = "MISSION BRIEFING\n";
            m_sText += "-------------------------\n\n";
            // Newlines inside the strings break the lines when DrawString renders them; long
            // sentences are split by hand with a leading space on the continuation.
            switch ( m_iLevel )
            {
                case 1:
                    m_sText += "RED SHIP\n";
                    m_sText += "Protect your teammate by killing RED enemies colliding\n with them or using your particle tail.\n\n";
                    m_sText += "BLUE SHIP\n";        
                    m_sText += "Try to survive!\n\n";    
                    m_sText += "CONTROLS\n";        
                    m_sText += "MOVE the ships with the THUMBSTICKS.\n\n";
                    break;
                case 2:
                    m_sText += "RED SHIP\n";
                    m_sText += "Try to survive!\n\n"; 
                    m_sText += "BLUE SHIP\n";        
                    m_sText += "Protect your teammate by killing BLUE enemies colliding\n with them or using your particle tail.\n\n";        
                    m_sText += "TIP\n";        
                    m_sText += "You can PAUSE the game using the START button.\n\n";
                    break;
                case 3:
                case 4:
                    m_sText += "RED SHIP\n";    
                    m_sText += "Protect your teammate by killing RED enemies colliding\n with them or using your particle tail.\n\n";
                    m_sText += "BLUE SHIP\n";        
                    m_sText += "Protect your teammate by killing BLUE enemies colliding\n with them or using your particle tail.\n\n";
                    m_sText += "TIP\n";
                    m_sText += "When you are INVULNERABLE, you can kill both red & blue enemies\n\n";
                    break;
                case 5:
                    m_sText += "RED SHIP\n";        
                    m_sText += "Protect your teammate by killing RED enemies colliding\n with them or using your particle tail.\n\n";
                    m_sText += "BLUE SHIP\n";        
                    m_sText += "Protect your teammate by killing BLUE enemies colliding\n with them or using your particle tail.\n\n";
                    m_sText += "NEW ENEMY\n";
                    m_sText += "Big red and blue enemies!\n\n";
                    break;
                case 10:
                    m_sText += "RED SHIP\n";    
                    m_sText += "Protect your teammate by killing RED enemies colliding\n with them or using your particle tail.\n\n";
                    m_sText += "BLUE SHIP\n";        
                    m_sText += "Protect your teammate by killing BLUE enemies colliding\n with them or using your particle tail.\n\n";
                    m_sText += "NEW ENEMY\n";    
                    m_sText += "Sharpen enemy can't be destroyed, try to AVOID it!\n\n";
                    m_sText += "WARNING\n";    
                    m_sText += "Enemy spawning area expanded!\n\n";
                    break;
                case 15:
                    m_sText += "Clear all enemy presence in the area.\n\n";
                    m_sText += "WARNING\n";    
                    m_sText += "Enemy spawning area expanded!\n\n";
                    break;
                case 20:
                    m_sText += "Clear all enemy presence in the area.\n\n";
                    m_sText += "WARNING\n";    
                    m_sText += "Enemy spawning area expanded!\n\n";
                    m_sText += "WARNING\n";
                    m_sText += "White STARDUST approaching!\n\n";
                    break;
                case 25:
                    m_sText += "Clear all enemy presence in the area.\n\n";
                    m_sText += "WARNING\n";    
                    m_sText += "Enemy spawning area expanded!\n\n";
                    m_sText += "WARNING\n";
                    m_sText += "Dark STARDUST approaching!\n\n";
                    break;
                case 30:
                    // Trial mode is checked when the text is built, so level 30 carries the
                    // bonus-level line only in trial mode.
                    if (Guide.IsTrialMode)
                    {
                        m_sText += "TRIAL MODE: BONUS LEVEL\n\n";
                    }
                    m_sText += "Clear all enemy presence in the area.\n\n";
                    m_sText += "WARNING\n";    
                    m_sText += "Enemy spawning area expanded!\n\n";
                    break;
                case 35:
                    m_sText += "Clear all enemy presence in the area.\n\n";
                    m_sText += "WARNING\n";    
                    m_sText += "Enemy spawning area expanded!\n\n";
                    m_sText += "WARNING\n";
                    m_sText += "Heavy dark STARDUST approaching!\n\n";
                    break;
                case 36:
                case 37:
                case 38:
                case 39:
                    m_sText += "Clear all enemy presence in the area.\n\n";
                    m_sText += "WARNING\n";
                    m_sText += "Heavy white STARDUST approaching!\n\n";
                    break;
                case 40:
                    m_sText += "Clear all enemy presence in the area.\n\n";
                    m_sText += "WARNING\n";    
                    m_sText += "Enemy spawning area expanded!\n\n";
                    m_sText += "WARNING\n";
                    m_sText += "Heavy white STARDUST approaching!\n\n";
                    break;
                case 50:
                    m_sText += "THE LAST GREAT BATTLE\n\n";
                    m_sText += "Human kind is with you in this crucial moment.\n\n";
                    break;
                // Any level without its own case, e.g. 6 or 41, gets only the objective line.
                default:
                    m_sText += "Clear all enemy presence in the area.\n\n";
                    break;
            }            
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted
            // event, so it can tell which player triggered it.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the screen.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                // The screen closes after Accepted is raised, even when no handler is attached.
                ExitScreen();
            }
        }

        /// <summary>
        /// Draws in two sprite batches: the first holds the popup background, the title and the
        /// briefing, the second the pulsing button glyph and its "Go!" label. Every colour takes
        /// TransitionAlpha, so the whole popup fades with the transition.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            SpriteFont fontSmall = ScreenManager.FontSmall; 
            string message = "Level " + m_iLevel.ToString();

            // Dims the screen underneath by two thirds of the transition alpha; with the alpha at
            // 255 that is 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle titleSafeArea = viewport.TitleSafeArea;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition; Color color;
            // The title is centred horizontally in the title-safe area, 50 pixels below its top.
            textPosition = new Vector2(titleSafeArea.Center.X - textSize.X / 2, titleSafeArea.Top + 50);
            color = new Color(Color.White, TransitionAlpha);
            Color shadowColor = new Color(Color.Black, TransitionAlpha);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Draw background image
            spriteBatch.Draw(backTexture, new Vector2(titleSafeArea.Center.X - backTexture.Width/2, titleSafeArea.Top + 10), color);

            // Draw "Level X" message
            spriteBatch.DrawString(font, message, textPosition + Vector2.One, shadowColor);
            spriteBatch.DrawString(font, message, textPosition, color);

            // Draw mission briefing message
            textSize = fontSmall.MeasureString(m_sText);
            textPosition = new Vector2(titleSafeArea.Center.X - backTexture.Width / 2 + 60, titleSafeArea.Center.Y - backTexture.Height / 2 + 80);
            // The shadow is drawn first, offset one pixel right and down, then the text on top.
            // The briefing starts 60 px in from the popup's left edge and 80 px below where a
            // vertically centred popup would begin.
            spriteBatch.DrawString(fontSmall, m_sText, textPosition + Vector2.One, shadowColor);
            spriteBatch.DrawString(fontSmall, m_sText, textPosition, color);
            spriteBatch.End();

            // Draw 'A' button
            double time = gameTime.TotalGameTime.TotalSeconds;
            float yPos = (viewportSize.Y / 2) + (backTexture.Height / 2);
            // sin(6t)+1 runs from 0 to 2, so the glyph scale pulses between 0.5 and 0.6 about once
            // a second (period 2π/6 ≈ 1.05 s).
            float fPulsateSin = (float)Math.Sin(time * 6) + 1;
            float scale = 0.5f + fPulsateSin * 0.05f;
            float buttonSize = 0.75f;
            Color buttonColor = new Color(255, 255, 255, (int)TransitionAlpha);
            Vector2 aButtonPos;

            SpriteFont buttonsFont = ScreenManager.FontButtons;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            float fYOffset = 40;
            aButtonPos = new Vector2(viewport.TitleSafeArea.Left + 100, yPos);
            String sButtonCode = "";
            sButtonCode = "Go!";

            // The prompt sits at the popup's right edge, measured from the full viewport's centre
            // rather than the title-safe area.
            aButtonPos.X = (viewportSize.X / 2) + (backTexture.Width / 2);

            // Half the glyph size serves as the draw origin, so the glyph is centred on
            // aButtonPos, which lies 40 px above the title-safe bottom minus a quarter of the
            // glyph's height.
            Vector2 buttonSizeToDraw = buttonsFont.MeasureString("'") / 2;
            aButtonPos.Y = titleSafeArea.Bottom - fYOffset - buttonSizeToDraw.Y/2;
            spriteBatch.DrawString(buttonsFont, "'", aButtonPos, buttonColor, 0f, buttonSizeToDraw, scale, SpriteEffects.None, 0);

            buttonSizeToDraw = font.MeasureString(sButtonCode) / 2;
            // The "Go!" label goes 40 px below the glyph, centred the same way and drawn at 0.75
            // scale with a one-pixel black shadow.
            aButtonPos.Y += fYOffset;
            spriteBatch.DrawString(font, sButtonCode, aButtonPos + Vector2.One, new Color((byte)0, (byte)0, (byte)0, TransitionAlpha), 0f, buttonSizeToDraw, buttonSize, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, sButtonCode, aButtonPos, buttonColor, 0f, buttonSizeToDraw, buttonSize, SpriteEffects.None, 0);
            spriteBatch.End();
        }
    }
}
