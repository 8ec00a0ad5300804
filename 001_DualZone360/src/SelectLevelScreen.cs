using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace DualZone360
{
    /// <summary>
    /// The select level screen is used for both modes, as it just has a loop over the number of levels to count forward from 0
    /// Data required: chosen mode (will limit number of levels)
    /// Data returned: number of next level to play
    /// </summary>
    internal class SelectLevelScreen : MenuScreen
    {
        GraphicsDeviceManager m_Graphics;
        Game m_Game;

        GameModeData m_GameData;

        Texture2D m_TexLevelAward1;
        Texture2D m_TexLevelAward2;
        Texture2D m_TexLevelAward3;

        int m_iMaxLevels;

        PlayerData m_PlayerData1;
        PlayerData m_PlayerData2;

    	public SelectLevelScreen(GameModeData gameData, Game game, GraphicsDeviceManager graphics)
            : base("Select Level")
        {
            m_Game = game;
            m_Graphics = graphics;
            
            // copy the data
            m_GameData = new GameModeData();
            m_GameData.m_eGameMode = gameData.m_eGameMode;
            m_GameData.m_iStartLevel = gameData.m_iStartLevel;
            m_GameData.m_Player1 = gameData.m_Player1;
            m_GameData.m_Player2 = gameData.m_Player2;
           
            m_PlayerData1 = null;
            m_PlayerData2 = null;

            m_bShowPurchase = false;
        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            // Keeps copies of the current player data. UpdatePlayerData compares their SaveData
            // with the live objects to spot changes.
            m_PlayerData1 = new PlayerData( ScreenManager.GetPlayerData(m_GameData.m_Player1) );
            m_PlayerData2 = new PlayerData( ScreenManager.GetPlayerData(m_GameData.m_Player2) );
           
            // Create our menu entries.
            FillMenuEntries();

            // Load textures
            m_TexLevelAward1 = m_Game.Content.Load<Texture2D>("Images\\Awards\\award_level_bronze");
            m_TexLevelAward2 = m_Game.Content.Load<Texture2D>("Images\\Awards\\award_level_silver");
            m_TexLevelAward3 = m_Game.Content.Load<Texture2D>("Images\\Awards\\award_level_gold");

            // check for changes in saved data
            ScreenManager.LoadPlayerData(ScreenManager.GetPlayerData(m_GameData.m_Player1));
            // Player 2's save is reloaded only in co-op. In solo, player 2 keeps the data copied
            // in at the start.
            if( m_GameData.m_eGameMode == EGameMode.EGM_COOP )
                ScreenManager.LoadPlayerData(ScreenManager.GetPlayerData(m_GameData.m_Player2));
        }

        public void UpdatePlayerData()
        {
            // check for changes in saved data
            bool bDataChanged = false;

            PlayerData tempPlayerData = ScreenManager.GetPlayerData(m_GameData.m_Player1);
            // A reference comparison. This is true only when the live player data holds a
            // different SaveData object, for example after a reload.
            if (m_PlayerData1.m_SaveData != tempPlayerData.m_SaveData)
            {
                m_PlayerData1 = new PlayerData(tempPlayerData);
                bDataChanged = true;
            }

            tempPlayerData = ScreenManager.GetPlayerData(m_GameData.m_Player2);
            // Player 2 is compared only in co-op, so in solo its data is never refreshed.
            if (m_GameData.m_eGameMode == EGameMode.EGM_COOP && m_PlayerData2.m_SaveData != tempPlayerData.m_SaveData)
            {
                m_PlayerData2 = new PlayerData(tempPlayerData);
                bDataChanged = true;
            }

            if (bDataChanged)
                FillMenuEntries();
        }

        /// <summary>
        /// Refresh the menu entries list
        /// </summary>
        private void FillMenuEntries()
        {
            // Get max levels depending on mode
			int iMaxLevels = 1;
			switch ( m_GameData.m_eGameMode )
			{
				case EGameMode.EGM_SOLO:
					iMaxLevels = m_PlayerData1.m_SaveData.m_iMaxLevel;
					break;
				case EGameMode.EGM_COOP:
                    // get max level of the player with the fewer wins
                    if (m_PlayerData1.m_SaveData.m_iMaxLevelCoop < m_PlayerData2.m_SaveData.m_iMaxLevelCoop)
                        iMaxLevels = m_PlayerData1.m_SaveData.m_iMaxLevelCoop;
                    else
                        iMaxLevels = m_PlayerData2.m_SaveData.m_iMaxLevelCoop;

					break;
                // final mode no level order
			}

            // re-create the menu entries
            MenuEntries.Clear();
            m_iMaxLevels = iMaxLevels;

            string strLevel = "Level ";
            for (int i = 0; i < m_iMaxLevels; i++)
            {
                // Create a menu entry for each levels, depending on the maxlevel
                MenuEntry menuEntry = new MenuEntry(strLevel + (i+1).ToString());

                // Hook up menu event handlers.
                menuEntry.Selected += LevelSelected;

                // Add entry to the menu.
                MenuEntries.Add(menuEntry);
            }

            // Past five levels the list scrolls as a wheel, so a spacer row is added to mark where
            // the last level wraps round to the first.
            if (m_iMaxLevels > 5)
            {
                // Create a menu entry to step over it
                MenuEntry fillmenuEntry = new MenuEntry("----------");

                // Hook up menu event handlers.
                fillmenuEntry.Selected += NoAction;

                // Add entry to the menu.
                MenuEntries.Add(fillmenuEntry);
            }

            // Starts the cursor on the highest unlocked level, or on the spacer row when there are
            // more than five levels. With zero levels it becomes -1, but HandleInput and Draw skip
            // the entries when the list is empty.
            selectedEntry = m_iMaxLevels - 1;
        }

        /// <summary>
        /// Reponds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
			if ( menuEntries.Count > 0 )
			{
	            // Move to the previous menu entry?
                if (input.IsMenuUp(ControllingPlayer))
                {
                    ScreenManager.m_SoundBankInterface.PlayCue( "Interface_OptionChange" );
                    // Up raises the index because Draw lists entries from the highest index down,
                    // so a higher index is shown further up.
                    selectedEntry++;
                    if (menuEntries.Count < 6)
                    {
                        if (selectedEntry > menuEntries.Count - 1)
                        {
                            selectedEntry = 0;
                        }
                    }
                    else
                    {
                        // With the spacer present the cursor wraps before reaching it, so the
                        // spacer row can never be selected.
                        if (selectedEntry >= menuEntries.Count - 1)
                        {
                            selectedEntry = 0;
                        }
                    }
                }

                // Move to the next menu entry?
                if (input.IsMenuDown(ControllingPlayer))
                {
                    ScreenManager.m_SoundBankInterface.PlayCue( "Interface_OptionChange" );
                    selectedEntry--;

                    if (selectedEntry < 0)
                    {
                        if (menuEntries.Count < 6)
                        {
                            // Without a spacer this is the last entry. The modulo is a no-op,
                            // because the count is at least 1 here.
                            selectedEntry = (menuEntries.Count - 1) % menuEntries.Count;
                        }
                        else
                        {
                            // Wrapping downward also skips the spacer. For example, with 12
                            // entries (11 levels and the spacer) the cursor goes to 10, the last
                            // level.
                            selectedEntry = (menuEntries.Count - 1 - 1) % menuEntries.Count;
                        }
                    }
                }
			}

			// Accept or cancel the menu?
			PlayerIndex playerIndex;

			if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
			{
                // Something to select
                if (menuEntries.Count > 0)                        
				    OnSelectEntry(selectedEntry, playerIndex);
			}
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        private void LevelSelected(object sender, PlayerIndexEventArgs e)
	    {
            // Set the next level, depending on selected entry
            m_GameData.m_iStartLevel = selectedEntry + 1;

            // override level if in trial mode
            if (Guide.IsTrialMode)
                if (m_GameData.m_iStartLevel > 5)
                    m_GameData.m_iStartLevel = 5;

            // go to play screen
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(m_GameData, m_PlayerData1, m_PlayerData2, m_Game, m_Graphics));
	    }
        private void NoAction( Object sender, PlayerIndexEventArgs e )
        {
        }
        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, 
                                                           bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // check for changes in saved data
            UpdatePlayerData();

            SignedInGamer player1 = SignedInGamer.SignedInGamers[m_GameData.m_Player1];
            SignedInGamer player2 = SignedInGamer.SignedInGamers[m_GameData.m_Player2];


            // When the guide is not visible
            if ( Guide.IsVisible == false )
            {
                // directly start for Panic mode
                if (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO || m_GameData.m_eGameMode == EGameMode.EGM_PANIC_COOP)
                {
                    // Panic modes skip the list and always start at level 1, but only once the
                    // guide is closed.
                    m_GameData.m_iStartLevel = 1;
                    LoadingScreen.Load(ScreenManager, true, ControllingPlayer.Value, new GameplayScreen(m_GameData, m_PlayerData1, m_PlayerData2, m_Game, m_Graphics));
                    return;
                }

	            for (int i = 0; i < menuEntries.Count; i++)
	            {
		            MenuEntry menuEntry = menuEntries[i];

		            bool isSelected = IsActive && (i == selectedEntry);

		            menuEntry.Update(this, isSelected, gameTime);
	            }
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            SpriteFont fontSmall = ScreenManager.FontSmall;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            Vector2 transitionOffset = new Vector2((viewport.Width / 2), (viewport.Height / 3) + 110);
            float fCurve = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                transitionOffset.X -= fCurve * (256);
            else
                transitionOffset.X += fCurve * (512);

            // Draw each menu entry in turn.
            spriteBatch.Begin();

            // Draw player infos
            Vector2 pos = transitionOffset + new Vector2(-200, -120);
            Vector2 measure = fontSmall.MeasureString(m_PlayerData1.m_SaveData.m_Name);
            spriteBatch.Draw(m_PlayerData1.m_Image, pos - Vector2.UnitX * m_PlayerData1.m_Image.Width / 2,
                        new Color(Color.White, TransitionAlpha));

            // Draws the red copy one pixel down and to the right under the white name, giving a
            // drop shadow.
            spriteBatch.DrawString(fontSmall, m_PlayerData1.m_SaveData.m_Name, pos - measure / 2 + Vector2.UnitY * 82 + Vector2.One, new Color(Color.Red, TransitionAlpha));
            spriteBatch.DrawString(fontSmall, m_PlayerData1.m_SaveData.m_Name, pos - measure / 2 + Vector2.UnitY * 82, new Color(Color.White, TransitionAlpha));


            if (m_GameData.m_eGameMode == EGameMode.EGM_COOP)
            {
                pos = transitionOffset + new Vector2(200, -120);
                measure = fontSmall.MeasureString(m_PlayerData2.m_SaveData.m_Name);
                // This uses player 1's image width to offset player 2's picture, so both pictures
                // are assumed to be the same width.
                spriteBatch.Draw(m_PlayerData2.m_Image, pos - Vector2.UnitX * m_PlayerData1.m_Image.Width / 2,
                            new Color(Color.White, TransitionAlpha));

                spriteBatch.DrawString(fontSmall, m_PlayerData2.m_SaveData.m_Name, pos - measure / 2 + Vector2.UnitY * 82 + Vector2.One, new Color(Color.Blue, TransitionAlpha));
                spriteBatch.DrawString(fontSmall, m_PlayerData2.m_SaveData.m_Name, pos - measure / 2 + Vector2.UnitY * 82, new Color(Color.White, TransitionAlpha));
            }
            
            if (menuEntries.Count < 6)
            {
                const int iScrollMin = 0;
                int iScrollMax = MenuEntries.Count - 1;
                for (int j = iScrollMax; j >= iScrollMin; j--)
                {
                    // Adding Count keeps the modulo result non-negative. Here j already lies in
                    // 0..Count-1, so this reduces to j.
                    int iEntry = (menuEntries.Count + j) % menuEntries.Count;
                    MenuEntry menuEntry = menuEntries[iEntry];

                    bool isSelected = IsActive && (iEntry == selectedEntry);

                    menuEntry.Draw(this, transitionOffset - Vector2.UnitX * 70, isSelected, gameTime);

                    int iNbLevelAwards = 0;
                    int iNbLevelAwards2 = 0;
                    if (m_GameData.m_eGameMode == EGameMode.EGM_SOLO)
                        iNbLevelAwards = m_PlayerData1.m_SaveData.m_aLevelAwards[iEntry];
                    else
                    {
                        iNbLevelAwards = m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[iEntry];
                        iNbLevelAwards2 = m_PlayerData2.m_SaveData.m_aLevelCooperativeAwards[iEntry];
                    }

                    if (iNbLevelAwards > 0) spriteBatch.Draw(m_TexLevelAward1, transitionOffset - Vector2.UnitX * 160 - Vector2.UnitY * 20, null, new Color(Color.White, TransitionAlpha), 0.0f/*angle of rotation*/, Vector2.Zero /*object center*/, .5f /*scale*/, SpriteEffects.None /*no mirror/flip*/, 0.0f /*sprite object layer depth*/);
                    if (iNbLevelAwards > 1) spriteBatch.Draw(m_TexLevelAward2, transitionOffset - Vector2.UnitX * 200 - Vector2.UnitY * 20, null, new Color(Color.White, TransitionAlpha), 0.0f/*angle of rotation*/, Vector2.Zero /*object center*/, .5f /*scale*/, SpriteEffects.None /*no mirror/flip*/, 0.0f /*sprite object layer depth*/);
                    if (iNbLevelAwards > 2) spriteBatch.Draw(m_TexLevelAward3, transitionOffset - Vector2.UnitX * 240 - Vector2.UnitY * 20, null, new Color(Color.White, TransitionAlpha), 0.0f/*angle of rotation*/, Vector2.Zero /*object center*/, .5f /*scale*/, SpriteEffects.None /*no mirror/flip*/, 0.0f /*sprite object layer depth*/);

                    if (m_GameData.m_eGameMode == EGameMode.EGM_COOP)
                    {
                        if (iNbLevelAwards2 > 0) spriteBatch.Draw(m_TexLevelAward1, transitionOffset + Vector2.UnitX * 160 - Vector2.UnitY * 20, null, new Color(Color.White, TransitionAlpha), 0.0f/*angle of rotation*/, Vector2.Zero /*object center*/, .5f /*scale*/, SpriteEffects.None /*no mirror/flip*/, 0.0f /*sprite object layer depth*/);
                        if (iNbLevelAwards2 > 1) spriteBatch.Draw(m_TexLevelAward2, transitionOffset + Vector2.UnitX * 200 - Vector2.UnitY * 20, null, new Color(Color.White, TransitionAlpha), 0.0f/*angle of rotation*/, Vector2.Zero /*object center*/, .5f /*scale*/, SpriteEffects.None /*no mirror/flip*/, 0.0f /*sprite object layer depth*/);
                        if (iNbLevelAwards2 > 2) spriteBatch.Draw(m_TexLevelAward3, transitionOffset + Vector2.UnitX * 240 - Vector2.UnitY * 20, null, new Color(Color.White, TransitionAlpha), 0.0f/*angle of rotation*/, Vector2.Zero /*object center*/, .5f /*scale*/, SpriteEffects.None /*no mirror/flip*/, 0.0f /*sprite object layer depth*/);
                    }

                    // Rows stack downward. In the short list j counts down, so the highest level
                    // is drawn at the top.
                    transitionOffset.Y += menuEntry.GetHeight(this);
                }
            }
            else
            {
                
                const int iScrollMin = -3;
                const int iScrollMax = 2;

                for (int j = iScrollMax; j > iScrollMin; j--)
                {
                    // Draws six rows, from two above the selection to three below it, wrapping
                    // round the list. For example, with 12 entries and selection 0 the rows are 2,
                    // 1, 0, 11, 10, 9.
                    int iEntry = (menuEntries.Count + selectedEntry + j) % menuEntries.Count;
                    MenuEntry menuEntry = menuEntries[iEntry];

                    bool isSelected = IsActive && (iEntry == selectedEntry);

                    menuEntry.Draw(this, transitionOffset - Vector2.UnitX * 70, isSelected, gameTime);

                    // The last entry is the spacer, which has no awards array slot to read.
                    if (iEntry < menuEntries.Count - 1)
                    {
                        int iNbLevelAwards = 0;
                        int iNbLevelAwards2 = 0;
                        if (m_GameData.m_eGameMode == EGameMode.EGM_SOLO)
                            iNbLevelAwards = m_PlayerData1.m_SaveData.m_aLevelAwards[iEntry];
                        else
                        {
                            iNbLevelAwards = m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[iEntry];
                            iNbLevelAwards2 = m_PlayerData2.m_SaveData.m_aLevelCooperativeAwards[iEntry];
                        }

                        if (iNbLevelAwards > 0) spriteBatch.Draw(m_TexLevelAward1, transitionOffset - Vector2.UnitX * 160 - Vector2.UnitY * 20, null, new Color(Color.White, TransitionAlpha), 0.0f/*angle of rotation*/, Vector2.Zero /*object center*/, .5f /*scale*/, SpriteEffects.None /*no mirror/flip*/, 0.0f /*sprite object layer depth*/);
                        if (iNbLevelAwards > 1) spriteBatch.Draw(m_TexLevelAward2, transitionOffset - Vector2.UnitX * 200 - Vector2.UnitY * 20, null, new Color(Color.White, TransitionAlpha), 0.0f/*angle of rotation*/, Vector2.Zero /*object center*/, .5f /*scale*/, SpriteEffects.None /*no mirror/flip*/, 0.0f /*sprite object layer depth*/);
                        if (iNbLevelAwards > 2) spriteBatch.Draw(m_TexLevelAward3, transitionOffset - Vector2.UnitX * 240 - Vector2.UnitY * 20, null, new Color(Color.White, TransitionAlpha), 0.0f/*angle of rotation*/, Vector2.Zero /*object center*/, .5f /*scale*/, SpriteEffects.None /*no mirror/flip*/, 0.0f /*sprite object layer depth*/);

                        if (m_GameData.m_eGameMode == EGameMode.EGM_COOP)
                        {
                            if (iNbLevelAwards2 > 0) spriteBatch.Draw(m_TexLevelAward1, transitionOffset + Vector2.UnitX * 160 - Vector2.UnitY * 20, null, new Color(Color.White, TransitionAlpha), 0.0f/*angle of rotation*/, Vector2.Zero /*object center*/, .5f /*scale*/, SpriteEffects.None /*no mirror/flip*/, 0.0f /*sprite object layer depth*/);
                            if (iNbLevelAwards2 > 1) spriteBatch.Draw(m_TexLevelAward2, transitionOffset + Vector2.UnitX * 200 - Vector2.UnitY * 20, null, new Color(Color.White, TransitionAlpha), 0.0f/*angle of rotation*/, Vector2.Zero /*object center*/, .5f /*scale*/, SpriteEffects.None /*no mirror/flip*/, 0.0f /*sprite object layer depth*/);
                            if (iNbLevelAwards2 > 2) spriteBatch.Draw(m_TexLevelAward3, transitionOffset + Vector2.UnitX * 240 - Vector2.UnitY * 20, null, new Color(Color.White, TransitionAlpha), 0.0f/*angle of rotation*/, Vector2.Zero /*object center*/, .5f /*scale*/, SpriteEffects.None /*no mirror/flip*/, 0.0f /*sprite object layer depth*/);
                        }
                    }

                    transitionOffset.Y += menuEntry.GetHeight(this);
                }
                
            }
            // Draw center menu title
            if (m_bShowMenuTitle)
            {
                Vector2 titlePosition = new Vector2(viewport.Width / 2, viewport.Height / 3);
                Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;

                Color titleColor = new Color(255, 255, 255, TransitionAlpha);
                Color titleColorShadow = new Color(0, 0, 0, TransitionAlpha);
                float titleScale = 1.25f;

                titlePosition.Y -= fCurve * 100;
                spriteBatch.DrawString(font, menuTitle, titlePosition, titleColorShadow,
                        0, titleOrigin - Vector2.One, titleScale, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor,
                        0, titleOrigin, titleScale, SpriteEffects.None, 0);
            }

            SignedInGamer mysignedIngamer = SignedInGamer.SignedInGamers[m_GameData.m_Player1];
            spriteBatch.End();

            // If the menu is exiting or active (not entering?)
            if (IsExiting || IsActive)
	            DrawButtons(fCurve, spriteBatch, gameTime);
        }
    }
}
