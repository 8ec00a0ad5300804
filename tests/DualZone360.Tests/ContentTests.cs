using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace DualZone360.Tests
{
    [Collection("Game")]
    public class ContentTests
    {
        readonly GameFixture m_Game;

        public ContentTests(GameFixture game)
        {
            m_Game = game;
        }

        /// <summary>
        /// The screen manager's shared content loaded at start, and every game mode loads its
        /// world (models, effect, textures, fonts) and runs and draws a frame of its first level.
        /// </summary>
        [Fact]
        public void EveryGameModeLoadsItsContent()
        {
            m_Game.ToMainMenu();
            m_Game.Run(() =>
            {
                ScreenManager screens = m_Game.Screens;
                Assert.All(new object[] { screens.FontButtons, screens.m_SoundBankGameplay, screens.m_GameplaySong }, Assert.NotNull);
                foreach (EGameMode mode in new[] { EGameMode.EGM_SOLO, EGameMode.EGM_COOP, EGameMode.EGM_PANIC_SOLO, EGameMode.EGM_PANIC_COOP })
                {
                    GameMode gameMode = Play.NewGameMode(m_Game, mode);
                    gameMode.RestartLevel();
                    gameMode.Update(1 / 60f);
                    gameMode.Draw(screens.SpriteBatch);
                    gameMode.End();
                }
            });
        }

        /// <summary>
        /// A move on the main menu starts its cue in the XACT engine (MonoGame keeps the playing
        /// cues in the engine's internal ActiveCues; nothing public lists them).
        /// </summary>
        [Fact]
        public void AMenuMovePlaysItsCue()
        {
            m_Game.ToMainMenu();
            m_Game.Run(() => VirtualGamePads.SetButton(0, 12, true));
            m_Game.Until(() => GameFixture.Field<System.Collections.Generic.List<Cue>>(m_Game.Screens.m_AudioEngine, "ActiveCues").Any(c => c.Name == "Interface_OptionChange"), 3);
            m_Game.Run(() => VirtualGamePads.SetButton(0, 12, false));
            m_Game.Press(0, 11);
        }

        /// <summary>
        /// A frame of the first campaign level shows the grey arena with the red ship and the blue
        /// ship where the camera sees them.
        /// </summary>
        [Fact]
        public void APlayedFrameShowsTheArenaAndBothShips()
        {
            m_Game.ToMainMenu();
            m_Game.ToMode(0);
            m_Game.Press(0, 0);
            m_Game.AcceptBriefing();
            Color[] frame = Play.Frame(m_Game);
            Vector2[] at = m_Game.Run(() => new[] { GameFixture.Field<Player>(m_Game.Mode, "m_Ship1").m_v3fPosition,
                                                    GameFixture.Field<Player>(m_Game.Mode, "m_Ship2").m_v3fPosition, Vector3.Zero }
                                                 .Select(p => Play.OnScreen(m_Game, p)).ToArray());
            Assert.True(Near(frame, at[0], c => c.R > 2 * c.G && c.R > 2 * c.B), "red ship");
            Assert.True(Near(frame, at[1], c => c.B > 2 * c.R && c.B > 2 * c.G), "blue ship");
            Assert.True(Near(frame, at[2], c => c.R > 40 && c.R == c.G && c.G == c.B), "grey arena");
        }

        /// <summary>
        /// Sprites blend as XNA 3.1 drew them, by straight alpha: once ship 1's invulnerability has
        /// run out in Campaign, the corners of its 32-pixel spawn billboard show the grey arena
        /// and no tint of the ship's colour.
        /// </summary>
        [Fact]
        public void TheSpawnBillboardFadesOutWithTheInvulnerability()
        {
            m_Game.ToMainMenu();
            m_Game.StartPlay(0);
            Player ship = m_Game.Run(() => GameFixture.Field<Player>(m_Game.Mode, "m_Ship1"));
            m_Game.Until(() => !ship.IsInvulnerable(), 400);
            Color[] frame = Play.Frame(m_Game);
            Vector2 at = m_Game.Run(() => Play.OnScreen(m_Game, ship.m_v3fPosition));
            foreach (Vector2 corner in new[] { new Vector2(-15, -15), new Vector2(14, -15), new Vector2(-15, 14), new Vector2(14, 14) })
            {
                Color c = frame[(int)(at.Y + corner.Y) * 1280 + (int)(at.X + corner.X)];
                Assert.True(c.R > 40 && c.R == c.G && c.G == c.B, "arena at " + corner + ": " + c);
            }
        }

        static bool Near(Color[] frame, Vector2 at, System.Func<Color, bool> colour)
        {
            return Enumerable.Range(-2, 5).Any(dy => Enumerable.Range(-2, 5).Any(dx => colour(frame[((int)at.Y + dy) * 1280 + (int)at.X + dx])));
        }
    }
}
