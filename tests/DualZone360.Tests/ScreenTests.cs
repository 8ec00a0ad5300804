using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DualZone360.Tests
{
    [Collection("Game")]
    public class ScreenTests
    {
        const int A = 0, B = 1, Start = 6, Up = 11, Down = 12;

        readonly GameFixture m_Game;

        public ScreenTests(GameFixture game)
        {
            m_Game = game;
        }

        string[] Entries<T>() where T : MenuScreen
        {
            return m_Game.Run(() => GameFixture.Entries(m_Game.Top<T>()).Select(e => e.Text).ToArray());
        }

        /// <summary>
        /// Job 1: select opens Game Mode, Awards and Credits from the main menu, which goes hidden
        /// under them (they are not popups); B comes back to it.
        /// </summary>
        [Fact]
        public void MainMenuOpensItsScreensAndCancelComesBack()
        {
            m_Game.ToMainMenu();
            MainMenuScreen main = m_Game.Top<MainMenuScreen>();

            m_Game.Press(0, A);
            m_Game.WaitFor<GameModeScreen>();
            Assert.Equal(ScreenState.Hidden, main.ScreenState);
            m_Game.Press(0, B);
            m_Game.WaitFor<MainMenuScreen>();

            m_Game.Press(0, Down);
            m_Game.Press(0, A);
            m_Game.WaitFor<AwardsMenuScreen>();
            m_Game.Press(0, B);
            m_Game.WaitFor<MainMenuScreen>();

            m_Game.Press(0, Down);
            m_Game.Press(0, A);
            m_Game.WaitFor<CreditsMenuScreen>();
            m_Game.Press(0, B);
            m_Game.WaitFor<MainMenuScreen>();
            Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen" }, m_Game.Run(() => m_Game.ScreenNames()));
        }

        /// <summary>
        /// Job 2 and menu wrap-around: up from Play reaches Exit, which asks "Exit the game?" over
        /// the menu (a popup, so the menu stays active); cancel keeps the menu, accept ends the game.
        /// The exit is cancelled through Game.Exiting so the shared game lives on.
        /// </summary>
        [Fact]
        public void ExitAsksAndAcceptingEndsTheGame()
        {
            m_Game.ToMainMenu();
            int exiting = 0;
            EventHandler<ExitingEventArgs> onExiting = (s, e) => { exiting++; e.Cancel = true; };
            m_Game.Run(() => m_Game.Game.Exiting += onExiting);
            try
            {
                m_Game.Press(0, Up);
                m_Game.Press(0, A);
                m_Game.WaitFor<MessageBoxScreen>();
                Assert.Equal("Exit the game?", GameFixture.Field<string>(m_Game.Top<MessageBoxScreen>(), "message"));
                Assert.Equal(ScreenState.Active, m_Game.Top<MainMenuScreen>().ScreenState);

                m_Game.Press(0, B);
                m_Game.WaitFor<MainMenuScreen>();
                m_Game.Frames(2);
                Assert.Equal(0, exiting);

                m_Game.Press(0, A);
                m_Game.WaitFor<MessageBoxScreen>();
                m_Game.Press(0, A);
                m_Game.Until(() => exiting > 0);
            }
            finally
            {
                m_Game.Run(() => m_Game.Game.Exiting -= onExiting);
            }
        }

        /// <summary>
        /// Job 3: Start in play opens "Paused"; Resume goes back to play, Quit to the main menu.
        /// </summary>
        [Fact]
        public void PauseResumesOrQuits()
        {
            m_Game.ToMainMenu();
            m_Game.StartPlay(0);
            m_Game.Press(0, Start);
            m_Game.WaitFor<PauseMenuScreen>();
            Assert.Equal(new[] { "Resume Game", "Quit" }, Entries<PauseMenuScreen>());
            m_Game.Press(0, A);
            m_Game.WaitFor<GameplayScreen>();

            m_Game.Press(0, Start);
            m_Game.WaitFor<PauseMenuScreen>();
            m_Game.Press(0, Down);
            m_Game.Press(0, A);
            m_Game.WaitFor<MainMenuScreen>();
            Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen" }, m_Game.Run(() => m_Game.ScreenNames()));
        }

        /// <summary>
        /// Job 4: when a ship loses its last life "Retry Level?" opens, which B can't leave, and
        /// Retry restarts the level with both ships on full lives.
        /// </summary>
        [Fact]
        public void GameOverOffersRetryWithFullLives()
        {
            m_Game.ToMainMenu();
            m_Game.StartPlay(0);
            GameMode mode = m_Game.Run(() => m_Game.Mode);
            Player[] ships = new[] { "m_Ship1", "m_Ship2" }.Select(f => GameFixture.Field<Player>(mode, f)).ToArray();
            m_Game.Run(() => { ships[0].Die(); ships[0].Die(); ships[0].Die(); });

            m_Game.WaitFor<PauseMenuScreen>();
            Assert.Equal(new[] { "Retry", "Quit" }, Entries<PauseMenuScreen>());
            m_Game.Press(0, B);
            m_Game.WaitFor<PauseMenuScreen>();

            m_Game.Press(0, A);
            m_Game.WaitFor<GameplayScreen>();
            Assert.Equal(new[] { 3, 3 }, m_Game.Run(() => ships.Select(s => s.m_iLives).ToArray()));
            Assert.False(m_Game.Run(() => mode.IsGameOver()));
        }

        /// <summary>
        /// Job 5 and menu wrap-around: up from Campaign reaches Exit, which returns to the main menu.
        /// </summary>
        [Fact]
        public void GameModeExitReturnsToTheMainMenu()
        {
            m_Game.ToMainMenu();
            m_Game.Press(0, A);
            m_Game.WaitFor<GameModeScreen>();
            m_Game.Press(0, Up);
            m_Game.Press(0, A);
            m_Game.WaitFor<MainMenuScreen>();
            Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen" }, m_Game.Run(() => m_Game.ScreenNames()));
        }

        /// <summary>
        /// EndGameScreen: outside the trial (a test's own setting) the levels run on to 50, and
        /// finishing 50 ends the game; select goes back to the main menu.
        /// </summary>
        [Fact]
        public void FinishingLevelFiftyEndsTheGame()
        {
            m_Game.ToMainMenu();
            m_Game.Run(() => Guide.SimulateTrialMode = false);
            m_Game.StartPlay(0);
            Assert.Equal(Enumerable.Range(2, 49).Append(50),
                         m_Game.Run(() => Enumerable.Range(0, 50).Select(i => { m_Game.Mode.StartNextLevel(); return m_Game.Mode.GetCurrentLevel(); }).ToArray()));
            Play.FinishLevel(m_Game);
            m_Game.WaitFor<EndGameScreen>();
            m_Game.Press(0, A);
            m_Game.WaitFor<MainMenuScreen>();
            Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen" }, m_Game.Run(() => m_Game.ScreenNames()));
        }

        /// <summary>A bare screen whose transitions take the given time.</summary>
        class TimedScreen : GameScreen
        {
            public TimedScreen(TimeSpan time)
            {
                TransitionOnTime = time;
                TransitionOffTime = time;
            }
        }

        /// <summary>
        /// A screen comes on to Active, goes off to Hidden while covered, and once exiting stays
        /// until its TransitionOffTime has passed, or goes at once when that is zero.
        /// </summary>
        [Fact]
        public void ScreensTransitionAndLeave()
        {
            m_Game.ToMainMenu();
            m_Game.Run(() =>
            {
                GameTime quarter = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.25));
                TimedScreen screen = new TimedScreen(TimeSpan.FromSeconds(0.5));
                m_Game.Screens.AddScreen(screen, null);

                ScreenState[] states = new[] { false, false, true, true, false, false }.Select(covered =>
                {
                    screen.Update(quarter, false, covered);
                    return screen.ScreenState;
                }).ToArray();
                Assert.Equal(new[] { ScreenState.TransitionOn, ScreenState.Active, ScreenState.TransitionOff,
                                     ScreenState.Hidden, ScreenState.TransitionOn, ScreenState.Active }, states);

                screen.ExitScreen();
                screen.Update(quarter, false, false);
                Assert.Contains(screen, m_Game.Screens.GetScreens());
                screen.Update(quarter, false, false);
                Assert.DoesNotContain(screen, m_Game.Screens.GetScreens());

                TimedScreen instant = new TimedScreen(TimeSpan.Zero);
                m_Game.Screens.AddScreen(instant, null);
                instant.ExitScreen();
                Assert.DoesNotContain(instant, m_Game.Screens.GetScreens());
            });
        }

        /// <summary>
        /// Input rules: a held button counts once (A held through the opening of Game Mode does not
        /// pick Campaign); the main menu takes any pad and passes on which one pressed, so Game Mode
        /// opened from pad Two ignores pad One; a dropped pad reads as just disconnected for one
        /// frame only, and re-attached pads are One and Two again.
        /// </summary>
        [Fact]
        public void InputTakesNewPressesFromTheControllingPadAndSeesDisconnects()
        {
            m_Game.ToMainMenu();
            m_Game.Run(() => VirtualGamePads.SetButton(0, A, true));
            m_Game.WaitFor<GameModeScreen>();
            m_Game.Frames(10);
            m_Game.Run(() => VirtualGamePads.SetButton(0, A, false));
            m_Game.Frames(2);
            Assert.Equal("GameModeScreen", m_Game.Run(() => m_Game.ScreenNames().Last()));
            m_Game.Press(0, B);
            m_Game.WaitFor<MainMenuScreen>();

            m_Game.Press(1, A);
            m_Game.WaitFor<GameModeScreen>();
            Assert.Equal(PlayerIndex.Two, m_Game.Top<GameModeScreen>().ControllingPlayer);
            m_Game.Press(0, B);
            m_Game.Frames(40);
            Assert.Equal("GameModeScreen", m_Game.Run(() => m_Game.ScreenNames().Last()));
            m_Game.Press(1, B);
            m_Game.WaitFor<MainMenuScreen>();

            InputState input = new InputState();
            Func<bool[]> step = () => { m_Game.Frames(1); return m_Game.Run(() => { input.Update(); return new[] { input.CurrentGamePadStates[1].IsConnected, input.GamePadWasConnected[1] }; }); };
            step();
            m_Game.Run(() => VirtualGamePads.Detach(1));
            bool[] dropped = step();
            for (int i = 0; dropped[0] && i < 10; i++)
                dropped = step();
            bool[] after = step();

            // Re-attached before the checks, so a failure leaves the pads as they were. X does
            // nothing in the menu; pressed on the re-attached pad, only pad Two shows it.
            m_Game.Run(() => { VirtualGamePads.Attach(); VirtualGamePads.SetButton(1, 2, true); });
            m_Game.Until(() => GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.X));
            Assert.True(m_Game.Run(() => GamePad.GetState(PlayerIndex.One).IsConnected && GamePad.GetState(PlayerIndex.One).IsButtonUp(Buttons.X)));
            m_Game.Run(() => VirtualGamePads.SetButton(1, 2, false));
            Assert.Equal(new[] { false, true }, dropped);
            Assert.Equal(new[] { false, false }, after);
        }
    }
}
