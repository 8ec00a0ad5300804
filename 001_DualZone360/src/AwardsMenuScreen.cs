/*
 * Shows the controlling player's profile picture and name above a grid of award medals: three
 * columns (campaign, panic time, panic enemies) and two rows (solo, coop). LoadContent loads three
 * tier textures for each of four award kinds. Update re-reads the player's data every frame, so
 * Draw uses the entry ScreenManager currently holds. Campaign medals come straight from the stored
 * completion tier. Draw ranks the panic medals by comparing the best saved time and kill count
 * with the player data's gold, silver and bronze thresholds. A missing medal is drawn as a gray
 * tier-2 texture.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace DualZone360
{
    class AwardsMenuScreen : MenuScreen
    {
        /// <summary>
        /// Set in LoadContent and again in every Update. Draw dereferences it without a null check,
        /// so it must be set before the first Draw.
        /// </summary>
        private PlayerData m_PlayerData;

        /// <summary>
        /// Each list is created in LoadContent and holds three textures, where index i holds the
        /// tier i+1 texture. For the panic lists, Draw maps gold to index 2, silver to 1 and bronze
        /// to 0.
        /// </summary>
        List<Texture2D> m_aTexCompletedSolo;
        List<Texture2D> m_aTexCompletedCoop;
        List<Texture2D> m_aTexPanicKills;
        List<Texture2D> m_aTexPanicTime;



        /// <summary>
        /// Every field starts null and is only filled in by LoadContent and Update.
        /// </summary>
        public AwardsMenuScreen()
            : base("Awards")
        {
            m_PlayerData = null;

            m_aTexCompletedSolo = null;
            m_aTexCompletedCoop = null;
            m_aTexPanicKills = null;
            m_aTexPanicTime = null;
        }

        public override void LoadContent()
        {
            UpdatePlayerData();

            m_aTexCompletedSolo = new List<Texture2D>();
            m_aTexCompletedCoop = new List<Texture2D>();
            m_aTexPanicKills = new List<Texture2D>();
            m_aTexPanicTime = new List<Texture2D>();

            // Names are built as prefix + kind + tier number. For example, i = 0 loads
            // award_panic_time1, so list index i always holds tier i+1.
            string sTextureName = "Images\\Awards\\award_";
            for (int i = 0; i < 3; ++i)
            {
                m_aTexCompletedSolo.Add(ScreenManager.Game.Content.Load<Texture2D>(sTextureName + "completed_solo" + (i + 1)));
                m_aTexCompletedCoop.Add(ScreenManager.Game.Content.Load<Texture2D>(sTextureName + "completed_coop" + (i + 1)));
                m_aTexPanicKills.Add(ScreenManager.Game.Content.Load<Texture2D>(sTextureName + "panic_kills" + (i + 1)));
                m_aTexPanicTime.Add(ScreenManager.Game.Content.Load<Texture2D>(sTextureName + "panic_time" + (i + 1)));
                
            }

            // Passes the controlling player's entry, looked up the same way as in
            // UpdatePlayerData, to ScreenManager.LoadPlayerData once all textures are loaded.
            ScreenManager.LoadPlayerData(ScreenManager.GetPlayerData((PlayerIndex)ControllingPlayer));
        }

        public void UpdatePlayerData()
        {
            m_PlayerData = ScreenManager.GetPlayerData((PlayerIndex)ControllingPlayer);
 
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Re-fetching every frame keeps m_PlayerData pointing at the entry ScreenManager
            // currently holds for the controlling player.
            UpdatePlayerData();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont fontNormal = ScreenManager.Font;
            SpriteFont font = ScreenManager.FontSmall;

            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            Rectangle safeBounds = vp.TitleSafeArea;

            string sMax = "";
            
            Color medium = Color.White;
            Color dark = Color.Black;
            Color gray = new Color(96, 96, 96);

            // Copying TransitionAlpha into each color's alpha lets the whole screen fade with the
            // menu transition.
            medium.A = TransitionAlpha;
            dark.A = TransitionAlpha;
            gray.A = TransitionAlpha;

            spriteBatch.Begin();

            // draw profile image
            spriteBatch.Draw(m_PlayerData.m_Image, new Vector2((float)(vp.Width / 2 - m_PlayerData.m_Image.Width / 2), 
                                                               (float)(safeBounds.Top + 190)), medium);
            
            // draw profile name
            sMax = m_PlayerData.m_SaveData.m_Name;
            Vector2 v2fSize = font.MeasureString(sMax);

            // Shadow pass: the name is drawn first in black one pixel down-right, then in white on
            // top. The profile image starts at safe-area top + 190, and the name sits 10 pixels
            // below the image.
            spriteBatch.DrawString(font, sMax, new Vector2((vp.Width / 2 - v2fSize.X / 2), (float)(safeBounds.Top + 200 + m_PlayerData.m_Image.Height))
                 + Vector2.One, dark);
            spriteBatch.DrawString(font, sMax, new Vector2((vp.Width / 2 - v2fSize.X / 2), (float)(safeBounds.Top + 200 + m_PlayerData.m_Image.Height)), medium);

            // Integer division happens before the float conversion. On a 1280x720 viewport this
            // gives halfheight 380 and halfwidth 640. The three columns are then centred at x 440,
            // 640 and 840, and the row labels at x 340.
            float halfheight = vp.Height / 2 + 20;
            float halfwidth = vp.Width / 2;

            // Draw complete the game awards
            sMax = "campaign";
            v2fSize = font.MeasureString(sMax);

            // Each header is centred on its point by subtracting half its measured size.
            spriteBatch.DrawString(font, sMax, new Vector2(halfwidth - 200,halfheight) 
                 - v2fSize/2 + Vector2.One, dark);
            spriteBatch.DrawString(font, sMax, new Vector2(halfwidth - 200, halfheight) 
                 - v2fSize / 2 , medium);

            // Draw best time panic award
            sMax = "panic time";
            v2fSize = font.MeasureString(sMax);

            spriteBatch.DrawString(font, sMax, new Vector2(halfwidth, halfheight) 
                 - v2fSize / 2 + Vector2.One, dark);
            spriteBatch.DrawString(font, sMax, new Vector2(halfwidth, halfheight) 
                 - v2fSize / 2, medium);

            // Draw most enemies killed panic award
            sMax = "panic enemies";
            v2fSize = font.MeasureString(sMax);

            spriteBatch.DrawString(font, sMax, new Vector2(halfwidth + 200, halfheight) 
                 - v2fSize / 2 + Vector2.One, dark);
            spriteBatch.DrawString(font, sMax, new Vector2(halfwidth + 200, halfheight) 
                 - v2fSize / 2, medium);

            // Draw solo campaign
            sMax = "solo";
            v2fSize = font.MeasureString(sMax);

            // Row labels are centred at halfheight + 50 and + 140, which is y 430 and 520 in the
            // 720-high example.
            spriteBatch.DrawString(font, sMax, new Vector2(halfwidth - 300, halfheight + 50) 
                 - v2fSize / 2 + Vector2.One, dark);
            spriteBatch.DrawString(font, sMax, new Vector2(halfwidth - 300, halfheight + 50) 
                 - v2fSize / 2, medium);

            // Draw coop campaign
            sMax = "coop";
            v2fSize = font.MeasureString(sMax);

            spriteBatch.DrawString(font, sMax, new Vector2(halfwidth - 300, halfheight + 140) 
                 - v2fSize / 2 + Vector2.One, dark);
            spriteBatch.DrawString(font, sMax, new Vector2(halfwidth - 300, halfheight + 140) 
                 - v2fSize / 2, medium);

            // Moves the medals 20 pixels down. Medals are placed by their top edge and centred
            // horizontally on their column, so row one starts at y 400 in the 720 example and row
            // two at 484.
            halfheight += 20;
            
            // show completed awards
            int iAward = m_PlayerData.m_SaveData.m_iGameCompletedSoloAward;
            // The stored completion tier is used directly as a 1-based index into the three
            // completed-solo textures.
            if (iAward > 0)
            {
                spriteBatch.Draw(m_aTexCompletedSolo[iAward - 1], 
                                 new Vector2(halfwidth - 200 - m_aTexCompletedSolo[iAward - 1].Width / 2, halfheight), medium);
            }
            else
            {
                // With no award, the tier-2 texture is shown tinted gray as a placeholder.
                spriteBatch.Draw(m_aTexCompletedSolo[1], 
                                 new Vector2(halfwidth - 200 - m_aTexCompletedSolo[1].Width / 2, halfheight), gray);
            }

            // show time awards
            float fTime = m_PlayerData.m_SaveData.m_fMaxPanicSoloTime;
            iAward = 0;
            // Thresholds are checked from gold downward with strict greater-than, so a value equal
            // to a threshold earns only the tier below it. For thresholds 300, 200 and 100, a best
            // time of 250 gives iAward 2 and draws m_aTexPanicTime[1], while exactly 100 gives no
            // medal.
            if (fTime > m_PlayerData.m_fAwardTimeGold)
                iAward = 3;
            else if (fTime > m_PlayerData.m_fAwardTimeSilver)
                iAward = 2;
            else if (fTime > m_PlayerData.m_fAwardTimeBronze)
                iAward = 1;

            if (iAward > 0)
            {
                spriteBatch.Draw(m_aTexPanicTime[iAward - 1], 
                                 new Vector2(halfwidth - m_aTexPanicTime[iAward - 1].Width / 2, halfheight), medium);
            }
            else
            {
                spriteBatch.Draw(m_aTexPanicTime[1], 
                                 new Vector2(halfwidth - m_aTexPanicTime[1].Width / 2, halfheight), gray);
            }

            // show kills awards
            int iKills = m_PlayerData.m_SaveData.m_iMaxPanicSoloKills;
            iAward = 0;
            // The kill count is ranked the same way against the kill thresholds.
            if (iKills > m_PlayerData.m_iAwardKillsGold)
                iAward = 3;
            else if (iKills > m_PlayerData.m_iAwardKillsSilver)
                iAward = 2;
            else if (iKills > m_PlayerData.m_iAwardKillsBronze)
                iAward = 1;

            if (iAward > 0)
            {
                spriteBatch.Draw(m_aTexPanicKills[iAward - 1], 
                                 new Vector2(halfwidth + 200 - m_aTexPanicKills[iAward - 1].Width / 2, halfheight), medium);
            }
            else
            {
                spriteBatch.Draw(m_aTexPanicKills[1], 
                                 new Vector2(halfwidth + 200 - m_aTexPanicKills[1].Width / 2, halfheight), gray);
            }

            // Second row: the coop values, drawn in the same columns with the same textures.
            halfheight = halfheight + 84;

            // show completed awards
            iAward = m_PlayerData.m_SaveData.m_iGameCompletedCoopAward;
            if (iAward > 0)
            {
                spriteBatch.Draw(m_aTexCompletedCoop[iAward - 1], 
                                 new Vector2(halfwidth - 200 - m_aTexCompletedCoop[iAward - 1].Width / 2, halfheight), medium);
            }
            else
            {
                spriteBatch.Draw(m_aTexCompletedCoop[1], 
                                 new Vector2(halfwidth - 200 - m_aTexCompletedCoop[1].Width / 2, halfheight), gray);
            }

            // show time awards
            fTime = m_PlayerData.m_SaveData.m_fMaxPanicCoopTime;
            iAward = 0;
            // Coop panic scores are ranked against the same thresholds as solo.
            if (fTime > m_PlayerData.m_fAwardTimeGold)
                iAward = 3;
            else if (fTime > m_PlayerData.m_fAwardTimeSilver)
                iAward = 2;
            else if (fTime > m_PlayerData.m_fAwardTimeBronze)
                iAward = 1;

            if (iAward > 0)
            {
                spriteBatch.Draw(m_aTexPanicTime[iAward - 1], 
                                 new Vector2(halfwidth - m_aTexPanicTime[iAward - 1].Width / 2, halfheight), medium);
            }
            else
            {
                spriteBatch.Draw(m_aTexPanicTime[1], 
                                 new Vector2(halfwidth - m_aTexPanicTime[1].Width / 2, halfheight), gray);
            }

            // show kills awards
            iKills = m_PlayerData.m_SaveData.m_iMaxPanicCoopKills;
            iAward = 0;
            if (iKills > m_PlayerData.m_iAwardKillsGold)
                iAward = 3;
            else if (iKills > m_PlayerData.m_iAwardKillsSilver)
                iAward = 2;
            else if (iKills > m_PlayerData.m_iAwardKillsBronze)
                iAward = 1;

            if (iAward > 0)
            {
                spriteBatch.Draw(m_aTexPanicKills[iAward - 1], 
                                 new Vector2(halfwidth + 200 - m_aTexPanicKills[iAward - 1].Width / 2, halfheight), medium);
            }
            else
            {
                spriteBatch.Draw(m_aTexPanicKills[1], 
                                 new Vector2(halfwidth + 200 - m_aTexPanicKills[1].Width / 2, halfheight), gray);
            }

            // Closes the batch opened above; every draw for this screen lies between Begin and
            // End.
            spriteBatch.End();
        }
    }
}
