using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace DualZone360.Tests
{
    /// <summary>
    /// Play through GameplayScreen and GameMode: ships, trails, levels, lives and saves.
    /// </summary>
    [Collection("Game")]
    public class GameplayTests : IDisposable
    {
        readonly GameFixture m_Game;

        public GameplayTests(GameFixture game)
        {
            m_Game = game;
        }

        // Sticks back to rest: a stick held down would move later menus.
        public void Dispose()
        {
            for (int axis = 0; axis < 8; axis++)
                m_Game.Stick(axis / 4, axis % 4, 0);
        }

        GameMode Mode { get { return m_Game.Mode; } }
        Player Ship(int i) { return GameFixture.Field<Player>(Mode, "m_Ship" + i); }
        World World { get { return GameFixture.Field<World>(Mode, "m_World"); } }

        string SavePath(string name)
        {
            return Path.Combine(m_Game.SaveDir, "DualZone360", name + ".sav");
        }

        SaveGame Save(string name)
        {
            using (FileStream file = File.OpenRead(SavePath(name)))
                return (SaveGame)new XmlSerializer(typeof(SaveGame)).Deserialize(file);
        }

        /// <summary>
        /// Job 1: a Campaign level starts with both ships and the level's enemies; on pad One the
        /// left stick moves ship 1 and the right stick ship 2, and neither leaves the arena.
        /// </summary>
        [Fact]
        public void CampaignShipsFollowTheSticksInsideTheArena()
        {
            m_Game.ToMainMenu();
            m_Game.StartPlay(0);
            Assert.Equal((1, 5, new Vector3(-25, 1, 0), new Vector3(25, 1, 0)),
                         m_Game.Run(() => (Mode.GetCurrentLevel(), GameFixture.Field<Level>(Mode, "m_Level").GetEnemiesLeft(), Ship(1).m_v3fPosition, Ship(2).m_v3fPosition)));

            m_Game.Stick(0, 1, -1);
            m_Game.Stick(0, 3, 1);
            m_Game.Frames(40);
            Vector3 ship1 = m_Game.Run(() => Ship(1).m_v3fPosition);
            Vector3 ship2 = m_Game.Run(() => Ship(2).m_v3fPosition);
            Assert.True(ship1.Z < -30 && ship2.Z > 30);
            Assert.All(new[] { ship1, ship2 }, ship => Assert.InRange(new Vector2(ship.X, ship.Z).Length(), 48.0f, 49.0f));
        }

        /// <summary>
        /// Job 2: on ship 1's trail, away from the ship, an enemy chasing ship 2 dies and counts
        /// as a kill; one chasing ship 1 is unharmed.
        /// </summary>
        [Fact]
        public void TrailKillsTheOtherShipsEnemies()
        {
            m_Game.ToMainMenu();
            m_Game.StartPlay(2);
            Enemy prey = m_Game.Run(() => World.AddEnemy("Enemy", EEnemyType.ENEMY_BLUE, Ship(2), 0));
            Enemy own = m_Game.Run(() => World.AddEnemy("Enemy", EEnemyType.ENEMY_RED, Ship(1), 0));
            m_Game.Stick(0, 1, -0.5f);
            m_Game.Until(() => Ship(1).m_v3fPosition.Z < -15);
            m_Game.Stick(0, 1, 0);
            m_Game.Until(() => !prey.IsSpawning());
            m_Game.Run(() =>
            {
                ParticleSystem trail = m_Game.Game.Components.OfType<SmokeParticleSystem>().Single(s => s.GetColor() == Color.Red);
                Vector3 spot = trail.GetActiveParticlePos(0);
                Assert.True(Vector3.Distance(spot, Ship(1).m_v3fPosition) > Ship(1).GetRadius() + prey.GetRadius() + 1);
                prey.m_v3fPosition = own.m_v3fPosition = spot;
            });
            m_Game.Frames(1);
            Enemy[] enemies = m_Game.Run(() => Enumerable.Range(0, World.GetNumEnemies()).Select(i => World.GetEnemy(i)).ToArray());
            Assert.DoesNotContain(prey, enemies);
            Assert.Contains(own, enemies);
            Assert.Equal(1, m_Game.Run(() => GameFixture.Field<PlayerData>(Mode, "m_PlayerData1").m_iPanicSoloKills));
        }

        /// <summary>
        /// Job 3: a level whose enemies are all spawned and gone is saved (level 2 unlocked) and
        /// level 2's briefing follows; in trial the levels run to 10, then 30.
        /// </summary>
        [Fact]
        public void ClearedLevelIsSavedAndTheNextFollows()
        {
            m_Game.ToMainMenu();
            m_Game.StartPlay(0);
            m_Game.Run(() =>
            {
                for (int i = 0; i < 5; i++)
                    GameFixture.Field<Level>(Mode, "m_Level").CreateNewEnemy();
                while (World.GetNumEnemies() > 0)
                    Mode.KillEnemy(World.GetEnemy(0));
            });
            m_Game.Until(() => Mode.GetCurrentLevel() == 2, 400);
            Assert.Equal(2, Save("Player 1").m_iMaxLevel);
            m_Game.WaitFor<StartLevelScreen>();
            Assert.Equal(new[] { 3, 4, 5, 6, 7, 8, 9, 10, 30 },
                         m_Game.Run(() => Enumerable.Range(0, 9).Select(i => { Mode.StartNextLevel(); return Mode.GetCurrentLevel(); }).ToArray()));
        }

        /// <summary>
        /// Job 4: a hit costs a life and respawns the ship invulnerable; the last life is game over.
        /// </summary>
        [Fact]
        public void HitCostsALifeAndTheLastIsGameOver()
        {
            m_Game.ToMainMenu();
            m_Game.StartPlay(0);
            Enemy sharpen = m_Game.Run(() => World.AddEnemy("Enemy", EEnemyType.ENEMY_SHARPEN, null, 0));
            m_Game.Run(() => sharpen.m_v3fDirection = Vector3.Zero);
            m_Game.Until(() => !Ship(1).IsInvulnerable() && !sharpen.IsSpawning(), 400);
            m_Game.Run(() =>
            {
                Ship(1).SetPosition(new Vector3(-10, 1, -20));
                sharpen.m_v3fPosition = new Vector3(-10, 2, -20);
            });
            m_Game.Frames(1);
            Assert.Equal(2, m_Game.Run(() => Ship(1).m_iLives));
            Assert.Equal(new Vector3(-25, 1, 0), m_Game.Run(() => Ship(1).m_v3fPosition));
            Assert.True(m_Game.Run(() => Ship(1).IsInvulnerable()));
            Assert.Null(m_Game.Top<PauseMenuScreen>());

            m_Game.Run(() =>
            {
                Ship(2).m_iLives = 1;
                sharpen.m_v3fPosition = Ship(2).m_v3fPosition;
            });
            m_Game.Frames(1);
            Assert.Equal(0, m_Game.Run(() => Ship(2).m_iLives));
            Assert.True(m_Game.Run(() => Mode.IsGameOver()));
            m_Game.WaitFor<PauseMenuScreen>();
        }

        /// <summary>
        /// Job 5: Panic counts kills and time; at game over the save keeps the better records.
        /// </summary>
        [Fact]
        public void PanicSavesTheBestKillsAndTime()
        {
            m_Game.ToMainMenu();
            SaveGame old = new SaveGame { m_Name = "Player 1", m_iMaxLevel = 1, m_iMaxLevelCoop = 1, m_iMaxPanicSoloKills = 5, m_fMaxPanicSoloTime = 0.5f,
                                          m_aLevelAwards = new int[50].ToList(), m_aLevelCooperativeAwards = new int[50].ToList() };
            Directory.CreateDirectory(Path.GetDirectoryName(SavePath("Player 1")));
            using (FileStream file = File.Create(SavePath("Player 1")))
                new XmlSerializer(typeof(SaveGame)).Serialize(file, old);
            m_Game.StartPlay(2);
            Enemy prey = m_Game.Run(() => World.AddEnemy("Enemy", EEnemyType.ENEMY_BLUE, Ship(2), 0));
            m_Game.Until(() => !prey.IsSpawning());
            m_Game.Run(() => prey.m_v3fPosition = Ship(1).m_v3fPosition);
            m_Game.Frames(1);
            m_Game.Run(() => { for (int i = 0; i < 3; i++) Ship(1).Die(); });
            m_Game.WaitFor<PauseMenuScreen>();

            PlayerData player = m_Game.Run(() => GameFixture.Field<PlayerData>(Mode, "m_PlayerData1"));
            Assert.Equal(1, player.m_iPanicSoloKills);
            Assert.True(player.m_fPanicSoloTime > 0.5f);
            SaveGame saved = Save("Player 1");
            Assert.Equal(5, saved.m_iMaxPanicSoloKills);
            Assert.Equal(player.m_fPanicSoloTime, saved.m_fMaxPanicSoloTime);
        }

        /// <summary>
        /// Job 6: in Cooperative pad Two moves ship 2 and pad One moves ship 1, with either stick.
        /// </summary>
        [Fact]
        public void CooperativeMovesEachShipFromItsOwnPad()
        {
            m_Game.ToMainMenu();
            m_Game.StartPlay(1);
            m_Game.Stick(1, 0, -1);
            m_Game.Frames(5);
            m_Game.Stick(1, 0, 0);
            Assert.True(m_Game.Run(() => Ship(2).m_v3fPosition.X) < 20);
            Assert.Equal(-25, m_Game.Run(() => Ship(1).m_v3fPosition.X));

            m_Game.Stick(0, 2, 1);
            m_Game.Frames(5);
            m_Game.Stick(0, 2, 0);
            Assert.True(m_Game.Run(() => Ship(1).m_v3fPosition.X) > -20);
            Assert.True(m_Game.Run(() => Ship(2).m_v3fPosition.X) < 20);
        }

        /// <summary>
        /// Job 6 and the T1 guard: in Panic Cooperative pad Two moves ship 2; at game over player 2
        /// is saved without a campaign co-op medal or unlock.
        /// </summary>
        [Fact]
        public void PanicCooperativeSavesPlayer2WithoutCampaignMedals()
        {
            m_Game.ToMainMenu();
            m_Game.StartPlay(3);
            m_Game.Stick(1, 1, 1);
            m_Game.Frames(5);
            Assert.True(m_Game.Run(() => Ship(2).m_v3fPosition.Z) > 5);
            Assert.Equal(0, m_Game.Run(() => Ship(1).m_v3fPosition.Z));

            m_Game.Run(() => { for (int i = 0; i < 3; i++) Ship(1).Die(); });
            m_Game.WaitFor<PauseMenuScreen>();
            SaveGame player2 = Save("Player 2");
            Assert.Equal(1, player2.m_iMaxLevelCoop);
            Assert.All(player2.m_aLevelCooperativeAwards, award => Assert.Equal(0, award));
        }

        /// <summary>
        /// Medal rule of ManageSaveData: gold with both ships on 3 lives, silver with 5 lives in all,
        /// bronze otherwise (4 lives), and a medal is never lowered.
        /// </summary>
        [Fact]
        public void MedalFollowsTheLivesLeft()
        {
            m_Game.ToMainMenu();
            m_Game.ToMode(0);
            m_Game.Press(0, 0);
            m_Game.WaitFor<StartLevelScreen>();
            int[][] cases = { new[] { 2, 2, 1 }, new[] { 3, 2, 2 }, new[] { 3, 3, 3 }, new[] { 1, 1, 3 } };
            foreach (int[] c in cases)
            {
                m_Game.Run(() =>
                {
                    Mode.RestartLevel();
                    Ship(1).m_iLives = c[0];
                    Ship(2).m_iLives = c[1];
                    Mode.ManageSaveData(false);
                });
                Assert.Equal(c[2], Save("Player 1").m_aLevelAwards[0]);
            }
        }

        /// <summary>
        /// A new camera projects before its first update; a light sent on with GoTo, mid-leg or
        /// stopped, heads there from where it stands; smoke particles move by velocity times age,
        /// oldest first, retire after one second, and the system leaves the game's components once
        /// its content is unloaded.
        /// </summary>
        [Fact]
        public void CameraIsReadyLightsGoAndSmokeAgesAndRetires()
        {
            m_Game.ToMainMenu();
            ContentManager content = m_Game.Run(() => new ContentManager(m_Game.Game.Content.ServiceProvider, m_Game.Game.Content.RootDirectory));
            World world = m_Game.Run(() => new World(m_Game.Game, content, m_Game.Graphics));
            Camera camera = m_Game.Run(() => world.AddCamera("Camera"));
            Vector3 centre = m_Game.Run(() =>
            {
                Viewport viewport = m_Game.Graphics.GraphicsDevice.Viewport;
                return viewport.Project(new Vector3(0, 0, -10), camera.m_ProjMatrix, camera.m_ViewMatrix, Matrix.Identity) - new Vector3(viewport.Width, viewport.Height, 0) / 2;
            });
            Assert.InRange(new Vector2(centre.X, centre.Y).Length(), 0, 1);

            // A leg takes 20 s at the default speed.
            Light light = world.AddLight("Light", Vector3.Zero, 100);
            light.AddWayPoint(new Vector3(20, 0, 0));
            light.Update(10);
            light.GoTo(new Vector3(10, 0, 20));
            light.Update(20);
            Assert.Equal(new Vector3(10, 0, 20), light.m_v3fPosition);
            light.GoTo(new Vector3(10, 0, 0));
            light.Update(20);
            Assert.Equal(new Vector3(10, 0, 0), light.m_v3fPosition);

            SmokeParticleSystem smoke = m_Game.Run(() =>
            {
                SmokeParticleSystem system = new SmokeParticleSystem(m_Game.Game, content, Color.Red);
                m_Game.Game.Components.Add(system);
                system.AddParticle(Vector3.Zero, new Vector3(1, 0, 2));
                return system;
            });
            // Game time runs in fixed steps that catch up with real time, so ages are read from the
            // particles themselves (velocity X is 1).
            m_Game.Until(() => smoke.GetActiveParticlePos(0).X >= 0.3f, 200);
            Vector3 first = m_Game.Run(() => { smoke.AddParticle(new Vector3(10, 0, 0), new Vector3(1, 0, 2)); return smoke.GetActiveParticlePos(0); });
            Assert.Equal(2 * first.X, first.Z, 4);
            Assert.Equal(new Vector3(10, 0, 0), m_Game.Run(() => smoke.GetActiveParticlePos(1)));

            float age = first.X;
            m_Game.Until(() =>
            {
                if (smoke.GetNumActiveParticles() == 2)
                    age = smoke.GetActiveParticlePos(0).X;
                return smoke.GetNumActiveParticles() == 1;
            }, 200);
            Assert.InRange(age, first.X, 1.0f);
            Vector3 second = m_Game.Run(() => smoke.GetActiveParticlePos(0));
            Assert.InRange(second.X - 10, 1.0f - first.X, 1.0f);
            Assert.Equal(2 * (second.X - 10), second.Z, 4);

            m_Game.Run(() => content.Unload());
            m_Game.Frames(1);
            Assert.DoesNotContain(smoke, m_Game.Run(() => m_Game.Game.Components.ToArray()));
        }
    }
}
