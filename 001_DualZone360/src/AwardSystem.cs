using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace DualZone360
{
    /// <summary>
    /// One queued banner, whose position and age are changed in place by AwardSystem.Update.
    /// </summary>
    class AwardItem
    {
        public Texture2D m_TexAward;
        /// <summary>
        /// Top-left corner of the texture in screen pixels; Y starts at the viewport height, which
        /// is just off the bottom edge.
        /// </summary>
        public Vector2 m_v2fPos;
        public string m_sPlayer;
        /// <summary>
        /// Seconds since the item was queued; the item is removed once this passes 3.
        /// </summary>
        public float m_fLifeTime;

        public AwardItem(string player, Texture2D tex, Vector2 v2fPos)
        {
            this.m_sPlayer = player;
            this.m_TexAward = tex;
            this.m_v2fPos = v2fPos;
            this.m_fLifeTime = 0;
        }
    }
    
    /// <summary>
    /// Owns the award textures and the list of banners currently on screen; the lists stay null
    /// until Init creates them.
    /// </summary>
    class AwardSystem
    {
        // refs
        private ContentManager m_Content;
        private GraphicsDeviceManager m_Graphics;
        /// <summary>
        /// Viewport is a struct, so this is a snapshot from Init; later changes to the device
        /// viewport are not seen here.
        /// </summary>
        private Viewport m_Viewport;
        private SpriteFont m_Font;

        // award textures
        private List<Texture2D> m_aTexCompletedSolo;
        private List<Texture2D> m_aTexCompletedCoop;
        private List<Texture2D> m_aTexPanicKills;
        private List<Texture2D> m_aTexPanicTime;

        // active awards
        private List<AwardItem> m_aActiveAwards;
        
        /// *************************************************************************
        /// Constructor
        /// *************************************************************************
        public AwardSystem()
        {
             m_Content = null;
            m_Graphics = null;
                  m_Font = null;

            m_aTexCompletedCoop = null;
            m_aTexCompletedSolo = null;
            m_aTexPanicKills    = null;
            m_aTexPanicTime     = null;

            m_aActiveAwards = null;
        }

        /// *************************************************************************
        /// Init - setup the award system
        /// *************************************************************************
        public bool Init(ContentManager content, GraphicsDeviceManager graphics, SpriteFont font)
        {
            // Nothing sets this to false; a texture that fails to load throws out of Content.Load
            // instead.
            bool bResult = true;    // we succeeded
                                    // false = failed

            // copy relevant refs
            m_Content  = content;
            m_Graphics = graphics;
            m_Font     = font;

            // get viewport
            m_Viewport = m_Graphics.GraphicsDevice.Viewport;
            
            // alloc containers
            m_aActiveAwards     = new List<AwardItem>(); 
            m_aTexCompletedSolo = new List<Texture2D>();
            m_aTexCompletedCoop = new List<Texture2D>();
            m_aTexPanicKills    = new List<Texture2D>();
            m_aTexPanicTime     = new List<Texture2D>();
    
            // define our paths
            string sCompletedSoloPath = "Images\\Awards\\award_";
            string sCompletedCoopPath = "Images\\Awards\\award_";
            string sPanicKillsPath    = "Images\\Awards\\award_";
            string sPanicTimePath     = "Images\\Awards\\award_";

            // load the textures
            sCompletedSoloPath += "completed_solo";
            sCompletedCoopPath += "completed_coop";
            sPanicKillsPath    += "panic_kills";
            sPanicTimePath     += "panic_time";
            
            Texture2D TexTemp;
            // Builds names like "Images\\Awards\\award_completed_solo" + "1" for i = 0, up to
            // "...3" for i = 2.
            for(int i=0; i<3; ++i)
            {
                // load the textures
                TexTemp = m_Content.Load<Texture2D>(sCompletedSoloPath + (i+1).ToString());
                m_aTexCompletedSolo.Add(TexTemp);

                TexTemp = m_Content.Load<Texture2D>(sCompletedCoopPath + (i+1).ToString());
                m_aTexCompletedCoop.Add(TexTemp);

                TexTemp = m_Content.Load<Texture2D>(sPanicKillsPath + (i+1).ToString());
                m_aTexPanicKills.Add(TexTemp);

                TexTemp = m_Content.Load<Texture2D>(sPanicTimePath + (i+1).ToString());
                m_aTexPanicTime.Add(TexTemp);
            }

            return bResult;
        }

        /// *************************************************************************
        /// End - Clean up our pointers
        /// *************************************************************************
        public void End()
        {
            // clear our data
            m_aTexCompletedSolo.Clear();
            // Only the texture lists are emptied; active items keep their own texture references
            // and continue to be drawn.
            m_aTexCompletedCoop.Clear();
            m_aTexPanicKills.Clear();
            m_aTexPanicTime.Clear();
        }

        /// *************************************************************************
        /// AddAward 
        /// *************************************************************************
        public void AddAward(EGameMode gameMode, EAwardType awardType, int iAward, string sPlayer)
        {
            // select our texture to use
            Texture2D TexAward = null; 
            Vector2 v2fPos     = Vector2.Zero;
                        
            switch(awardType)
            {
                case EAwardType.EAT_COMPLETED:
                    // iAward is a tier from 1 to 3, so iAward 1 reads index 0.
                    if(gameMode == EGameMode.EGM_SOLO)
                        TexAward = m_aTexCompletedSolo[iAward - 1];
                    else if(gameMode == EGameMode.EGM_COOP)
                        TexAward = m_aTexCompletedCoop[iAward - 1];
                    break;

                case EAwardType.EAT_KILLS:
                    TexAward = m_aTexPanicKills[iAward - 1];
                    break;

                case EAwardType.EAT_TIME:
                    TexAward = m_aTexPanicTime[iAward - 1];
                    break;
            }
            // Centres the texture horizontally with integer division, e.g. width 1280 and texture
            // 256 gives X = 640 - 128 = 512.
            v2fPos.X = (m_Viewport.Width / 2) - (TexAward.Width / 2);
            v2fPos.Y = m_Viewport.Height;
            
            // ensure we're not already showing this one
            bool bAddToList = true;            
            // Only the most recently added item is compared, so a repeat is skipped only if
            // nothing else was queued after it; textures compare by reference.
            if(m_aActiveAwards.Count > 0)
            {
                // get most recently added award item
                AwardItem TempItem = m_aActiveAwards[m_aActiveAwards.Count - 1];
                
                // this one already exists
                if(TempItem.m_sPlayer == sPlayer
                   && TempItem.m_TexAward == TexAward)
                {
                    bAddToList = false;
                }
            }
            // add toward to the active award system
            if(bAddToList == true)
            {
                // prepare data
                AwardItem AddItem = new AwardItem(sPlayer, TexAward, v2fPos);

                // add to our list
                m_aActiveAwards.Add(AddItem);
            }
        }
        
        /// *************************************************************************
        /// Update 
        /// *************************************************************************
        public void Update(float fElapsedSec)
        {
            // Rise speed in pixels per second.
            float fSpeed = 200.0f;
            // update all active rewards
            foreach(AwardItem Award in m_aActiveAwards)
            {
                // up above the title safe area
                if(Award.m_v2fPos.Y > m_Viewport.TitleSafeArea.Bottom - 80)
                {
                    // A large step can go past the resting line; the next Update then snaps Y back
                    // to it through the else branch.
                    Award.m_v2fPos.Y -= fElapsedSec * fSpeed;
                }
                else
                {
                    // lock to above the title safe area
                    Award.m_v2fPos.Y = 
                        (float)m_Viewport.TitleSafeArea.Bottom - 80;
                }

                // age
                Award.m_fLifeTime += fElapsedSec;
            }

            // remove old rewards
            for(int i=0; i<m_aActiveAwards.Count; )
            {
                AwardItem Award = m_aActiveAwards[i];
                // Age is checked after this frame's increment, so an item lasts a little over 3
                // seconds.
                if(Award.m_fLifeTime > 3.0f)
                {
                    // AwardItem is a class, so Remove finds this exact item; i is not advanced
                    // because later items shift down into slot i.
                    m_aActiveAwards.Remove(Award);
                }
                else
                {
                    ++i;
                }
            }
        }
        
        /// *************************************************************************
        /// Draw 
        /// *************************************************************************
        public void Draw(SpriteBatch spriteBatch)
        {   
            // draw all awards
            string sText = "AWARD UNLOCKED!";
            // Half the caption size, subtracted below so the text is centred on the screen centre,
            // 30 pixels above the texture top.
            Vector2 v2fSize = m_Font.MeasureString(sText) / 2.0f;
            foreach(AwardItem Award in m_aActiveAwards)
            {
                // Black copy offset one pixel right and down, drawn first so the gold text on top
                // reads as having a shadow.
                spriteBatch.DrawString(m_Font, sText, new Vector2(m_Viewport.Width / 2, Award.m_v2fPos.Y - 30) - v2fSize + Vector2.One, Color.Black);
                spriteBatch.DrawString(m_Font, sText, new Vector2(m_Viewport.Width / 2, Award.m_v2fPos.Y - 30) - v2fSize, Color.Gold);
                // No Begin or End is called here, so the caller must have the sprite batch already
                // begun.
                spriteBatch.Draw(Award.m_TexAward, Award.m_v2fPos, Color.White);
            }
        }
    }
}
