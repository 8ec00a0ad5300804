/*
 * Presents the game-mode menu. Each of the four mode entries writes the mode, start level 1 and
 * the controlling pad into one GameModeData. Solo and panic go straight to a SelectLevelScreen,
 * while cooperative and panic cooperative first push an AskNewPlayerScreen and continue from its
 * Accepted event with the second player's pad. Exit is wired to the base menu's cancel handler.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace DualZone360
{
    class GameModeScreen : MenuScreen
    {
        GraphicsDeviceManager m_Graphics;
        Game m_Game;
        /// <summary>
        /// Filled in by the selection handlers before it is handed to SelectLevelScreen; it holds
        /// an invalid mode and level 0 until a mode is chosen.
        /// </summary>
        GameModeData m_GameData;

        public GameModeScreen(Game game, GraphicsDeviceManager graphics) : base("Game Mode")
        {
            m_Game = game;
            m_Graphics = graphics;

            // Create our menu entries.
            MenuEntry campaignGameMenuEntry = new MenuEntry("Campaign");
            MenuEntry coopGameMenuEntry = new MenuEntry("Cooperative");
            MenuEntry panicMenuEntry = new MenuEntry("Panic");
            MenuEntry panicCoopMenuEntry = new MenuEntry("Panic Cooperative");            
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            // Hook up menu event handlers.
            campaignGameMenuEntry.Selected += SoloMenuEntrySelected;
            coopGameMenuEntry.Selected += CoopMenuEntrySelected;
            panicMenuEntry.Selected += PanicMenuEntrySelected;
            panicCoopMenuEntry.Selected += PanicCoopMenuEntrySelected;
            exitMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(campaignGameMenuEntry);
            MenuEntries.Add(coopGameMenuEntry);
            MenuEntries.Add(panicMenuEntry);
            MenuEntries.Add(panicCoopMenuEntry);
            MenuEntries.Add(exitMenuEntry);
            
            // Init game mode data
            m_GameData = new GameModeData();
            m_GameData.m_eGameMode = EGameMode.EGM_INVALID;
            m_GameData.m_iStartLevel = 0;
            m_GameData.m_Player1 = 0;
            m_GameData.m_Player2 = 0;
        }

        /// <summary>
        /// Solo play puts the controlling pad in both player slots; the cast needs
        /// ControllingPlayer to hold a value.
        /// </summary>
        private void SoloMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            m_GameData.m_eGameMode = EGameMode.EGM_SOLO;
            m_GameData.m_iStartLevel = 1;
            m_GameData.m_Player1 = (PlayerIndex)ControllingPlayer;
            m_GameData.m_Player2 = (PlayerIndex)ControllingPlayer;

            // Go to level selection
            SelectLevelScreen selectLevelScreen = new SelectLevelScreen(m_GameData, m_Game, m_Graphics);
            ScreenManager.AddScreen(selectLevelScreen, ControllingPlayer);
        }

        /// <summary>
        /// Player 2 is left unset here, and the mode stays EGM_COOP until the ask screen's Accepted
        /// handler fills in the second pad.
        /// </summary>
        private void CoopMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Init game data
            m_GameData.m_eGameMode = EGameMode.EGM_COOP;
            m_GameData.m_iStartLevel = 1;
            m_GameData.m_Player1 = (PlayerIndex)ControllingPlayer;

            // Ask for Player 2
            AskNewPlayerScreen askScreen = new AskNewPlayerScreen("Player 2: Press ");
            askScreen.Accepted += ConfirmAskNewPlayerScreenAccepted;
            ScreenManager.AddScreen(askScreen, ControllingPlayer);
        }

        private void PanicMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            m_GameData.m_eGameMode = EGameMode.EGM_PANIC_SOLO;
            m_GameData.m_iStartLevel = 1;
            m_GameData.m_Player1 = (PlayerIndex)ControllingPlayer;
            m_GameData.m_Player2 = (PlayerIndex)ControllingPlayer;

            // Go to level selection
            SelectLevelScreen selectLevelScreen = new SelectLevelScreen(m_GameData, m_Game, m_Graphics);
            ScreenManager.AddScreen(selectLevelScreen, ControllingPlayer);
        }

        /// <summary>
        /// Same flow as cooperative, differing only in the mode, which the shared Accepted handler
        /// keeps.
        /// </summary>
        private void PanicCoopMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Init game data
            m_GameData.m_eGameMode = EGameMode.EGM_PANIC_COOP;
            m_GameData.m_iStartLevel = 1;
            m_GameData.m_Player1 = (PlayerIndex)ControllingPlayer;

            // Ask new player
            AskNewPlayerScreen askScreen = new AskNewPlayerScreen("Player 2: Press ");
            askScreen.Accepted += ConfirmAskNewPlayerScreenAccepted;
            ScreenManager.AddScreen(askScreen, ControllingPlayer);
        }

        /// <summary>
        /// Runs when the second player confirms on the ask screen, and e.PlayerIndex is the pad
        /// that pressed. m_eGameMode stays as set by whichever coop entry opened the screen, so
        /// this one handler serves both coop modes.
        /// </summary>
        void ConfirmAskNewPlayerScreenAccepted(object sender, PlayerIndexEventArgs e)
        {
            m_GameData.m_iStartLevel = 1;
            m_GameData.m_Player1 = (PlayerIndex)ControllingPlayer;
            m_GameData.m_Player2 = (PlayerIndex)e.PlayerIndex;
            SelectLevelScreen selectLevelScreen = new SelectLevelScreen(m_GameData, m_Game, m_Graphics);
            ScreenManager.AddScreen(selectLevelScreen, ControllingPlayer);
        }
    }
}
