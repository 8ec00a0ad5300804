using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace DualZone360.Tests
{
    [Collection("Game")]
    public class ServicesTests
    {
        readonly GameFixture m_Game;

        public ServicesTests(GameFixture game)
        {
            m_Game = game;
        }

        string[] Levels()
        {
            return m_Game.Run(() => GameFixture.Entries(m_Game.Top<SelectLevelScreen>()).Select(e => e.Text).ToArray());
        }

        int GoldPixels()
        {
            return Play.Frame(m_Game).Count(c => c == new Color(255, 215, 0));
        }

        /// <summary>
        /// A new save lists Level 1, no medals; finishing it writes Player 1.sav, which the next
        /// Select Level reads back: Level 2 is listed and level 1 shows its medals.
        /// </summary>
        [Fact]
        public void FinishingALevelSavesItAndSelectLevelShowsIt()
        {
            m_Game.ToMainMenu();
            m_Game.ToMode(0);
            Assert.Equal(new[] { "Level 1" }, Levels());
            Assert.Equal(0, GoldPixels());
            m_Game.Press(0, 0);
            m_Game.AcceptBriefing();
            Play.FinishLevel(m_Game);
            m_Game.Until(() => m_Game.Mode.GetCurrentLevel() == 2);
            Assert.True(File.Exists(Path.Combine(m_Game.SaveDir, "DualZone360", "Player 1.sav")));

            m_Game.Run(() => LoadingScreen.Load(m_Game.Screens, false, null, new BackgroundScreen(), new MainMenuScreen(m_Game.Game, m_Game.Graphics)));
            m_Game.WaitFor<MainMenuScreen>();
            m_Game.ToMode(0);
            Assert.Equal(new[] { "Level 1", "Level 2" }, Levels());
            Assert.True(GoldPixels() > 0);
        }

        /// <summary>
        /// In trial, Level 12 of a save starts level 10, and finishing level 30 ends the trial.
        /// </summary>
        [Fact]
        public void TrialStartsAtMostAtLevelTenAndEndsAfterLevelThirty()
        {
            m_Game.ToMainMenu();
            Play.Save(p => p.m_SaveData.m_iMaxLevel = 12);
            m_Game.ToMode(0);
            Assert.Equal("Level 12", Levels()[11]);
            m_Game.Press(0, 0);
            m_Game.AcceptBriefing();
            Assert.Equal(10, m_Game.Run(() => m_Game.Mode.GetCurrentLevel()));
            m_Game.Run(() => m_Game.Top<GameplayScreen>().StartNextLevel());
            m_Game.AcceptBriefing();
            Assert.Equal(30, m_Game.Run(() => m_Game.Mode.GetCurrentLevel()));
            Play.FinishLevel(m_Game);
            m_Game.Until(() => m_Game.Top<EndTrialScreen>() != null);
        }

        /// <summary>
        /// Panic in trial ends after two minutes on the level's clock; the full game plays on.
        /// </summary>
        [Fact]
        public void TrialPanicEndsAfterTwoMinutes()
        {
            m_Game.ToMainMenu();
            m_Game.ToMode(2);
            m_Game.Run(() =>
            {
                Level level = GameFixture.Field<Level>(m_Game.Mode, "m_Level");
                level.Update(119.9f - level.GetPlayTime(), true);
                Assert.False(level.IsLevelCompleted());
                level.Update(0.2f, true);
                Guide.SimulateTrialMode = false;
                Assert.False(level.IsLevelCompleted());
                Guide.SimulateTrialMode = true;
                Assert.True(level.IsLevelCompleted());
            });
            m_Game.Until(() => m_Game.Top<EndTrialScreen>() != null);
        }

        /// <summary>
        /// Awards shows the player's name and picture and the medals of the save.
        /// </summary>
        [Fact]
        public void AwardsShowsThePlayerAndTheMedalsOfTheSave()
        {
            m_Game.ToMainMenu();
            Play.Save(p => p.m_SaveData.m_iGameCompletedSoloAward = 3);
            m_Game.Press(0, 12);
            m_Game.Press(0, 0);
            m_Game.WaitFor<AwardsMenuScreen>();
            PlayerData player = m_Game.Run(() => GameFixture.Field<PlayerData>(m_Game.Top<AwardsMenuScreen>(), "m_PlayerData"));
            Assert.Equal("Player 1", player.m_SaveData.m_Name);
            Assert.NotNull(player.m_Image);
            Assert.True(GoldPixels() > 0);
        }

        /// <summary>
        /// Cooperative asks for player 2: a second pad that presses Start is signed in and joins.
        /// Unplugged in play it pauses with "Player 2 Disconnected"; plugged back, its Resume Game
        /// returns to play, where it moves ship 2 again.
        /// </summary>
        [Fact]
        public void ASecondPadJoinsCooperativeAndUnpluggingItPausesPlay()
        {
            m_Game.ToMainMenu();
            m_Game.Run(() => Gamer.SignedInGamers.m_Gamers[1] = null);
            m_Game.ToMode(1);
            PlayerData player2 = m_Game.Run(() => GameFixture.Field<PlayerData>(m_Game.Top<SelectLevelScreen>(), "m_PlayerData2"));
            Assert.Equal((PlayerIndex.Two, "Player 2"), (player2.m_Index, player2.m_SaveData.m_Name));
            Assert.Equal("Player 2", Gamer.SignedInGamers[PlayerIndex.Two].Gamertag);
            m_Game.Press(0, 0);
            m_Game.AcceptBriefing();
            m_Game.Run(() => VirtualGamePads.Detach(1));
            m_Game.Until(() => m_Game.Top<PauseMenuScreen>() != null);
            Assert.Equal("Player 2 Disconnected", m_Game.Run(() => GameFixture.Field<string>(m_Game.Top<PauseMenuScreen>(), "menuTitle")));
            Assert.Equal(1, m_Game.Run(() => VirtualGamePads.Attach()));
            m_Game.Frames(2);
            m_Game.Press(1, 0);
            m_Game.Until(() => m_Game.Top<PauseMenuScreen>() == null);

            Player ship2 = m_Game.Run(() => GameFixture.Field<Player>(m_Game.Mode, "m_Ship2"));
            float x = m_Game.Run(() => ship2.m_v3fPosition.X);
            m_Game.Stick(1, 0, 1);
            m_Game.Frames(5);
            m_Game.Stick(1, 0, 0);
            Assert.True(m_Game.Run(() => ship2.m_v3fPosition.X) > x);
        }

        /// <summary>
        /// A bad or missing save, or no device, gives the defaults under the player's name, and a
        /// bad save is then written over. (Good saves written and read back are covered above.)
        /// </summary>
        [Fact]
        public void BadOrMissingSavesGiveTheDefaults()
        {
            m_Game.ToMainMenu();
            Directory.CreateDirectory(Path.Combine(m_Game.SaveDir, "DualZone360"));
            File.WriteAllText(Path.Combine(m_Game.SaveDir, "DualZone360", "Player 1.sav"), "<SaveGame>");
            foreach ((string name, StorageDevice device) in new[] { ("Player 1", new StorageDevice()), ("Player 3", new StorageDevice()), ("Player 1", null) })
            {
                PlayerData player = new PlayerData { m_StorageDevice = device };
                player.m_SaveData.m_Name = name;
                new DualZoneSaveLoad().LoadDualZoneData(player);
                SaveGame save = player.m_SaveData;
                Assert.Equal((1, 1, name), (save.m_iMaxLevel, save.m_iMaxLevelCoop, save.m_Name));
                Assert.Equal(Enumerable.Repeat(0, 100), save.m_aLevelAwards.Concat(save.m_aLevelCooperativeAwards));
            }
            Play.Save(p => p.m_SaveData.m_iMaxLevel = 2);
            Assert.Equal(2, Play.Save(p => { }).m_SaveData.m_iMaxLevel);
        }

        /// <summary>
        /// IsCompleted needs every level of the mode's list at the medal. A panic medal drops on
        /// the frame a best run's time or kills reach 100, 200 or 300.
        /// </summary>
        [Fact]
        public void MedalRules()
        {
            PlayerData player = new PlayerData();
            player.m_SaveData.m_aLevelAwards = new List<int> { 3, 1 };
            player.m_SaveData.m_aLevelCooperativeAwards = new List<int> { 2, 2 };
            Assert.True(player.IsCompleted(EGameMode.EGM_SOLO, 1) && player.IsCompleted(EGameMode.EGM_PANIC_COOP, 2));
            Assert.False(player.IsCompleted(EGameMode.EGM_SOLO, 2) || player.IsCompleted(EGameMode.EGM_COOP, 3));

            m_Game.Run(() =>
            {
                GameMode gameMode = Play.NewGameMode(m_Game, EGameMode.EGM_PANIC_SOLO);
                List<AwardItem> awards = GameFixture.Field<List<AwardItem>>(GameFixture.Field<AwardSystem>(gameMode, "m_AwardSystem"), "m_aActiveAwards");
                string[] Drop(float fTime, float fRecord, int iKills)
                {
                    awards.Clear();
                    PlayerData runner = new PlayerData { m_fPanicSoloTime = fTime, m_iPanicSoloKills = iKills };
                    runner.m_SaveData.m_fMaxPanicSoloTime = fRecord;
                    runner.UpdateSoloTime(0.2f);
                    runner.AddSoloKill();
                    gameMode.ManageAwards(runner);
                    return awards.Select(a => a.m_TexAward.Name.Split('_').Last()).ToArray();
                }
                Assert.Equal(new[] { "time1" }, Drop(99.9f, 0, 10));
                Assert.Equal(new[] { "kills2" }, Drop(150, 0, 199));
                Assert.Equal(new[] { "time3", "kills3" }, Drop(299.9f, 0, 299));
                Assert.Empty(Drop(299.9f, 400, 10));
                gameMode.End();
            });
        }
    }

    /// <summary>
    /// Helpers of the content and services tests. The level's spawn counters are private.
    /// </summary>
    static class Play
    {
        internal static GameMode NewGameMode(GameFixture game, EGameMode mode)
        {
            GameMode gameMode = new GameMode();
            gameMode.Init(new GameModeData { m_eGameMode = mode, m_iStartLevel = 1 }, new PlayerData(), new PlayerData(),
                          game.Game, game.Graphics, game.Screens.m_SoundBankGameplay);
            return gameMode;
        }

        internal static PlayerData Save(System.Action<PlayerData> change)
        {
            PlayerData player = new PlayerData { m_StorageDevice = new StorageDevice() };
            player.m_SaveData.m_Name = "Player 1";
            new DualZoneSaveLoad().LoadDualZoneData(player);
            change(player);
            new DualZoneSaveLoad().SaveDualZoneData(player);
            return player;
        }

        /// <summary>Marks every enemy of the level spawned and none left to kill.</summary>
        internal static void FinishLevel(GameFixture game)
        {
            game.Run(() =>
            {
                Level level = GameFixture.Field<Level>(game.Mode, "m_Level");
                typeof(Level).GetField("m_iMaxEnemiesToSpawn", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(level, GameFixture.Field<int>(level, "m_iEnemiesSpawned"));
                typeof(Level).GetField("m_iKillableEnemies", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(level, 0);
            });
        }

        /// <summary>Steps a frame and reads what it drew.</summary>
        internal static Color[] Frame(GameFixture game)
        {
            return game.Run(() =>
            {
                game.Frames(1);
                Color[] data = new Color[1280 * 720];
                game.Game.GraphicsDevice.GetBackBufferData(data);
                return data;
            });
        }

        /// <summary>Where the game's camera shows a point.</summary>
        internal static Vector2 OnScreen(GameFixture game, Vector3 point)
        {
            Camera camera = GameFixture.Field<World>(game.Mode, "m_World").m_CurrentCamera;
            Vector3 v = game.Game.GraphicsDevice.Viewport.Project(point, camera.m_ProjMatrix, camera.m_ViewMatrix, Matrix.Identity);
            return new Vector2(v.X, v.Y);
        }
    }
}
