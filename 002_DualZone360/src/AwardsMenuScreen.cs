/*
 * Shows the signed-in player's gamer picture, gamertag and six medal slots, after loading that
 * player's save data. LoadContent resets the state, loads three tiers of each of four award kinds,
 * and calls LoadPlayerData. LoadPlayerData either opens the sign-in guide or starts the
 * asynchronous storage-device selector, whose callback GetDeviceOne reads the save file through
 * DualZoneSaveLoad. Update keeps retrying LoadPlayerData until a gamer exists and the selector has
 * started, and it exits the screen if sign-in closes with nobody signed in. Draw renders only once
 * both hold, turning stored awards and best panic scores into bronze, silver or gold textures.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace DualZone360
{
    /// <summary>
    /// The awards screen is brought up over the top of the main menu
    /// screen, and shows the medals the signed-in player has earned.
    /// </summary>
    class AwardsMenuScreen : MenuScreen
    {
                
        /// <summary>
        /// Holds the controlling player's index, gamertag, picture, storage device and save data.
        /// LoadPlayerData, the selector callback and Draw all share it.
        /// </summary>
        PlayerData m_PlayerData;
        /// <summary>
        /// Set when the storage selector is started, not when a device is picked. Draw and the
        /// retries in Update both check it.
        /// </summary>
        bool m_bStorageSelected;
        /// <summary>
        /// True once the sign-in guide has been shown. When the guide later closes with no
        /// signed-in gamer, the screen exits.
        /// </summary>
        bool m_bGuideOpened;

        /// <summary>
        /// Each award list holds three textures filled in LoadContent: index 0 for tier 1 (bronze)
        /// up to index 2 for tier 3 (gold).
        /// </summary>
        private System.Collections.Generic.List<Texture2D> m_aTexCompletedSolo;
        private System.Collections.Generic.List<Texture2D> m_aTexCompletedCoop;

        /// <summary>
        /// The panic lists are shared by the solo row and the coop row.
        /// </summary>
        private System.Collections.Generic.List<Texture2D> m_aTexPanicKills;
        private System.Collections.Generic.List<Texture2D> m_aTexPanicTime;

        public AwardsMenuScreen()
            : base("Awards")
        {
            m_PlayerData = new PlayerData();
            m_bStorageSelected = false;
            m_bGuideOpened = false;

            m_aTexCompletedSolo = null;
            m_aTexCompletedCoop = null;
            m_aTexPanicKills = null;
            m_aTexPanicTime = null;
        }
        
        /// <summary>
        /// Resets the flags and player data and loads the player before loading textures; the four
        /// lists are built anew on each call.
        /// </summary>
        public override void LoadContent ()
        {
            m_PlayerData = new PlayerData();
            m_bStorageSelected = false;
            m_bGuideOpened = false;

            // Reads ControllingPlayer.Value, which throws if the screen was added without a
            // controlling player.
            LoadPlayerData();

            m_aTexCompletedSolo = new System.Collections.Generic.List<Texture2D>();
            m_aTexCompletedCoop = new System.Collections.Generic.List<Texture2D>();
            m_aTexPanicKills = new System.Collections.Generic.List<Texture2D>();
            m_aTexPanicTime = new System.Collections.Generic.List<Texture2D>();

            // Each asset name joins this prefix, the award kind and a 1-based tier. For example, i
            // = 0 gives award_completed_solo1, the texture drawn for tier 1.
            string awardsFileFolder = "Images\\Awards\\award_";
            for (int i = 0; i < 3; i++)
            {
                m_aTexCompletedSolo.Add(ScreenManager.Game.Content.Load<Texture2D>(awardsFileFolder + "completed_solo" + (i+1) ));
                m_aTexCompletedCoop.Add(ScreenManager.Game.Content.Load<Texture2D>(awardsFileFolder + "completed_coop" + (i+1) ));

                m_aTexPanicKills.Add(ScreenManager.Game.Content.Load<Texture2D>(awardsFileFolder + "panic_kills" + (i+1) ));
                m_aTexPanicTime.Add(ScreenManager.Game.Content.Load<Texture2D>(awardsFileFolder + "panic_time" + (i+1) ));
            }
        }

        /// <summary>
        /// Callback for the storage selector. It takes the chosen device and loads the save file
        /// into m_PlayerData.m_SaveData only when the device is present and connected; otherwise
        /// the save data is left as it is.
        /// </summary>
        void GetDeviceOne(IAsyncResult result)
        {
            m_PlayerData.m_StorageDevice = Guide.EndShowStorageDeviceSelector(result);

            if (m_PlayerData.m_StorageDevice != null &&
                m_PlayerData.m_StorageDevice.IsConnected)
            {
                DualZoneSaveLoad dualZoneSaveLoad = new DualZoneSaveLoad();
                dualZoneSaveLoad.LoadDualZoneData(m_PlayerData);
            }
        }

        /// <summary>
        /// With a signed-in gamer, copies the index, gamertag and picture, then starts the device
        /// selector if no device is held yet. With no gamer, it opens the sign-in guide instead.
        /// Either guide call is made only while Guide.IsVisible is false, so a call made while the
        /// guide is up does nothing and Update tries again later.
        /// </summary>
        private void LoadPlayerData ()
        {   
            SignedInGamer MyGamer = Gamer.SignedInGamers[ControllingPlayer.Value];
            
            if (MyGamer != null)
            {
                m_PlayerData.m_Index = ControllingPlayer.Value;
                // The gamertag also names the save file that DualZoneSaveLoad opens, so it must be
                // set before the selector callback runs.
                m_PlayerData.m_SaveData.m_Name = MyGamer.Gamertag;

                GamerProfile profile = MyGamer.GetProfile();
                m_PlayerData.m_Image = profile.GamerPicture;


                if (m_PlayerData.m_StorageDevice == null &&
                    Guide.IsVisible == false)
                {
                    object state = "GetDevice for Player " + m_PlayerData.m_Index;

                    Guide.BeginShowStorageDeviceSelector(m_PlayerData.m_Index, GetDeviceOne, state);
                    // Marked right away, before the user picks a device, so later frames do not
                    // start the selector a second time.
                    m_bStorageSelected = true;
                }
            }
            else
            {
                if (Guide.IsVisible == false)
                {
                    // Opens one sign-in pane; false allows profiles that are not signed in online.
                    Guide.ShowSignIn(1, false);
                    m_bGuideOpened = true;
                }
            }
        }

        /// <summary>
        /// Runs the sign-in and storage flow frame by frame after the base screen update. Before
        /// any sign-in prompt, a missing gamer or an unstarted selector makes it call
        /// LoadPlayerData again and return. For example, if the guide was up when LoadContent ran,
        /// the selector starts on the first frame after the guide closes.
        /// </summary>
        public override void Update (GameTime gameTime, bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);   
            SignedInGamer MyGamer = Gamer.SignedInGamers[ControllingPlayer.Value];

            if (Guide.IsVisible == false && m_bGuideOpened == false)
            {
                if (MyGamer == null || m_bStorageSelected == false)
                {
                    LoadPlayerData();
                    return;
                }
            }
            else if (Guide.IsVisible == false && m_bGuideOpened == true )
            {
                // Sign-in was shown and the guide has closed again. Without a gamer the screen
                // leaves; a gamer who signed in there gets the selector started.
                if (MyGamer == null) 
                {
                    ExitScreen();
                }
                else if (m_bStorageSelected == false)
                {
                    LoadPlayerData();
                }
            }
        }


        /// <summary>
        /// Draws nothing of its own until a gamer exists and the selector has been started. Until
        /// the callback loads the file, it shows whatever m_SaveData holds at that moment.
        /// </summary>
        public override void Draw (GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            SpriteFont smallFont = ScreenManager.FontSmall;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle safeArea = viewport.TitleSafeArea;

            string sString = "";
            Color fontColor = Color.White;
            Color fontColorShadow = Color.Black;
            Color fontColorGrey = new Color(96, 96, 96);
            
            // All three colors take the screen's transition alpha, so the whole page fades in and
            // out with the menu.
            fontColor.A = TransitionAlpha;
            fontColorShadow.A = TransitionAlpha;
            fontColorGrey.A = TransitionAlpha;
            
            SignedInGamer MyGamer = Gamer.SignedInGamers[ControllingPlayer.Value];

            if (MyGamer != null && m_bStorageSelected)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                //Draw Player Icon
                spriteBatch.Draw(m_PlayerData.m_Image, new Vector2(viewport.Width / 2 - m_PlayerData.m_Image.Width / 2,
                                                                   safeArea.Top + 190), fontColor);

                //Draw Gamertag
                sString = m_PlayerData.m_SaveData.m_Name;
                // The gamertag is centered 10 px below the picture. The first draw is a black copy
                // moved down and right by one pixel to act as a shadow.
                Vector2 v2Size = smallFont.MeasureString(sString);
                spriteBatch.DrawString(smallFont, sString, new Vector2(viewport.Width / 2 - v2Size.X / 2,
                                       safeArea.Top + 200 + m_PlayerData.m_Image.Height) + Vector2.One, fontColorShadow);
                spriteBatch.DrawString(smallFont, sString, new Vector2(viewport.Width / 2 - v2Size.X / 2,
                                       safeArea.Top + 200 + m_PlayerData.m_Image.Height), fontColor);


                // Worked on a 1280x720 viewport: fMiddleY = 360 + 20 = 380 for the column
                // headings, which are centered at x 440, 640 and 840. The row labels are centered
                // at x 340, at y 430 and y 520.
                float fMiddleY = viewport.Height / 2 + 20.0f;
                float fMiddleX = viewport.Width / 2;

                sString = "campaign";
                v2Size = smallFont.MeasureString(sString);
                spriteBatch.DrawString(smallFont, sString, new Vector2(fMiddleX - 200.0f, fMiddleY) - v2Size / 2, fontColor);

                sString = "panic time";
                v2Size = smallFont.MeasureString(sString);
                spriteBatch.DrawString(smallFont, sString, new Vector2(fMiddleX, fMiddleY) - v2Size / 2, fontColor);

                sString = "panic enemies";
                v2Size = smallFont.MeasureString(sString);
                spriteBatch.DrawString(smallFont, sString, new Vector2(fMiddleX + 200.0f, fMiddleY) - v2Size / 2, fontColor);

                sString = "solo";
                v2Size = smallFont.MeasureString(sString);
                spriteBatch.DrawString(smallFont, sString, new Vector2(fMiddleX - 300.0f, fMiddleY + 50.0f) - v2Size / 2, fontColor);

                sString = "coop";
                v2Size = smallFont.MeasureString(sString);
                spriteBatch.DrawString(smallFont, sString, new Vector2(fMiddleX - 300.0f, fMiddleY + 140.0f) - v2Size / 2, fontColor);


                // Medal tops sit 20 px below the headings, at y 400 on a 720-line viewport. Each
                // texture is centered on its column by subtracting half its width.
                fMiddleY += 20.0f;
                int iAward = 0;

                // The completion award is stored as a tier, 0 for none and 1 to 3 for bronze to
                // gold, and used as index + 1. Each list holds three textures, so the stored value
                // must stay within 0 to 3.
                iAward = m_PlayerData.m_SaveData.m_iGameCompletedSoloAward;
                if(iAward > 0)
                {
                    spriteBatch.Draw(m_aTexCompletedSolo[iAward-1], 
                                        new Vector2(fMiddleX - 200.0f - m_aTexCompletedSolo[iAward - 1].Width / 2, fMiddleY ), 
                                        fontColor);
                }else{
                    // An unearned slot shows the middle texture, index 1, tinted grey.
                    spriteBatch.Draw(m_aTexCompletedSolo[1], 
                                        new Vector2(fMiddleX - 200.0f - m_aTexCompletedSolo[1].Width / 2, fMiddleY ), 
                                        fontColorGrey);
                }

                // The best panic time becomes a tier by strict comparisons, checked from gold
                // down. If bronze, silver and gold were 30, 60 and 120, a time of 60 is not above
                // silver and earns tier 1, while a time of 0 earns nothing.
                float fTime = m_PlayerData.m_SaveData.m_fMaxPanicSoloTime;
                iAward = 0;
                if(fTime > m_PlayerData.m_fAwardTimeGold){
                    iAward = 3;
                }else if(fTime > m_PlayerData.m_fAwardTimeSilver){
                    iAward = 2;
                }else if(fTime > m_PlayerData.m_fAwardTimeBronze){
                    iAward = 1;
                }
                if(iAward > 0)
                {
                    spriteBatch.Draw(m_aTexPanicTime[iAward-1], 
                                        new Vector2(fMiddleX - m_aTexPanicTime[iAward-1].Width / 2, fMiddleY ), 
                                        fontColor);
                }else{
                    spriteBatch.Draw(m_aTexPanicTime[1], 
                                        new Vector2(fMiddleX - m_aTexPanicTime[1].Width / 2, fMiddleY ), 
                                        fontColorGrey);
                }

                // Kills use the same strict tiering against the kill thresholds and draw from the
                // panic-kills textures.
                int iKills = m_PlayerData.m_SaveData.m_iMaxPanicSoloKills;
                iAward = 0;
                if(iKills > m_PlayerData.m_iAwardKillsGold){
                    iAward = 3;
                }else if(iKills > m_PlayerData.m_iAwardKillsSilver){
                    iAward = 2;
                }else if(iKills > m_PlayerData.m_iAwardKillsBronze){
                    iAward = 1;
                }
                if(iAward > 0)
                {
                    spriteBatch.Draw(m_aTexPanicKills[iAward-1], 
                                        new Vector2(fMiddleX + 200.0f - m_aTexPanicKills[iAward-1].Width / 2, fMiddleY ), 
                                        fontColor);
                }else{
                    spriteBatch.Draw(m_aTexPanicKills[1], 
                                        new Vector2(fMiddleX + 200.0f - m_aTexPanicKills[1].Width / 2, fMiddleY ), 
                                        fontColorGrey);
                }

                // The coop row sits 84 px lower, at y 484 on a 720-line viewport, and repeats the
                // three columns with the coop values.
                fMiddleY += 84.0f;
                iAward = m_PlayerData.m_SaveData.m_iGameCompletedCoopAward;
                if(iAward > 0)
                {
                    spriteBatch.Draw(m_aTexCompletedCoop[iAward-1], 
                                     new Vector2(fMiddleX - 200.0f - m_aTexCompletedCoop[iAward - 1].Width / 2, fMiddleY ), 
                                     fontColor);
                }else{
                    spriteBatch.Draw(m_aTexCompletedCoop[1], 
                                     new Vector2(fMiddleX - 200.0f - m_aTexCompletedCoop[1].Width / 2, fMiddleY ), 
                                     fontColorGrey);
                }

                fTime = m_PlayerData.m_SaveData.m_fMaxPanicCoopTime;
                iAward = 0;
                if(fTime > m_PlayerData.m_fAwardTimeGold){
                    iAward = 3;
                }else if(fTime > m_PlayerData.m_fAwardTimeSilver){
                    iAward = 2;
                }else if(fTime > m_PlayerData.m_fAwardTimeBronze){
                    iAward = 1;
                }
                if(iAward > 0)
                {
                    spriteBatch.Draw(m_aTexPanicTime[iAward-1], 
                                        new Vector2(fMiddleX - m_aTexPanicTime[iAward-1].Width / 2, fMiddleY ), 
                                        fontColor);
                }else{
                    spriteBatch.Draw(m_aTexPanicTime[1], 
                                        new Vector2(fMiddleX - m_aTexPanicTime[1].Width / 2, fMiddleY ), 
                                        fontColorGrey);
                }

                iKills = m_PlayerData.m_SaveData.m_iMaxPanicCoopKills;

                iAward = 0;
                if(iKills > m_PlayerData.m_iAwardKillsGold){
                    iAward = 3;
                }else if(iKills > m_PlayerData.m_iAwardKillsSilver){
                    iAward = 2;
                }else if(iKills > m_PlayerData.m_iAwardKillsBronze){
                    iAward = 1;
                }
                if(iAward > 0)
                {
                    spriteBatch.Draw(m_aTexPanicKills[iAward-1], 
                                        new Vector2(fMiddleX + 200.0f - m_aTexPanicKills[iAward-1].Width / 2, fMiddleY ), 
                                        fontColor);
                }else{
                    spriteBatch.Draw(m_aTexPanicKills[1], 
                                        new Vector2(fMiddleX + 200.0f - m_aTexPanicKills[1].Width / 2, fMiddleY ), 
                                        fontColorGrey);
                }


                spriteBatch.End();
            }
        }
    }
}
