using Microsoft.Xna.Framework;

namespace DualZone360
{
    /// <summary>
    /// Popup menu over the darkened game. The first entry resumes the game, or after a game over
    /// restarts the level; "Quit" abandons the run and goes back to the main menu. After a game
    /// over there is nothing to resume, so cancel is off.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        GameMode m_GameMode;
        bool m_bGameOver;
        Game m_Game;
        GraphicsDeviceManager m_Graphics;

        public PauseMenuScreen(GameMode gameMode, bool bGameOver, string title, string firstEntryText, Game game, GraphicsDeviceManager graphics)
            : base(title)
        {
            m_GameMode = gameMode;
            m_bGameOver = bGameOver;
            m_Game = game;
            m_Graphics = graphics;

            // As a popup, the game beneath stays drawn.
            IsPopup = true;
            m_bBackButtonEnabled = !bGameOver;

            MenuEntry firstMenuEntry = new MenuEntry(firstEntryText);
            MenuEntry quitMenuEntry = new MenuEntry("Quit");

            firstMenuEntry.Selected += FirstMenuEntrySelected;
            quitMenuEntry.Selected += QuitMenuEntrySelected;

            MenuEntries.Add(firstMenuEntry);
            MenuEntries.Add(quitMenuEntry);
        }

        void FirstMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Restarting resets the lives, so the game is no longer over when play goes on.
            if (m_bGameOver)
            {
                m_GameMode.RestartLevel();
            }

            ExitScreen();
        }

        /// <summary>
        /// Abandoning keeps panic records but gives no campaign medal or unlock. After a game over
        /// the results are already saved, and this call does nothing more.
        /// </summary>
        void QuitMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            m_GameMode.ManageSaveData(true);

            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen(m_Game, m_Graphics));
        }

        public override void Draw(GameTime gameTime)
        {
            // Darken down the game drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);
        }
    }
}
