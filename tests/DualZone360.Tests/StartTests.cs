using System.Linq;
using Xunit;

namespace DualZone360.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture m_Game;

        public StartTests(GameFixture game)
        {
            m_Game = game;
        }

        /// <summary>
        /// The game starts on its splash screen, which gives way to the background and the main
        /// menu with its four entries.
        /// </summary>
        [Fact]
        public void SplashGivesWayToTheMainMenu()
        {
            Assert.Equal(new[] { "SplashScreen" }, m_Game.StartScreens[0]);
            Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen" }, m_Game.StartScreens.Last());

            m_Game.ToMainMenu();
            Assert.Equal(new[] { "Play", "Awards", "Credits", "Exit" },
                         m_Game.Run(() => GameFixture.Entries(m_Game.Top<MainMenuScreen>()).Select(e => e.Text).ToArray()));
        }
    }
}
