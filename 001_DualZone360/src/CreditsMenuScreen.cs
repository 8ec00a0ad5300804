/*
 * Scrolls a fixed list of credit lines upward, each centred horizontally. The constructor fills
 * the list and disables the purchase option. Update moves the block's top edge up at 20 pixels per
 * second, and Draw places each line at that edge plus its index times the line spacing. Once the
 * whole block has passed above the top, it restarts from the bottom of the viewport.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace DualZone360
{
    class CreditsMenuScreen : MenuScreen
    {
        private List<string> m_aCredits;
        /// <summary>
        /// Zero means not yet initialised. The first Update replaces it with the viewport height,
        /// so the credits start just below the visible area.
        /// </summary>
        private float m_fHeaderStartPosition;
        private float m_fHeaderCurrentPosition;
        /// <summary>
        /// Vertical distance in pixels between consecutive lines, also used to compute the block's
        /// total height.
        /// </summary>
        private float m_fLineSpacing;

        public CreditsMenuScreen()
            : base("")
        {
            //Disable purchase
            m_bShowPurchase = false;

            m_aCredits = new List<string>();
            m_fHeaderStartPosition = 0;
            m_fHeaderCurrentPosition = m_fHeaderStartPosition;
            m_fLineSpacing = 40;

            m_aCredits.Add("DUAL ZONE");
            m_aCredits.Add("(c) Placeholder Studio 2009");
            m_aCredits.Add("www.studio.example");
            m_aCredits.Add("");
            m_aCredits.Add("GAME DESIGN");
            m_aCredits.Add("Alex Porter      Sam Rivers");
            m_aCredits.Add("");
            m_aCredits.Add("ART");
            m_aCredits.Add("Jordan Hale");
            m_aCredits.Add("");
            m_aCredits.Add("PROGRAMMING");
            m_aCredits.Add("Sam Rivers");
            m_aCredits.Add("");
            m_aCredits.Add("MUSIC");
            m_aCredits.Add("Sam Rivers");
            m_aCredits.Add("");
            m_aCredits.Add("QA & TESTING");
            m_aCredits.Add("Casey Lund");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // On the initialising frame the position is only set, not moved.
            if (m_fHeaderStartPosition <= 0)
            {
                m_fHeaderStartPosition = ScreenManager.GraphicsDevice.Viewport.Height;
                m_fHeaderCurrentPosition = m_fHeaderStartPosition;
            }
            else
            {
                // 20 pixels per second scaled by frame time, so the scroll speed does not depend
                // on frame rate.
                m_fHeaderCurrentPosition -= (float)gameTime.ElapsedGameTime.TotalSeconds * 20;
            }

            // Restarts once the block's bottom is above the screen. With 18 lines of 40 pixels the
            // block is 720 tall, so on a 720-high viewport it resets after 1440 pixels of travel,
            // about 72 seconds.
            if (m_fHeaderCurrentPosition + (m_aCredits.Count * m_fLineSpacing) < 0)
            {
                m_fHeaderCurrentPosition = m_fHeaderStartPosition;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            
            spriteBatch.Begin();

            Color medium = Color.WhiteSmoke;
            Color dark = Color.Black;
            medium.A = TransitionAlpha;
            dark.A = TransitionAlpha;

            for (int i = 0; i < m_aCredits.Count;i++)
            {
                // A black copy one pixel down-right serves as a shadow; the lighter text is drawn
                // over it. Both are centred on the viewport's middle.
                spriteBatch.DrawString(font, m_aCredits[i], new Vector2(1 + (vp.Width / 2 - font.MeasureString(m_aCredits[i]).X / 2),
                                                 1 + (m_fHeaderCurrentPosition + (m_fLineSpacing * i))), dark);
                spriteBatch.DrawString(font, m_aCredits[i], new Vector2((vp.Width / 2 - font.MeasureString(m_aCredits[i]).X / 2),
                                               (m_fHeaderCurrentPosition + (m_fLineSpacing * i))), medium);
            }
            
            spriteBatch.End();
        }
    }
}
