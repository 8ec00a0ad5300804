/*
 * Runs the enemy waves and a scrolling overlay texture for one play session, in either scripted
 * level modes or endless timed modes. Restart clears the world and builds the spawn list and
 * timing, from a per-level script in CreateLevelSettings or from the first time band in
 * UpdateLevelSettings. It then respawns both ships with three lives and primes the spawn timer.
 * Each frame, Update advances play time, refills the endless queue, counts the timer down and
 * calls CreateNewEnemy, which takes the next type from m_aEnemiesToSpawn and passes it to
 * World.AddEnemy with a ship chosen by colour. Update also scrolls the layers that
 * CreateMystLayers places and Draw renders. Restart must run before Update, because the list,
 * counts and timer that IsLevelCompleted and the counters read are set there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace DualZone360
{
    class Level
    {
		/// <summary>
		/// One generator serves enemy picks, spawn intervals and layer placement, so all randomness
		/// in a session draws from a single sequence.
		/// </summary>
		private Random m_Random;

		int m_iLevel;

		/// <summary>
		/// Total number of entries the scripted modes spawn in a level; CreateNewEnemy reads
		/// m_aEnemiesToSpawn by index up to this count, so the list must hold at least this many
		/// entries.
		/// </summary>
		int m_iMaxEnemiesToSpawn;
		/// <summary>
		/// In every scripted level, the gap between this and m_iMaxEnemiesToSpawn equals the number
		/// of ENEMY_SHARPEN and ENEMY_SHARPEN_TAIL entries queued, and IsLevelCompleted lets that
		/// many enemies remain in the world.
		/// </summary>
		int m_iKillableEnemies;
		int m_iEnemiesSpawned;
		/// <summary>
		/// Upper bound in seconds of the uniform random delay between spawns; when it equals the
		/// lower bound the interval is fixed.
		/// </summary>
		float m_fMaxNewSpawnTime;
		float m_fMinNewSpawnTime;
		/// <summary>
		/// Seconds until the next spawn; it may go negative, and Update adds the next interval to
		/// the leftover rather than overwriting it.
		/// </summary>
		float m_fNewSpawnTimeLeft;
		float m_fSpawnRadius;
		/// <summary>
		/// Seconds of play since Restart, advanced only when Update gets bUpdatePlay true; the
		/// endless modes choose their time band from it.
		/// </summary>
		float m_fPlayTime;

		EGameMode m_eGameMode;

		World m_World;
		Player m_Ship1;
		Player m_Ship2;

		/// <summary>
		/// In the scripted modes this is a fixed script read by index; in the endless modes it is a
		/// queue consumed from the front and refilled by UpdateLevelSettings.
		/// </summary>
		List<EEnemyType> m_aEnemiesToSpawn;

		Texture2D m_TexMyst;
		/// <summary>
		/// Top-left screen position of each overlay layer; a layer's index also sets its scroll
		/// speed in Update.
		/// </summary>
		List<Vector2> m_aMystLayers;
		Color m_MystColor;

        /// <summary>
        /// Loads the overlay texture through the world's content manager, so world must already be
        /// set up; counters start at zero and get real values only from Restart.
        /// </summary>
        public Level(EGameMode gameMode, World world, Player ship1, Player ship2)
        {
			m_Random = null;
			m_Random = new Random();

			m_eGameMode = gameMode;

			m_World = world;
			m_Ship1 = ship1;
			m_Ship2 = ship2;

			m_iLevel = 0;
			m_iMaxEnemiesToSpawn = 0;
			m_iEnemiesSpawned = 0;
			m_iKillableEnemies = 0;

			m_fMaxNewSpawnTime = 0;
			m_fMinNewSpawnTime = 0;
			m_fNewSpawnTimeLeft = 0;
			m_fPlayTime = 0;

			m_aEnemiesToSpawn = new List<EEnemyType>();

			m_fSpawnRadius = 0;

			m_TexMyst = m_World.m_Content.Load<Texture2D>("Particles2d\\bruma");
			m_aMystLayers = new List<Vector2>();
			m_MystColor = Color.White;
        }

		public void Restart( int iLevel )
		{
			m_iLevel = iLevel;

			// Levels 1 to 9 and the endless modes' first minute never set the radius, so without
			// this reset a previous level's value would carry over.
			m_fSpawnRadius = 0;

			// Erase all enemies
			m_World.EraseAllEnemies();
			
			// Erase enemies to spawn list
			m_aEnemiesToSpawn.Clear();

			// Erase myst info
			m_aMystLayers.Clear();
			// CreateMystLayers overwrites the colour only for levels that add layers, so the reset
			// keeps an old tint from leaking into later levels.
			m_MystColor = Color.White;

			m_fPlayTime = 0;

			// At zero play time, the endless branch sets a fixed two-second interval and queues
			// one enemy, because the queue is empty after the Clear above.
			switch ( m_eGameMode )
			{
				case EGameMode.EGM_SOLO:
				case EGameMode.EGM_COOP:
					// Setup level info
					CreateLevelSettings(iLevel);
					break;

				case EGameMode.EGM_PANIC_SOLO:
				case EGameMode.EGM_PANIC_COOP:
					// Setup level info
					UpdateLevelSettings();
					break;
			}

			// Spawn players
			m_Ship1.Spawn();
			// Lives are set after Spawn, so both ships start with three whatever Spawn does; both
			// ships are spawned in every mode.
			m_Ship1.m_iLives = 3;
			m_Ship2.Spawn();
			m_Ship2.m_iLives = 3;

			// Reset number of enemies spawed
			m_iEnemiesSpawned = 0;

			// Create first enemy
			m_fNewSpawnTimeLeft = m_fMinNewSpawnTime + (float)(m_Random.NextDouble() * (m_fMaxNewSpawnTime-m_fMinNewSpawnTime));
		}

		/// <summary>
		/// Appends rather than replaces, so the endless modes can add one layer at a time; the
		/// colour applies to all layers, including earlier ones, and each new layer starts at the
		/// right edge.
		/// </summary>
		private void CreateMystLayers(int iNumLayers, Color mystColor)
		{
			m_MystColor = mystColor;
			

			Viewport viewport = m_World.m_Graphics.GraphicsDevice.Viewport;
			for (int i = 0; i < iNumLayers; i++)
			{
				// Y is a random point in the viewport height, raised by half the texture height
				// (integer division) so the texture centres on it; for example, height 720, a
				// 256-tall texture and NextDouble 0.5 give 360 - 128 = 232.
				m_aMystLayers.Add(new Vector2(viewport.Width, (float)(m_Random.NextDouble()*viewport.Height-m_TexMyst.Height/2)));
			}
		}

		/// <summary>
		/// Picks each type uniformly from the underlying values of eMinType through eMaxType
		/// inclusive, hence the +1 on Random.Next's exclusive upper bound. Any enum values declared
		/// between the two can also come out, and passing one type twice always yields it; a count
		/// of zero or below adds nothing.
		/// </summary>
		private void AddRandomEnemies(int iNumEnemies, EEnemyType eMinType, EEnemyType eMaxType)
		{
			for (int i = 0; i < iNumEnemies; i++)
			{
				EEnemyType enemyType = (EEnemyType)m_Random.Next((int)eMinType, (int)eMaxType+1);
				m_aEnemiesToSpawn.Add(enemyType);
			}
		}

        /// <summary>
        /// Appends to m_aEnemiesToSpawn in spawn order, so Restart's Clear must come first. For
        /// each level from 1 to 50, the list length ends up equal to m_iMaxEnemiesToSpawn.
        /// </summary>
        public void CreateLevelSettings(int iLevel)
        {
			m_iLevel = iLevel;

			// A level above 50 matches no branch, so the list stays as Restart left it and the
			// counts keep their earlier values.
			if (m_iLevel == 1)
            {
				m_iMaxEnemiesToSpawn = 5;
				m_iKillableEnemies = 5;

				AddRandomEnemies(m_iKillableEnemies, EEnemyType.ENEMY_BLUE, EEnemyType.ENEMY_BLUE);
            }
			else if (m_iLevel == 2)
			{
				m_iMaxEnemiesToSpawn = 5;
				m_iKillableEnemies = 5;

				AddRandomEnemies(m_iKillableEnemies, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_RED);
			}
			else if (m_iLevel == 3)
			{
				m_iMaxEnemiesToSpawn = 10;
				m_iKillableEnemies = 10;

				for (int i = 0; i < m_iMaxEnemiesToSpawn; i++)
				{
					// Even indices give red and odd give blue, so the ten entries hold exactly
					// five of each.
					EEnemyType type = ((i%2)==0)?EEnemyType.ENEMY_RED : EEnemyType.ENEMY_BLUE;
					m_aEnemiesToSpawn.Add(type);
				}
			}
			else if (m_iLevel == 4)
			{
				m_iMaxEnemiesToSpawn = 10;
				m_iKillableEnemies = 10;

				AddRandomEnemies(m_iKillableEnemies, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
			}
			else if (m_iLevel == 5)
			{
				m_iMaxEnemiesToSpawn = 14;
				m_iKillableEnemies = 14;

				AddRandomEnemies(m_iKillableEnemies-2, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_RED_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel < 9)
			{
				// Levels 6, 7 and 8 give 20, 23 and 26 entries; level 0 also lands here and gives
				// 20 - 18 = 2.
				m_iMaxEnemiesToSpawn = 20+3*(m_iLevel-6);
				m_iKillableEnemies = m_iMaxEnemiesToSpawn;

				AddRandomEnemies(m_iKillableEnemies, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
			}
			else if (m_iLevel == 9)
			{
				m_iMaxEnemiesToSpawn = 30;
				m_iKillableEnemies = 30;

				AddRandomEnemies(m_iKillableEnemies, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel == 10)
			{
				m_fSpawnRadius = 0.2f;

				m_iMaxEnemiesToSpawn = 31;
				m_iKillableEnemies = 30;

				// Fifteen random entries, one ENEMY_SHARPEN, then fifteen more make 31 entries, of
				// which 30 count as killable.
				AddRandomEnemies(m_iKillableEnemies/2, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);

				AddRandomEnemies(m_iKillableEnemies/2, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel > 10 && m_iLevel < 15)
			{
				m_fSpawnRadius = 0.2f;

				// Level 11 gives 20 + 3 + 1 = 24 entries with 23 killable: 20 random, one
				// ENEMY_SHARPEN, then 23 - 20 = 3 random.
				m_iMaxEnemiesToSpawn = 20+3*(m_iLevel-10)+1;
				m_iKillableEnemies = m_iMaxEnemiesToSpawn-1;

				AddRandomEnemies(20, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);

				AddRandomEnemies(m_iKillableEnemies-20, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel == 15)
			{
				m_fSpawnRadius = 0.3f;

				m_iMaxEnemiesToSpawn = 33;
				m_iKillableEnemies = 30;

				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				// Three ENEMY_SHARPEN entries among 30 random ones make the 33 total; the middle
				// ten draw only between ENEMY_RED_BIG and ENEMY_BLUE_BIG.
				AddRandomEnemies(10, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel < 19)
			{
				m_fSpawnRadius = 0.3f;

				// Level 16 gives 30 + 18 + 2 = 50 entries with 48 killable; two ENEMY_SHARPEN plus
				// 10 + 20 + 18 random fill it exactly.
				m_iMaxEnemiesToSpawn = 30+3*(m_iLevel-10)+2;
				m_iKillableEnemies = m_iMaxEnemiesToSpawn-2;

				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(20, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(m_iKillableEnemies-30, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel == 19)
			{
				m_fSpawnRadius = 0.3f;

				m_iMaxEnemiesToSpawn = 15;
				// Three ENEMY_SHARPEN come first, then twelve random entries, all on the fixed
				// seven-second interval set further down.
				m_iKillableEnemies = m_iMaxEnemiesToSpawn-3;

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				
				AddRandomEnemies(m_iKillableEnemies, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel == 20)
			{
				m_fSpawnRadius = 0.4f;

				CreateMystLayers(10, Color.White);

				m_iMaxEnemiesToSpawn = 33;
				m_iKillableEnemies = 30;

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(m_iKillableEnemies-10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel > 20 && m_iLevel < 25)
			{
				m_fSpawnRadius = 0.4f;

				// Level 21 gives 30 + 4 + 4 = 38 entries with 34 killable: four ENEMY_SHARPEN, 30
				// fixed random entries and 34 - 30 = 4 more.
				m_iMaxEnemiesToSpawn = 30+4*(m_iLevel-20)+4;
				m_iKillableEnemies = m_iMaxEnemiesToSpawn-4;

				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(m_iKillableEnemies-30, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel == 25)
			{
				m_fSpawnRadius = 0.5f;

				CreateMystLayers(10, Color.Black);

				m_iMaxEnemiesToSpawn = 44;
				m_iKillableEnemies = 40;

				AddRandomEnemies(10, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel > 25 && m_iLevel < 29)
			{
				m_fSpawnRadius = 0.5f;

				// Level 26 gives 25 + 24 + 4 = 53 entries with 49 killable, filled by four
				// ENEMY_SHARPEN, 25 fixed random entries and 49 - 25 = 24 more.
				m_iMaxEnemiesToSpawn = 25+4*(m_iLevel-20)+4;
				m_iKillableEnemies = m_iMaxEnemiesToSpawn-4;

				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(m_iKillableEnemies-25, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel == 29)
			{
				m_fSpawnRadius = 0.5f;

				m_iMaxEnemiesToSpawn = 12;
				m_iKillableEnemies = m_iMaxEnemiesToSpawn-4;

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);

				AddRandomEnemies(m_iKillableEnemies, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel == 30)
			{
				m_fSpawnRadius = 0.7f;

				CreateMystLayers(10, Color.White);

				m_iMaxEnemiesToSpawn = 54;
				m_iKillableEnemies = 50;

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				// Fifty random entries plus three ENEMY_SHARPEN and one ENEMY_SHARPEN_TAIL make
				// the 54 entries.
				AddRandomEnemies(20, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel > 30 && m_iLevel < 35)
			{
				m_fSpawnRadius = 0.7f;

				// The layer count grows with the level, from 11 at level 31 to 14 at level 34.
				CreateMystLayers(10+(m_iLevel-30), Color.White);

				// Level 31 gives 27 + 4 + 4 = 35 entries with 31 killable: four specials, 27 fixed
				// random entries and 4 more.
				m_iMaxEnemiesToSpawn = 27+4*(m_iLevel-30)+4;
				m_iKillableEnemies = m_iMaxEnemiesToSpawn-4;

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(7, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(m_iKillableEnemies-27, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel == 35)
			{
				m_fSpawnRadius = 0.8f;

				CreateMystLayers(15, Color.Black);

				m_iMaxEnemiesToSpawn = 50;
				m_iKillableEnemies = 45;

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(15, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel > 35 && m_iLevel < 39)
			{
				m_fSpawnRadius = 0.8f;

				CreateMystLayers(15+(m_iLevel-35), Color.White);

				// Level 36 gives 30 + 4 + 5 = 39 entries with 34 killable: five specials, 30 fixed
				// random entries and 4 more.
				m_iMaxEnemiesToSpawn = 30+4*(m_iLevel-35)+5;
				m_iKillableEnemies = m_iMaxEnemiesToSpawn-5;

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(m_iKillableEnemies-30, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel == 39)
			{
				m_fSpawnRadius = 0.8f;

				// 10 + (39 - 35) gives 14 layers.
				CreateMystLayers(10+(m_iLevel-35), Color.White);

				m_iMaxEnemiesToSpawn = 11;
				// Eleven entries, five ENEMY_SHARPEN_TAIL then six random, so only six count as
				// killable.
				m_iKillableEnemies = m_iMaxEnemiesToSpawn-5;

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				
				AddRandomEnemies(m_iKillableEnemies, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel == 40)
			{
				m_fSpawnRadius = 1.0f;

				CreateMystLayers(15, Color.White);

				m_iMaxEnemiesToSpawn = 36;
				m_iKillableEnemies = 30;

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel > 40 && m_iLevel < 45)
			{
				m_fSpawnRadius = 1.0f;

				CreateMystLayers(10, Color.Black);

				// Level 41 gives 30 + 4 + 6 = 40 entries with 34 killable: six specials, 30 fixed
				// random entries and 4 more.
				m_iMaxEnemiesToSpawn = 30+4*(m_iLevel-40)+6;
				m_iKillableEnemies = m_iMaxEnemiesToSpawn-6;

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(m_iKillableEnemies-30, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
			}
			else if (m_iLevel == 45)
			{
				m_fSpawnRadius = 1.0f;

				CreateMystLayers(15, Color.White);

				m_iMaxEnemiesToSpawn = 47;
				m_iKillableEnemies = 40;

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel > 45 && m_iLevel < 49)
			{
				m_fSpawnRadius = 1.0f;

				CreateMystLayers(12, Color.Black);

				// This band adds five per level: level 46 gives 30 + 5 + 6 = 41 entries with 35
				// killable, from six ENEMY_SHARPEN_TAIL, 30 fixed random entries and 5 more.
				m_iMaxEnemiesToSpawn = 30+5*(m_iLevel-45)+6;
				m_iKillableEnemies = m_iMaxEnemiesToSpawn-6;

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(5, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(m_iKillableEnemies-30, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel == 49)
			{
				m_fSpawnRadius = 1.0f;

				CreateMystLayers(15, Color.White);

				m_iMaxEnemiesToSpawn = 13;
				// Eight ENEMY_SHARPEN_TAIL followed by five random entries; only those five count
				// as killable.
				m_iKillableEnemies = m_iMaxEnemiesToSpawn-8;

				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				
				AddRandomEnemies(m_iKillableEnemies, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
			}
			else if (m_iLevel == 50)
			{
				m_fSpawnRadius = 1.0f;

				CreateMystLayers(12, Color.White);

				// 100 random entries plus five ENEMY_SHARPEN and five ENEMY_SHARPEN_TAIL make 110.
				m_iMaxEnemiesToSpawn = 110;
				m_iKillableEnemies = 100;

				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
				AddRandomEnemies(20, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED, EEnemyType.ENEMY_BLUE_BIG);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
				AddRandomEnemies(10, EEnemyType.ENEMY_RED_BIG, EEnemyType.ENEMY_BLUE_BIG);
			}

			// The single-interval levels 19, 29, 39 and 49 are tested before the range test that
			// would include them; level 19 gets a steady seven seconds, while level 18 falls
			// through to the 1.5 to 2.0 range. Levels above 50 match nothing and keep the previous
			// bounds.
			if (m_iLevel < 10)
			{
				m_fMinNewSpawnTime = 2.0f;
				m_fMaxNewSpawnTime = 2.0f;
			}
			else if (m_iLevel == 19)
			{
				m_fMinNewSpawnTime = 7.0f;
				m_fMaxNewSpawnTime = 7.0f;
			}
			else if (m_iLevel < 20)
			{
				m_fMinNewSpawnTime = 1.5f;
				m_fMaxNewSpawnTime = 2.0f;
			}
			else if (m_iLevel == 29)
			{
				m_fMinNewSpawnTime = 7.0f;
				m_fMaxNewSpawnTime = 7.0f;
			}
			else if (m_iLevel < 30)
			{
				m_fMinNewSpawnTime = 1.2f;
				m_fMaxNewSpawnTime = 1.7f;
			}
			else if (m_iLevel == 39)
			{
				m_fMinNewSpawnTime = 7.0f;
				m_fMaxNewSpawnTime = 7.0f;
			}
			else if (m_iLevel < 40)
			{
				m_fMinNewSpawnTime = 1.0f;
				m_fMaxNewSpawnTime = 1.7f;
			}
			else if (m_iLevel < 49)
			{
				m_fMinNewSpawnTime = 1.0f;
				m_fMaxNewSpawnTime = 1.5f;
			}
			else if (m_iLevel == 49)
			{
				m_fMinNewSpawnTime = 7.0f;
				m_fMaxNewSpawnTime = 7.0f;
			}
			else if (m_iLevel == 50)
			{
				m_fMinNewSpawnTime = 0.25f;
				m_fMaxNewSpawnTime = 1.0f;
			}


			// Resets the script index so CreateNewEnemy starts from entry 0.
			m_iEnemiesSpawned = 0;
		}

		/// <summary>
		/// Restart calls this once, and Update then calls it every play frame in the endless modes.
		/// It picks a band from m_fPlayTime in 20-second steps (60 to 100 is one band), sets the
		/// bounds and radius, and tops up the queue. iNumEnemyTypes is read before any Add, so a
		/// call that queues a special plus a normal enemy can take the queue from 9 to 11.
		/// </summary>
		public void UpdateLevelSettings()
		{
			int iNumEnemyTypes = m_aEnemiesToSpawn.Count;
			if (m_fPlayTime < 20.0f)
			{
				m_fMinNewSpawnTime = 2.0f;
				m_fMaxNewSpawnTime = 2.0f;

				if (iNumEnemyTypes < 10)
				{
					// Random.Next(0, 2) returns 0 or 1, cast to EEnemyType, so only the first two
					// enum values are queued in this band; bands using Next(0, 4) draw from the
					// first four.
					EEnemyType enemyTypeRed = (EEnemyType)m_Random.Next(0, 2);
					m_aEnemiesToSpawn.Add(enemyTypeRed);
				}
			}
			else if (m_fPlayTime < 40.0f)
			{
				m_fMinNewSpawnTime = 1.5f;
				m_fMaxNewSpawnTime = 2.0f;

				if (iNumEnemyTypes < 10)
				{
					EEnemyType enemyType = (EEnemyType)m_Random.Next(0, 4);
					m_aEnemiesToSpawn.Add(enemyType);
				}
			}
			else if (m_fPlayTime < 60.0f)
			{
				m_fMinNewSpawnTime = 1.2f;
				m_fMaxNewSpawnTime = 1.5f;

				if (iNumEnemyTypes < 10)
				{
					// About a 2 percent chance per call; the special is added before the normal
					// enemy, so it spawns first.
					int iRandomValue = m_Random.Next(100);
					if (iRandomValue < 2)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
					}

					EEnemyType enemyTypeRed = (EEnemyType)m_Random.Next(0, 2);
					m_aEnemiesToSpawn.Add(enemyTypeRed);
				}
			}
			else if (m_fPlayTime < 100.0f)
			{
				// From here on each band sets the radius; before 60 seconds it stays at the zero
				// Restart gave it.
				m_fSpawnRadius = 0.2f;
				m_fMinNewSpawnTime = 1.2f;
				m_fMaxNewSpawnTime = 1.4f;

				if (iNumEnemyTypes < 10)
				{
					int iRandomValue = m_Random.Next(100);
					if (iRandomValue < 2)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
					}

					EEnemyType enemyType = (EEnemyType)m_Random.Next(0, 4);
					m_aEnemiesToSpawn.Add(enemyType);
				}
			}
			else if (m_fPlayTime < 120.0f)
			{
				m_fSpawnRadius = 0.3f;
				m_fMinNewSpawnTime = 1.2f;
				m_fMaxNewSpawnTime = 1.2f;

				if (iNumEnemyTypes < 10)
				{
					int iRandomValue = m_Random.Next(100);
					// Layers are added one at a time, with a 5 percent chance per call, and capped
					// at 15.
					if (iRandomValue < 5 && m_aMystLayers.Count < 15)
					{
						CreateMystLayers(1, Color.White);
					}

					iRandomValue = m_Random.Next(100);
					if (iRandomValue < 1)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
					}

					EEnemyType enemyTypeRed = (EEnemyType)m_Random.Next(0, 2);
					m_aEnemiesToSpawn.Add(enemyTypeRed);
				}
			}
			else if (m_fPlayTime < 140.0f)
			{
				m_fSpawnRadius = 0.4f;
				m_fMinNewSpawnTime = 1.0f;
				m_fMaxNewSpawnTime = 1.2f;

				if (iNumEnemyTypes < 10)
				{
					int iRandomValue = m_Random.Next(100);
					if (iRandomValue < 5 && m_aMystLayers.Count < 15)
					{
						CreateMystLayers(1, Color.White);
					}

					iRandomValue = m_Random.Next(100);
					// One draw decides both specials: 0 adds ENEMY_SHARPEN_TAIL and 1 adds
					// ENEMY_SHARPEN, so each has about a 1 percent chance per call.
					if (iRandomValue < 1)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
					}
					else if (iRandomValue < 2)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
					}

					EEnemyType enemyType = (EEnemyType)m_Random.Next(0, 4);
					m_aEnemiesToSpawn.Add(enemyType);
				}
			}
			else if (m_fPlayTime < 160.0f)
			{
				m_fSpawnRadius = 0.5f;
				m_fMinNewSpawnTime = 1.0f;
				m_fMaxNewSpawnTime = 1.0f;

				if (iNumEnemyTypes < 10)
				{
					int iRandomValue = m_Random.Next(100);
					if (iRandomValue < 10 && m_aMystLayers.Count < 15)
					{
						CreateMystLayers(1, Color.White);
					}

					iRandomValue = m_Random.Next(100);
					if (iRandomValue < 1)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
					}
					else if (iRandomValue < 2)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
					}

					EEnemyType enemyTypeRed = (EEnemyType)m_Random.Next(0, 2);
					m_aEnemiesToSpawn.Add(enemyTypeRed);
				}
			}
			else if (m_fPlayTime < 180.0f)
			{
				m_fSpawnRadius = 0.6f;
				m_fMinNewSpawnTime = 0.8f;
				m_fMaxNewSpawnTime = 1.0f;

				if (iNumEnemyTypes < 10)
				{
					int iRandomValue = m_Random.Next(100);
					if (iRandomValue < 10 && m_aMystLayers.Count < 15)
					{
						CreateMystLayers(1, Color.White);
					}

					iRandomValue = m_Random.Next(100);
					if (iRandomValue < 1)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
					}
					else if (iRandomValue < 2)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
					}

					EEnemyType enemyType = (EEnemyType)m_Random.Next(0, 4);
					m_aEnemiesToSpawn.Add(enemyType);
				}
			}
			else if (m_fPlayTime < 200.0f)
			{
				m_fSpawnRadius = 1.0f;
				m_fMinNewSpawnTime = 0.8f;
				m_fMaxNewSpawnTime = 0.8f;

				if (iNumEnemyTypes < 10)
				{
					int iRandomValue = m_Random.Next(100);
					if (iRandomValue < 15 && m_aMystLayers.Count < 15)
					{
						CreateMystLayers(1, Color.White);
					}

					iRandomValue = m_Random.Next(100);
					if (iRandomValue < 1)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
					}
					else if (iRandomValue < 2)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
					}

					EEnemyType enemyType = (EEnemyType)m_Random.Next(0, 4);
					m_aEnemiesToSpawn.Add(enemyType);
				}
			}
			else if (m_fPlayTime < 220.0f)
			{
				m_fSpawnRadius = 1.0f;
				m_fMinNewSpawnTime = 0.6f;
				m_fMaxNewSpawnTime = 0.8f;

				if (iNumEnemyTypes < 10)
				{
					int iRandomValue = m_Random.Next(100);
					if (iRandomValue < 1)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
					}
					else if (iRandomValue < 2)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
					}

					EEnemyType enemyType = (EEnemyType)m_Random.Next(0, 4);
					m_aEnemiesToSpawn.Add(enemyType);
				}
			}
			else if (m_fPlayTime < 240.0f)
			{
				m_fSpawnRadius = 1.0f;
				m_fMinNewSpawnTime = 0.6f;
				m_fMaxNewSpawnTime = 0.6f;

				if (iNumEnemyTypes < 10)
				{
					int iRandomValue = m_Random.Next(100);
					if (iRandomValue < 1)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
					}
					else if (iRandomValue < 2)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
					}

					EEnemyType enemyType = (EEnemyType)m_Random.Next(0, 4);
					m_aEnemiesToSpawn.Add(enemyType);
				}
			}
			else if (m_fPlayTime < 260.0f)
			{
				m_fSpawnRadius = 1.0f;
				m_fMinNewSpawnTime = 0.4f;
				m_fMaxNewSpawnTime = 0.6f;

				if (iNumEnemyTypes < 10)
				{
					int iRandomValue = m_Random.Next(100);
					if (iRandomValue < 1)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN);
					}

					EEnemyType enemyType = (EEnemyType)m_Random.Next(0, 4);
					m_aEnemiesToSpawn.Add(enemyType);
				}
			}
			else
			{
				// This last band has no upper limit, so after 260 seconds the interval stays
				// between 0.2 and 0.4 seconds.
				m_fSpawnRadius = 1.0f;
				m_fMinNewSpawnTime = 0.2f;
				m_fMaxNewSpawnTime = 0.4f;

				if (iNumEnemyTypes < 10)
				{
					int iRandomValue = m_Random.Next(100);
					if (iRandomValue < 1)
					{
						m_aEnemiesToSpawn.Add(EEnemyType.ENEMY_SHARPEN_TAIL);
					}

					EEnemyType enemyType = (EEnemyType)m_Random.Next(0, 4);
					m_aEnemiesToSpawn.Add(enemyType);
				}
			}
		}

		/// <summary>
		/// Play time and the spawn timer advance only when bUpdatePlay is true, but the layers
		/// always scroll, so the overlay keeps moving while play is halted.
		/// </summary>
		public void Update( float fElapsedSec, bool bUpdatePlay )
		{
			if (bUpdatePlay)
			{
				m_fPlayTime += fElapsedSec;

				switch (m_eGameMode)
				{
					case EGameMode.EGM_PANIC_SOLO:
					case EGameMode.EGM_PANIC_COOP:
						// Runs before the timer check, so a queue refilled this frame is ready for
						// CreateNewEnemy.
						UpdateLevelSettings();
						break;
				}

				m_fNewSpawnTimeLeft -= fElapsedSec;

				// The endless modes ignore m_iMaxEnemiesToSpawn; only the queue being non-empty
				// inside CreateNewEnemy limits them.
				bool bCanSpawn = m_iEnemiesSpawned < m_iMaxEnemiesToSpawn ||
								 m_eGameMode == EGameMode.EGM_PANIC_SOLO ||
								 m_eGameMode == EGameMode.EGM_PANIC_COOP;
				if (bCanSpawn && m_fNewSpawnTimeLeft < 0)
				{
					// We don't want to use something like m_fNewSpawnTimeLeft=(float)random()
					// cause we would accelerate the spawning of new enemies over time
					CreateNewEnemy();
					// For example, a timer at -0.05 with bounds 2.0 and 2.0 becomes 1.95, which
					// keeps the average rate; at most one enemy spawns per frame, and a timer
					// still below zero spawns again next frame.
					m_fNewSpawnTimeLeft += m_fMinNewSpawnTime + (float)(m_Random.NextDouble() * (m_fMaxNewSpawnTime-m_fMinNewSpawnTime));
				}
			}

			int iNumLayers = m_aMystLayers.Count();
			float fMyst;
			for (int i = 0; i < iNumLayers; i++)
			{
				// fMyst equals iNumLayers / (iNumLayers - i): with 10 layers, layer 0 moves 10
				// pixels per second and layer 9 moves 100. i never reaches iNumLayers, so the
				// divisor is never zero.
				fMyst = 1.0f / (((float)(iNumLayers-i) / (float)iNumLayers));
				Vector2 vPos = m_aMystLayers[i];
				vPos.X -= fElapsedSec*10*fMyst;
				// A layer wraps to the right edge only after it has fully passed the left edge,
				// and its Y stays unchanged.
				if (vPos.X < -m_TexMyst.Width)
				{
					vPos.X = m_World.m_Graphics.GraphicsDevice.Viewport.Width;
				}
				// Vector2 is a struct, so the changed copy has to be written back into the list.
				m_aMystLayers[i] = vPos;
			}
			
		}

		public void Draw( SpriteBatch spriteBatch )
		{
			// Opens and closes its own batch with non-premultiplied alpha blending, so it must not
			// be called while another Begin on this SpriteBatch is still open.
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			int iNumLayers = m_aMystLayers.Count();
			for (int i = 0; i < iNumLayers; i++)
			{
				spriteBatch.Draw(m_TexMyst, m_aMystLayers[i], m_MystColor);
			}
			spriteBatch.End();
		}

		public bool IsGameOver()
		{
			bool bGameOver = false;

			// Either ship dropping below one life ends the game; Restart sets both to 3.
			if (m_Ship1.m_iLives < 1 || m_Ship2.m_iLives < 1)
			{
				bGameOver = true;
			}

			return bGameOver;
		}

		public int GetEnemiesLeft()
		{
			// Counts script entries not yet spawned, not enemies alive; for example, level 10
			// after 20 spawns gives 31 - 20 = 11.
			return m_iMaxEnemiesToSpawn-m_iEnemiesSpawned;
		}

		public int GetInmortalEnemies()
		{
			// In each scripted level this equals the number of ENEMY_SHARPEN and
			// ENEMY_SHARPEN_TAIL entries, for example 1 for level 10 and 13 - 5 = 8 for level 49.
			return m_iMaxEnemiesToSpawn-m_iKillableEnemies;
		}

		public bool IsLevelCompleted()
		{
			bool bLevelCompleted = false;

			switch (m_eGameMode)
			{
				case EGameMode.EGM_SOLO:
				case EGameMode.EGM_COOP:
					// The play-time test keeps this false until one play update has run after
					// Restart. After that, the whole script must be spawned and at most the
					// non-killable count may remain; level 10 needs all 31 spawned and at most one
					// enemy left.
					if (m_fPlayTime>0.0f && m_iEnemiesSpawned==m_iMaxEnemiesToSpawn && m_World.GetNumEnemies()<=m_iMaxEnemiesToSpawn-m_iKillableEnemies)
					{
						bLevelCompleted = true;
					}
					break;

				case EGameMode.EGM_PANIC_SOLO:
				case EGameMode.EGM_PANIC_COOP:
					// The endless modes complete only in trial mode after 120 seconds of play;
					// otherwise they return false.
					if (Guide.IsTrialMode && m_fPlayTime > 2*60)
					{
						bLevelCompleted = true;
					}
					break;
			}

			return bLevelCompleted;
		}

		public float GetPlayTime()
		{
			return m_fPlayTime;
		}

        /// <summary>
        /// Red types go with m_Ship1, blue types with m_Ship2, and both ENEMY_SHARPEN kinds get a
        /// null player; World.AddEnemy receives the current spawn radius.
        /// </summary>
        public void CreateNewEnemy()
        {
			EEnemyType enemyType;
			Player player;
			switch (m_eGameMode)
			{
				case EGameMode.EGM_SOLO:
				case EGameMode.EGM_COOP:
					// Reads by index without removing, so m_iEnemiesSpawned must stay below the
					// list length; Update keeps it below m_iMaxEnemiesToSpawn, which equals that
					// length for levels 1 to 50.
					enemyType = m_aEnemiesToSpawn[m_iEnemiesSpawned];
					m_iEnemiesSpawned++;
					player = null;
					switch (enemyType)
					{
						case EEnemyType.ENEMY_RED:
						case EEnemyType.ENEMY_RED_BIG:
							player = m_Ship1;
							break;

						case EEnemyType.ENEMY_BLUE:
						case EEnemyType.ENEMY_BLUE_BIG:
							player = m_Ship2;
							break;
				
						case EEnemyType.ENEMY_SHARPEN:
							break;

						case EEnemyType.ENEMY_SHARPEN_TAIL:
							break;
					}
					m_World.AddEnemy("Enemy", enemyType, player, m_fSpawnRadius);
					break;

				case EGameMode.EGM_PANIC_SOLO:
				case EGameMode.EGM_PANIC_COOP:
					// An empty queue spawns nothing, yet Update still adds a full interval to the
					// timer, so the next attempt waits that long.
					if (m_aEnemiesToSpawn.Count > 0)
					{
						enemyType = m_aEnemiesToSpawn[0];
						// Removing from the front makes the queue first-in first-out, and the
						// shrinking count is what lets UpdateLevelSettings top it up again.
						m_aEnemiesToSpawn.RemoveAt(0);
						m_iEnemiesSpawned++;
						player = null;
						switch (enemyType)
						{
							case EEnemyType.ENEMY_RED:
							case EEnemyType.ENEMY_RED_BIG:
								player = m_Ship1;
								break;

							case EEnemyType.ENEMY_BLUE:
							case EEnemyType.ENEMY_BLUE_BIG:
								player = m_Ship2;
								break;
				
							case EEnemyType.ENEMY_SHARPEN:
								break;

							case EEnemyType.ENEMY_SHARPEN_TAIL:
								break;
						}
						m_World.AddEnemy("Enemy", enemyType, player, m_fSpawnRadius);
					}
					break;
			}
        }
    }
}
