/*
 * Scrolls a fixed list of credit lines upward from below the screen at 20 pixels per second, and
 * loops back once the last line leaves the top. The constructor fills in the lines and the
 * spacing. Update moves the shared vertical position, and Draw places each line relative to it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace DualZone360
{
    /// <summary>
    /// The credits screen scrolls the game's credits up the screen
    /// over the top of the main menu.
    /// </summary>
    class CreditsMenuScreen : MenuScreen
    {
        private List<string> m_aCredits;
        public CreditsMenuScreen()
            : base("")
        {
            m_aCredits = new List<string>();
            // A start position of zero means not set yet. The first Update replaces it with the
            // viewport height, so the text begins just below the bottom edge.
            m_fHeaderStartPosition = 0.0f;
            m_fHeaderCurrentPosition = m_fHeaderStartPosition;
            m_fLineSpacing = 40.0f;
            // Each entry is one drawn line, and empty strings leave blank gaps between sections.
            m_aCredits.Add("DUAL ZONE");
            m_aCredits.Add("(c) Example Studio 2009");
            m_aCredits.Add("www.studio.example");
            m_aCredits.Add("");
            m_aCredits.Add("GAME DESIGN");
            m_aCredits.Add("Alex Doe      Sam Roe");
            m_aCredits.Add("");
            m_aCredits.Add("ART");
            m_aCredits.Add("Kim Poe");
            m_aCredits.Add("");
            m_aCredits.Add("PROGRAMMING");
            m_aCredits.Add("Sam Roe");
            m_aCredits.Add("");
            m_aCredits.Add("MUSIC");
            m_aCredits.Add("Sam Roe");
            m_aCredits.Add("");
            m_aCredits.Add("QA & TESTING");
            m_aCredits.Add("Lee Moe");
        }

         private float m_fHeaderStartPosition;       
         private float m_fHeaderCurrentPosition;
         private float m_fLineSpacing;

         public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
         {
             base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
             if(m_fHeaderStartPosition <= 0.0f)
             {
               m_fHeaderStartPosition = ScreenManager.GraphicsDevice.Viewport.Height;
               m_fHeaderCurrentPosition = m_fHeaderStartPosition;
             }else{
               // Moves 20 px per second of game time; the frame that sets the start position does
               // not move the text.
               m_fHeaderCurrentPosition -= (float) gameTime.ElapsedGameTime.TotalSeconds * 20.0f;
             }
             // Wraps once the whole block is above the top. 18 lines of 40 px make 720 px, so on a
             // 720-line screen the text restarts after passing -720, a 1440 px trip that takes 72
             // s.
             if(m_fHeaderCurrentPosition + m_aCredits.Count * m_fLineSpacing < 0.0f)
             {
                 m_fHeaderCurrentPosition = m_fHeaderStartPosition;
             }
         }


        public override void Draw(GameTime gameTime)
         {
             base.Draw(gameTime);
             SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
             SpriteFont font = ScreenManager.Font;
             Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

             spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
             Color color = Microsoft.Xna.Framework.Color.WhiteSmoke;
             Color titleColor = Color.Black;
            
             color.A = TransitionAlpha;
             titleColor.A = TransitionAlpha;

             for (int i = 0; i < m_aCredits.Count; ++i)
             {
                    // Each line is centered horizontally and drawn twice: a black copy one pixel
                    // down and right, then WhiteSmoke on top.
                    spriteBatch.DrawString(font, m_aCredits[i], new Vector2(viewport.Width/2 - font.MeasureString(m_aCredits[i]).X/2 + 1.0f, 1.0f + (m_fHeaderCurrentPosition + m_fLineSpacing * i)), titleColor);
                    spriteBatch.DrawString(font, m_aCredits[i], new Vector2(viewport.Width/2 - font.MeasureString(m_aCredits[i]).X/2, m_fHeaderCurrentPosition + m_fLineSpacing *  i), color);
             }

             spriteBatch.End();
         }

    }
}
