/*
 * Builds the top-level menu with Play, Awards, Credits and Exit entries. Each entry is wired to a
 * handler that pushes another screen for the player who chose it. Play opens the game-mode screen
 * with the game and graphics manager kept here. Exit and cancelling both open an exit
 * confirmation, and accepting it ends the game.
 */
using Microsoft.Xna.Framework;

namespace DualZone360
{
    class MainMenuScreen : MenuScreen
    {
        Game m_Game;
        GraphicsDeviceManager m_Graphics;

        public MainMenuScreen(Game game, GraphicsDeviceManager graphics) :
        base("")
        {
            m_Game = game;
            m_Graphics = graphics;
            // Clears the base menu's back-button flag; leaving this menu goes through the exit
            // prompt instead.
            m_bBackButtonEnabled = false;

            MenuEntry playGameMenuEntry = new MenuEntry("Play");      
            MenuEntry awardsMenuEntry = new MenuEntry("Awards");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            awardsMenuEntry.Selected += AwardsMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            exitMenuEntry.Selected += OnCancel;

            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(awardsMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // Selects the menu song each time this screen loads its content.
            ScreenManager.m_SelectedSong = ScreenManager.m_MenuSong;
        }
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new GameModeScreen(m_Game, m_Graphics),e.PlayerIndex);
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
        }

        void AwardsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new AwardsMenuScreen(), e.PlayerIndex);
        }

        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsMenuScreen(), e.PlayerIndex);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The prompt is added on top for the same player. Only its Accepted event is handled,
            // so nothing here runs if the player declines.
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(
                "Exit the game?", false);

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;
            
            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }
    }
}
