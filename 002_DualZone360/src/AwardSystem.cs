/*
 * Shows short "award unlocked" banners. Init loads three tiers of award art for each of four
 * categories into per-category lists. AddAward picks one texture by game mode, award type and
 * tier, and queues it just below the bottom edge of the screen. Update raises each queued award to
 * a fixed line and removes it after three seconds. Draw renders every queued award with its
 * caption, so Init must run before any other call.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DualZone360
{
    /// <summary>
    /// One queued banner: its texture, its current screen position in pixels, the player it belongs
    /// to, and the seconds since it was queued.
    /// </summary>
    class AwardItem
    {
        public Texture2D m_TexAward;
        public Vector2 m_v2fPos;
        public string m_sPlayer;
        public float m_fLifeTime;

        public AwardItem(string player, Texture2D tex, Vector2 v2fPos)
        {
            m_sPlayer = player;
            m_TexAward = tex;
            m_v2fPos = v2fPos;
            m_fLifeTime = 0.0f;
        }
    }

    class AwardSystem
    {
        private ContentManager m_Content;
        private GraphicsDeviceManager m_Graphics;
        private Viewport m_Viewport;
        
        private SpriteFont m_Font;

        private List<Texture2D> m_aTexCompletedSolo;
        private List<Texture2D> m_aTexCompletedCoop;
        private List<Texture2D> m_aTexPanicKills;
        private List<Texture2D> m_aTexPanicTime;

        private List<AwardItem> m_aActiveAwards;

        public AwardSystem()
        {
            m_Content = null;
            m_Graphics = null;
            m_Font = null;
            m_aTexCompletedCoop = null;
            m_aTexCompletedSolo = null;
            m_aTexPanicKills = null;
            m_aTexPanicTime = null;
            m_aActiveAwards = null;
        }

        /// <summary>
        /// Tiers are numbered 1 to 3 in the asset names, so "panic_kills" loads award_panic_kills1
        /// through award_panic_kills3 into list slots 0 to 2. The result is always true.
        /// </summary>
        public bool Init(ContentManager content, GraphicsDeviceManager graphics, SpriteFont font)
        {
            bool bRet = true;

            m_Content = content;
            m_Graphics = graphics;
            m_Font = font;
            // The viewport is captured once here, so later layout uses the size the device had at
            // Init time.
            m_Viewport = m_Graphics.GraphicsDevice.Viewport;
            
            m_aActiveAwards = new List<AwardItem>();
            m_aTexCompletedSolo = new List<Texture2D>();
            m_aTexCompletedCoop = new List<Texture2D>();
            m_aTexPanicKills = new List<Texture2D>();
            m_aTexPanicTime = new List<Texture2D>();

            string sFileBase = "Images\\Awards\\award_";
            string sFileCompletedSolo = sFileBase + "completed_solo";
            string sFileCompletedCoop = sFileBase + "completed_coop";
            string sFilePanicKills = sFileBase + "panic_kills";
            string sFilePanicTime = sFileBase + "panic_time";
            Texture2D tex;
            for (int i = 0; i < 3; i++)
            {
                tex = m_Content.Load<Texture2D>(sFileCompletedSolo + (i+1).ToString());
                m_aTexCompletedSolo.Add(tex);

                tex = m_Content.Load<Texture2D>(sFileCompletedCoop + (i + 1).ToString());
                m_aTexCompletedCoop.Add(tex);

                tex = m_Content.Load<Texture2D>(sFilePanicKills + (i + 1).ToString());
                m_aTexPanicKills.Add(tex);

                tex = m_Content.Load<Texture2D>(sFilePanicTime + (i + 1).ToString());
                m_aTexPanicTime.Add(tex);
            }

            return bRet;
        }

        /// <summary>
        /// Only the texture lists are emptied; queued awards stay in m_aActiveAwards.
        /// </summary>
        public void End()
        {            
            m_aTexCompletedSolo.Clear();
            m_aTexCompletedCoop.Clear();
            m_aTexPanicKills.Clear();
            m_aTexPanicTime.Clear();
        }
        
        /// <summary>
        /// iAward is a 1-based tier from 1 to 3 and maps to list index iAward - 1.
        /// </summary>
        public void AddAward(EGameMode gameMode, EAwardType awardType, int iAward, string sPlayer)
        {
            Texture2D tex = null;
            Vector2 v2fPos = Vector2.Zero;

            if (awardType == EAwardType.EAT_COMPLETED)
            {
                if (gameMode == EGameMode.EGM_SOLO)
                {
                    tex = m_aTexCompletedSolo[iAward - 1];
                }
                else if (gameMode == EGameMode.EGM_COOP)
                {
                    tex = m_aTexCompletedCoop[iAward - 1];
                }
            }
            else if (awardType == EAwardType.EAT_KILLS)
            {
                tex = m_aTexPanicKills[iAward - 1];
            }
            else if (awardType == EAwardType.EAT_TIME)
            {
                tex = m_aTexPanicTime[iAward - 1];
            }

            // The banner is centred horizontally and starts with its top edge at the bottom of the
            // viewport, so Update slides it into view from below.
            v2fPos.X = (m_Viewport.Width / 2) - (tex.Width / 2);
            v2fPos.Y = m_Viewport.Height;

            // A repeat of the most recently queued award for the same player is dropped. Only the
            // last entry is compared, so a repeat with a different award between them is queued
            // again.
            bool bAdd = true;
            if(m_aActiveAwards.Count > 0)
            {
                AwardItem last = m_aActiveAwards[m_aActiveAwards.Count - 1];
                if(last.m_sPlayer == sPlayer && last.m_TexAward == tex)
                {
                    bAdd = false;
                }
            }
            if (bAdd)
            {
                AwardItem item = new AwardItem(sPlayer, tex, v2fPos);
                m_aActiveAwards.Add(item);
            }
        }

        public void Update(float fElapsedSec)
        {
            foreach (AwardItem item in m_aActiveAwards)
            {
                if (item.m_v2fPos.Y > (m_Viewport.TitleSafeArea.Bottom - 80))
                {
                    item.m_v2fPos.Y -= fElapsedSec * 200;
                }
                else
                {
                    // Snapping to the line removes any overshoot left by the last step.
                    item.m_v2fPos.Y = m_Viewport.TitleSafeArea.Bottom - 80;
                }

                item.m_fLifeTime += fElapsedSec;
            }

            
            // The index only advances when nothing is removed, because Remove shifts the later
            // items down into slot i.
            for(int i = 0; i < m_aActiveAwards.Count;)
            {
                AwardItem item = m_aActiveAwards[i];
                if (item.m_fLifeTime > 3.0f)
                {
                    m_aActiveAwards.Remove(item);
                }
                else
                {
                    ++i;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The caption is centred horizontally on the screen, 30 pixels above the banner's top
            // edge.
            string sText = "AWARD UNLOCKED!";
            Vector2 v2fOffset = m_Font.MeasureString(sText) / 2;

            foreach (AwardItem item in m_aActiveAwards)
            {
                // The black copy, offset one pixel down and right, is drawn first so that it shows
                // as a shadow behind the gold text.
                spriteBatch.DrawString(m_Font, sText, new Vector2(m_Viewport.Width / 2, item.m_v2fPos.Y - 30) - v2fOffset + Vector2.One, Color.Black);
                spriteBatch.DrawString(m_Font, sText, new Vector2(m_Viewport.Width / 2, item.m_v2fPos.Y - 30) - v2fOffset, Color.Gold);
                spriteBatch.Draw(item.m_TexAward, item.m_v2fPos, Color.White);
            }
        }
    }
}
