/*
 * Builds the root menu with Play, Awards, Credits and Exit entries, and opens a new screen for the
 * selecting player on each choice. It keeps the game and graphics device manager only to pass them
 * on to the game mode screen. The Exit entry is wired to OnCancel, which asks for confirmation in
 * a message box before the game exits. The back button is disabled on this menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace DualZone360
{
    class MainMenuScreen : MenuScreen
    {
        private GraphicsDeviceManager m_Graphics;
        private Game m_Game;

        public MainMenuScreen(Game game, GraphicsDeviceManager graphics)
            : base("")
        {
            m_Game = game;
            m_Graphics = graphics;

            // Disable back button in main menu.
            m_bBackButtonEnabled = false;

            // Create our menu entries.
            MenuEntry playGameMenuEntry = new MenuEntry("Play");
            MenuEntry awardsMenuEntry = new MenuEntry("Awards");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            // Hook up menu event handlers.
            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            awardsMenuEntry.Selected += AwardsMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            // Exit reuses OnCancel, so choosing it shows the same confirmation prompt as
            // cancelling.
            exitMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(awardsMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

         public override void LoadContent()
         {
             base.LoadContent();
             // Marks the menu song as the selected song when this menu loads.
             ScreenManager.m_SelectedSong = ScreenManager.m_MenuSong;
         }
        
        // Event handler for when the Play Game menu entry is selected.
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
           // The stored game and graphics objects are passed on here.
           ScreenManager.AddScreen(new GameModeScreen(m_Game, m_Graphics),e.PlayerIndex);
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(),e.PlayerIndex);
        }

        void AwardsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new AwardsMenuScreen(),e.PlayerIndex);
        }

        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsMenuScreen(),e.PlayerIndex);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Exit the game?", false);

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        /// <summary>
        /// Runs only when the player accepts the exit prompt.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }
    }
}
