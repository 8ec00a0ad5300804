/*
 * Hosts one play session as a screen: it owns a GameMode created in LoadContent, steps it from
 * Update, feeds it input from HandleInput and draws it in Draw. Update starts the current level on
 * the first active frame. After each GameMode.Update it checks, in order, for a disconnect, a game
 * over and a completed level, and pushes the main menu load, a retry menu, an end screen or the
 * next level's intro. HandleInput looks for pause and pad loss first and hands input to GameMode
 * only when neither applies. Music is switched through ScreenManager fields when the screen loads
 * and unloads.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace DualZone360
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        Game            m_Game;
        GraphicsDeviceManager m_Graphics;
        /// <summary>
        /// Built from the caller's data in the constructor; every mode check below reads
        /// m_eGameMode from this object.
        /// </summary>
        GameModeData    m_GameData;
        /// <summary>
        /// Null until LoadContent creates it, so Update, HandleInput, Draw and UnloadContent depend
        /// on LoadContent having run first.
        /// </summary>
        GameMode        m_GameMode;
        /// <summary>
        /// False until the first active Update calls StartCurrentLevel; nothing in this class
        /// clears it again.
        /// </summary>
        bool            m_bGameStarted;

        PlayerData      m_PlayerData1;
        PlayerData      m_PlayerData2;

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen(GameModeData gameData, PlayerData player1, PlayerData player2, Game game, GraphicsDeviceManager graphics)
        {
            // The fade-in takes 1.5 s and the fade-out 0.5 s; Draw fades the back buffer by
            // TransitionAlpha during both.
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            m_Game = game;
            m_Graphics = graphics;

            // Keeps its own GameModeData built from the caller's object instead of holding the
            // caller's reference.
            m_GameData  = new GameModeData(gameData);
            m_GameMode  = null;
            m_bGameStarted = false;

            m_PlayerData1 = player1;
            m_PlayerData2 = player2;
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            m_GameMode = new GameMode();
            // Init receives both players' data and the gameplay sound bank held by ScreenManager.
            m_GameMode.Init(m_GameData, m_PlayerData1, m_PlayerData2, m_Game, m_Graphics, ScreenManager.m_SoundBankGameplay);

            //restart frame timer so the framework doesn't return crazy low frame times
            ((GameComponent)ScreenManager).Game.ResetElapsedTime();

            // Selects the gameplay song and marks it as not yet started; UnloadContent does the
            // same for the menu song.
            ScreenManager.m_SelectedSong = ScreenManager.m_GameplaySong;
            ScreenManager.m_bSongStarted = false;
        }

        public override void UnloadContent()
        {
            // The GameMode is ended before the music goes back to the menu song.
            m_GameMode.End();

            ScreenManager.m_SelectedSong = ScreenManager.m_MenuSong;
            ScreenManager.m_bSongStarted = false;
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // The base update runs first; all of the game logic below runs only while IsActive.
            if (IsActive)
            {
                // On the first active frame the current level is set up before GameMode.Update is
                // first called.
                if (!m_bGameStarted)
                {
                    StartCurrentLevel();
                }

                // Frame time reaches GameMode in seconds as a float, so a 16.67 ms frame becomes
                // 0.01667.
                float elapsedDeltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                m_GameMode.Update(elapsedDeltaTime);

                // A disconnect reported by GameMode ends the session through LoadingScreen with
                // the background and main menu screens, and the return skips the game-over and
                // level checks for this frame.
                if (m_GameMode.IsDisconnected())
                {
                    LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen(m_Game, m_Graphics));
                    return;
                }

                // Game over takes priority over level completion. Save data is managed with the
                // saved-game text only in solo and coop, and then a pause menu offering a retry is
                // pushed on top.
                if (m_GameMode.IsGameOver())
                {
                    bool bShowSavedGameText = false;
                    if (m_GameData.m_eGameMode == EGameMode.EGM_SOLO || m_GameData.m_eGameMode == EGameMode.EGM_COOP)
                    {                        
                        bShowSavedGameText = true;
                    }
                    m_GameMode.ManageSaveData(bShowSavedGameText);
                    ScreenManager.AddScreen(new PauseMenuScreen(m_GameMode, true, "Retry Level?", "Retry", m_Game, m_Graphics), ControllingPlayer);
                }
                else if (m_GameMode.IsLevelCompleted())
                {
                    // This flag stays false whenever an end screen is pushed, so the next level
                    // starts only when no limit is reached.
                    bool bContinueGame = false;
                    // Trial play stops at level 30 in the regular modes and after any completed
                    // level in the two panic modes. The full game stops at level 50. For example,
                    // in the full game, completing level 12 calls StartNextLevel.
                    if (Guide.IsTrialMode)
                    {
                        // End trial game when current level is 30
                        if (m_GameMode.GetCurrentLevel() == 30 || m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO || m_GameData.m_eGameMode == EGameMode.EGM_PANIC_COOP)
                        {
                            ScreenManager.AddScreen(new EndTrialScreen(m_Game, m_Graphics), ControllingPlayer);
                        }
                        else
                        {
                            bContinueGame = true;
                        }
                    }
                    else
                    {
                        if (m_GameMode.GetCurrentLevel() == 50)
                        {
                            ScreenManager.AddScreen(new EndGameScreen(m_Game, m_Graphics), ControllingPlayer);
                        }
                        else
                        {
                            bContinueGame = true;
                        }
                    }
                    if (bContinueGame)
                    {
                        StartNextLevel();
                    }
                }
            }
            else
            {
                // Stop de vibration when the screen is disabled
                m_GameMode.StopVibrations();
            }
        }

        /// <summary>
        /// Marks the session as started and restarts the current level. Only solo and coop push a
        /// StartLevelScreen, and they keep the GUI hidden until its Accepted event reaches
        /// StartNewLevelSelected. The panic modes go straight into play and leave the GUI flag as
        /// it was.
        /// </summary>
        public void StartCurrentLevel()
        {
            m_bGameStarted = true;
            m_GameMode.RestartLevel();
            if (m_GameData.m_eGameMode == EGameMode.EGM_SOLO || m_GameData.m_eGameMode == EGameMode.EGM_COOP)
            {
                m_GameMode.m_bShowGUI = false;//hide the GUI
                StartLevelScreen startLevel = new StartLevelScreen(m_GameMode.GetCurrentLevel());
                startLevel.Accepted += StartNewLevelSelected;
                ScreenManager.AddScreen(startLevel, ControllingPlayer);
            }
        }

        /// <summary>
        /// Runs after a completed level in every mode, the panic modes included. GameMode advances
        /// before GetCurrentLevel is read, so the intro shows the new level number.
        /// </summary>
        public void StartNextLevel()
        {            
            m_GameMode.m_bShowGUI = false;//hide the GUI
            m_GameMode.StartNextLevel();
            StartLevelScreen startLevel = new StartLevelScreen(m_GameMode.GetCurrentLevel());
            startLevel.Accepted += StartNewLevelSelected;
            ScreenManager.AddScreen(startLevel, ControllingPlayer);
        }

        /// <summary>
        /// Handler for the intro screen's Accepted event; its only effect is to show the GUI again.
        /// </summary>
        public virtual void StartNewLevelSelected(object sender, PlayerIndexEventArgs e)
        {
            m_GameMode.m_bShowGUI = true;
        } 

        /// <summary>
        /// Handles input.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            int player1 = (int)m_GameData.m_Player1;
            int player2 = (int)m_GameData.m_Player2;

            KeyboardState keyboardState = input.CurrentKeyboardStates[player1];
            GamePadState gamePadState_one = input.CurrentGamePadStates[player1];
            GamePadState gamePadState_two = input.CurrentGamePadStates[player2];

            bool bPlayerDisconnected = false;
            bool playerOne_Disconnected = false;
            bool playerTwo_Disconnected = false;

            // A pad counts as disconnected when it is not connected now but GamePadWasConnected is
            // set for its slot. Solo modes check player 1 only, coop modes check both, and any
            // other mode leaves both flags false.
            switch (m_GameData.m_eGameMode)
            {
                case EGameMode.EGM_SOLO:
                case EGameMode.EGM_PANIC_SOLO:
                    playerOne_Disconnected = (!gamePadState_one.IsConnected && input.GamePadWasConnected[player1]) ? true : false;
                    break;
                case EGameMode.EGM_COOP:
                case EGameMode.EGM_PANIC_COOP:
                    playerOne_Disconnected = (!gamePadState_one.IsConnected && input.GamePadWasConnected[player1]) ? true : false;
                    playerTwo_Disconnected = (!gamePadState_two.IsConnected && input.GamePadWasConnected[player2]) ? true : false;
                    break;
            }

            bPlayerDisconnected = playerOne_Disconnected || playerTwo_Disconnected;

            // Pause wins over a disconnect in the same frame. If both pads dropped, the message
            // names player 1. The disconnect menu is added with null instead of ControllingPlayer.
            // GameMode receives input only on frames when neither menu is opened.
            if (input.IsPauseGame(ControllingPlayer))
            {
                ScreenManager.AddScreen(new PauseMenuScreen(m_GameMode, false, "Paused", "Resume Game", m_Game, m_Graphics), ControllingPlayer);
            }
            else if (bPlayerDisconnected)
            {
                string sPlayerNum = playerOne_Disconnected ? "1" : "2";
                ScreenManager.AddScreen(new PauseMenuScreen(m_GameMode, false, "Player " + sPlayerNum + " Disconnected", "Resume Game", m_Game, m_Graphics), null);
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
            // Restores the default depth-stencil state and clears only the colour target to black
            // before GameMode draws with the shared SpriteBatch.
            ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);// Clear the device at the beginning of the frame

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;            
            m_GameMode.Draw(spriteBatch);

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        #endregion
    }
}
