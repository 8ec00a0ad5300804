using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace DualZone360
{
    internal class GameplayScreen : GameScreen
    {
        Game m_Game;
        GraphicsDeviceManager m_Graphics;

        GameModeData m_GameData;

        GameMode m_GameMode;

        bool m_bGameStarted;

        PlayerData m_PlayerData1;
        PlayerData m_PlayerData2;

        // remembers whether the game was started in trial mode
        bool m_bWasTrialMode;

        #region Initialization

        public GameplayScreen(GameModeData gameData, PlayerData player1, PlayerData player2, Game game, GraphicsDeviceManager graphics)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            m_Game = game;
            m_Graphics = graphics;
            m_GameData = new GameModeData(gameData);
            m_GameMode = null;
            m_bGameStarted = false;
            m_PlayerData1 = player1;
            m_PlayerData2 = player2;

            // remembers whether the game was started in trial mode
            m_bWasTrialMode = Guide.IsTrialMode;
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            m_GameMode = new GameMode();
            m_GameMode.Init(ScreenManager, m_GameData, m_PlayerData1, m_PlayerData2, m_Game, m_Graphics, ScreenManager.m_SoundBankGameplay);
            ScreenManager.Game.ResetElapsedTime();

            // change background music
            ScreenManager.m_SelectedSong = ScreenManager.m_GameplaySong;
            ScreenManager.m_bSongStarted = false;
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            m_GameMode.End();

            // change background music
            ScreenManager.m_SelectedSong = ScreenManager.m_MenuSong;
            ScreenManager.m_bSongStarted = false;
        }


        #endregion

        #region Update and Draw
       /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                // Starts the first level on the first active frame, not in LoadContent, so the
                // start screen is added once this screen is on the stack.
                if (!m_bGameStarted)
                    StartCurrentLevel();

                float fDeltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                m_GameMode.Update(fDeltaTime);

                // If a pad disconnects, or the trial is bought during play, the level is abandoned
                // and the game returns to the main menu. The purchase check uses the trial flag
                // recorded at construction.
                if (m_GameMode.IsDisconnected() || (m_bWasTrialMode == true && Guide.IsTrialMode == false))
                {
                    LoadingScreen.Load(ScreenManager, false, null,
                                        new BackgroundScreen(),
                                        new MainMenuScreen(m_Game, m_Graphics));
                    return;
                }

                if ( m_GameMode.IsGameOver() == true )
                {
                    // only pass data in solo or cooperative mode
                    bool bPassToMainPlayer = (m_GameData.m_eGameMode == EGameMode.EGM_SOLO || m_GameData.m_eGameMode == EGameMode.EGM_COOP);
                    // Only the solo and co-op modes carry results over to the player's saved
                    // progress. The retry menu is shown after the data is saved.
                    m_GameMode.ManageSaveData(bPassToMainPlayer);

                    ScreenManager.AddScreen(new PauseMenuScreen(m_GameMode, true, "Retry Level?", "Retry", m_Game, m_Graphics), ControllingPlayer);
                }
                else if (m_GameMode.IsLevelCompleted() == true)
                {
                    bool bGoNextLevel = false;

                    // trial, or end of game
                    if (Guide.IsTrialMode)
                    {
                        // is it end of trial version, or end of panic mode
                        if (m_GameMode.GetCurrentLevel() == 30
                            || m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO
                            || m_GameData.m_eGameMode == EGameMode.EGM_PANIC_COOP)
                        {
                            ScreenManager.AddScreen(new EndTrialScreen(m_Game, m_Graphics), ControllingPlayer);
                        }
                        else
                            bGoNextLevel = true;
                    }
                    else
                    {
                        if (m_GameMode.GetCurrentLevel() == 50)
                        {
                            // go to end screen with options to re-play or quit
                            ScreenManager.AddScreen(new EndGameScreen(m_Game, m_Graphics), ControllingPlayer);
                        }
                        else
                            bGoNextLevel = true;
                    }
                    
                    if( bGoNextLevel )
                    {
                        StartNextLevel();
                    }
                }
            }
            else
            {
                // While another screen covers this one, the pads must not keep vibrating.
                m_GameMode.StopVibrations();
            }
        }

        public void StartCurrentLevel()
        {
            m_bGameStarted = true;

            m_GameMode.RestartLevel();

            // if not Panic mode, show the level start screen
            if (m_GameData.m_eGameMode == EGameMode.EGM_SOLO || m_GameData.m_eGameMode == EGameMode.EGM_COOP)
            {
                // The game GUI stays hidden until the player accepts the start screen, and
                // StartNewLevelSelected turns it back on.
                m_GameMode.m_bShowGUI = false;
                StartLevelScreen startscreen = new StartLevelScreen(m_GameMode.GetCurrentLevel());
                startscreen.Accepted += StartNewLevelSelected;
                ScreenManager.AddScreen(startscreen, ControllingPlayer);
            }
        }
        public void StartNextLevel()
        {
            m_GameMode.m_bShowGUI = false;

            m_GameMode.StartNextLevel();

            StartLevelScreen startscreen = new StartLevelScreen( m_GameMode.GetCurrentLevel() );
            startscreen.Accepted += StartNewLevelSelected;
            ScreenManager.AddScreen(startscreen, ControllingPlayer);
        }

        public virtual void StartNewLevelSelected(object sender, PlayerIndexEventArgs e)
        {
            m_GameMode.m_bShowGUI = true;
        }


        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            int iPlayer1 = (int)m_GameData.m_Player1;
            int iPlayer2 = (int)m_GameData.m_Player2;
            KeyboardState keyboardState = input.CurrentKeyboardStates[iPlayer1];
            GamePadState gamePadState = input.CurrentGamePadStates[iPlayer1];
            GamePadState gamePadState2 = input.CurrentGamePadStates[iPlayer2];

            bool bPlayerDisconnected = false;
            bool bPlayer1Disconnected = false;
            bool bPlayer2Disconnected = false;
            switch (m_GameData.m_eGameMode)
            {
                case EGameMode.EGM_SOLO:
                case EGameMode.EGM_PANIC_SOLO:
					// A pad counts as disconnected only if it was connected earlier, so a pad that
					// was never plugged in does not trigger a pause.
					bPlayer1Disconnected = !gamePadState.IsConnected && input.GamePadWasConnected[iPlayer1];
                    break;
                case EGameMode.EGM_COOP:
                case EGameMode.EGM_PANIC_COOP:
					bPlayer1Disconnected = !gamePadState.IsConnected && input.GamePadWasConnected[iPlayer1];
					bPlayer2Disconnected = !gamePadState2.IsConnected && input.GamePadWasConnected[iPlayer2];
                    break;
                default:
                    break;
            }

            bPlayerDisconnected = bPlayer1Disconnected || bPlayer2Disconnected;

            // The game pauses either if the user presses the pause button, as well as if the gamepad disconnects.
            // Otherwise move the player position.
            if ( input.IsPauseGame(ControllingPlayer) )
            {
                ScreenManager.AddScreen(new PauseMenuScreen(m_GameMode, false, "Paused", "Resume Game", m_Game, m_Graphics), ControllingPlayer);
            }
            else if (bPlayerDisconnected)
            {
                string strPlayerDisconnect = "Player ";
                // When both pads drop, only player 1 is named.
                strPlayerDisconnect += bPlayer1Disconnected ? "1" : "2";
                strPlayerDisconnect += " Disconnected";

                // The disconnect pause has no controlling player, so either pad can dismiss it.
                ScreenManager.AddScreen(new PauseMenuScreen(m_GameMode, false, strPlayerDisconnect, "Resume Game", m_Game, m_Graphics), null);
            }
            else
            {
                m_GameMode.HandleInput(input);
            }
        }
		
        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.RenderState.DepthBufferEnable = true;

            // Clear background to black
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            m_GameMode.Draw(spriteBatch);

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        #endregion
    }
}
