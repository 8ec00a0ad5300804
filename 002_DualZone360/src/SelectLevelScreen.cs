/*
 * Shows the levels a player has reached as a wrapping menu, once the needed gamers are signed in
 * and have chosen storage. LoadContent, and then Update until setup is complete, call
 * LoadPlayerData. That method reads each gamertag and picture, opens the sign-in guide once per
 * player and starts the asynchronous storage selector. The GetDevice callbacks load save data and
 * rebuild the entries through FillMenuEntries. The panic modes skip the list and start level 1 as
 * soon as setup is done. HandleInput and Draw share one layout: the highest level is at the top,
 * and past five levels a five-row window scrolls around the selection with a separator entry that
 * cannot be selected. Choosing an entry opens GameplayScreen at that level.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;


namespace DualZone360
{
    /// <summary>
    /// Options-->Level
    /// </summary>
    class SelectLevelScreen : MenuScreen
    {
        GraphicsDeviceManager       m_Graphics;
        Game                        m_Game;
        /// <summary>
        /// Holds only the mode, the start level and both player indices copied from the caller;
        /// LevelSelected and Update set m_iStartLevel here before play starts.
        /// </summary>
        GameModeData                m_GameData;
        /// <summary>
        /// Bronze, silver and gold icons, drawn for a level whose award count is above 0, above 1
        /// and above 2.
        /// </summary>
        Texture2D                   m_TexLevelAward1;
        Texture2D                   m_TexLevelAward2;
        Texture2D                   m_TexLevelAward3;
        /// <summary>
        /// Number of level entries last built by FillMenuEntries, not counting the separator.
        /// </summary>
        int                         m_iMaxLevels;

        PlayerData                  m_PlayerData1;
        PlayerData                  m_PlayerData2;

        /// <summary>
        /// Set once a storage selector has been requested for that player, or for player 2 when
        /// both players share an index. It is not set when a device comes back. Update keeps
        /// calling LoadPlayerData until both flags are set.
        /// </summary>
        bool                        m_bStorageSelected1;
        bool                        m_bStorageSelected2;

        /// <summary>
        /// Set once the sign-in guide has been shown for that player. If that player is still not
        /// signed in the next time LoadPlayerData runs with the guide closed, the screen exits.
        /// </summary>
        bool                        m_bGuideOpened1;
        bool                        m_bGuideOpened2;

        /// <summary>
        /// Copies four fields from gameData; the player data starts empty and is filled during
        /// LoadContent.
        /// </summary>
        public SelectLevelScreen(GameModeData gameData, Game game, GraphicsDeviceManager graphics)
            : base("Select Level")
        {
            m_Game = game;
            m_Graphics = graphics;

            m_GameData = new GameModeData();
            m_GameData.m_eGameMode  = gameData.m_eGameMode;
            m_GameData.m_iStartLevel = gameData.m_iStartLevel;

            m_GameData.m_Player1 = gameData.m_Player1;
            m_GameData.m_Player2 = gameData.m_Player2;

            m_bStorageSelected1 = false;
            m_bStorageSelected2 = false;

            m_PlayerData1 = new PlayerData();
            m_PlayerData2 = new PlayerData();

            m_bGuideOpened1 = false;
            m_bGuideOpened2 = false;
        }

        public override void LoadContent()
        {
            // Resets all sign-in and storage state, so each load of the screen starts the sign-in
            // and storage steps again with fresh PlayerData.
            m_bStorageSelected1 = false;
            m_bStorageSelected2 = false;

            m_PlayerData1 = new PlayerData();
            m_PlayerData2 = new PlayerData();

            m_bGuideOpened1 = false;
            m_bGuideOpened2 = false;

            LoadPlayerData();

            m_TexLevelAward1    = m_Game.Content.Load<Texture2D>("Images\\Awards\\award_level_bronze");
            m_TexLevelAward2    = m_Game.Content.Load<Texture2D>("Images\\Awards\\award_level_silver");
            m_TexLevelAward3    = m_Game.Content.Load<Texture2D>("Images\\Awards\\award_level_gold");

            // Both handlers are attached to static SignedInGamer events, so they hear sign-in
            // changes on every controller while attached.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
        }

        /// <summary>
        /// Event handler for when a gamer signs in.
        /// </summary>
        public virtual void SignedInGamer_SignedIn(object sender,
                                           SignedInEventArgs e)
        {
            // Because we subscribe the SignedIn event, our event handler will be notified
            // for any gamer in any PlayerIndex signing in.  We want to take action for just
            // "our" PlayerIndex, so we'll test the PlayerIndex will make sure we only react
            // to our own gamertag signing in.  You can test for any number of gamers being in
            // a specific player index, or where a specific gamertag is signing in.
            if (e.Gamer.PlayerIndex == m_GameData.m_Player2)
            {
                // Repeats the player 2 setup from LoadPlayerData (index, gamertag and picture) but
                // opens no storage selector.
                SignedInGamer singedIn = SignedInGamer.SignedInGamers[m_GameData.m_Player2];
                if (singedIn != null)
                {
                    m_PlayerData2.m_Index = m_GameData.m_Player2;
                    m_PlayerData2.m_SaveData.m_Name = singedIn.Gamertag;
                    GamerProfile profile = singedIn.GetProfile();
                    m_PlayerData2.m_Image = profile.GamerPicture;                    
                }
            }
        }

        /// <summary>
        /// Event handler for when a gamer signs out.
        /// </summary>
        public virtual void SignedInGamer_SignedOut(object sender,
                                           SignedOutEventArgs e)
        {
            // Only player 1 signing out closes the screen; a sign-out by player 2 is ignored here.
            if (e.Gamer.PlayerIndex == m_GameData.m_Player1)
            {
                ExitScreen();
            }
        }

        /// <summary>
        /// Callback for player 1's storage selector. A null or disconnected device leaves the save
        /// unloaded and the menu unchanged. Otherwise the save is loaded into m_PlayerData1 and the
        /// entries are rebuilt from it.
        /// </summary>
        void GetDeviceOne(IAsyncResult result)
        {
            m_PlayerData1.m_StorageDevice = Guide.EndShowStorageDeviceSelector(result);

            if (m_PlayerData1.m_StorageDevice != null && m_PlayerData1.m_StorageDevice.IsConnected)
            {
                DualZoneSaveLoad saveLoad = new DualZoneSaveLoad();
                saveLoad.LoadDualZoneData(m_PlayerData1);
                FillMenuEntries();
            }
        }

        /// <summary>
        /// Same as GetDeviceOne for player 2. In coop the menu is rebuilt after each load, so the
        /// number of entries can change when the second save arrives.
        /// </summary>
        void GetDeviceTwo(IAsyncResult result)
        {
            m_PlayerData2.m_StorageDevice = Guide.EndShowStorageDeviceSelector(result);

            if (m_PlayerData2.m_StorageDevice != null && m_PlayerData2.m_StorageDevice.IsConnected)
            {
                DualZoneSaveLoad saveLoad = new DualZoneSaveLoad();
                saveLoad.LoadDualZoneData(m_PlayerData2);
                FillMenuEntries();
            }
        }

        /// <summary>
        /// Called from LoadContent and again from Update until both players are ready. Every guide
        /// call is guarded by !Guide.IsVisible because the Guide shows one thing at a time.
        /// </summary>
        private void LoadPlayerData()
        {
            // Player One data
            SignedInGamer singedIn = SignedInGamer.SignedInGamers[m_GameData.m_Player1];

            // A signed-in player 1 gets index, gamertag and picture. A storage selector is
            // requested whenever the device is still null and the guide is closed, so a cancelled
            // selector opens again on a later call.
            if (singedIn != null)
            {
                m_PlayerData1.m_Index = m_GameData.m_Player1;
                m_PlayerData1.m_SaveData.m_Name = singedIn.Gamertag;
                GamerProfile profile = singedIn.GetProfile();
                m_PlayerData1.m_Image = profile.GamerPicture;
                // Open Storage Device Selector
                if (m_PlayerData1.m_StorageDevice == null && !Guide.IsVisible)
                {
                    // The state object is a label with the player index; neither callback reads
                    // it.
                    Object objectState = "GetDevice for Player " + m_PlayerData1.m_Index;
                    Guide.BeginShowStorageDeviceSelector(m_PlayerData1.m_Index, GetDeviceOne, objectState);
                    m_bStorageSelected1 = true;
                }
            }
            else
            {
                // A player who is not signed in gets a single-pane sign-in, not online-only, on
                // the first pass. On a later pass with the guide closed and still no gamer, the
                // screen exits.
                if (!Guide.IsVisible)
                {
                    if (!m_bGuideOpened1)
                    {
                        Guide.ShowSignIn(1, false);
                        m_bGuideOpened1 = true;
                    }
                    else
                    {
                        ExitScreen();
                    }
                }
            }
            // Player Two data
            SignedInGamer singedIn2 = SignedInGamer.SignedInGamers[m_GameData.m_Player2];
            if (singedIn2 != null)
            {
                m_PlayerData2.m_Index = m_GameData.m_Player2;
                m_PlayerData2.m_SaveData.m_Name = singedIn2.Gamertag;
                GamerProfile profile = singedIn2.GetProfile();
                m_PlayerData2.m_Image = profile.GamerPicture;

                // When both players share an index, player 2 uses player 1's profile and no second
                // selector opens, so m_PlayerData2 gets no device or save from this method.
                if (m_PlayerData1.m_Index == m_PlayerData2.m_Index)
                {
                    m_bStorageSelected2 = true;
                }
                else if (m_PlayerData2.m_StorageDevice == null && !Guide.IsVisible)
                {
                    Object objectState = "GetDevice for Player " + m_PlayerData2.m_Index;
                    Guide.BeginShowStorageDeviceSelector(m_PlayerData2.m_Index, GetDeviceTwo, objectState);
                    m_bStorageSelected2 = true;
                }
            }
            else
            {
                // Player 2 is required only in coop; in other modes a player 2 who is not signed
                // in is left alone.
                if (m_GameData.m_eGameMode == EGameMode.EGM_COOP && !Guide.IsVisible)
                {
                    if (!m_bGuideOpened2)
                    {
                        Guide.ShowSignIn(1, false);
                        m_bGuideOpened2 = true;
                    }
                    else
                    {
                        ExitScreen();
                    }
                }
            }
        }

        /// <summary>
        /// The entry count comes from save data: solo uses player 1's max level, coop the larger of
        /// both players' coop max levels, and any other mode one entry. For example, coop saves at
        /// 4 and 7 give seven entries.
        /// </summary>
        void FillMenuEntries()
        {
            int iMaxLevel = 1;
            switch (m_GameData.m_eGameMode)
            {
                case EGameMode.EGM_SOLO:
                    iMaxLevel = m_PlayerData1.m_SaveData.m_iMaxLevel;
                    break;
                case EGameMode.EGM_COOP:
                    if (m_PlayerData1.m_SaveData.m_iMaxLevelCoop > m_PlayerData2.m_SaveData.m_iMaxLevelCoop)
                    {
                        iMaxLevel = m_PlayerData1.m_SaveData.m_iMaxLevelCoop;
                    }
                    else
                    {
                        iMaxLevel = m_PlayerData2.m_SaveData.m_iMaxLevelCoop;
                    }
                    break;
            }

            // The list is rebuilt from scratch because both storage callbacks call this method.
            MenuEntries.Clear();

            m_iMaxLevels = iMaxLevel;
            string levelName = "Level ";
            for ( int i=0; i<m_iMaxLevels; i++ )
            {
                MenuEntry menuEntry = new MenuEntry(levelName + (i+1).ToString());
                menuEntry.Selected += LevelSelected;
                MenuEntries.Add(menuEntry);
            }

            // Beyond five levels, a separator that does nothing is appended at the last index.
            // HandleInput skips it and Draw shows it at the wrap point. With five levels or fewer
            // there is no separator, so a Count below 6 elsewhere means no separator.
            if (m_iMaxLevels > 5)
            {
                MenuEntry missLabel = new MenuEntry("-----------");
                missLabel.Selected += NoAction;
                MenuEntries.Add(missLabel);
            }
            // Preselects the highest level. With 8 levels there are 9 entries, the selection is 7
            // ("Level 8") and the separator is at 8. With no levels the list would be empty and
            // the selection -1.
            selectedEntry = m_iMaxLevels - 1;
        }

        /// <summary>
        /// Replaces the base menu input. Because Draw puts the highest index at the top, up raises
        /// selectedEntry and down lowers it.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (menuEntries.Count > 0)
            {
                // Move to the previous menu entry?
                if (input.IsMenuUp(ControllingPlayer))
                {
                    ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                    selectedEntry++;

                    // Upward wrap: a short list goes from the last entry back to 0, and a long
                    // list treats the separator at Count-1 as past the end. For example, with 9
                    // entries and selection 7, up gives 8, which is at least 8, so the selection
                    // becomes 0.
                    if (menuEntries.Count < 6)
                    {
                        if (selectedEntry > menuEntries.Count - 1)
                        {
                            selectedEntry = 0;
                        }
                    }
                    else
                    {
                        if (selectedEntry >= menuEntries.Count - 1)
                        {
                            selectedEntry = 0;
                        }
                    }
                }
                // Move to the next menu entry?
                if (input.IsMenuDown(ControllingPlayer))
                {
                    ScreenManager.m_SoundBankInterface.PlayCue("Interface_OptionChange");
                    selectedEntry--;

                    // Downward wrap goes to the last entry, or in a long list to the last level
                    // just before the separator. For example, with 9 entries and selection 0, down
                    // gives (9-2)%9 = 7.
                    if (selectedEntry < 0)
                    {
                        if (menuEntries.Count < 6)
                        {
                            selectedEntry = (menuEntries.Count - 1) % menuEntries.Count;
                        }
                        else
                        {
                            selectedEntry = (menuEntries.Count - 1 - 1) % menuEntries.Count;
                        }
                    }
                }
            }

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            PlayerIndex playerIndex;

            // Selecting needs at least one entry; OnSelectEntry gets the current index and the
            // player who pressed select.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (menuEntries.Count > 0)
                {
                    OnSelectEntry(selectedEntry, playerIndex);
                }
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// The level number is the entry index plus one, and trial mode caps it at 10, so choosing
        /// "Level 14" in the trial starts level 10. GameplayScreen builds its own GameModeData from
        /// m_GameData.
        /// </summary>
        void LevelSelected(object sender, PlayerIndexEventArgs e)
        {
            m_GameData.m_iStartLevel = selectedEntry + 1;
            if (Guide.IsTrialMode && m_GameData.m_iStartLevel > 10)
            {
                m_GameData.m_iStartLevel = 10;
            }

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex,
                               new GameplayScreen(m_GameData, m_PlayerData1, m_PlayerData2, m_Game, m_Graphics));
        }

        /// <summary>
        /// Handler for the separator entry; selecting it does nothing.
        /// </summary>
        private void NoAction(object sender, PlayerIndexEventArgs e)
        {
        }

        /// <summary>
        /// Setup gate: while the guide is closed and any sign-in or storage request is still
        /// outstanding, LoadPlayerData runs again and the rest of the frame is skipped. Both player
        /// indices therefore need a signed-in gamer, and in solo player 2 can share player 1's
        /// index.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            SignedInGamer singedIn1 = SignedInGamer.SignedInGamers[m_GameData.m_Player1];
            SignedInGamer singedIn2 = SignedInGamer.SignedInGamers[m_GameData.m_Player2];

            if (!Guide.IsVisible)
            {
                if (singedIn1 == null || singedIn2 == null || !m_bStorageSelected1 || !m_bStorageSelected2)
                {
                    LoadPlayerData();
                    return;
                }

                if ((m_bGuideOpened1 && (singedIn1 == null || !m_bStorageSelected1)) ||
                    (m_bGuideOpened2 && (singedIn2 == null || !m_bStorageSelected2)))
                {
                    ExitScreen();
                    return;
                }

                // The panic modes never show the list and start level 1 for ControllingPlayer once
                // setup is done. Other modes update every entry and mark only the selected one,
                // and only while IsActive.
                switch (m_GameData.m_eGameMode)
                {
                    case EGameMode.EGM_PANIC_SOLO:
                    case EGameMode.EGM_PANIC_COOP:
                        m_GameData.m_iStartLevel = 1;
                        LoadingScreen.Load(ScreenManager, true, ControllingPlayer.Value,
                                new GameplayScreen(m_GameData, m_PlayerData1, m_PlayerData2, m_Game, m_Graphics));
                        break;
                    default:
                        for (int i = 0; i < menuEntries.Count; i++)
                        {
                            MenuEntry menuEntry = menuEntries[i];
                            bool isSelected = IsActive && (i == selectedEntry);

                            menuEntry.Update(this, isSelected, gameTime);
                        }
                        break;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont  font        = ScreenManager.Font;
            Viewport viewport           = ScreenManager.GraphicsDevice.Viewport;

            // The entry column starts 150 px left of centre and 70 px below the line at one third
            // of the height.
            Vector2 position = new Vector2(viewport.Width / 2 - 150, viewport.Height / 3 + 70);

            // Squaring the transition position eases the slide. A position of 0.5 gives 0.25,
            // which is 64 px left while transitioning on or 128 px right otherwise. Fully on, the
            // position is 0 and nothing moves.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            // Non-premultiplied blending matches the straight alpha taken from TransitionAlpha in
            // the colours below.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            int iFirstLevel = 0;
            int iLastLevel = 0;
            // Short list: every entry is drawn from the last index down to 0, so the highest level
            // is at the top; the modulo leaves i unchanged here.
            if (menuEntries.Count < 6)
            {
                iFirstLevel = 0;
                iLastLevel = ((int)MenuEntries.Count) -1;
                for (int i = iLastLevel; i >= iFirstLevel; i--)
                {
                    int currentLevelId = (menuEntries.Count + i) % menuEntries.Count;
                    MenuEntry menuEntry = menuEntries[currentLevelId];

                    bool isSelected = IsActive &&
                                        (currentLevelId == selectedEntry);

                    menuEntry.Draw(this, position, isSelected, gameTime);

                    // Award counts come only from player 1's save: the solo array in solo mode and
                    // the cooperative array otherwise, indexed by entry.
                    int iMaxLevel = 0;
                    if (m_GameData.m_eGameMode == EGameMode.EGM_SOLO)
                    {
                        iMaxLevel = m_PlayerData1.m_SaveData.m_aLevelAwards[currentLevelId];
                    }
                    else
                    {
                        iMaxLevel = m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[currentLevelId];
                    }

                    // Icons add up: a count of 2 draws bronze at +200 px and silver at +240 px, 20
                    // px above the row, at half scale and faded with the screen.
                    if (iMaxLevel > 0)
                    {
                        spriteBatch.Draw(m_TexLevelAward1, position +
                                                            Vector2.UnitX * 200.0f -
                                                            Vector2.UnitY * 20.0f,
                                                            null, new Color(Color.White, TransitionAlpha), 0,
                                                            Vector2.Zero, .5f, SpriteEffects.None, 0.0f);
                    }
                    if (iMaxLevel > 1)
                    {
                        spriteBatch.Draw(m_TexLevelAward2, position +
                                                            Vector2.UnitX * 240.0f -
                                                            Vector2.UnitY * 20.0f,
                                                            null, new Color(Color.White, TransitionAlpha), 0,
                                                            Vector2.Zero, .5f, SpriteEffects.None, 0.0f);
                    }
                    if (iMaxLevel > 2)
                    {
                        spriteBatch.Draw(m_TexLevelAward3, position +
                                                            Vector2.UnitX * 280.0f -
                                                            Vector2.UnitY * 20.0f,
                                                            null, new Color(Color.White, TransitionAlpha), 0,
                                                            Vector2.Zero, .5f, SpriteEffects.None, 0.0f);
                    }

                    // Each row moves down by that entry's own height.
                    position.Y += menuEntry.GetHeight(this);
                }
            }
            else
            {
                // Long list: a five-row window, with i running from 2 down to -2, centred on the
                // selection and wrapping through the separator. With 9 entries and selection 0 it
                // shows ids 2, 1, 0, 8 (the separator) and 7, with the selected row in the middle.
                iFirstLevel = -3;
                iLastLevel = 2;
                for (int i = iLastLevel; i > iFirstLevel; i--)
                {
                    int currentLevelId = (menuEntries.Count + selectedEntry + i) % menuEntries.Count;
                    MenuEntry menuEntry = menuEntries[currentLevelId];

                    bool isSelected = IsActive &&
                                        (currentLevelId == selectedEntry);

                    menuEntry.Draw(this, position, isSelected, gameTime);

                    // The last index is the separator, so it gets no award lookup.
                    if (currentLevelId < menuEntries.Count - 1)
                    {
                        int iMaxLevel = 0;
                        if (m_GameData.m_eGameMode == EGameMode.EGM_SOLO)
                        {
                            iMaxLevel = m_PlayerData1.m_SaveData.m_aLevelAwards[currentLevelId];
                        }
                        else
                        {
                            iMaxLevel = m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[currentLevelId];
                        }

                        if (iMaxLevel > 0)
                        {
                            spriteBatch.Draw(m_TexLevelAward1, position +
                                                                Vector2.UnitX * 200.0f -
                                                                Vector2.UnitY * 20.0f,
                                                                null, new Color(Color.White, TransitionAlpha), 0,
                                                                Vector2.Zero, .5f, SpriteEffects.None, 0.0f);
                        }
                        if (iMaxLevel > 1)
                        {
                            spriteBatch.Draw(m_TexLevelAward2, position +
                                                                Vector2.UnitX * 240.0f -
                                                                Vector2.UnitY * 20.0f,
                                                                null, new Color(Color.White, TransitionAlpha), 0,
                                                                Vector2.Zero, .5f, SpriteEffects.None, 0.0f);
                        }
                        if (iMaxLevel > 2)
                        {
                            spriteBatch.Draw(m_TexLevelAward3, position +
                                                                Vector2.UnitX * 280.0f -
                                                                Vector2.UnitY * 20.0f,
                                                                null, new Color(Color.White, TransitionAlpha), 0,
                                                                Vector2.Zero, .5f, SpriteEffects.None, 0.0f);
                        }
                    }

                    position.Y += menuEntry.GetHeight(this);

                }                
            }   

            // Draw the menu title
            if (m_bShowMenuTitle)
            {
                // The title sits left of centre at one third of the height and slides up by as
                // much as 100 px during transitions.
                Vector2 titlePosition = new Vector2(viewport.Width / 2 - 50, viewport.Height / 3);
                Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
                Color titleColor = new Color(255, 255, 255, (int)TransitionAlpha);
                Color titleColorBrown = new Color(0, 0, 0, (int)TransitionAlpha);
                float titleScale = 1.25f;

                titlePosition.Y -= transitionOffset * 100;

                // The title is drawn twice. A black copy whose origin is shifted by one unit lands
                // just below and right of the white text, forming a shadow.
                spriteBatch.DrawString(font, menuTitle, titlePosition, titleColorBrown, 0, titleOrigin - Vector2.One, titleScale, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0, titleOrigin, titleScale, SpriteEffects.None, 0);
            }

            spriteBatch.End();
            // If the screen is going away to die, it should transition off.
            if (IsExiting || IsActive)
            {
                // Button prompts are drawn after the batch ends, and only while the screen is
                // active or exiting.
                DrawButtons(transitionOffset, spriteBatch, gameTime);
            }
        }

    }
}
