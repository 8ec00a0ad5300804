/*
 * Runs one two-ship arena session on top of a World: Init loads fonts, textures and models, places
 * the arena, two ships, a camera and a moving light, and builds the Level. Each frame, Update
 * refreshes both players' data, vibration and sign-in state. It then either advances play
 * (collisions and panic scoring) or, once the level is cleared, announces awards, saves progress
 * once, clears leftover enemies and slides up the clear message. HandleInput turns thumbsticks
 * into ship moves, and Draw renders the world and then the HUD inside one SpriteBatch Begin/End.
 * RestartLevel sets the wait time and fade that Update, IsLevelCompleted and DrawLevelCompleted
 * read. Init must run before any other member, and End undoes its event subscriptions and content
 * loads.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace DualZone360
{
    /// <summary>
    /// Session controller whose fields are mostly protected and whose public methods are mostly
    /// virtual, so a derived mode can reuse the state that Init fills in.
    /// </summary>
    class GameMode
    {
        /// <summary>
        /// Supplies the PlayerData for a given player index; both Init and UpdateSignedPlayers ask
        /// it again, so the references can change between frames.
        /// </summary>
        protected ScreenManager m_ScreenManager;
        
        protected Game m_Game;
        protected GraphicsDeviceManager m_Graphics;
        protected Random m_Random;
        protected ContentManager m_Content;
        protected Viewport m_Viewport;
        protected SoundBank m_SoundBank;
        protected SpriteFont m_GameFont;
        protected SpriteFont m_GameFontSmall;
        protected Texture2D m_SafeRect;
        
        /// <summary>
        /// Medal textures indexed by a level award value of 3, 2 or anything lower in
        /// DrawLevelCompleted. They are loaded through the game's own ContentManager, so End's
        /// Unload of m_Content does not release them.
        /// </summary>
        protected Texture2D m_TexLevelAward1;
        protected Texture2D m_TexLevelAward2;
        protected Texture2D m_TexLevelAward3;

        protected AwardSystem m_AwardSystem;

        /// <summary>
        /// Mode settings for this session; every mode check below reads this instance, not the
        /// object passed to Init.
        /// </summary>
        protected GameModeData m_GameData;
        /// <summary>
        /// Refreshed from the screen manager at the start of every Update, so code must not keep a
        /// copy across frames.
        /// </summary>
        protected PlayerData m_PlayerData1;
        protected PlayerData m_PlayerData2;

        /// <summary>
        /// Level numbers start at 1; the save arrays are indexed with m_iCurrentLevel - 1, so 0
        /// would fall outside them.
        /// </summary>
        protected int m_iCurrentLevel;

        protected ParticleEmitter2d m_ParticleEmitter2d;

        protected World m_World;
        SceneObject m_Arena;
        protected Player m_Ship1;
        protected Player m_Ship2;
        Camera m_Camera;
        protected Level m_Level;
        /// <summary>
        /// Y pixel position of the "LEVEL CLEARED!" text. RestartLevel sets it to the viewport
        /// height, and Update moves it up at 300 px per second until it reaches a third of that
        /// height.
        /// </summary>
        float m_fLevelCompletedFade;
        /// <summary>
        /// Seconds left before IsLevelCompleted reports true. It starts at 3 in RestartLevel,
        /// counts down only while the Level is completed, and its first frame triggers
        /// ManageSaveData.
        /// </summary>
        float m_fLevelCompletedWaitTime;
        /// <summary>
        /// When false, DrawGUI pushes the bottom-corner texts 240 px toward the centre.
        /// </summary>
        public bool m_bShowGUI;
        /// <summary>
        /// Set by either sign-in handler. Within this class it is cleared only by the constructor
        /// and by Init, so once it is set the session stays paused until Init runs again.
        /// </summary>
        bool m_bPlayerSignChanged;

        /// <summary>
        /// Leaves every reference null; nearly every other method dereferences these fields, so
        /// Init must be called first.
        /// </summary>
        public GameMode() 
        {
            m_ScreenManager = null;
            
            m_Game = null;
            m_Graphics = null;
            m_Random = null;
            m_Content = null;
            m_GameFont = null;
            m_GameFontSmall = null;
            m_GameData = null;
            m_PlayerData1 = null;
            m_PlayerData2 = null;
            m_iCurrentLevel = 0;
            m_SoundBank = null;
            m_Arena = null;
            m_Camera = null;
            m_ParticleEmitter2d = null;
            m_Ship1 = null;
            m_Ship2 = null;
            m_World = null;
            m_Viewport = new Viewport();
            m_Level = null;
            m_fLevelCompletedFade = 0f;
            m_fLevelCompletedWaitTime = 0f;
            m_bShowGUI = true;
            m_TexLevelAward1 = null;
            m_TexLevelAward2 = null;
            m_TexLevelAward3 = null;
            m_AwardSystem = null;
            m_bPlayerSignChanged = false;
        }

        /// <summary>
        /// Order matters here. The private ContentManager must exist before the fonts load,
        /// m_GameData must be built before the player lookup and the arena choice, and both ships
        /// must exist before the Level that receives them. Every path returns true.
        /// m_fLevelCompletedWaitTime and m_fLevelCompletedFade stay at 0 until RestartLevel runs.
        /// </summary>
        public virtual bool Init(ScreenManager screenManager, GameModeData gameData, PlayerData player1, PlayerData player2, Game game, GraphicsDeviceManager graphics, SoundBank soundBank)
        {
            bool bRes = true;
            m_ScreenManager = screenManager;
            m_Game = game;
            m_Graphics = graphics;
            m_Random = new Random();
            
            // A separate ContentManager that shares the game's services and root folder, so End
            // can unload this session's assets without disturbing assets the game itself holds.
            m_Content = new ContentManager(m_Game.Content.ServiceProvider);
            m_Content.RootDirectory = m_Game.Content.RootDirectory;
            m_SoundBank = soundBank;
            // Viewport is a struct, so this is a snapshot; later layout and projection use the
            // size at Init time.
            m_Viewport = m_Graphics.GraphicsDevice.Viewport;
            m_GameFont = m_Content.Load<SpriteFont>("Fonts\\FontGame");
            m_GameFontSmall = m_Content.Load<SpriteFont>("Fonts\\FontGameSmall");
            m_SafeRect = m_Content.Load<Texture2D>("gradient");

            m_TexLevelAward1 = m_Game.Content.Load<Texture2D>("Images\\Awards\\award_level_bronze");
            m_TexLevelAward2 = m_Game.Content.Load<Texture2D>("Images\\Awards\\award_level_silver");
            m_TexLevelAward3 = m_Game.Content.Load<Texture2D>("Images\\Awards\\award_level_gold");

            m_AwardSystem = new AwardSystem();
            m_AwardSystem.Init(m_Content, m_Graphics, m_GameFontSmall);

            // Screen-space burst effect; KillEnemy feeds it the enemy's projected 2D position and
            // a colour.
            m_ParticleEmitter2d = new ParticleEmitter2d(
                m_Content.Load<Texture2D>("Particles2d\\enemydie"),
                m_Content.Load<Texture2D>("Particles2d\\explosion"),
                64);

            // create the world
            m_World = new World(m_Game, m_Content, m_Graphics);

            // game level data
            m_GameData = new GameModeData(gameData);
            // Player indices come from the mode data; UpdateSignedPlayers repeats this lookup
            // every frame.
            m_PlayerData1 = m_ScreenManager.GetPlayerData(m_GameData.m_Player1);
            m_PlayerData2 = m_ScreenManager.GetPlayerData(m_GameData.m_Player2);

            // listen for signed in gamers events to check if players are still signed in
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            // These are static events, so they hold a reference to this instance until End removes
            // the handlers. Until then they keep firing for the session.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
            // Starts each session clear, even if a previous session on this object was paused by a
            // sign change.
            m_bPlayerSignChanged = false;

            UpdateSignedPlayers();

            // here we retrieve the arena model
            string strModelName = "Models\\";
            // Solo and coop campaigns use the pista01 arena; any other mode gets pista02.
            strModelName += (m_GameData.m_eGameMode == EGameMode.EGM_SOLO || m_GameData.m_eGameMode == EGameMode.EGM_COOP) ? "pista01" : "pista02";
            m_Arena = m_World.AddSceneObject("Arena", strModelName);

            // here we retrieve the player model
            Color col1 = new Color((byte)255, (byte)0, (byte)0);
            // Red ship 25 units left of centre and blue ship 25 units right, both 1 unit above the
            // ground plane.
            m_Ship1 = m_World.AddPlayer("Player1", "Models\\player01", col1, new Vector3(-25.0f, 1.0f, 0.0f));
            m_Ship1.Spawn();

            Color col2 = new Color((byte)0, (byte)0, (byte)255);
            // Ship 2 is spawned the same way as ship 1. KillEnemy and ManageCollisions compare
            // enemy targets against these two references.
            m_Ship2 = m_World.AddPlayer("Player2", "Models\\player02", col2, new Vector3(25.0f, 1.0f, 0.0f));
            m_Ship2.Spawn();

            // here we add a camera to the world
            m_Camera = m_World.AddCamera("Player1Camera");
            // Camera sits 55 up and 65 back on +Z and looks at (0,0,20), so world -Z points up the
            // screen. HandleInput relies on this when it negates stick Y.
            m_Camera.m_v3fPosition = new Vector3(0f, 55f, 65f);
            // Camera Target
            m_Camera.m_v3fTarget = new Vector3(0.0f, 0.0f, 20.0f);

            // Set Active Camera
            m_World.SetActiveCamera(m_Camera);

            Vector3 v3fLight = new Vector3(20f, 20f, -20f);
            // The light starts at its first waypoint, since v3fLight1 equals its creation
            // position; the other three waypoints give its path.
            Light baseLight = m_World.AddLight("light1", v3fLight, 100f);

            Vector3 v3fLight1 = v3fLight;
            Vector3 v3fLight2 = new Vector3(-40.0f, 20.0f, -20.0f);
            Vector3 v3fLight3 = new Vector3(20.0f, 30.0f, -20.0f);
            Vector3 v3fLight4 = new Vector3(40.0f, 20.0f, -20.0f);

            baseLight.AddWayPoint(v3fLight1);
            baseLight.AddWayPoint(v3fLight2);
            baseLight.AddWayPoint(v3fLight3);
            baseLight.AddWayPoint(v3fLight4);

            // start level
            m_iCurrentLevel = m_GameData.m_iStartLevel;
            // The Level receives both ships; it does not restart here, and RestartLevel must be
            // called to load m_iCurrentLevel and arm the completion timers.
            m_Level = new Level(m_GameData.m_eGameMode, m_World, m_Ship1, m_Ship2);

            return bRes;
        }

        /// <summary>
        /// Tears down in reverse dependency: the award system first, then the static event
        /// handlers, then the private content. After this, fonts and models from m_Content are
        /// gone, so Draw and Update must not be called again.
        /// </summary>
        public virtual void End()
        {
            m_AwardSystem.End();

            // Removing a freshly built delegate works because delegate equality compares target
            // and method, which match the instances added in Init.
            SignedInGamer.SignedIn -= new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut -= new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);

            m_Content.Unload();
            m_Content.Dispose();
        }

        /// <summary>
        /// True while no tracked player has signed in or out since Init.
        /// </summary>
        public virtual bool CheckSignedPlayers()
        {
            return !m_bPlayerSignChanged;
        }

        /// <summary>
        /// Player 1's index always counts. Player 2's index counts only in the two coop modes,
        /// because solo modes steer both ships from player 1's pad. Any sign-in on a watched index
        /// sets the flag, even for the same profile returning.
        /// </summary>
        public virtual void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            if (m_GameData.m_eGameMode == EGameMode.EGM_COOP || m_GameData.m_eGameMode == EGameMode.EGM_PANIC_COOP)
            {
                if (e.Gamer.PlayerIndex == (PlayerIndex)m_GameData.m_Player2)
                {
                    m_bPlayerSignChanged = true;
                }
            }

            if (e.Gamer.PlayerIndex == (PlayerIndex)m_GameData.m_Player1)
            {
                m_bPlayerSignChanged = true;
            }
        }

        /// <summary>
        /// Mirror of the sign-in handler with the same index rules; either event pauses Update
        /// until the session is set up again.
        /// </summary>
        public virtual void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            if (m_GameData.m_eGameMode == EGameMode.EGM_COOP || m_GameData.m_eGameMode == EGameMode.EGM_PANIC_COOP)
            {
                if (e.Gamer.PlayerIndex == (PlayerIndex)m_GameData.m_Player2)
                {
                    m_bPlayerSignChanged = true;
                }
            }

            if (e.Gamer.PlayerIndex == (PlayerIndex)m_GameData.m_Player1)
            {
                m_bPlayerSignChanged = true;
            }
        }

        /// <summary>
        /// Re-fetches both PlayerData objects so vibration, HUD and saving use whatever the screen
        /// manager currently associates with each index.
        /// </summary>
        public virtual void UpdateSignedPlayers()
        {
            m_PlayerData1 = m_ScreenManager.GetPlayerData(m_GameData.m_Player1);
            m_PlayerData2 = m_ScreenManager.GetPlayerData(m_GameData.m_Player2);
        }

        /// <summary>
        /// Arms the completion sequence and resets per-run player data before the Level reloads the
        /// current level number.
        /// </summary>
        public virtual void RestartLevel()
        {
            // 3.0 pairs with the 2.99 test in Update. On the first completed frame the wait is
            // still 3.0, so saving runs; one 1/60 s frame later it is about 2.983 and the test
            // fails.
            m_fLevelCompletedWaitTime = 3.0f;
            // Starting the fade at the viewport height puts the clear message at the bottom edge,
            // from where Update slides it up.
            m_fLevelCompletedFade = m_Viewport.Height;
            // reset player data
            m_PlayerData1.FlushDynamicData();
            m_PlayerData2.FlushDynamicData();

            m_Level.Restart(m_iCurrentLevel);
        }

        /// <summary>
        /// Advances m_iCurrentLevel and restarts. Trial mode walks 1,2,3,4,5,10,19,30 and then
        /// stays on 30, and any other trial level number stays unchanged. The full game counts up
        /// and stays on 50 once reached. Example: trial at 5 goes to 10, trial at 30 replays 30.
        /// </summary>
        public virtual void StartNextLevel()
        {
            if (Guide.IsTrialMode)
            {
                // in trial mode only a subset of the levels is playable
                if (m_iCurrentLevel < 5)
                {
                    m_iCurrentLevel++;
                }
                else if (m_iCurrentLevel == 5)
                {
                    m_iCurrentLevel = 10;
                }
                else if (m_iCurrentLevel == 10)
                {
                    m_iCurrentLevel = 19;
                }
                else if (m_iCurrentLevel == 19)
                {
                    m_iCurrentLevel = 30;
                }
            }
            else
            {
                // Level 50 is the last; completing it again replays it.
                if (m_iCurrentLevel < 50)
                {
                    m_iCurrentLevel++;
                }
            }

            // Restart re-arms the 3 s wait and fade for the new level, so IsLevelCompleted returns
            // false again.
            RestartLevel();
        }

        public virtual int GetCurrentLevel()
        {
            return m_iCurrentLevel;
        }

        public virtual bool IsGameOver()
        {
            return m_Level.IsGameOver();
        }

        /// <summary>
        /// True from the first tracked sign change until Init runs again, since nothing in this
        /// class clears the flag in between.
        /// </summary>
        public virtual bool IsDisconnected()
        {
            return !CheckSignedPlayers();
        }

        /// <summary>
        /// Completion is reported only after the wait has dropped below zero, which is about three
        /// seconds of Update calls after the Level first says it is completed, leaving time for the
        /// save and the message.
        /// </summary>
        public virtual bool IsLevelCompleted()
        {
            return m_Level.IsLevelCompleted() && m_fLevelCompletedWaitTime < 0;
        }

        /// <summary>
        /// Zeroes both motors on each player's pad; if both PlayerData share one index the same pad
        /// is simply cleared twice.
        /// </summary>
        public virtual void StopVibrations()
        {
            GamePad.SetVibration(m_PlayerData1.m_Index, 0.0f, 0.0f);
            GamePad.SetVibration(m_PlayerData2.m_Index, 0.0f, 0.0f);
        }

        /// <summary>
        /// Each motor flagged by KillPlayer runs at 0.2 until its timer passes 0.5 s, then the flag
        /// and timer clear. With 0.2 s frames, the motor runs at 0.2 and 0.4 s, and at 0.6 s it
        /// outputs 0 and stops. KillPlayer sets flags without touching the timers, so a second hit
        /// during a rumble does not lengthen it.
        /// </summary>
        public virtual void UpdateVibration(PlayerData playerData, float fElapsedSec)
        {
            // vibration wait time
            const float VIBRATION_TIME = 0.5f;
            const float VIBRATION_SPEED = 0.2f;

            float vibrationLeft = 0f;
            float vibrationRight = 0f;

            if (playerData.m_bVibrateLeft)
            {
                playerData.m_fVibrationLeftTime += fElapsedSec;
                if (playerData.m_fVibrationLeftTime > VIBRATION_TIME)
                {
                    playerData.m_fVibrationLeftTime = 0f;
                    playerData.m_bVibrateLeft = false;
                }
                else
                {
                    vibrationLeft = VIBRATION_SPEED;
                }
            }

            if (playerData.m_bVibrateRight)
            {
                playerData.m_fVibrationRightTime += fElapsedSec;
                if (playerData.m_fVibrationRightTime > VIBRATION_TIME)
                {
                    playerData.m_fVibrationRightTime = 0f;
                    playerData.m_bVibrateRight = false;
                }
                else
                {
                    vibrationRight = VIBRATION_SPEED;
                }
            }

            // When both PlayerData map to the same pad, as in solo where one pad drives both
            // ships, any pending flag on either player turns on both motors for this call.
            if (playerData.m_Index == m_PlayerData1.m_Index && playerData.m_Index == m_PlayerData2.m_Index)
            {
                if (m_PlayerData1.m_bVibrateLeft || m_PlayerData2.m_bVibrateLeft || m_PlayerData1.m_bVibrateRight || m_PlayerData2.m_bVibrateRight)
                {
                    vibrationRight = VIBRATION_SPEED;
                    vibrationLeft = VIBRATION_SPEED;
                }
            }

            GamePad.SetVibration(playerData.m_Index, vibrationLeft, vibrationRight);
        }

        /// <summary>
        /// Writes progress once per completion, guarded by m_bYetSaved. Level awards: 3 if both
        /// ships kept at least 3 lives, 2 if their lives add up to exactly 5, else 1, and only when
        /// higher than the stored value. Lives 3 and 2 fail the first test but sum to 5, giving 2
        /// over a stored 0 or 1. Lives 2 and 2 give only 1, and only if nothing is stored. When
        /// bAbandon is true, campaign awards and unlocks are skipped.
        /// </summary>
        public void ManageSaveData(bool bAbandon)
        {
            // are we in trial mode for this campaign, increment max level only until end game
            bool bTrialMode = Guide.IsTrialMode;
            // The unlock cap: with a trial the highest unlocked level stops growing at 5,
            // otherwise at 50.
            int iMaxLevelTrialMode = (bTrialMode) ? 5 : 50;

            if (!m_PlayerData1.m_bYetSaved)
            {
                bool bSave = false;
                DualZoneSaveLoad saveLoad = new DualZoneSaveLoad();

                // normal campaign
                if (!bAbandon && m_GameData.m_eGameMode == EGameMode.EGM_SOLO)
                {
                    m_PlayerData1.m_bNewLevelAward = true;

                    // current award this level
                    int iMaxAward = m_PlayerData1.m_SaveData.m_aLevelAwards[m_iCurrentLevel - 1];
                    // first victory all saved without respawn
                    bool bAchivevedFirst = (m_Ship1.m_iLives >= 3 && m_Ship2.m_iLives >= 3);
                    // second victory max 5 lifes between the two players
                    bool bAchivevedSecond = (m_Ship1.m_iLives + m_Ship2.m_iLives == 5);
                                       
                    if (iMaxAward < 3 && bAchivevedFirst == true)
                    {
                        m_PlayerData1.m_SaveData.m_aLevelAwards[m_iCurrentLevel - 1] = 3;
                    }
                    else if (iMaxAward < 2 && bAchivevedSecond == true)
                    {
                        m_PlayerData1.m_SaveData.m_aLevelAwards[m_iCurrentLevel - 1] = 2;
                    }
                    else if (iMaxAward < 1)
                    {
                        m_PlayerData1.m_SaveData.m_aLevelAwards[m_iCurrentLevel - 1] = 1;
                    }
                    else
                    {
                        // No upgrade this time, so the clear screen shows no medal for this
                        // player.
                        m_PlayerData1.m_bNewLevelAward = false;
                    }
                    
                    if (m_PlayerData1.m_bNewLevelAward)
                    {
                        bSave = true;
                    }

                    // is the level completed sucessfully on the expected init sequence?
                    if(m_iCurrentLevel == m_PlayerData1.m_SaveData.m_iMaxLevel)
                    {
                        // increment level
                        if (m_iCurrentLevel < iMaxLevelTrialMode)
                        {
                            m_PlayerData1.m_SaveData.m_iMaxLevel++;
                        }
                        else if(m_iCurrentLevel == 50)
                        {
                            // award the player for completing the full game
                            if (m_PlayerData1.IsCompleted(m_GameData.m_eGameMode, 3))
                            {
                                m_PlayerData1.m_SaveData.m_iGameCompletedSoloAward = 3;
                            }
                            else if (m_PlayerData1.IsCompleted(m_GameData.m_eGameMode, 2))
                            {
                                m_PlayerData1.m_SaveData.m_iGameCompletedSoloAward = 2;
                            }
                            else
                            {
                                m_PlayerData1.m_SaveData.m_iGameCompletedSoloAward = 1;
                            }
                        }
                        bSave = true;
                    }
                }
                // cooperative campaign
                else if (!bAbandon && m_GameData.m_eGameMode == EGameMode.EGM_COOP)
                {
                    m_PlayerData1.m_bNewLevelAward = true;

                    // current award this level
                    int iMaxAward = m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel - 1];
                    // first victory all saved without respawn
                    bool bAchivevedFirst = (m_Ship1.m_iLives >= 3 && m_Ship2.m_iLives >= 3);
                    // second victory max 5 lifes between the two players
                    bool bAchivevedSecond = (m_Ship1.m_iLives + m_Ship2.m_iLives == 5);
                                       
                    if (iMaxAward < 3 && bAchivevedFirst == true)
                    {
                        m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel - 1] = 3;
                    }
                    else if (iMaxAward < 2 && bAchivevedSecond == true)
                    {
                        m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel - 1] = 2;
                    }
                    else if (iMaxAward < 1)
                    {
                        m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel - 1] = 1;
                    }
                    else
                    {
                        m_PlayerData1.m_bNewLevelAward = false;
                    }
                    
                    if (m_PlayerData1.m_bNewLevelAward)
                    {
                        bSave = true;
                    }

                    // is the level completed sucessfully on the expected init sequence?
                    if (m_iCurrentLevel == m_PlayerData1.m_SaveData.m_iMaxLevelCoop)
                    {
                        // increment level
                        if (m_iCurrentLevel < iMaxLevelTrialMode)
                        {
                            m_PlayerData1.m_SaveData.m_iMaxLevelCoop++;
                        }
                        else if (m_iCurrentLevel == 50)
                        {
                            // award the player for completing the full game
                            if (m_PlayerData1.IsCompleted(m_GameData.m_eGameMode, 3))
                            {
                                m_PlayerData1.m_SaveData.m_iGameCompletedCoopAward = 3;
                            }
                            else if (m_PlayerData1.IsCompleted(m_GameData.m_eGameMode, 2))
                            {
                                m_PlayerData1.m_SaveData.m_iGameCompletedCoopAward = 2;
                            }
                            else
                            {
                                m_PlayerData1.m_SaveData.m_iGameCompletedCoopAward = 1;
                            }
                        }
                        bSave = true;
                    }
                }

                // panic saving
                if(m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO || m_GameData.m_eGameMode == EGameMode.EGM_PANIC_COOP)
                {
                    bSave = true;
                }

                if (bSave)
                {
                    saveLoad.SaveDualZoneData(m_PlayerData1);
                }

                // Set even when nothing was written, so later calls during the same completion
                // return at once.
                m_PlayerData1.m_bYetSaved = true;

                // in cooperative mode we should update the save data for both signed in player here
                bSave = false;
                // Player 2 is handled only in the coop modes, only when not abandoned, and only
                // once per completion through its own m_bYetSaved.
                if (!bAbandon && (m_GameData.m_eGameMode == EGameMode.EGM_COOP || m_GameData.m_eGameMode == EGameMode.EGM_PANIC_COOP))
                {
                    if (!m_PlayerData2.m_bYetSaved)
                    {
                        // XNA returns null here when nobody is signed in at that index; in that
                        // case player 2's data is neither changed nor flagged saved.
                        SignedInGamer pSignedInGamer = Gamer.SignedInGamers[(PlayerIndex)m_GameData.m_Player2];
                        if (pSignedInGamer != null)
                        {
                            if (m_GameData.m_eGameMode == EGameMode.EGM_COOP)
                            {
                                m_PlayerData2.m_bNewLevelAward = true;

                                // current award this level
                                int iMaxAward = m_PlayerData2.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel - 1];
                                // first victory all saved without respawn
                                bool bAchivevedFirst = (m_Ship1.m_iLives >= 3 && m_Ship2.m_iLives >= 3);
                                // second victory max 5 lifes between the two players
                                bool bAchivevedSecond = (m_Ship1.m_iLives + m_Ship2.m_iLives == 5);

                                if (iMaxAward < 3 && bAchivevedFirst == true)
                                {
                                    m_PlayerData2.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel - 1] = 3;
                                }
                                else if (iMaxAward < 2 && bAchivevedSecond == true)
                                {
                                    m_PlayerData2.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel - 1] = 2;
                                }
                                else if (iMaxAward < 1)
                                {
                                    m_PlayerData2.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel - 1] = 1;
                                }
                                else
                                {
                                    m_PlayerData2.m_bNewLevelAward = false;
                                }

                                if (m_PlayerData2.m_bNewLevelAward)
                                {
                                    bSave = true;
                                }

                                // is the level completed sucessfully on the expected init sequence?
                                if (m_iCurrentLevel == m_PlayerData2.m_SaveData.m_iMaxLevelCoop)
                                {
                                    // increment level
                                    if (m_iCurrentLevel < iMaxLevelTrialMode)
                                    {
                                        m_PlayerData2.m_SaveData.m_iMaxLevelCoop++;
                                    }
                                    else if (m_iCurrentLevel == 50)
                                    {
                                        // award the player for completing the full game
                                        if (m_PlayerData2.IsCompleted(m_GameData.m_eGameMode, 3))
                                        {
                                            m_PlayerData2.m_SaveData.m_iGameCompletedCoopAward = 3;
                                        }
                                        else if (m_PlayerData2.IsCompleted(m_GameData.m_eGameMode, 2))
                                        {
                                            m_PlayerData2.m_SaveData.m_iGameCompletedCoopAward = 2;
                                        }
                                        else
                                        {
                                            m_PlayerData2.m_SaveData.m_iGameCompletedCoopAward = 1;
                                        }
                                    }
                                    bSave = true;
                                }
                            }

                            // Once a signed-in gamer is found for player 2, its data is written
                            // here in both coop modes, whatever the flags above say.
                            bSave = true;

                            if (bSave)
                            {
                                saveLoad.SaveDualZoneData(m_PlayerData2);
                            }

                            m_PlayerData2.m_bYetSaved = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues award pop-ups. In campaigns this happens only on a completed level 50, when the
        /// tier beats the stored completion award. Since Update calls this before ManageSaveData on
        /// the first completed frame, later frames compare against whatever tier ManageSaveData
        /// then stored. In panic modes it checks time and kills separately every frame.
        /// </summary>
        public virtual void ManageAwards(PlayerData playerData)
        {
            int iAward = 0;

            // play with levels
            if (m_GameData.m_eGameMode == EGameMode.EGM_SOLO || m_GameData.m_eGameMode == EGameMode.EGM_COOP)
            {
                // got victory?
                if (m_Level.IsLevelCompleted() && m_iCurrentLevel == 50)
                {
                    iAward = 0;
                    // Solo and coop keep separate completion awards in the save data.
                    int iMaxAward = (m_GameData.m_eGameMode == EGameMode.EGM_SOLO) ? playerData.m_SaveData.m_iGameCompletedSoloAward : playerData.m_SaveData.m_iGameCompletedCoopAward;
                    
                    // given award
                    if (playerData.IsCompleted(m_GameData.m_eGameMode, 3) && iMaxAward < 3)
                    {
                        iAward = 3;
                    }
                    else if (playerData.IsCompleted(m_GameData.m_eGameMode, 2) && iMaxAward < 2)
                    {
                        iAward = 2;
                    }
                    else if (playerData.IsCompleted(m_GameData.m_eGameMode, 1) && iMaxAward < 1)
                    {
                        iAward = 1;
                    }

                    // is this better that what I have already?
                    if(iAward > 0 && iMaxAward < iAward)
                    {
                        m_AwardSystem.AddAward(m_GameData.m_eGameMode, EAwardType.EAT_COMPLETED, iAward, playerData.m_SaveData.m_Name);
                    }
                }
            }
            else // panic levels
            {
                // check time awards
                iAward = 0;
                // Despite the i prefix this is a float time, read from the solo or coop slot by
                // mode.
                float iTimePanic = (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO) ? playerData.m_fPanicSoloTime : playerData.m_fPanicCoopTime;
                float fMaxTimePanic = (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO) ? playerData.m_SaveData.m_fMaxPanicSoloTime : playerData.m_SaveData.m_fMaxPanicCoopTime;
                
                // is my time better than the previous one
                if (playerData.m_fPreviousTime < playerData.m_fAwardTimeGold && iTimePanic >= playerData.m_fAwardTimeGold && iTimePanic >= fMaxTimePanic)
                {
                    iAward = 3;
                }
                else if (playerData.m_fPreviousTime < playerData.m_fAwardTimeSilver && iTimePanic >= playerData.m_fAwardTimeSilver && iTimePanic >= fMaxTimePanic)
                {
                    iAward = 2;
                }
                else if (playerData.m_fPreviousTime < playerData.m_fAwardTimeBronze && iTimePanic >= playerData.m_fAwardTimeBronze && iTimePanic >= fMaxTimePanic)
                {
                    iAward = 1;
                }

                if(iAward > 0)
                {
                    m_AwardSystem.AddAward(m_GameData.m_eGameMode, EAwardType.EAT_TIME, iAward, playerData.m_SaveData.m_Name);
                }

                // check kills awards
                iAward = 0;
                // Kills come from the solo or coop counter by mode; AddSoloKill and AddCoopKill in
                // ManageCollisions raise them.
                int iKillsPanic = (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO) ? playerData.m_iPanicSoloKills : playerData.m_iPanicCoopKills;
                int iMaxKillsPanic = (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO) ? playerData.m_SaveData.m_iMaxPanicSoloKills : playerData.m_SaveData.m_iMaxPanicCoopKills;
                
                // is my kills better than the previous one
                if (playerData.m_iPreviousKills < playerData.m_iAwardKillsGold && iKillsPanic >= playerData.m_iAwardKillsGold && iKillsPanic >= iMaxKillsPanic)
                {
                    iAward = 3;
                }
                else if (playerData.m_iPreviousKills < playerData.m_iAwardKillsSilver && iKillsPanic >= playerData.m_iAwardKillsSilver && iKillsPanic >= iMaxKillsPanic)
                {
                    iAward = 2;
                }
                else if (playerData.m_iPreviousKills < playerData.m_iAwardKillsBronze && iKillsPanic >= playerData.m_iAwardKillsBronze && iKillsPanic >= iMaxKillsPanic )
                {
                    iAward = 1;
                }

                if(iAward > 0)
                {
                    m_AwardSystem.AddAward(m_GameData.m_eGameMode, EAwardType.EAT_KILLS, iAward, playerData.m_SaveData.m_Name);
                }
            }
        }

        /// <summary>
        /// Per-frame order: refresh players, run vibration, stop if a sign change is pending, then
        /// update the world and awards. After that it either runs the completion sequence or normal
        /// play, and the particles update last.
        /// </summary>
        public virtual void Update(float fElapsedSec)
        {
            // update the player data if we are able to associate that player again
            UpdateSignedPlayers();
            UpdateVibration(m_PlayerData1, fElapsedSec);
            UpdateVibration(m_PlayerData2, fElapsedSec);

            // While a sign change is pending, the world, Level and particles are frozen; only
            // vibration and player refresh keep running, and the caller sees it through
            // IsDisconnected.
            if (!CheckSignedPlayers())
            {
                UpdateSignedPlayers();
                return;
            }

            m_World.Update(fElapsedSec);
            // Pop-ups keep animating in both branches, including during the clear sequence.
            m_AwardSystem.Update(fElapsedSec);

            if (m_Level.IsLevelCompleted())
            {
                m_Level.Update(fElapsedSec, false);

                // manage awards, save system
                ManageAwards(m_PlayerData1);
                // In the coop campaign player 2 can also earn the completion award; panic modes
                // pass player 2 in the other branch.
                if (m_GameData.m_eGameMode == EGameMode.EGM_COOP)
                {
                    ManageAwards(m_PlayerData2);
                }

                // just at the start of the wait time we update unlock status and level awards
                if (m_fLevelCompletedWaitTime >= 2.99f)
                {
                    ManageSaveData(false);
                }
                // Counts below zero to release IsLevelCompleted; Init leaves it at 0 if
                // RestartLevel was never called.
                m_fLevelCompletedWaitTime -= fElapsedSec;

                // if we have enemies we autokill it
                if (m_World.GetNumEnemies() > 0)
                {
                    Enemy enemy = m_World.GetEnemy(0);
                    KillEnemy(enemy);
                }

                // here we make the fade out effect for the game completed message
                if (m_fLevelCompletedFade > (m_Viewport.Height / 3))
                {
                    m_fLevelCompletedFade -= fElapsedSec * 300.0f;
                }
            }
            else
            {
                // Normal play: the Level advances, then collisions may kill ships and enemies and
                // add panic kills.
                m_Level.Update(fElapsedSec, true);

                // check collisions
                ManageCollisions();

                // check if we have scored to pass to the next level
                if (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO)
                {
                    // update score
                    m_PlayerData1.UpdateSoloTime(fElapsedSec);

                    // manage awards
                    ManageAwards(m_PlayerData1);
                    ManageAwards(m_PlayerData2);
                }
                else if (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_COOP)
                {
                    // update score
                    m_PlayerData1.UpdateCoopTime(fElapsedSec);
                    m_PlayerData2.UpdateCoopTime(fElapsedSec);

                    // manage awards
                    ManageAwards(m_PlayerData1);
                    ManageAwards(m_PlayerData2);
                }
            }

            m_ParticleEmitter2d.Update(fElapsedSec);
        }

        /// <summary>
        /// Solo modes read one pad: the left stick moves ship 1 and the right stick moves ship 2.
        /// Coop modes give each player one ship, using their left stick when it is past 0.1 in
        /// length and the right stick otherwise. Stick Y is negated onto world Z, so pushing up
        /// moves away from the camera.
        /// </summary>
        public void HandleInput(InputState input)
        {
            // check for gamepad input to move the player
            int player1 = (int)m_GameData.m_Player1;
            GamePadState gamePadState1 = input.CurrentGamePadStates[player1];
            GamePadState gamePadState2;

            int player2 = (int)m_GameData.m_Player2;
            // Read in every mode; solo modes ignore it.
            gamePadState2 = input.CurrentGamePadStates[player2];

            Vector3 v3MovementP1 = Vector3.Zero;
            Vector3 v3MovementP2 = Vector3.Zero;
            Vector2 v2LeftP1, v2RightP1, v2LeftP2, v2RightP2;

            v2LeftP1 = gamePadState1.ThumbSticks.Left;
            v2RightP1 = gamePadState1.ThumbSticks.Right;

            switch (m_GameData.m_eGameMode)
            {
                case EGameMode.EGM_SOLO:
                case EGameMode.EGM_PANIC_SOLO:
                    v3MovementP1.X += v2LeftP1.X;
                    v3MovementP1.Z -= v2LeftP1.Y;

                    v3MovementP2.X += v2RightP1.X;
                    v3MovementP2.Z -= v2RightP1.Y;
                    break;
                case EGameMode.EGM_COOP:
                case EGameMode.EGM_PANIC_COOP:
                    v2LeftP2 = gamePadState2.ThumbSticks.Left;
                    v2RightP2 = gamePadState2.ThumbSticks.Right;

                    Vector2 v2AxisLeft = Vector2.Zero;
                    if (v2LeftP1.Length() > 0.1f)
                    {
                        v2AxisLeft = v2LeftP1;
                    }
                    else
                    {
                        v2AxisLeft = v2RightP1;
                    }

                    Vector2 v2AxisRight = Vector2.Zero;
                    if (v2LeftP2.Length() > 0.1f)
                    {
                        v2AxisRight = v2LeftP2;
                    }
                    else
                    {
                        v2AxisRight = v2RightP2;
                    }

                    v3MovementP1.X += v2AxisLeft.X;
                    v3MovementP1.Z -= v2AxisLeft.Y;
                    v3MovementP2.X += v2AxisRight.X;
                    v3MovementP2.Z -= v2AxisRight.Y;
                    break;
            }

            // Clamps diagonal input to length 1, so (1,0,-1) of length 1.41 becomes about
            // (0.71,0,-0.71) and is no faster than a straight push.
            if (v3MovementP1.Length() > 1f)
            {
                v3MovementP1.Normalize();
            }

            if (v3MovementP2.Length() > 1f)
            {
                v3MovementP2.Normalize();
            }

            // At most 2 world units per call, so ship speed scales with how often HandleInput
            // runs.
            m_Ship1.SetPosition(m_Ship1.m_v3fPosition + v3MovementP1 * 2f);
            m_Ship2.SetPosition(m_Ship2.m_v3fPosition + v3MovementP2 * 2f);
        }

        /// <summary>
        /// Draws the 3D world, then the Level and the particles, which get the batch before this
        /// method calls Begin. Then the HUD, GUI, clear overlay and award pop-ups all go inside one
        /// Begin/End, in that layer order.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            m_World.Draw();

            m_Level.Draw(spriteBatch);
            
            m_ParticleEmitter2d.Draw(spriteBatch);

            // start drawing the 2D stuff
            spriteBatch.Begin();

            // Every HUD position is relative to the title-safe area, so text stays visible on
            // displays that crop the edges.
            Rectangle safeArea = m_Viewport.TitleSafeArea;

            // Draw player1 name
            spriteBatch.DrawString(m_GameFontSmall, m_PlayerData1.m_SaveData.m_Name, new Vector2(safeArea.Left, safeArea.Top + 20) + Vector2.One, Color.Red);
            spriteBatch.DrawString(m_GameFontSmall, m_PlayerData1.m_SaveData.m_Name, new Vector2(safeArea.Left, safeArea.Top + 20), Color.White);
            
            // Draw player one lives
            for (int i = 0; i < m_Ship1.m_iLives; i++)
            {
                // Life icons run left to right, spaced by icon width plus 10 px; with 32 px icons
                // they sit at x = left, left+42, left+84.
                spriteBatch.Draw(m_PlayerData1.m_Image, new Vector2(safeArea.Left + (i * m_PlayerData1.m_Image.Width) + (10 * i), safeArea.Top + 50), Color.White);
            }

            if (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO || m_GameData.m_eGameMode == EGameMode.EGM_PANIC_COOP)
            {
                int iKills = 0;
                int iMaxKills = 0;
                float fMaxTime = 0;
                if (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO)
                {
                    iKills = m_PlayerData1.m_iPanicSoloKills;
                    iMaxKills = m_PlayerData1.m_SaveData.m_iMaxPanicSoloKills;
                    fMaxTime = m_PlayerData1.m_SaveData.m_fMaxPanicSoloTime;
                }
                else
                {
                    iKills = m_PlayerData1.m_iPanicCoopKills;
                    iMaxKills = m_PlayerData1.m_SaveData.m_iMaxPanicCoopKills;
                    fMaxTime = m_PlayerData1.m_SaveData.m_fMaxPanicCoopTime;
                }

                // Seconds are truncated before formatting: 125.7 becomes 125, which shows as
                // "2:05" through the zero-padding branch.
                int iMaxTime = (int)fMaxTime;
                int iMinsTime = iMaxTime / 60;
                int iSecsTime = iMaxTime % 60;
                string szTime = "";
                if (iSecsTime < 10)
                {
                    szTime = iMinsTime.ToString() + ":0" + iSecsTime.ToString();
                }
                else
                {
                    szTime = iMinsTime.ToString() + ":" + iSecsTime.ToString();
                }

                // Color de relleno
                Color colToUse = (iKills >= iMaxKills) ? Color.LimeGreen : Color.White;
                spriteBatch.DrawString(m_GameFontSmall, "Enemies: " + iKills.ToString() + " / " + iMaxKills.ToString(), new Vector2(safeArea.Left, safeArea.Top + 112) + Vector2.One, Color.White);
                spriteBatch.DrawString(m_GameFontSmall, "Enemies: " + iKills.ToString() + " / " + iMaxKills.ToString(), new Vector2(safeArea.Left, safeArea.Top + 112), colToUse);

                // Color de relleno
                colToUse = (m_Level.GetPlayTime() >= fMaxTime) ? Color.LimeGreen : Color.White;
                spriteBatch.DrawString(m_GameFontSmall, "Max Time: " + szTime, new Vector2(safeArea.Left, safeArea.Top + 132) + Vector2.One, Color.White);
                spriteBatch.DrawString(m_GameFontSmall, "Max Time: " + szTime, new Vector2(safeArea.Left, safeArea.Top + 132), colToUse);
            }

            // Draw player2 name
            Vector2 v2MeasureStr2 = m_GameFontSmall.MeasureString(m_PlayerData2.m_SaveData.m_Name);
            spriteBatch.DrawString(m_GameFontSmall, m_PlayerData2.m_SaveData.m_Name, new Vector2(safeArea.Right - v2MeasureStr2.X, safeArea.Top + 20) + Vector2.One, Color.Blue);
            spriteBatch.DrawString(m_GameFontSmall, m_PlayerData2.m_SaveData.m_Name, new Vector2(safeArea.Right - v2MeasureStr2.X, safeArea.Top + 20), Color.White);

            // Draw player two lives
            for (int i = 0; i < m_Ship2.m_iLives; i++)
            {
                // Icons run right to left: i=0 ends at the right edge, and i=1 starts at right -
                // 2*width - 10.
                spriteBatch.Draw(m_PlayerData2.m_Image, new Vector2(safeArea.Right - ((1 + i) * m_PlayerData2.m_Image.Width) - (10 * i), safeArea.Top + 50), Color.White);
            }

            // Player 2's panic stats appear only in coop panic; in panic solo the right side shows
            // just the name and lives.
            if (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_COOP)
            {
                int iKills = 0;
                int iMaxKills = 0;
                float fMaxTime = 0;
                iKills = m_PlayerData2.m_iPanicCoopKills;
                iMaxKills = m_PlayerData2.m_SaveData.m_iMaxPanicCoopKills;
                fMaxTime = m_PlayerData2.m_SaveData.m_fMaxPanicCoopTime;

                int iMaxTime = (int)fMaxTime;
                int iMinsTime = iMaxTime / 60;
                int iSecsTime = iMaxTime % 60;
                string szTime = "";
                if (iSecsTime < 10)
                {
                    szTime = iMinsTime.ToString() + ":0" + iSecsTime.ToString();
                }
                else
                {
                    szTime = iMinsTime.ToString() + ":" + iSecsTime.ToString();
                }

                // Color de relleno
                Color colToUse = (iKills >= iMaxKills) ? Color.LimeGreen : Color.White;
                // Re-measured for each line so each label ends exactly at the right safe edge.
                string szMessage = "Kills: " + iKills.ToString() + " / " + iMaxKills.ToString();
                v2MeasureStr2 = m_GameFontSmall.MeasureString(szMessage);
                spriteBatch.DrawString(m_GameFontSmall, szMessage, new Vector2(safeArea.Right - v2MeasureStr2.X, safeArea.Top + 112) + Vector2.One, Color.White);
                spriteBatch.DrawString(m_GameFontSmall, szMessage, new Vector2(safeArea.Right - v2MeasureStr2.X, safeArea.Top + 112), colToUse);


                // Color de relleno
                colToUse = (m_Level.GetPlayTime() >= fMaxTime) ? Color.LimeGreen : Color.White;
                szMessage = "Max Time: " + szTime;
                v2MeasureStr2 = m_GameFontSmall.MeasureString(szMessage);
                spriteBatch.DrawString(m_GameFontSmall, szMessage, new Vector2(safeArea.Right - v2MeasureStr2.X, safeArea.Top + 132) + Vector2.One, Color.White);
                spriteBatch.DrawString(m_GameFontSmall, szMessage, new Vector2(safeArea.Right - v2MeasureStr2.X, safeArea.Top + 132), colToUse);
            }

            // Drawn after the HUD inside the same batch, so the GUI, clear overlay and pop-ups
            // layer on top.
            DrawGUI(spriteBatch);
            
            if (m_Level.IsLevelCompleted())
            {
                DrawLevelCompleted(spriteBatch);
            }

            // manage unlock
            m_AwardSystem.Draw(spriteBatch);

            spriteBatch.End();
        }

        /// <summary>
        /// Bottom-corner HUD. Left text: for a 100x20 string its top-left lands at (left+50+margin,
        /// bottom-30). Right label: top-left at (right-150-margin, bottom-70). The big value
        /// beneath is placed so its centre lines up with the label's centre at right-100-margin, 20
        /// px lower.
        /// </summary>
        private void DrawGUI(SpriteBatch spriteBatch)
        {
            string szGUIMsg;
            Vector2 v2StringSize = Vector2.Zero;
            Rectangle safeArea = m_Viewport.TitleSafeArea;
            const float TOP_MARGIN = 40.0f;

            // Hiding the GUI moves both corner blocks 240 px inward rather than removing them.
            float fXMargin = (m_bShowGUI) ? 0.0f : 240.0f;

            switch (m_GameData.m_eGameMode)
            {
                case EGameMode.EGM_SOLO:
                case EGameMode.EGM_COOP:
                    if (m_GameData.m_eGameMode == EGameMode.EGM_SOLO)
                    {
                        szGUIMsg = "CAMPAIGN\n";
                    }
                    else
                    {
                        szGUIMsg = "COOP. CAMPAIGN\n";
                    }

                    szGUIMsg += "LEVEL " + m_iCurrentLevel;
                    v2StringSize = m_GameFontSmall.MeasureString(szGUIMsg);
                    spriteBatch.DrawString(m_GameFontSmall, szGUIMsg, new Vector2(safeArea.Left + v2StringSize.X + fXMargin, safeArea.Bottom - v2StringSize.Y) - v2StringSize / 2 + Vector2.One, Color.Black);
                    spriteBatch.DrawString(m_GameFontSmall, szGUIMsg, new Vector2(safeArea.Left + v2StringSize.X + fXMargin, safeArea.Bottom - v2StringSize.Y) - v2StringSize / 2, Color.White);

                    szGUIMsg = "ENEMIES LEFT";
                    // Remaining = enemies still to come + enemies alive - the Inmortal count,
                    // which is ignored while play time is not yet positive. Example: 5 to come, 3
                    // alive, 1 Inmortal shows 7.
                    int iInmortalEnemies = m_Level.GetInmortalEnemies();
                    if (m_Level.GetPlayTime() <= 0)
                    {
                        iInmortalEnemies = 0;
                    }
                    int iEnemies = m_Level.GetEnemiesLeft() + m_World.GetNumEnemies() - iInmortalEnemies;

                    // Forced to 0 during the clear sequence, while leftovers are still being
                    // removed one per frame.
                    if (m_Level.IsLevelCompleted())
                    {
                        iEnemies = 0;
                    }

                    v2StringSize = m_GameFontSmall.MeasureString(szGUIMsg);
                    spriteBatch.DrawString(m_GameFontSmall, szGUIMsg, new Vector2(safeArea.Right - v2StringSize.X - fXMargin, safeArea.Bottom - v2StringSize.Y - TOP_MARGIN) - v2StringSize / 2 + Vector2.One, Color.Black);
                    spriteBatch.DrawString(m_GameFontSmall, szGUIMsg, new Vector2(safeArea.Right - v2StringSize.X - fXMargin, safeArea.Bottom - v2StringSize.Y - TOP_MARGIN) - v2StringSize / 2, Color.White);

                    szGUIMsg = iEnemies.ToString();
                    Vector2 v2StringSize2 = m_GameFont.MeasureString(szGUIMsg);
                    spriteBatch.DrawString(m_GameFont, szGUIMsg, new Vector2(safeArea.Right - v2StringSize.X / 2 - v2StringSize2.X / 2 - fXMargin, safeArea.Bottom - v2StringSize.Y - TOP_MARGIN / 2) - v2StringSize / 2 + Vector2.One, Color.Black);
                    spriteBatch.DrawString(m_GameFont, szGUIMsg, new Vector2(safeArea.Right - v2StringSize.X / 2 - v2StringSize2.X / 2 - fXMargin, safeArea.Bottom - v2StringSize.Y - TOP_MARGIN / 2) - v2StringSize / 2, Color.White);
                    break;

                case EGameMode.EGM_PANIC_SOLO:
                case EGameMode.EGM_PANIC_COOP:
                    if (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO)
                    {
                        szGUIMsg = "PANIC\n";
                    }
                    else
                    {
                        szGUIMsg = "COOP. PANIC\n";
                    }

                    v2StringSize = m_GameFontSmall.MeasureString(szGUIMsg);
                    spriteBatch.DrawString(m_GameFontSmall, szGUIMsg, new Vector2(safeArea.Left + v2StringSize.X + fXMargin, safeArea.Bottom - v2StringSize.Y) - v2StringSize / 2 + Vector2.One, Color.Black);
                    spriteBatch.DrawString(m_GameFontSmall, szGUIMsg, new Vector2(safeArea.Left + v2StringSize.X + fXMargin, safeArea.Bottom - v2StringSize.Y) - v2StringSize / 2, Color.White);

                    szGUIMsg = "TIME";
                    v2StringSize = m_GameFontSmall.MeasureString(szGUIMsg);
                    spriteBatch.DrawString(m_GameFontSmall, szGUIMsg, new Vector2(safeArea.Right - v2StringSize.X - fXMargin, safeArea.Bottom - v2StringSize.Y - TOP_MARGIN) - v2StringSize / 2 + Vector2.One, Color.Black);
                    spriteBatch.DrawString(m_GameFontSmall, szGUIMsg, new Vector2(safeArea.Right - v2StringSize.X - fXMargin, safeArea.Bottom - v2StringSize.Y - TOP_MARGIN) - v2StringSize / 2, Color.White);

                    // Same truncating m:ss format as the HUD best time; 59.9 shows "0:59".
                    int iTime = (int)m_Level.GetPlayTime();
                    int iMins = iTime / 60;
                    int iSecs = iTime % 60;
                    if (iSecs < 10)
                    {
                        szGUIMsg = iMins.ToString() + ":0" + iSecs.ToString();
                    }
                    else
                    {
                        szGUIMsg = iMins.ToString() + ":" + iSecs.ToString();
                    }

                    Vector2 v2StringSize2 = m_GameFont.MeasureString(szGUIMsg);
                    spriteBatch.DrawString(m_GameFont, szGUIMsg, new Vector2(safeArea.Right - v2StringSize.X / 2 - v2StringSize2.X / 2 - fXMargin, safeArea.Bottom - v2StringSize.Y - TOP_MARGIN / 2) - v2StringSize / 2 + Vector2.One, Color.Black);
                    spriteBatch.DrawString(m_GameFont, szGUIMsg, new Vector2(safeArea.Right - v2StringSize.X / 2 - v2StringSize2.X / 2 - fXMargin, safeArea.Bottom - v2StringSize.Y - TOP_MARGIN / 2) - v2StringSize / 2, Color.White);
                    break;
            }
        }

        /// <summary>
        /// Draws the save notice, the sliding clear message and any new medals. The notice appears
        /// whenever player 1 has a connected storage device in a campaign, or player 2 has one in
        /// coop, for the whole overlay and not only while writing.
        /// </summary>
        private void DrawLevelCompleted(SpriteBatch spriteBatch)
        {
            // this is saving the trip
            if ((((m_GameData.m_eGameMode == EGameMode.EGM_SOLO || (m_GameData.m_eGameMode == EGameMode.EGM_COOP)) &&
                    m_PlayerData1.m_StorageDevice != null && m_PlayerData1.m_StorageDevice.IsConnected)) ||
                    ((m_GameData.m_eGameMode == EGameMode.EGM_COOP) && m_PlayerData2.m_StorageDevice != null && m_PlayerData2.m_StorageDevice.IsConnected))
            {
                string szMessage = "Saving progress, please don't turn off the console";
                Vector2 v2StringSize = m_GameFontSmall.MeasureString(szMessage);

                spriteBatch.DrawString(m_GameFontSmall, szMessage, new Vector2(m_Viewport.Width / 2 - v2StringSize.X / 2, 150.0f) + Vector2.One, Color.Black);
                spriteBatch.DrawString(m_GameFontSmall, szMessage, new Vector2(m_Viewport.Width / 2 - v2StringSize.X / 2, 150.0f), Color.Orange);
            }

            Vector2 v2MsgFadePos;
            string szGUIMsg = "LEVEL CLEARED!";

            // Centres the message on the screen, then replaces Y with the fade position so only
            // the horizontal centring remains.
            v2MsgFadePos.X = m_Viewport.Width / 2;
            v2MsgFadePos.Y = m_Viewport.Height / 2;
            v2MsgFadePos -= m_GameFont.MeasureString(szGUIMsg) / 2;
            v2MsgFadePos.Y = m_fLevelCompletedFade;

            spriteBatch.DrawString(m_GameFont, szGUIMsg, v2MsgFadePos + Vector2.One, Color.Black);
            spriteBatch.DrawString(m_GameFont, szGUIMsg, v2MsgFadePos, Color.White);

            switch (m_GameData.m_eGameMode)
            {
                case EGameMode.EGM_SOLO:
                    // A medal is drawn only when ManageSaveData raised this level's award; value 3
                    // and 2 pick their textures and anything else the third.
                    if (m_PlayerData1.m_bNewLevelAward)
                    {
                        int iAward = m_PlayerData1.m_SaveData.m_aLevelAwards[m_iCurrentLevel - 1];
                        Texture2D iTexAward = null;
                        if (iAward == 3)
                        {
                            iTexAward = m_TexLevelAward3;
                        }
                        else if (iAward == 2)
                        {
                            iTexAward = m_TexLevelAward2;
                        }
                        else
                        {
                            iTexAward = m_TexLevelAward1;
                        }

                        // The medal hangs 100 px below the sliding message, so it rises with it.
                        spriteBatch.Draw(iTexAward, new Vector2(m_Viewport.Width / 2 - iTexAward.Width / 2, v2MsgFadePos.Y + 100), Color.White);
                    }
                    break;

                case EGameMode.EGM_COOP:
                    if (m_PlayerData1.m_bNewLevelAward)
                    {
                        int iAward = m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel - 1];
                        Texture2D iTexAward = null;
                        if (iAward == 3)
                        {
                            iTexAward = m_TexLevelAward3;
                        }
                        else if (iAward == 2)
                        {
                            iTexAward = m_TexLevelAward2;
                        }
                        else
                        {
                            iTexAward = m_TexLevelAward1;
                        }

                        // Coop medals sit to the left and right of centre, each offset by half the
                        // message's X position.
                        spriteBatch.Draw(iTexAward, new Vector2(m_Viewport.Width / 2 - v2MsgFadePos.X / 2 - iTexAward.Width / 2, v2MsgFadePos.Y + 100.0f), Color.White);
                    }

                    if (m_PlayerData2.m_bNewLevelAward)
                    {
                        int iAward = m_PlayerData2.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel - 1];
                        Texture2D iTexAward = null;
                        if (iAward == 3)
                        {
                            iTexAward = m_TexLevelAward3;
                        }
                        else if (iAward == 2)
                        {
                            iTexAward = m_TexLevelAward2;
                        }
                        else
                        {
                            iTexAward = m_TexLevelAward1;
                        }

                        spriteBatch.Draw(iTexAward, new Vector2(m_Viewport.Width / 2 + v2MsgFadePos.X / 2 - iTexAward.Width / 2, v2MsgFadePos.Y + 100.0f), Color.White);
                    }
                    break;
            }
        }

        /// <summary>
        /// Plays a positional hit cue from the ship's position relative to the camera, calls Die,
        /// then sets rumble flags for UpdateVibration.
        /// </summary>
        public void KillPlayer(Player player, PlayerData playerData)
        {
            AudioEmitter playerEmitter = new AudioEmitter();
            playerEmitter.Position = player.m_v3fPosition;

            AudioListener cameraListener = new AudioListener();
            cameraListener.Position = m_Camera.m_v3fPosition;

            m_SoundBank.PlayCue("Gameplay_hit", cameraListener, playerEmitter);

            player.Die();

            // vibration
            if (m_GameData.m_eGameMode == EGameMode.EGM_SOLO || m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO)
            {
                // The left motor marks player 1 and the right motor player 2, so a pad that
                // drives both ships signals which one died.
                playerData.m_bVibrateLeft = playerData == m_PlayerData1;
                playerData.m_bVibrateRight = playerData == m_PlayerData2;
            }
            else
            {
                // In coop each player has a pad, so both motors on the victim's pad fire.
                playerData.m_bVibrateLeft = true;
                playerData.m_bVibrateRight = true;
            }
        }

        /// <summary>
        /// Bursts particles at the enemy's screen position, plays its death cue, removes it from
        /// the World and returns the new enemy count so loops that index enemies can update their
        /// bound.
        /// </summary>
        public int KillEnemy(Enemy enemy)
        {
            Vector3 v3ScreenPos;
            Vector2 v2ScreenPos;
            Color col = Color.Black;

            Camera cameraToUse = m_World.m_CurrentCamera;

            // project 3d position to 2d screen coors
			v3ScreenPos = m_Viewport.Project(enemy.m_v3fPosition, cameraToUse.m_ProjMatrix, cameraToUse.m_ViewMatrix, Matrix.Identity);
			v2ScreenPos = new Vector2(v3ScreenPos.X, v3ScreenPos.Y);

            // Burst colour follows the targeted ship: blue for ship 1, red for ship 2, black for
            // no target.
            if (enemy.m_TargetPlayer == m_Ship1)
            {
                col = Color.Blue;
            }
            else if (enemy.m_TargetPlayer == m_Ship2)
            {
                col = Color.Red;
            }

            m_ParticleEmitter2d.AddParticle(v2ScreenPos, col);

            // play the sound of the enemy dying
            AudioEmitter enemyEmitter = new AudioEmitter();
            enemyEmitter.Position = enemy.m_v3fPosition;

            AudioListener cameraListener = new AudioListener();
            cameraListener.Position = m_Camera.m_v3fPosition;

            // The listener sits at m_Camera, while projection above uses the World's current
            // camera; they match while m_Camera stays active.
            m_SoundBank.PlayCue("Gameplay_enemykilled", cameraListener, enemyEmitter);
            
            // erase the enemy from the simulation
            m_World.EraseEnemy(enemy);
            
            return m_World.GetNumEnemies();
        }

        /// <summary>
        /// Ship-on-ship contact kills both ships using one invulnerability snapshot taken before
        /// either kill. In the enemy loop, a ship that touches an enemy aimed at the other ship
        /// kills it once it has spawned. An untargeted enemy kills any vulnerable ship it touches.
        /// A targeted enemy reaching its target kills it, unless the target is invulnerable, in
        /// which case the enemy dies and counts as a kill.
        /// </summary>
        void ManageCollisions()
        {
            // check for player1 and player2 collision
            bool bPlayerInvulnerable = (m_Ship1.IsInvulnerable() || m_Ship2.IsInvulnerable());
            if (m_Ship1.CollidesWithMe(m_Ship2.m_v3fPosition, m_Ship2.GetRadius()) && !bPlayerInvulnerable)
            {
                KillPlayer(m_Ship2, m_PlayerData2);
            }

            if (m_Ship2.CollidesWithMe(m_Ship1.m_v3fPosition, m_Ship1.GetRadius()) && !bPlayerInvulnerable)
            {
                KillPlayer(m_Ship1, m_PlayerData1);
            }

            int numEnemies = m_World.GetNumEnemies();
            Enemy enemy = null;
            int i = 0;
            // i advances only when no enemy was removed, and numEnemies is refreshed from
            // KillEnemy, so the bound matches the smaller collection.
            while(i < numEnemies)
            {
                enemy = m_World.GetEnemy(i);
                Player enemyToPlayer = enemy.GetTargetPlayer();
                bool bTargetKill = false;
                bool bPlayer1Impact = false;
                bool bPlayer2Impact = false;
                // Contact counts only while IsSharpen is false and only for the ship the enemy is
                // not chasing.
                if (!enemy.IsSharpen())
                {
                    bPlayer1Impact = enemyToPlayer != m_Ship1 && m_Ship1.CollidesWithMe(enemy.m_v3fPosition, enemy.GetRadius());
                    bPlayer2Impact = enemyToPlayer != m_Ship2 && m_Ship2.CollidesWithMe(enemy.m_v3fPosition, enemy.GetRadius());
                }
                
                // Enemies still spawning cannot be rammed, and untargeted ones are never killed by
                // ramming.
                if (!enemy.IsSpawning())
                {
                    if (bPlayer1Impact || bPlayer2Impact)
                    {
                        if (enemyToPlayer != null)
                        {
                            bTargetKill = true;
                        }
                    }
                }
                

                if (bTargetKill)
                {
                    // kill the enemy
                    numEnemies = KillEnemy(enemy);
                    // Panic solo credits every ram to player 1, because one player drives both
                    // ships.
                    if (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO)
                    {
                        m_PlayerData1.AddSoloKill();
                    }
                    else if (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_COOP)
                    {
                        // If both ships touch the enemy in coop panic, player 1 gets the kill.
                        if (bPlayer1Impact)
                        {
                            m_PlayerData1.AddCoopKill();
                        }
                        else if (bPlayer2Impact)
                        {
                            m_PlayerData2.AddCoopKill();
                        }
                    }
                }
                else if (enemyToPlayer == null)
                {
                    if (!m_Ship1.IsInvulnerable() && enemy.CollidesWithMe(m_Ship1.m_v3fPosition, m_Ship1.GetRadius()))
                    {
                        KillPlayer(m_Ship1, m_PlayerData1);
                    }

                    if (!m_Ship2.IsInvulnerable() && enemy.CollidesWithMe(m_Ship2.m_v3fPosition, m_Ship2.GetRadius()))
                    {
                        KillPlayer(m_Ship2, m_PlayerData2);
                    }
                }
                else if (enemy.CollidesWithTarget())
                {
                    // Any target other than ship 1 is treated as ship 2 when picking whose data to
                    // update.
                    PlayerData playerData = (enemyToPlayer == m_Ship1) ? m_PlayerData1 : m_PlayerData2;
                    // if the player1 enemy has already collided object player sets back to normal and enemy dies
                    if (!enemyToPlayer.IsInvulnerable())
                    {
                        KillPlayer(enemyToPlayer, playerData);
                    }
                    else
                    {
                        if (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_SOLO)
                        {
                            playerData.AddSoloKill();
                        }
                        else if (m_GameData.m_eGameMode == EGameMode.EGM_PANIC_COOP)
                        {
                            playerData.AddCoopKill();
                        }
                        // Marks the removal so the loop keeps i in place for the collection that
                        // KillEnemy just shortened.
                        bTargetKill = true;

                        numEnemies = KillEnemy(enemy);
                    }
                }

                if (!bTargetKill)
                {
                	i++;
                }
            }
        }
    }
}
