/*
 * Runs one play session of a two-ship arena game in campaign, cooperative and panic modes. Init
 * loads content, builds the world with an arena, two player ships, a camera, a waypoint light and
 * a Level, and attaches gamer sign-in handlers that End detaches. Each frame, HandleInput moves
 * the ships from gamepad sticks, Update advances vibration, world, level, collisions and awards,
 * and Draw renders the scene and the HUD. Once the Level reports completion, Update saves progress
 * once and clears leftover enemies during a three-second countdown, and only then does
 * IsLevelCompleted turn true. The methods share the two PlayerData records, both ships and
 * m_iCurrentLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace DualZone360
{
    /// <summary>
    /// Holds the world, level and player records for one session. Init must run before any other
    /// member, because nearly every field starts out null and is only filled there.
    /// </summary>
    class GameMode
    {
        private Game                m_Game;
        /// <summary>
        /// A private content manager that shares the game's service provider and root directory.
        /// End can then unload this session's assets without releasing anything loaded through the
        /// game's own manager.
        /// </summary>
        private ContentManager      m_Content;
        private GraphicsDeviceManager m_Graphics;
        private Random              m_Random;
        private Viewport            m_Viewport;
        private SoundBank           m_SoundBank;
        private SpriteFont          m_GameFont;
        private SpriteFont          m_GameFontSmall;
        private Texture2D           m_SafeRect;
        /// <summary>
        /// The three level-award textures are loaded through the game's shared content manager
        /// rather than m_Content, so End's Unload does not release them. Draw code picks the third
        /// for award value 3, the second for 2, and the first for any other value.
        /// </summary>
        private Texture2D           m_TexLevelAward1;
        private Texture2D           m_TexLevelAward2;
        private Texture2D           m_TexLevelAward3;
        private AwardSystem         m_AwardSystem;
        // Game data
        private GameModeData        m_GameData;
        /// <summary>
        /// Per-session player records that every other method reads and writes: names, pictures,
        /// pad index, vibration flags, panic counters, save state and award flags. Init replaces
        /// these placeholders with new records built from its arguments.
        /// </summary>
        private PlayerData          m_PlayerData1;
        private PlayerData          m_PlayerData2;
        // Variables
        int                         m_iCurrentLevel;
        // Particle emitter
        private ParticleEmitter2d   m_ParticleEmitter2d;

        // World
        private World               m_World;
        private SceneObject         m_Arena;
        /// <summary>
        /// Ship 1 is always driven by player 1's pad. Ship 2 is driven by the right stick of the
        /// same pad in solo modes, and by player 2's pad in cooperative modes.
        /// </summary>
        private Player              m_Ship1;
        private Player              m_Ship2;
        private Camera              m_Camera;
        private Level               m_Level;
        /// <summary>
        /// Screen Y of the "LEVEL CLEARED!" text. RestartLevel sets it to the viewport height so
        /// the text starts at the bottom edge, and Update moves it up at 300 pixels per second
        /// until it passes a third of the height.
        /// </summary>
        private float               m_fLevelCompletedFade;
        /// <summary>
        /// Seconds left on the level-complete countdown. RestartLevel sets it to 3, Update
        /// subtracts elapsed time only while the level is completed, and IsLevelCompleted stays
        /// false until the value drops below zero.
        /// </summary>
        private float               m_fLevelCompletedWaitTime;

        /// <summary>
        /// When false, DrawGUI moves both bottom HUD legends 240 pixels inward from the safe-area
        /// edges: the left legend moves right and the right legend moves left.
        /// </summary>
        public bool                 m_bShowGUI;

        /// <summary>
        /// Only the two PlayerData placeholders and the Viewport get real objects here. Everything
        /// Update, Draw and End rely on is created in Init.
        /// </summary>
        public GameMode()
        {
            m_Game = null;
            m_Graphics = null;
            m_Random = null;
            m_Content = null;
            m_GameFont  = null;
            m_GameFontSmall  = null;
            m_GameData  = null;
            m_PlayerData1 = new PlayerData();
            m_PlayerData2 = new PlayerData();
            m_iCurrentLevel  = 0;
            m_SoundBank  = null;
            m_Arena  = null;
            m_Camera       = null;
            m_ParticleEmitter2d  = null;
            m_Ship1        = null;
            m_Ship2        = null;
            m_World        = null;
            m_Viewport          = new Viewport();
            m_Level         = null;
            m_fLevelCompletedFade   = 0;
            m_fLevelCompletedWaitTime = 0;
            m_bShowGUI      = true;
            // Textures and award system
            m_TexLevelAward1    = null;
            m_TexLevelAward2    = null;
            m_TexLevelAward3    = null;
            m_AwardSystem   = null;
        }

        /// <summary>
        /// Nothing in the method sets the result to false, so it always returns true. Order matters
        /// here: m_GameData must exist before UpdateSignedPlayers and the arena choice read it, and
        /// the ships must exist before the Level is built around them.
        /// </summary>
        public virtual bool Init( GameModeData gameData, PlayerData player1, PlayerData player2, Game game, GraphicsDeviceManager graphics, SoundBank soundBank )
        {
            bool bRetValue = true;
            // Set graphics and game
            m_Game = game;
            m_Graphics = graphics;
            // Set random object
            m_Random = new Random();
            // Create the content manager 
            m_Content  = new ContentManager(m_Game.Content.ServiceProvider);
            // Copying the root directory keeps the relative asset paths used below valid for both
            // managers.
            m_Content.RootDirectory = m_Game.Content.RootDirectory;
            // Set the sound bank
            m_SoundBank = soundBank;
            // Set viewport
            m_Viewport  = m_Graphics.GraphicsDevice.Viewport;
            // Set font
            m_GameFont  = m_Content.Load<SpriteFont>(@"Fonts\FontGame");
            m_GameFontSmall  = m_Content.Load<SpriteFont>(@"Fonts\FontGameSmall");
            m_SafeRect         = m_Content.Load<Texture2D>(@"gradient");
            // Load textures
            m_TexLevelAward1 = m_Game.Content.Load<Texture2D>(@"Images\Awards\award_level_bronze");
            m_TexLevelAward2 = m_Game.Content.Load<Texture2D>(@"Images\Awards\award_level_silver");
            m_TexLevelAward3 = m_Game.Content.Load<Texture2D>(@"Images\Awards\award_level_gold");
            // Load the award system
            m_AwardSystem = new AwardSystem();
            // The award system receives the private content manager and the small font, so its
            // assets belong to this session and are released by End.
            m_AwardSystem.Init(m_Content, m_Graphics, m_GameFontSmall);
            // Create particle system.
            m_ParticleEmitter2d = new ParticleEmitter2d( m_Content.Load<Texture2D>(@"Particles2d\enemydie"),
                                                        m_Content.Load<Texture2D>(@"Particles2d\explosion"),
                                                        64);
            // Create World
            m_World = new World(m_Game, m_Content, m_Graphics);
            // Set game data
            m_GameData = new GameModeData(gameData);
            // After these records are created, UpdateSignedPlayers overwrites their index, name
            // and picture from the signed-in profiles, so the passed-in values for those fields
            // matter only when nobody is signed in.
            m_PlayerData1 = new PlayerData(player1);
            m_PlayerData2 = new PlayerData(player2);
            // Register sign in/out events
            SignedInGamer.SignedIn  += new EventHandler<Microsoft.Xna.Framework.GamerServices.SignedInEventArgs>(SignedInGamer_SignedIn);
            // Both handlers stay attached until End removes them. Removing with a newly created
            // delegate works because C# delegate equality compares the target object and the
            // method.
            SignedInGamer.SignedOut += new EventHandler<Microsoft.Xna.Framework.GamerServices.SignedOutEventArgs>(SignedInGamer_SignedOut);
            // Check signed in stuff
            UpdateSignedPlayers();
            // Create arena
            string pTemp = @"Models\";
            // Solo and cooperative campaigns use the first arena model, and both panic modes use
            // the second.
            if( (m_GameData.m_eGameMode == EGameMode.EGM_SOLO) ||
                (m_GameData.m_eGameMode == EGameMode.EGM_COOP))
            {
                pTemp += "pista01";
            }
            else
            {
                pTemp += "pista02";
            }
            // The arena name and model path are handed to the world, which returns the scene
            // object kept in m_Arena.
            m_Arena = m_World.AddSceneObject("Arena", pTemp );
            // Create players
            Color color = new Color( (byte)255, (byte)0, (byte)0 );
            // The ships start 50 units apart on the X axis at height 1: ship 1 is red on the left
            // at -25, ship 2 is blue on the right at 25. These colors match the HUD names Draw
            // paints for each player.
            m_Ship1  = m_World.AddPlayer("Player1", @"Models\player01", color, new Vector3(-25,1,0) );
            m_Ship1.Spawn();
            // Create players
            color = new Color( (byte)0, (byte)0, (byte)255 );
            m_Ship2  = m_World.AddPlayer("Player2", @"Models\player02", color, new Vector3(25,1,0) );
            m_Ship2.Spawn();
            // Add camera
            m_Camera = m_World.AddCamera("Player1Camera");
            // The camera sits 55 up and 65 back and looks at a point 20 units toward the viewer
            // from the arena center, giving an angled overhead view. KillPlayer and KillEnemy also
            // use its position as the sound listener.
            m_Camera.m_v3fPosition = new Vector3(0, 55, 65);
            m_Camera.m_v3fTarget   = new Vector3(0, 0, 20 );
            m_World.SetActiveCamera(m_Camera);
            // Create light
            Vector3 pos = new Vector3( 20, 20,-20 );
            // The light's start position is also added as its first waypoint, followed by three
            // more points at heights 20 or 30.
            Light lg = m_World.AddLight("light1", pos, 100.0f);
            lg.AddWayPoint( pos );
            lg.AddWayPoint( new Vector3( -40, 20, -20 ));
            lg.AddWayPoint( new Vector3( 20, 30, -20 ));
            lg.AddWayPoint( new Vector3( 40, 20, -20 ));
            // Set level
            m_iCurrentLevel = m_GameData.m_iStartLevel;
            // Load level
            m_Level = new Level(m_GameData.m_eGameMode, m_World, m_Ship1, m_Ship2 );
            // The Level is built without a level number. m_iCurrentLevel reaches it only through
            // RestartLevel, which also resets the completion countdown and fade, so RestartLevel
            // has to run before the first Update.
            return bRetValue;
        }

        /// <summary>
        /// Ends the award system, detaches the two sign-in handlers Init attached, then unloads and
        /// disposes the private content manager. ContentManager.Unload disposes the assets it
        /// loaded, so the unknown_player picture that may sit in m_PlayerData2.m_Image must not be
        /// drawn after End.
        /// </summary>
        public virtual void End()
        {
            // End award system
            m_AwardSystem.End();
            // Unregister sign in/out events
            SignedInGamer.SignedIn  -= new EventHandler<Microsoft.Xna.Framework.GamerServices.SignedInEventArgs>(SignedInGamer_SignedIn);
            SignedInGamer.SignedOut -= new EventHandler<Microsoft.Xna.Framework.GamerServices.SignedOutEventArgs>(SignedInGamer_SignedOut);
            // Unload resources
            m_Content.Unload();
            m_Content.Dispose();
        }

        // Check
        public virtual bool CheckSignedPlayers()
        {
            // Only player 1 has to be signed in; player 2's slot is never checked. A cooperative
            // session therefore continues after player 2 signs out, showing the placeholder name
            // and picture instead.
            bool bRetValue = true;
            // The SignedInGamers indexer returns null when no gamer is signed in on that pad, and
            // the null test below depends on that.
            SignedInGamer signedPlayer1 = SignedInGamer.SignedInGamers[m_GameData.m_Player1];
            // We have to exit because there aren't enough players
            if( (SignedInGamer.SignedInGamers.Count < 1) ||
                (null == signedPlayer1) )
            {
                bRetValue = false;
            }
            return bRetValue;
        }


        // Events
        public virtual void SignedInGamer_SignedIn(Object sender, SignedInEventArgs e)
        {
            // Only a sign-in on player 2's pad is handled; player 1's details are refreshed by
            // UpdateSignedPlayers during Update. The gamer is looked up again through the
            // collection by index, and the null check guards that lookup.
            if( e.Gamer.PlayerIndex == m_GameData.m_Player2 )
            {
                SignedInGamer player = SignedInGamer.SignedInGamers[ m_GameData.m_Player2 ];
                if( null != player )
                {
                    m_PlayerData2.m_Index = m_GameData.m_Player2;
                    // The gamertag and gamer picture replace the "Player 2" placeholder.
                    // FlushDynamicData is then called on the record, the same call RestartLevel
                    // makes at each level start.
                    m_PlayerData2.m_SaveData.m_Name = player.Gamertag;
                    GamerProfile gamerProfile = player.GetProfile();
                    m_PlayerData2.m_Image   = gamerProfile.GamerPicture;
                    m_PlayerData2.FlushDynamicData();
                }
            }
        }


        // Event: Signed Out
        public virtual void SignedInGamer_SignedOut(Object sender, SignedOutEventArgs e)
        {
            // If the signed out player is our player2 and player2 is not the same
            // as the user 1, we delete the info
            if( (e.Gamer.PlayerIndex == m_GameData.m_Player2)&&
                (m_GameData.m_Player2 != m_GameData.m_Player1 ))
            {
                // Reached only when player 2's pad signs out and player 2 is on a different pad
                // from player 1. If both players share one pad, that sign-out also removes player
                // 1, and CheckSignedPlayers reports that to Update.
                m_PlayerData2.m_Index = m_GameData.m_Player2;
                m_PlayerData2.m_SaveData.m_Name = "Player 2";
                // ContentManager caches assets by name, so loading unknown_player on every
                // sign-out returns the same texture instead of a new copy.
                m_PlayerData2.m_Image   = m_Content.Load<Texture2D>(@"Images\unknown_player");
                m_PlayerData2.FlushDynamicData();
            }
        }

        /// <summary>
        /// Called from Init, and from Update on every frame while player 1 is missing. Player 1's
        /// record changes only when that gamer is present; otherwise it keeps its previous name and
        /// picture. Player 2 falls back to the "Player 2" name and the unknown_player picture.
        /// Unlike the sign-in handlers, this method never calls FlushDynamicData.
        /// </summary>
        public virtual void UpdateSignedPlayers()
        {
            SignedInGamer signedPlayer1 = SignedInGamer.SignedInGamers[m_GameData.m_Player1];
            // Get the player and initialize
            if( null != signedPlayer1 )
            {
                m_PlayerData1.m_Index = m_GameData.m_Player1;
                m_PlayerData1.m_SaveData.m_Name = signedPlayer1.Gamertag;
                // The picture taken from the profile is the one Draw repeats as player 1's life
                // icons.
                GamerProfile gamerProfile = signedPlayer1.GetProfile();
                m_PlayerData1.m_Image   = gamerProfile.GamerPicture;
            }
            // Get signed in gamer 2
            SignedInGamer signedPlayer2 = SignedInGamer.SignedInGamers[m_GameData.m_Player2];
            if( null != signedPlayer2 )
            {
                m_PlayerData2.m_Index = m_GameData.m_Player2;
                m_PlayerData2.m_SaveData.m_Name = signedPlayer2.Gamertag;
                GamerProfile gamerProfile = signedPlayer2.GetProfile();
                m_PlayerData2.m_Image   = gamerProfile.GamerPicture;
            }
            else
            {
                m_PlayerData2.m_Index = m_GameData.m_Player2;
                m_PlayerData2.m_SaveData.m_Name = "Player 2";
                // With no gamer on player 2's pad, the index is still set, so vibration and input
                // keep targeting that pad.
                m_PlayerData2.m_Image   = m_Content.Load<Texture2D>(@"Images\unknown_player");
            }
        }

        /// <summary>
        /// Starts or restarts the current level. It is the only place the completion countdown is
        /// reset, so it must run before each level; otherwise Update's 2.99 check never fires and
        /// progress is never saved.
        /// </summary>
        public virtual void RestartLevel()
        {
            m_fLevelCompletedWaitTime   = 3.0f;
            // The fade starts at the full viewport height, so on a 720-pixel screen the cleared
            // text begins at Y 720 and rises from there.
            m_fLevelCompletedFade       = m_Viewport.Height;  
            // Reset players dynamic data
            m_PlayerData1.FlushDynamicData();
            // Both records are flushed, even in solo modes where player 2 has no gamer of its own.
            m_PlayerData2.FlushDynamicData();
            // Restart level
            m_Level.Restart( m_iCurrentLevel );
        }

        /// <summary>
        /// Advances m_iCurrentLevel and restarts. In trial mode, levels below 10 go up by one and
        /// every level from 10 on goes to 30: 9 becomes 10, 10 becomes 30, and 30 stays 30. In full
        /// mode the level goes up to 50 and stays there, so finishing level 50 replays it.
        /// </summary>
        public virtual void StartNextLevel()
        {
            // If it is trial mode we can only play until level 10 and then
            // go to level 30
            if( Guide.IsTrialMode )
            {
                if( m_iCurrentLevel < 10 )
                {
                    ++m_iCurrentLevel;
                }
                else
                {
                    m_iCurrentLevel = 30;
                }
            }
            else
            {
                if( m_iCurrentLevel < 50 )
                {
                    ++m_iCurrentLevel;
                }
            }
            // Update level
            RestartLevel();
        }


        public virtual int GetCurrentLevel()
        {
            return m_iCurrentLevel;
        }

        /// <summary>
        /// Game over is decided entirely by the Level.
        /// </summary>
        public virtual bool IsGameOver()
        {
            return m_Level.IsGameOver();
        }

        /// <summary>
        /// A session counts as disconnected exactly when player 1 is no longer signed in.
        /// </summary>
        public virtual bool IsDisconnected()
        {
            return !CheckSignedPlayers();
        }

        /// <summary>
        /// Both conditions are needed. The Level reports completion immediately, but the countdown
        /// delays the result by about three seconds, so Update has time to save progress, queue
        /// awards and show the cleared message first.
        /// </summary>
        public virtual bool IsLevelCompleted()
        {
            return (m_Level.IsLevelCompleted() && 
                (m_fLevelCompletedWaitTime < 0.0f));
        }

        /// <summary>
        /// Turns off both motors on both players' pads. When the two records share a pad, the same
        /// pad is simply cleared twice.
        /// </summary>
        public virtual void StopVibrations()
        {
            GamePad.SetVibration( m_PlayerData1.m_Index, 0.0f, 0.0f );
            GamePad.SetVibration( m_PlayerData2.m_Index, 0.0f, 0.0f );
        }


        /// <summary>
        /// Each motor flag, set by KillPlayer, runs for just over half a second at power 0.2. It
        /// then clears itself and resets its timer. At 60 frames per second a flag stays on for
        /// about 31 frames, since the timer must exceed 0.5 before it is cleared.
        /// </summary>
        public virtual void UpdateVibration( PlayerData playerData, float fElapsedSec )
        {
            float fLeftMotorPwr     = 0.0f;
            float fRightMotorPwr    = 0.0f;
            float fSoloVibrTime     = 0.5f;
            float fFxVibrPwr        = 0.2f;
            if( playerData.m_bVibrateLeft )
            {
                playerData.m_fVibrationLeftTime += fElapsedSec;
                if( playerData.m_fVibrationLeftTime > fSoloVibrTime )
                {
                    playerData.m_fVibrationLeftTime = 0.0f;
                    playerData.m_bVibrateLeft = false;
                }
                else
                {
                    fLeftMotorPwr = fFxVibrPwr;
                }
            }
            if( playerData.m_bVibrateRight )
            {
                playerData.m_fVibrationRightTime   += fElapsedSec;
                if( playerData.m_fVibrationRightTime > fSoloVibrTime )
                {
                    playerData.m_fVibrationRightTime    = 0.0f;
                    playerData.m_bVibrateRight  = false;
                }
                else
                {
                    fRightMotorPwr  = fFxVibrPwr;
                }
            }
            // Vibrate controllers
            if( (playerData.m_Index == m_PlayerData1.m_Index) &&
                (playerData.m_Index == m_PlayerData2.m_Index) )
            {
                // When both records use the same pad, Update calls this method twice per frame for
                // that pad, and each SetVibration call overwrites the previous one. Merging both
                // records' flags stops the second call from switching off a motor the first call
                // turned on.
                if( m_PlayerData1.m_bVibrateLeft || m_PlayerData2.m_bVibrateLeft )
                {
                    fLeftMotorPwr = fFxVibrPwr;
                }
                if( m_PlayerData1.m_bVibrateRight || m_PlayerData2.m_bVibrateRight )
                {
                    fRightMotorPwr = fFxVibrPwr;
                }
            }
            // Motors are set on every call, including to zero, so a motor stops as soon as neither
            // flag asks for it.
            GamePad.SetVibration( playerData.m_Index, fLeftMotorPwr, fRightMotorPwr );
        }

        /// <summary>
        /// Writes each player's progress at most once, guarded by m_bYetSaved, which this method
        /// only sets. When bAbandon is true, campaign awards and unlocks are skipped. Panic modes
        /// always write player 1, and player 2 is written in cooperative or panic cooperative mode
        /// if a gamer is signed in on that pad. Player 2's block is nested inside player 1's guard,
        /// so once player 1 is marked saved, player 2 is skipped too.
        /// </summary>
        public void ManageSaveData( bool bAbandon )
        {
            // Check trial
            bool bIsTrial = Guide.IsTrialMode;
            // This is the unlock ceiling: trial play stops unlocking at level 10, and full play at
            // level 50.
            int iMaxLevel = (bIsTrial)?10:50;
            // First save progress of player 1
            if( false == m_PlayerData1.m_bYetSaved )
            {
                bool bDataChanged = false;
                DualZoneSaveLoad sl = new DualZoneSaveLoad();
                // If not abandoned and solo mode, check solo stuff
                if(  (!bAbandon) && (EGameMode.EGM_SOLO == m_GameData.m_eGameMode ) )
                {
                    // m_bNewLevelAward starts true and is cleared only when no better tier is
                    // earned. DrawLevelCompleted reads it to decide whether to show an award
                    // picture.
                    m_PlayerData1.m_bNewLevelAward = true;
                    // If not completed, then check
                    int iCurrentAward = m_PlayerData1.m_SaveData.m_aLevelAwards[m_iCurrentLevel-1];
                    // Solo mode judges both ships because one player flies both. Tier 3 needs at
                    // least 3 lives on each ship, and tier 2 needs exactly 5 lives in total. For
                    // example, 4 and 3 lives earn tier 3, 3 and 2 lives earn tier 2, and 4 and 1
                    // lives also earn tier 2.
                    bool bFullLives   = ((m_Ship1.m_iLives >= 3)&&(m_Ship2.m_iLives >= 3));
                    bool bExtraLives  = ((m_Ship1.m_iLives + m_Ship2.m_iLives) == 5);
                    // Each branch writes only a tier higher than the stored one, so awards never
                    // go down. With lives 3 and 2 and a stored tier of 2, no branch matches, and
                    // the else branch clears the new-award flag.
                    if(( iCurrentAward < 3) &&
                        bFullLives )
                    {
                        m_PlayerData1.m_SaveData.m_aLevelAwards[m_iCurrentLevel-1] = 3;                            
                    }
                    else if(( iCurrentAward < 2 ) &&
                            bExtraLives )
                    {
                        m_PlayerData1.m_SaveData.m_aLevelAwards[m_iCurrentLevel-1] = 2;                            
                    }
                    // Level completed
                    else if( iCurrentAward < 1 )
                    {
                        m_PlayerData1.m_SaveData.m_aLevelAwards[m_iCurrentLevel-1] = 1;                            
                    }
                    else
                    {
                        m_PlayerData1.m_bNewLevelAward = false;
                    }
                    // Set changed variable
                    if( m_PlayerData1.m_bNewLevelAward )
                    {
                        // Unlocking happens only when the completed level equals the highest
                        // unlocked level. For example, with max level 7, finishing level 7 unlocks
                        // 8, while replaying level 5 changes nothing.
                        bDataChanged = true;
                    }
                    // Else, we check if we have completed the level to enable new levels
                    if( m_iCurrentLevel == m_PlayerData1.m_SaveData.m_iMaxLevel )
                    {
                        // Max level is under the limit so increment
                        if( m_iCurrentLevel < iMaxLevel )
                        {
                            // Increment max level reached
                            ++m_PlayerData1.m_SaveData.m_iMaxLevel;
                        }
                        // Otherwise we have complete the game
                        else if( m_iCurrentLevel == 50 )
                        {
                            // This branch is reached when the highest unlocked level is already at
                            // the ceiling and equals 50. The game-completed award becomes the
                            // highest tier IsCompleted confirms, with 1 as the minimum.
                            if( m_PlayerData1.IsCompleted( m_GameData.m_eGameMode, 3 ) )
                            {
                                m_PlayerData1.m_SaveData.m_iGameCompletedSoloAward = 3;
                            }
                            else if( m_PlayerData1.IsCompleted( m_GameData.m_eGameMode, 2 ) )
                            {
                                m_PlayerData1.m_SaveData.m_iGameCompletedSoloAward = 2;
                            }
                            else
                            {
                                m_PlayerData1.m_SaveData.m_iGameCompletedSoloAward = 1;
                            }
                        }
                        // Flush changes
                        bDataChanged = true;
                    }
                }
                // If not abandoned and coop mode, then check coop stuff
                else if( (false == bAbandon) && (EGameMode.EGM_COOP == m_GameData.m_eGameMode ) )
                {
                    // Cooperative campaign progress follows the same award and unlock rules as
                    // solo, but it is stored in the separate cooperative arrays and
                    // m_iMaxLevelCoop.
                    m_PlayerData1.m_bNewLevelAward = true;
                    // If not completed, then check
                    int iCurrentAward = m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel-1];
                    // Both ships' lives are judged together, so the two players usually earn the
                    // same tier. Their stored awards can still differ, so one player may get a new
                    // award while the other does not.
                    bool bFullLives   = ((m_Ship1.m_iLives >= 3)&&(m_Ship2.m_iLives >= 3));
                    bool bExtraLives  = ((m_Ship1.m_iLives + m_Ship2.m_iLives) == 5);
                    if(( iCurrentAward < 3) &&
                        bFullLives )
                    {
                        m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel-1] = 3;                            
                    }
                    else if(( iCurrentAward < 2 ) &&
                            bExtraLives )
                    {
                        m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel-1] = 2;                            
                    }
                    // Level completed
                    else if( iCurrentAward < 1 )
                    {
                        m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel-1] = 1;                            
                    }
                    else
                    {
                        m_PlayerData1.m_bNewLevelAward = false;
                    }
                    // Set changed variable
                    if( m_PlayerData1.m_bNewLevelAward )
                    {
                        bDataChanged = true;
                    }
                    // Else, we check if we have completed the level to enable new levels
                    if( m_iCurrentLevel == m_PlayerData1.m_SaveData.m_iMaxLevelCoop )
                    {
                        // Max level is under the limit so increment
                        if( m_iCurrentLevel < iMaxLevel )
                        {
                            // Increment max level reached
                            ++m_PlayerData1.m_SaveData.m_iMaxLevelCoop;
                        }
                        // Otherwise we have complete the game
                        else if( m_iCurrentLevel == 50 )
                        {
                            // Here the cooperative game-completed award is set, following the same
                            // rule as the solo version above.
                            if( m_PlayerData1.IsCompleted( m_GameData.m_eGameMode, 3 ) )
                            {
                                m_PlayerData1.m_SaveData.m_iGameCompletedCoopAward = 3;
                            }
                            else if( m_PlayerData1.IsCompleted( m_GameData.m_eGameMode, 2 ) )
                            {
                                m_PlayerData1.m_SaveData.m_iGameCompletedCoopAward = 2;
                            }
                            else
                            {
                                m_PlayerData1.m_SaveData.m_iGameCompletedCoopAward = 1;
                            }
                        }
                        // Flush changes
                        bDataChanged = true;
                    }
                }
                // In panic mode, we always need to store the data
                if( (EGameMode.EGM_PANIC_SOLO == m_GameData.m_eGameMode ) ||
                    (EGameMode.EGM_PANIC_COOP == m_GameData.m_eGameMode ) )
                {
                    // Panic modes have no per-level awards or unlocks in this method; the flag is
                    // forced so player 1's record is always written, including when the game is
                    // abandoned.
                    bDataChanged = true;
                }
                // If changed, then save
                if( bDataChanged )
                {
                    // The write happens only when an award, an unlock or panic mode marked the
                    // record as changed.
                    sl.SaveDualZoneData( m_PlayerData1 );
                }
                // We don't want to save the same progress again
                m_PlayerData1.m_bYetSaved = true;
                // Now check coop
                bDataChanged = false;
                // Player 2 is written in a cooperative campaign that was not abandoned, and in
                // panic cooperative mode even after abandoning.
                if((   (false == bAbandon) &&
                        (EGameMode.EGM_COOP == m_GameData.m_eGameMode )) ||
                    (EGameMode.EGM_PANIC_COOP == m_GameData.m_eGameMode) )
                {
                    if( false == m_PlayerData2.m_bYetSaved )
                    {
                        // Only a signed-in gamer on player 2's pad is written, so the "Player 2"
                        // placeholder record is never saved.
                        SignedInGamer player = SignedInGamer.SignedInGamers[m_GameData.m_Player2];
                        if( null != player )
                        {
                            // The award and unlock checks apply only to the cooperative campaign.
                            // Panic cooperative mode goes straight to the write below.
                            if( EGameMode.EGM_COOP == m_GameData.m_eGameMode )
                            {
                            m_PlayerData2.m_bNewLevelAward = true;
                            // If not completed, then check
                            int iCurrentAward = m_PlayerData2.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel-1];
                            // These are the same shared-lives tiers used for player 1. For
                            // example, if player 1 already holds tier 3 and player 2 holds
                            // nothing, finishing with lives 3 and 2 gives only player 2 a new
                            // tier-2 award.
                            bool bFullLives   = ((m_Ship1.m_iLives >= 3)&&(m_Ship2.m_iLives >= 3));
                            bool bExtraLives  = ((m_Ship1.m_iLives + m_Ship2.m_iLives) == 5);
                            if(( iCurrentAward < 3) &&
                                bFullLives )
                            {
                                m_PlayerData2.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel-1] = 3;                            
                            }
                            else if(( iCurrentAward < 2 ) &&
                                    bExtraLives )
                            {
                                m_PlayerData2.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel-1] = 2;                            
                            }
                            // Level completed
                            else if( iCurrentAward < 1 )
                            {
                                m_PlayerData2.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel-1] = 1;                            
                            }
                            else
                            {
                                m_PlayerData2.m_bNewLevelAward = false;
                            }
                            // Set changed variable
                            if( m_PlayerData2.m_bNewLevelAward )
                            {
                                bDataChanged = true;
                            }
                            // Else, we check if we have completed the level to enable new levels
                            if( m_iCurrentLevel == m_PlayerData2.m_SaveData.m_iMaxLevelCoop )
                            {
                                // Max level is under the limit so increment
                                if( m_iCurrentLevel < iMaxLevel )
                                {
                                    // Increment max level reached
                                    ++m_PlayerData2.m_SaveData.m_iMaxLevelCoop;
                                }
                                // Otherwise we have complete the game
                                else if( m_iCurrentLevel == 50 )
                                {
                                    // Player 2's cooperative game-completed award is chosen from
                                    // IsCompleted on player 2's own record, so it can differ from
                                    // player 1's.
                                    if( m_PlayerData2.IsCompleted( m_GameData.m_eGameMode, 3 ) )
                                    {
                                        m_PlayerData2.m_SaveData.m_iGameCompletedCoopAward = 3;
                                    }
                                    else if( m_PlayerData2.IsCompleted( m_GameData.m_eGameMode, 2 ) )
                                    {
                                        m_PlayerData2.m_SaveData.m_iGameCompletedCoopAward = 2;
                                    }
                                    else
                                    {
                                        m_PlayerData2.m_SaveData.m_iGameCompletedCoopAward = 1;
                                    }
                                }
                                // Flush changes
                                bDataChanged = true;
                            }
                            }
                            // Player 2 data is always stored
                            bDataChanged = true;
                            // Save
                            if( bDataChanged )
                            {
                                // bDataChanged is set to true just above, so player 2's record is
                                // written whenever this point is reached. The award checks only
                                // decide m_bNewLevelAward for the cleared-level screen.
                                sl.SaveDualZoneData( m_PlayerData2 );
                            }
                            // Player 2 is yet saved
                            m_PlayerData2.m_bYetSaved = true;
                        }
                    }
                }
            }
        }
        
        // Award system
        public virtual void ManageAwards( PlayerData playerData )
        {
            // Normal modes are solo and coop
            if( (EGameMode.EGM_SOLO == m_GameData.m_eGameMode ) ||
                (EGameMode.EGM_COOP == m_GameData.m_eGameMode ) )
            {
                // Only drop awards when level is completed
                if( ( m_Level.IsLevelCompleted() ) && 
                    ( m_iCurrentLevel == 50 ))
                {
                    // In campaign modes the award system is given only the game-completed award,
                    // and only while level 50 is completed. Update calls this every frame during
                    // completion, before ManageSaveData raises the stored tier in that same first
                    // frame. The award is therefore queued on the first frame, and later frames
                    // find the stored tier already equal and queue nothing more.
                    int iAward = 0;
                    // The stored completion award is taken from the solo or cooperative field,
                    // depending on the mode.
                    int iCurrentAward = ( EGameMode.EGM_SOLO == m_GameData.m_eGameMode )?(playerData.m_SaveData.m_iGameCompletedSoloAward):
                                                                                           (playerData.m_SaveData.m_iGameCompletedCoopAward);
                    // Check if player has completed the game, then
                    if( ( playerData.IsCompleted( m_GameData.m_eGameMode, 3 ) ) &&
                        ( iCurrentAward < 3) )
                    {
                        // The tiers are tried from highest to lowest, and each must be above the
                        // stored tier. A player holding tier 2 who now qualifies for 3 is queued
                        // 3. A player holding 3 gets nothing.
                        iAward = 3;
                    }
                    // Medium award
                    else if(( playerData.IsCompleted( m_GameData.m_eGameMode, 2 ) ) &&
                            ( iCurrentAward < 2 ))
                    {
                        iAward = 2;
                    }
                    // Low award
                    else if(( playerData.IsCompleted( m_GameData.m_eGameMode, 1 ) ) &&
                            ( iCurrentAward < 1 ))
                    {
                        iAward = 1;
                    }
                    // Queue award
                    if( iAward > 0 )
                    {
                        // iAward is only set when it exceeds iCurrentAward, so this second test
                        // always holds here.
                        if( iCurrentAward < iAward )
                        {
                            m_AwardSystem.AddAward( m_GameData.m_eGameMode, EAwardType.EAT_COMPLETED, iAward, playerData.m_SaveData.m_Name );
                        }
                    }
                }
            }
            // If it is panic mode, we drop the appropiate awards (if they exists)
            else
            {
                // ======================================
                // Check time
                // ======================================
                int iAward = 0;
                // Get time
                float fTime         = (EGameMode.EGM_PANIC_SOLO  ==  m_GameData.m_eGameMode )?playerData.m_fPanicSoloTime:playerData.m_fPanicCoopTime;
                // In panic modes, an award is queued only on the frame the run time crosses a
                // threshold: the previous time is below it, the current time has reached it, and
                // the run is at least as long as the stored best. For example, with gold at 120 s,
                // a previous time of 119.98 and a current time of 120.01, gold is queued if the
                // best is 100 but not if it is 150.
                float fMaxTime      = (EGameMode.EGM_PANIC_SOLO  ==  m_GameData.m_eGameMode )?playerData.m_SaveData.m_fMaxPanicSoloTime:playerData.m_SaveData.m_fMaxPanicCoopTime;
                // Check gold
                if( ( playerData.m_fPreviousTime < playerData.m_fAwardTimeGold ) &&
                    ( fTime                      >= playerData.m_fAwardTimeGold ) &&
                    ( fTime                      >= fMaxTime ))
                {
                    // The else-if chain queues at most one time tier per frame. If one frame
                    // crosses both the silver and gold thresholds, only gold is queued.
                    iAward = 3;
                }
                // Medium award
                else if(( playerData.m_fPreviousTime < playerData.m_fAwardTimeSilver ) &&
                        ( fTime                      >= playerData.m_fAwardTimeSilver ) &&
                        ( fTime                      >= fMaxTime ))
                {
                    iAward = 2;
                }
                // Low award
                else if(( playerData.m_fPreviousTime < playerData.m_fAwardTimeBronze ) &&
                        ( fTime                      >= playerData.m_fAwardTimeBronze ) &&
                        ( fTime                      >= fMaxTime ))
                {
                    iAward = 1;
                }
                // Queue award
                if( iAward > 0 )
                {
                    // The award is tagged with the player's saved name, which the award system
                    // shows with it.
                    m_AwardSystem.AddAward( m_GameData.m_eGameMode, EAwardType.EAT_TIME, iAward, playerData.m_SaveData.m_Name );
                }
                // ======================================
                // Check kills
                // ======================================
                iAward = 0;
                // Kill awards use the same crossing test as time. The previous kill count must be
                // below the threshold, the current count must reach it, and it must be at least
                // the stored best. For example, with silver at 50 kills, going from 49 to 50 with
                // a best of 45 queues silver once.
                int iKills      = (EGameMode.EGM_PANIC_SOLO  ==  m_GameData.m_eGameMode )?playerData.m_iPanicSoloKills:playerData.m_iPanicCoopKills;
                int iMaxKills   = (EGameMode.EGM_PANIC_SOLO  ==  m_GameData.m_eGameMode )?playerData.m_SaveData.m_iMaxPanicSoloKills:playerData.m_SaveData.m_iMaxPanicCoopKills;
                // Check gold
                if( ( playerData.m_iPreviousKills < playerData.m_iAwardKillsGold ) &&
                    ( iKills                      >= playerData.m_iAwardKillsGold ) &&
                    ( iKills                      >= iMaxKills ))
                {
                    // Gold is checked first, so crossing several kill thresholds in one frame
                    // queues only the highest.
                    iAward = 3;
                }
                // Medium award
                else if(( playerData.m_iPreviousKills < playerData.m_iAwardKillsSilver ) &&
                        ( iKills                      >= playerData.m_iAwardKillsSilver ) &&
                        ( iKills                      >= iMaxKills ))
                {
                    iAward = 2;
                }
                // Low award
                else if(( playerData.m_iPreviousKills < playerData.m_iAwardKillsBronze ) &&
                        ( iKills                      >= playerData.m_iAwardKillsBronze ) &&
                        ( iKills                      >= iMaxKills ))
                {
                    iAward = 1;
                }
                // Queue award
                if( iAward > 0 )
                {
                    // A time award and a kill award can both be queued for the same player in one
                    // frame.
                    m_AwardSystem.AddAward( m_GameData.m_eGameMode, EAwardType.EAT_KILLS, iAward, playerData.m_SaveData.m_Name );
                }
            }
        }

        public virtual void Update(float fElapsedSec)
        {
            // Update vibration
            UpdateVibration( m_PlayerData1, fElapsedSec );
            // Vibration is updated before the sign-in check, so motor timers keep running down
            // while the session is paused.
            UpdateVibration( m_PlayerData2, fElapsedSec );
            // Check players
            if( !CheckSignedPlayers() )
            {
                // Exit update because there aren't enough players
                UpdateSignedPlayers();
                // Everything below stops while player 1 is missing: the world, level, collisions
                // and awards do not advance. Only the player records are refreshed until the gamer
                // signs in again.
                return;
            }
            // Update world
            m_World.Update(fElapsedSec);
            // Update Award system
            m_AwardSystem.Update(fElapsedSec);
            // Check if level is completed
            if( m_Level.IsLevelCompleted() )
            {
                // Update level
                m_Level.Update( fElapsedSec, false );
                // Manage awards
                ManageAwards( m_PlayerData1 );
                // Player 2's campaign awards are checked only in the cooperative campaign. Solo
                // progress is kept on player 1's record alone.
                if( EGameMode.EGM_COOP == m_GameData.m_eGameMode )
                {
                    ManageAwards( m_PlayerData2 );
                }
                // The countdown starts at 3.0, so the first completed frame passes this test and
                // saves. At 60 frames per second the next frame sees about 2.983 and does not save
                // again. With very short frames the test can pass twice, but m_bYetSaved stops a
                // second write.
                if( m_fLevelCompletedWaitTime >= 2.99f )
                {
                    ManageSaveData( false );
                }
                // Once this drops below zero, IsLevelCompleted reports true.
                m_fLevelCompletedWaitTime -= fElapsedSec;
                // Kill any enemy there is left
                if(m_World.GetNumEnemies() > 0)
                {
                    // One leftover enemy is removed per frame, each with its own particle burst
                    // and sound, so the remaining enemies pop one after another rather than all at
                    // once.
                    Enemy enemy = m_World.GetEnemy(0);
                    KillEnemy( enemy );
                }
                // Make level completed flow up from down
                if( m_fLevelCompletedFade > (m_Viewport.Height / 3) )
                {
                    // The text rises 300 pixels per second until it passes a third of the height.
                    // On a 720-pixel screen it travels from 720 to below 240, which takes about
                    // 1.6 seconds.
                    m_fLevelCompletedFade -= fElapsedSec*300.0f;
                }
            }
            else
            {
                // Update level
                m_Level.Update( fElapsedSec, true );
                // Manage collisions
                ManageCollisions();
                // Solo and coop clock, in normal modes, time is checked in m_Level
                if( EGameMode.EGM_PANIC_SOLO == m_GameData.m_eGameMode )
                {
                    // In panic solo only player 1's timer runs, but both records are still checked
                    // for awards. In panic cooperative both timers run.
                    m_PlayerData1.UpdateSoloTime( fElapsedSec );
                    // Try to drop the best awards
                    ManageAwards( m_PlayerData1 );
                    ManageAwards( m_PlayerData2 );
                }
                else if( EGameMode.EGM_PANIC_COOP == m_GameData.m_eGameMode )
                {
                    m_PlayerData1.UpdateCoopTime( fElapsedSec );
                    m_PlayerData2.UpdateCoopTime( fElapsedSec );
                    // Try to drop the best awards
                    ManageAwards( m_PlayerData1 );
                    ManageAwards( m_PlayerData2 );
                }
            }
            // Update particle system
            m_ParticleEmitter2d.Update( fElapsedSec );
        }

        /// <summary>
        /// Reads player 1's pad, and player 2's pad for cooperative modes, and moves each ship by
        /// up to 2 units per call. The step is not scaled by elapsed time, so ship speed depends on
        /// how often this is called.
        /// </summary>
        public void HandleInput( InputState input )
        {
            // Get player
            int iPlayer1 = (int)m_GameData.m_Player1;
            int iPlayer2 = (int)m_GameData.m_Player2;
            KeyboardState keyboardState = input.CurrentKeyboardStates[iPlayer1];
            GamePadState  gamePadState  = input.CurrentGamePadStates[iPlayer1];
            // Both pads are read in every mode. In solo modes the second pad's state is never
            // used.
            GamePadState  gamePadState2 = input.CurrentGamePadStates[iPlayer2];
            // Declare temp vector
            Vector3 v3fMovement = Vector3.Zero;
            Vector3 v3fMovement2= Vector3.Zero;

            // Get thumbsticks (x and y are inverted)
            Vector2 v2fLeftThumb        = gamePadState.ThumbSticks.Left;
            // Solo modes split one pad: the left stick steers ship 1 and the right stick steers
            // ship 2. Stick Y is negated onto world Z, so pushing up moves a ship toward negative
            // Z.
            Vector2 v2fRightThumb       = gamePadState.ThumbSticks.Right;
            switch( m_GameData.m_eGameMode )
            {
                case EGameMode.EGM_SOLO:
                case EGameMode.EGM_PANIC_SOLO:
                    v3fMovement.X   += v2fLeftThumb.X;
                    v3fMovement.Z   += -v2fLeftThumb.Y;
                    v3fMovement2.X  += v2fRightThumb.X;
                    v3fMovement2.Z  += -v2fRightThumb.Y;
                    break;
                case EGameMode.EGM_COOP:
                case EGameMode.EGM_PANIC_COOP:
                    Vector2 v2fLeftThumb2   = gamePadState2.ThumbSticks.Left;
                    Vector2 v2fRightThumb2  = gamePadState2.ThumbSticks.Right;
                    Vector2 v2fThumb        = Vector2.Zero;
                    // In cooperative modes each player steers with either stick. The left stick
                    // wins when it is pushed past a length of 0.1, and otherwise the right stick
                    // is used even if it is idle, which gives zero.
                    if( v2fLeftThumb.Length() > 0.1f )
                    {
                        v2fThumb = v2fLeftThumb;
                    }
                    else
                    {
                        v2fThumb = v2fRightThumb;
                    }
                    Vector2 v2fThumb2       = Vector2.Zero;
                    if( v2fLeftThumb2.Length() > 0.1f )
                    {
                        v2fThumb2 = v2fLeftThumb2;
                    }
                    else
                    {
                        v2fThumb2 = v2fRightThumb2;
                    }
                    v3fMovement.X   += v2fThumb.X;
                    v3fMovement.Z   += -v2fThumb.Y;
                    v3fMovement2.X  += v2fThumb2.X;
                    v3fMovement2.Z  += -v2fThumb2.Y;
                    break;
            }
            // Normalize
            if(  v3fMovement.Length() > 1.0f)
            {
                // Vectors longer than 1 are scaled back to unit length, so diagonals are not
                // faster. For example, a stick at (1, 1) becomes (0.707, 0, -0.707) before being
                // scaled by 2.
                v3fMovement.Normalize();
            }
            if(  v3fMovement2.Length() > 1.0f)
            {
                v3fMovement2.Normalize();
            }
            // Set player position
            m_Ship1.SetPosition( m_Ship1.m_v3fPosition + (v3fMovement*2.0f) );
            m_Ship2.SetPosition( m_Ship2.m_v3fPosition + (v3fMovement2*2.0f) );
        }

        /// <summary>
        /// The world, the level and the particle emitter draw first, each on its own. Then a single
        /// SpriteBatch Begin/End pair draws the HUD, the level-complete screen and the awards, so
        /// nothing called between Begin and End may call Begin again.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            // Draw world
            m_World.Draw();
            // Draw level
            m_Level.Draw( spriteBatch );
            // Draw particle emitter 2d
            m_ParticleEmitter2d.Draw( spriteBatch );
            // Draw strings
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // All HUD positions are measured from the title-safe area, so text stays visible on
            // screens that crop their edges.
            Rectangle safeArea = m_Viewport.TitleSafeArea;
            // Draw player 1 name and lives
            spriteBatch.DrawString(m_GameFontSmall, m_PlayerData1.m_SaveData.m_Name, new Vector2(safeArea.Left, safeArea.Top+20) + Vector2.One, Color.Black);
            // Each HUD string is drawn twice: first in black, one pixel down and right, then in
            // color on top, giving a drop shadow. The same pattern is used for every string below.
            spriteBatch.DrawString(m_GameFontSmall, m_PlayerData1.m_SaveData.m_Name, new Vector2(safeArea.Left, safeArea.Top+20), Color.Red);
            // Each remaining life is drawn as a copy of the player's gamer picture, spaced by the
            // picture width plus 10 pixels. With a 64-pixel picture, lives start at left, left+74
            // and left+148.
            for(int iLife=0;iLife<m_Ship1.m_iLives;++iLife)
            {
                spriteBatch.Draw( m_PlayerData1.m_Image, new Vector2(safeArea.Left+(iLife*m_PlayerData1.m_Image.Width)+(10*iLife), safeArea.Top+50), Color.White );
            }
            // Draw max kills and time for panic modes
            if( (EGameMode.EGM_PANIC_SOLO == m_GameData.m_eGameMode ) ||
                (EGameMode.EGM_PANIC_COOP == m_GameData.m_eGameMode ) )
            {
                // Panic modes show the best kills and best time on the left under player 1's
                // lives. Panic cooperative uses player 1's cooperative figures here.
                int iKills=0, iMaxKills=0;
                float fMaxTime = 0.0f;
                if( EGameMode.EGM_PANIC_SOLO == m_GameData.m_eGameMode )
                {
                    iKills      = m_PlayerData1.m_iPanicSoloKills;
                    iMaxKills   = m_PlayerData1.m_SaveData.m_iMaxPanicSoloKills;
                    fMaxTime    = m_PlayerData1.m_SaveData.m_fMaxPanicSoloTime;
                }
                else if(EGameMode.EGM_PANIC_COOP == m_GameData.m_eGameMode )
                {
                    iKills      = m_PlayerData1.m_iPanicCoopKills;
                    iMaxKills   = m_PlayerData1.m_SaveData.m_iMaxPanicCoopKills;
                    fMaxTime    = m_PlayerData1.m_SaveData.m_fMaxPanicCoopTime;
                }
                // The best time is cut to whole seconds and shown as minutes and seconds with a
                // zero-padded seconds part. For example, 125.7 s becomes 125, which is shown as
                // 2:05.
                int timei = (int)fMaxTime;
                int mins = timei / 60;
                int secs = timei % 60;
                string secstr;
                if( secs < 10 )
                {
                    secstr = mins.ToString() + ":0" + secs.ToString();
                }
                else
                {
                    secstr = mins.ToString() + ":" + secs.ToString();
                }
                // The kill count turns lime green once the current kills reach the stored best.
                // The time turns green once the level's play time reaches the stored best time.
                Color color = ((iKills >= iMaxKills)?Color.LimeGreen:Color.White);
                spriteBatch.DrawString(m_GameFontSmall, "Kills: " + iKills.ToString() + " / " + iMaxKills.ToString(), new Vector2(safeArea.Left, safeArea.Top+112) + Vector2.One, Color.Black);
                spriteBatch.DrawString(m_GameFontSmall, "Kills: " + iKills.ToString() + " / " + iMaxKills.ToString(), new Vector2(safeArea.Left, safeArea.Top+112), color);
                color = ((m_Level.GetPlayTime() >= fMaxTime)?Color.LimeGreen:Color.White);
                spriteBatch.DrawString(m_GameFontSmall, "Max Time: " + secstr, new Vector2(safeArea.Left, safeArea.Top+132) + Vector2.One, Color.Black);
                spriteBatch.DrawString(m_GameFontSmall, "Max Time: " + secstr, new Vector2(safeArea.Left, safeArea.Top+132), color);
            }
            // Player 2
            Vector2 size2 = m_GameFontSmall.MeasureString( m_PlayerData2.m_SaveData.m_Name );
            // Player 2's name is right-aligned by subtracting its measured width from the safe
            // area's right edge.
            spriteBatch.DrawString(m_GameFontSmall, m_PlayerData2.m_SaveData.m_Name, new Vector2(safeArea.Right-size2.X, safeArea.Top+20) + Vector2.One, Color.Black);
            spriteBatch.DrawString(m_GameFontSmall, m_PlayerData2.m_SaveData.m_Name, new Vector2(safeArea.Right-size2.X, safeArea.Top+20), Color.Blue);
            for(int iLife=0;iLife<m_Ship2.m_iLives;++iLife)
            {
                // Player 2's lives are mirrored, growing leftward from the right edge. With a
                // 64-pixel picture, the first icon starts at right-64 and the second at right-138.
                spriteBatch.Draw( m_PlayerData2.m_Image, new Vector2(safeArea.Right-((iLife+1)*m_PlayerData2.m_Image.Width)-(10*iLife), safeArea.Top+50), Color.White );
            }
            // Draw max kills and time for coop panic mode
            if( EGameMode.EGM_PANIC_COOP == m_GameData.m_eGameMode)
            {
                // Player 2 has separate stats only in panic cooperative mode, drawn right-aligned
                // under player 2's lives.
                int iKills2=0, iMaxKills2=0;
                float fMaxTime2 = 0.0f;
                iKills2 = m_PlayerData2.m_iPanicCoopKills;
                iMaxKills2 = m_PlayerData2.m_SaveData.m_iMaxPanicCoopKills;
                fMaxTime2 = m_PlayerData2.m_SaveData.m_fMaxPanicCoopTime;
                int timei2 = (int)fMaxTime2;
                int mins2 = timei2 / 60;
                int secs2 = timei2 % 60;
                string secstr2;
                if( secs2 < 10 )
                {
                    secstr2 = mins2.ToString() + ":0" + secs2.ToString();
                }
                else
                {
                    secstr2 = mins2.ToString() + ":" + secs2.ToString();
                }
                Color color = ((iKills2 >= iMaxKills2)?Color.LimeGreen:Color.White);
                string aux = "Kills: " + iKills2.ToString() + " / " + iMaxKills2.ToString();
                // Each string is measured again before drawing, because right alignment depends on
                // its own width.
                size2 = m_GameFontSmall.MeasureString( aux );
                spriteBatch.DrawString(m_GameFontSmall, aux, new Vector2(safeArea.Right-size2.X, safeArea.Top+112) + Vector2.One, Color.Black);
                spriteBatch.DrawString(m_GameFontSmall, aux, new Vector2(safeArea.Right-size2.X, safeArea.Top+112), color);
                color = ((m_Level.GetPlayTime() >= fMaxTime2)?Color.LimeGreen:Color.White);
                aux = "Max Time: " + secstr2;
                size2 = m_GameFontSmall.MeasureString( aux );
                spriteBatch.DrawString(m_GameFontSmall, aux, new Vector2(safeArea.Right-size2.X, safeArea.Top+132) + Vector2.One, Color.Black);
                spriteBatch.DrawString(m_GameFontSmall, aux, new Vector2(safeArea.Right-size2.X, safeArea.Top+132), color);
            }
            // Draw GUI
            DrawGUI( spriteBatch );
            // If the level is completed, draw the message
            if( m_Level.IsLevelCompleted() )
            {
                DrawLevelCompleted( spriteBatch );
            }
            // Draw awards
            m_AwardSystem.Draw( spriteBatch );
            // We are done drawing
            spriteBatch.End();
        }

        /// <summary>
        /// Draws the bottom HUD: the mode name and level in the lower left, and a legend with a
        /// large number in the lower right. That number is enemies left in campaign modes and
        /// elapsed play time in panic modes.
        /// </summary>
        void  DrawGUI( SpriteBatch spriteBatch )
        {
            string strAux;
            Vector2 v2fLegendMeasure = Vector2.Zero;
            Rectangle safeArea = m_Viewport.TitleSafeArea;
            // This offset moves both corner blocks toward the screen center when m_bShowGUI is
            // false.
            float fOffsetX = (m_bShowGUI == false?240.0f:0.0f);
            switch( m_GameData.m_eGameMode )
            {
                case EGameMode.EGM_SOLO:
                case EGameMode.EGM_COOP:
                    if( EGameMode.EGM_SOLO == m_GameData.m_eGameMode )
                    {
                        strAux  = "CAMPAIGN\n";
                    }
                    else
                    {
                        strAux  = "COOP. CAMPAIGN\n";
                    }
                    strAux     += "LEVEL " + m_iCurrentLevel;
                    v2fLegendMeasure = m_GameFontSmall.MeasureString(strAux);
                    // The legend's top-left lands at left + width/2 + offset and bottom - 1.5 ×
                    // height. For example, a 200×40 legend sits at (left+100, bottom-60).
                    spriteBatch.DrawString(m_GameFontSmall, strAux, new Vector2(safeArea.Left+ v2fLegendMeasure.X + fOffsetX,safeArea.Bottom - v2fLegendMeasure.Y) - v2fLegendMeasure / 2 + Vector2.One, Color.Black);
                    spriteBatch.DrawString(m_GameFontSmall, strAux, new Vector2(safeArea.Left+ v2fLegendMeasure.X + fOffsetX,safeArea.Bottom - v2fLegendMeasure.Y) - v2fLegendMeasure / 2, Color.White);
                    strAux = "ENEMIES LEFT";
                    // Enemies marked immortal are subtracted from the count only once play time is
                    // positive. Before play starts they are still counted.
                    int IDeactivatedEnemies = m_Level.GetInmortalEnemies();
                    if(m_Level.GetPlayTime() <= 0.0f)
                    {
                        IDeactivatedEnemies = 0;
                    }
                    // The count adds enemies the Level has not released yet to enemies alive in
                    // the world, minus immortal ones. For example, 5 pending plus 3 alive minus 1
                    // immortal shows 7.
                    int iEnemiesLeft = m_Level.GetEnemiesLeft() + m_World.GetNumEnemies() - IDeactivatedEnemies;
                    if(m_Level.IsLevelCompleted())
                    {
                        // When the level is completed the count is forced to 0, even though Update
                        // may still be removing leftover enemies one per frame.
                        iEnemiesLeft = 0;
                    }
                    v2fLegendMeasure = m_GameFontSmall.MeasureString(strAux);
                    spriteBatch.DrawString(m_GameFontSmall, strAux, new Vector2(safeArea.Right - v2fLegendMeasure.X - fOffsetX, safeArea.Bottom - v2fLegendMeasure.Y - 40) - v2fLegendMeasure / 2 + Vector2.One, Color.Black);
                    spriteBatch.DrawString(m_GameFontSmall, strAux, new Vector2(safeArea.Right - v2fLegendMeasure.X - fOffsetX, safeArea.Bottom - v2fLegendMeasure.Y - 40) - v2fLegendMeasure / 2, Color.White);
                    strAux = iEnemiesLeft.ToString();
                    Vector2 v2fNubersMeasure = m_GameFont.MeasureString(strAux);
                    // The number's X works out so that its center lines up with the center of the
                    // legend above it, and it sits 20 pixels lower than the legend.
                    spriteBatch.DrawString(m_GameFont, strAux, new Vector2(safeArea.Right - v2fLegendMeasure.X/2 - v2fNubersMeasure.X/2 - fOffsetX, safeArea.Bottom - v2fLegendMeasure.Y - 20) - v2fLegendMeasure / 2 + Vector2.One, Color.Black);
                    spriteBatch.DrawString(m_GameFont, strAux, new Vector2(safeArea.Right - v2fLegendMeasure.X/2 - v2fNubersMeasure.X/2 - fOffsetX, safeArea.Bottom - v2fLegendMeasure.Y - 20) - v2fLegendMeasure / 2, Color.White);
                    break;
                case EGameMode.EGM_PANIC_SOLO:
                case EGameMode.EGM_PANIC_COOP:
                    if( EGameMode.EGM_PANIC_SOLO == m_GameData.m_eGameMode )
                    {
                        strAux  = "PANIC\n";
                    }
                    else
                    {
                        strAux  = "COOP. PANIC\n";
                    }
                    v2fLegendMeasure = m_GameFontSmall.MeasureString(strAux);
                    spriteBatch.DrawString(m_GameFontSmall, strAux, new Vector2(safeArea.Left+ v2fLegendMeasure.X + fOffsetX,safeArea.Bottom - v2fLegendMeasure.Y) - v2fLegendMeasure / 2 + Vector2.One, Color.Black);
                    spriteBatch.DrawString(m_GameFontSmall, strAux, new Vector2(safeArea.Left+ v2fLegendMeasure.X + fOffsetX,safeArea.Bottom - v2fLegendMeasure.Y) - v2fLegendMeasure / 2, Color.White);
                    strAux = "TIME";
                    v2fLegendMeasure = m_GameFontSmall.MeasureString(strAux);
                    spriteBatch.DrawString(m_GameFontSmall, strAux, new Vector2(safeArea.Right - v2fLegendMeasure.X - fOffsetX, safeArea.Bottom - v2fLegendMeasure.Y - 40) - v2fLegendMeasure / 2 + Vector2.One, Color.Black);
                    spriteBatch.DrawString(m_GameFontSmall, strAux, new Vector2(safeArea.Right - v2fLegendMeasure.X - fOffsetX, safeArea.Bottom - v2fLegendMeasure.Y - 40) - v2fLegendMeasure / 2, Color.White);
                    // Play time is shown the same way as the panic best times. For example, 75.4 s
                    // is shown as 1:15.
                    int time = (int)m_Level.GetPlayTime();
                    int mins = time / 60;
                    int secs = time % 60;
                    if( secs < 10 )
                    {
                        strAux = mins.ToString() + ":0" + secs.ToString();
                    }
                    else
                    {
                        strAux = mins.ToString() + ":" + secs.ToString();
                    }
                    // v2fNubersMeasure was declared in the campaign case. All switch sections
                    // share one scope, so it is reused here after being assigned.
                    v2fNubersMeasure = m_GameFont.MeasureString(strAux);
                    spriteBatch.DrawString(m_GameFont, strAux, new Vector2(safeArea.Right - v2fLegendMeasure.X/2 - v2fNubersMeasure.X/2 - fOffsetX, safeArea.Bottom - v2fLegendMeasure.Y - 20) - v2fLegendMeasure / 2 + Vector2.One, Color.Black);
                    spriteBatch.DrawString(m_GameFont, strAux, new Vector2(safeArea.Right - v2fLegendMeasure.X/2 - v2fNubersMeasure.X/2 - fOffsetX, safeArea.Bottom - v2fLegendMeasure.Y - 20) - v2fLegendMeasure / 2, Color.White);
                    break;
            }
        }

        /// <summary>
        /// Draws the level-complete screen: an optional saving notice, the rising "LEVEL CLEARED!"
        /// text, and any new level award pictures below it. It is drawn inside Draw's SpriteBatch
        /// Begin/End.
        /// </summary>
        void DrawLevelCompleted( SpriteBatch spriteBatch )
        {
            string strAwardSaving;
            Vector2 strAwardSavingSize;
            // Check if progress is being written on any player device
            if( ( ((EGameMode.EGM_SOLO == m_GameData.m_eGameMode)||(EGameMode.EGM_COOP == m_GameData.m_eGameMode)) &&
                  ((null != m_PlayerData1.m_StorageDevice)&&(m_PlayerData1.m_StorageDevice.IsConnected)) ) ||
                ( ( EGameMode.EGM_COOP == m_GameData.m_eGameMode) &&
                  ( null != m_PlayerData2.m_StorageDevice)&&
                  (m_PlayerData2.m_StorageDevice.IsConnected)) )
            {
                // The notice is shown throughout the level-complete screen whenever a campaign
                // mode has a connected storage device for player 1, or cooperative mode has one
                // for player 2, not only while a write is in progress.
                strAwardSaving = "Saving progress, please don't turn off the console";            
                strAwardSavingSize = m_GameFontSmall.MeasureString(strAwardSaving);
                spriteBatch.DrawString(m_GameFontSmall, strAwardSaving, new Vector2((m_Viewport.Width/2)-(strAwardSavingSize.X/2),150)+Vector2.One, Color.Black);
                spriteBatch.DrawString(m_GameFontSmall, strAwardSaving, new Vector2((m_Viewport.Width/2)-(strAwardSavingSize.X/2),150), Color.Orange);
            }
            string levelCompleted = "LEVEL CLEARED!";
            Vector2 m_Vector = new Vector2(m_Viewport.Width / 2, m_Viewport.Height / 2);
            // Only the X of this centering is kept. Y is replaced next by m_fLevelCompletedFade,
            // so the text slides upward while staying horizontally centered.
            m_Vector -= m_GameFont.MeasureString(levelCompleted) / 2;
            // Make string flow up
            m_Vector.Y = m_fLevelCompletedFade;
            spriteBatch.DrawString(m_GameFont, levelCompleted, m_Vector + Vector2.One, Color.Black);
            spriteBatch.DrawString(m_GameFont, levelCompleted, m_Vector, Color.White);

            switch( m_GameData.m_eGameMode )
            {
                // Solo shows player 1's level award centered under the text. Any award value other
                // than 3 or 2 falls back to the first texture.
                case EGameMode.EGM_SOLO:
                    // Award and current level
                    if(m_PlayerData1.m_bNewLevelAward)
                    {
                        // This index reads the award value ManageSaveData just wrote for this
                        // level, so the picture matches the tier earned.
                        int iAward = m_PlayerData1.m_SaveData.m_aLevelAwards[m_iCurrentLevel-1];
                        Texture2D texAward = null;
                        if( iAward == 3 )
                        {
                            texAward = m_TexLevelAward3;
                        }
                        else if( iAward == 2 )
                        {
                            texAward = m_TexLevelAward2;
                        }
                        else
                        {
                            texAward = m_TexLevelAward1;
                        }
                        spriteBatch.Draw( texAward, new Vector2( m_Viewport.Width / 2 - texAward.Width / 2, m_Vector.Y+100 ), Color.White );
                    }
                    break;
                case EGameMode.EGM_COOP:
                    // Award player 1
                    if(m_PlayerData1.m_bNewLevelAward)
                    {
                        // The text's X is reused as a spacing value. With a 1280-wide screen and
                        // 400-wide text, X is 440, so player 1's award is centered at 420 and
                        // player 2's at 860, on either side of center.
                        int iAward = m_PlayerData1.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel-1];
                        Texture2D texAward = null;
                        if( iAward == 3 )
                        {
                            texAward = m_TexLevelAward3;
                        }
                        else if( iAward == 2 )
                        {
                            texAward = m_TexLevelAward2;
                        }
                        else
                        {
                            texAward = m_TexLevelAward1;
                        }
                        spriteBatch.Draw( texAward, new Vector2( m_Viewport.Width / 2 - m_Vector.X / 2 - texAward.Width / 2, m_Vector.Y+100 ), Color.White );
                    }
                    // Award player 2
                    if(m_PlayerData2.m_bNewLevelAward)
                    {
                        int iAward = m_PlayerData2.m_SaveData.m_aLevelCooperativeAwards[m_iCurrentLevel-1];
                        Texture2D texAward = null;
                        if( iAward == 3 )
                        {
                            texAward = m_TexLevelAward3;
                        }
                        else if( iAward == 2 )
                        {
                            texAward = m_TexLevelAward2;
                        }
                        else
                        {
                            texAward = m_TexLevelAward1;
                        }
                        spriteBatch.Draw( texAward, new Vector2( m_Viewport.Width / 2 + m_Vector.X / 2 - texAward.Width / 2, m_Vector.Y+100 ), Color.White );
                    }
                    break;
            }
        }

        /// <summary>
        /// Plays a hit sound placed at the ship with the camera as listener, calls Die on the ship,
        /// then sets vibration flags that UpdateVibration runs for about half a second.
        /// </summary>
        public void KillPlayer( Player player, PlayerData playerData )
        {
            // Create audio emitter from position
            AudioEmitter audioEmitter   = new AudioEmitter();
            audioEmitter.Position       = player.m_v3fPosition;
            // Create list of listeners
            AudioListener audioListener = new AudioListener();
            audioListener.Position      = m_Camera.m_v3fPosition;
            // The cue is given the listener and emitter positions, so its position is heard
            // relative to the camera.
            m_SoundBank.PlayCue( "Gameplay_hit", audioListener, audioEmitter );
            // Kill player
            player.Die();
            // If solo, vibrate only the side of the player
            if( (EGameMode.EGM_SOLO == m_GameData.m_eGameMode ) ||
                (EGameMode.EGM_PANIC_SOLO == m_GameData.m_eGameMode ) )
            {
                // In solo modes both PlayerData entries may share one pad. The left motor marks
                // player 1 and the right motor marks player 2, so one controller signals which
                // ship died.
                playerData.m_bVibrateLeft  = ( playerData == m_PlayerData1 );
                playerData.m_bVibrateRight = ( playerData == m_PlayerData2 );
            }
            else
            {
                // In cooperative modes each player has a pad, so both motors on the dying player's
                // pad vibrate.
                playerData.m_bVibrateLeft  = true;
                playerData.m_bVibrateRight = true;
            }
        }

        /// <summary>
        /// Removes an enemy with effects and returns the number of enemies left, which
        /// ManageCollisions uses as its new loop bound.
        /// </summary>
        public int KillEnemy( Enemy enemy )
        {
            // Kill enemy
            Camera camera = m_World.m_CurrentCamera;
            // The enemy's world position is projected into screen pixels with the current camera's
            // matrices, because the particle emitter works in 2D screen space. Identity is passed
            // as the world matrix since the position is already in world space.
            Vector3 pos = m_Viewport.Project(enemy.m_v3fPosition, camera.m_ProjMatrix, 
                                                                        camera.m_ViewMatrix, Matrix.Identity);
            Vector2 texturePosition = new Vector2(pos.X, pos.Y);
            // Calculate color depending on target player
            Color color = Color.Black;
            if( enemy.m_TargetPlayer == m_Ship1 )
            {
                // Enemies chasing ship 1 burst blue and enemies chasing ship 2 burst red, the
                // opposite of each target ship's own color. Untargeted enemies burst black.
                color = Color.Blue;
            }
            else if( enemy.m_TargetPlayer == m_Ship2 )
            {
                color = Color.Red;
            }
            m_ParticleEmitter2d.AddParticle( texturePosition, color );
            // Play sound
            // Create audio emitter from position
            AudioEmitter audioEmitter   = new AudioEmitter();
            audioEmitter.Position       = enemy.m_v3fPosition;
            // Create list of listeners
            AudioListener audioListener = new AudioListener();
            audioListener.Position      = m_Camera.m_v3fPosition;
            m_SoundBank.PlayCue( "Gameplay_enemykilled", audioListener, audioEmitter );
            // Remove the enemy
            m_World.EraseEnemy( enemy );
            // The count is read after the enemy is erased, so it already excludes the enemy just
            // removed.
            return m_World.GetNumEnemies();
        }

        /// <summary>
        /// Ships kill each other on contact unless either is invulnerable. The ship an enemy is not
        /// chasing destroys it on contact. An untargeted enemy kills any vulnerable ship it
        /// touches. An enemy reaching its target kills that ship, unless the target is
        /// invulnerable, in which case the enemy dies.
        /// </summary>
        private void ManageCollisions()
        {
            // Check invulnerability
            bool bInvulnerable = (m_Ship1.IsInvulnerable()||m_Ship2.IsInvulnerable());
            // Cross dead
            if( (m_Ship1.CollidesWithMe( m_Ship2.m_v3fPosition, m_Ship2.GetRadius() ))&&
                (!bInvulnerable))
            {
                // Both tests use the same flag and run independently, so one contact can kill both
                // ships in the same frame.
                KillPlayer( m_Ship2, m_PlayerData2 );
            }
            if( ( m_Ship2.CollidesWithMe( m_Ship1.m_v3fPosition, m_Ship1.GetRadius() )) &&
                (!bInvulnerable))
            {
                KillPlayer( m_Ship1, m_PlayerData1 );
            }
            // Kill enemy with any player
            int iNumEnemies = m_World.GetNumEnemies();
            Enemy enemy = null;
            int iEnemy  = 0;
            Player player;
            bool bErase;
            bool bCollidesPlayer1, bCollidesPlayer2;
            bool bCollides;
            // The index advances only when nothing was erased, and the bound is refreshed from
            // KillEnemy. After an erase, the same index is checked again against the shorter list.
            // For example, with 4 enemies, killing enemy 1 leaves 3 and index 1 is checked again.
            while( iEnemy < iNumEnemies )
            {
                enemy = m_World.GetEnemy(iEnemy);
                player = enemy.GetTargetPlayer();
                bErase = false;
                bCollidesPlayer1 = false;
                bCollidesPlayer2 = false;
                // Collision with player needs to check if enemy is sharpen and if
                // it is not blinking because it is reappearing
                if( !enemy.IsSharpen() )
                {
                    // A ship cannot destroy the enemy chasing it; only the other ship can.
                    // Sharpened enemies cannot be destroyed by touch at all.
                    bCollidesPlayer1 = ((player != m_Ship1 )&& ( m_Ship1.CollidesWithMe( enemy.m_v3fPosition,
                                                                        enemy.GetRadius() ) ));
                    bCollidesPlayer2 = ((player != m_Ship2 )&& ( m_Ship2.CollidesWithMe( enemy.m_v3fPosition,
                                                                        enemy.GetRadius() ) ));
                }
                // Trigger collision with every player and enemy
                bCollides  = ((!enemy.IsSpawning())&& ( ( ( bCollidesPlayer1 ) || ( bCollidesPlayer2 ) )));
                // Spawning enemies cannot be destroyed. Untargeted enemies are never erased here
                // even when touched; they go to the branch below that kills ships instead.
                if(bCollides)
                {
                    if( null != player )
                    {
                        bErase = true;
                    }
                }
                // Erase enemy if kill collision
                if( bErase )
                {
                    // Redo num enemies
                    iNumEnemies = KillEnemy( enemy );
                    // Check collision type
                    if(( EGameMode.EGM_PANIC_SOLO == m_GameData.m_eGameMode ) ||
                       ( EGameMode.EGM_PANIC_COOP == m_GameData.m_eGameMode ) )
                    {
                        if( EGameMode.EGM_PANIC_SOLO == m_GameData.m_eGameMode )
                        {
                            // In panic solo every kill counts for player 1, whichever ship made
                            // it.
                            m_PlayerData1.AddSoloKill();
                        }
                        // Only in copperative
                        else if( EGameMode.EGM_PANIC_COOP == m_GameData.m_eGameMode )
                        {
                            // If both ships touch the enemy in the same frame, player 1 gets the
                            // cooperative kill.
                            if( bCollidesPlayer1 )
                            {
                                m_PlayerData1.AddCoopKill();
                            }
                            else if( bCollidesPlayer2 )
                            {
                                m_PlayerData2.AddCoopKill();
                            }
                        }
                    }
                }
                // Collide with the rest of players
                else if(null == player)
                {
                    // Player 1
                    if( ( false == m_Ship1.IsInvulnerable() ) &&
                        ( enemy.CollidesWithMe( m_Ship1.m_v3fPosition, m_Ship1.GetRadius() )) )
                    {
                        // Untargeted enemies are not removed when they kill, so they can keep
                        // killing on later frames.
                        KillPlayer( m_Ship1, m_PlayerData1 );
                    }
                    // Player 2
                    if( ( false == m_Ship2.IsInvulnerable() ) &&
                        (enemy.CollidesWithMe( m_Ship2.m_v3fPosition, m_Ship2.GetRadius() ) ) )
                    {
                        KillPlayer( m_Ship2, m_PlayerData2 );
                    }
                }
                // Enemy collides with target
                else if( enemy.CollidesWithTarget() )
                {
                    // Get player
                    PlayerData data = ((player == m_Ship1)?(m_PlayerData1):(m_PlayerData2));
                    // Any target other than ship 1 is credited to player 2's record.
                    if( false == player.IsInvulnerable())
                    {
                        KillPlayer( player, data );
                    }
                    else
                    {
                        // Kill enemy
                        bErase = true;
                        if( EGameMode.EGM_PANIC_SOLO == m_GameData.m_eGameMode )
                        {
                            // An enemy that reaches an invulnerable target dies, and the target's
                            // player gets the panic kill.
                            data.AddSoloKill();
                        }
                        else if( EGameMode.EGM_PANIC_COOP == m_GameData.m_eGameMode )
                        {
                            data.AddCoopKill();
                        }
                        // Redo num enemies
                        iNumEnemies = KillEnemy( enemy );
                    }
                }
                // Advance enemy
                if(!bErase)
                {
                    // The enemy at this index is still in the list, so the loop moves on to the
                    // next one.
                    ++iEnemy;
                }
            }
        }

    }
}
