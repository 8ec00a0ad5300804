/*
 * Holds the game's scene objects, lights, cameras, enemies and players in separate lists, and
 * steps and draws them each frame. The constructor preloads the enemy, player and sphere models
 * and two particle textures into the shared content manager. The Add methods create each entity
 * with a reference to this world, append it and return it, so the entities can reach the game,
 * content and graphics fields below. Players update only after a camera has been made active
 * through SetActiveCamera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DualZone360
{
    class World
    {
        public World(Game game, ContentManager content, GraphicsDeviceManager graphics)
        {
            m_Game = game;
            m_Content = content;
            m_Graphics = graphics;
            
            m_aPlayers = new List<Player>();
            m_aCameras = new List<Camera>();
            m_aSceneObjects = new List<SceneObject>();
            m_aEnemies = new List<Enemy>();
            m_aLights = new List<Light>();

            //Preload all models used in these game
            //Enemies
            m_Content.Load<Model>("Models\\enemy_red");
            // The loaded assets are discarded here. The ContentManager caches assets by name, so
            // later Load calls with these names get the already loaded object instead of reading
            // the file again.
            m_Content.Load<Model>("Models\\enemy_blue");
            m_Content.Load<Model>("Models\\enemy_sharpen");

            //Players
            m_Content.Load<Model>("Models\\player01");
            m_Content.Load<Model>("Models\\player02");

            m_Content.Load<Model>("Models\\sphere");
            

            /// Texturas
            //Particulas
            m_Content.Load<Texture2D>("Particles2d\\billboard_nacimiento");
            m_Content.Load<Texture2D>("Particles2d\\billboard_nacimiento2");


            // With no active camera, Update skips every player until SetActiveCamera receives a
            // non-null camera.
            m_CurrentCamera = null;
        }

        public SceneObject AddSceneObject(string sName, string sFile)
        {
            SceneObject pSceneObject = new SceneObject(this, sName, sFile);
            m_aSceneObjects.Add(pSceneObject);
            return pSceneObject;
        }

        public Light AddLight(string sName, Vector3 v3fPos, float fRange)
        {
            Light pLight = new Light(this, sName, v3fPos, fRange);
            m_aLights.Add(pLight);
            return pLight;
        }

        public int GetNumLights()
        {
            return m_aLights.Count;
        }

        public Light GetLight( int iLight)
        {
            Light pLight = null;
            // An index at or past Count yields null. Only the upper bound is checked, so a
            // negative index goes straight to the list indexer, which throws.
            if( iLight < m_aLights.Count )
            {
                pLight = m_aLights[iLight];
            }
            return  pLight;
        }

        public Player AddPlayer(string sName, string sFile, Color color, Vector3 v3fSpawnPosition)
        {
            Player pPlayer = new Player(this, sName, sFile, color, v3fSpawnPosition);
            m_aPlayers.Add(pPlayer);
            return pPlayer;
        }

        public Enemy AddEnemy(string sName, EEnemyType eType, Player targetPlayer, float fSpawnFactor)
        {
            Enemy pEnemy = new Enemy(this, sName, eType, targetPlayer, fSpawnFactor);
            m_aEnemies.Add(pEnemy);
            return pEnemy;
        }

        public void EraseEnemy(Enemy enemy)
        {
            int iNumEnemies = m_aEnemies.Count;
            bool bFound = false;
            // The search stops at the first matching entry, so an enemy added twice loses only one
            // entry per call. An enemy that is not in the list leaves it unchanged.
            for (int i = 0; !bFound && i < iNumEnemies; ++i)
            {
                if (enemy == m_aEnemies[i])
                {
                    m_aEnemies.Remove(m_aEnemies[i]);
                    bFound = true;
                }
            }
        }

        public void EraseAllEnemies()
        {
            m_aEnemies.Clear();
        }

        public int GetNumEnemies()
        {
            return m_aEnemies.Count;
        }

        public Enemy GetEnemy(int iEnemy)
        {
            Enemy pEnemy = null;
            // Same bounds rule as GetLight: an index at or past Count returns null, and a negative
            // index reaches the indexer.
            if (iEnemy < m_aEnemies.Count)
            {
                pEnemy = m_aEnemies[iEnemy];
            }
            return pEnemy;
        }

        public Camera AddCamera(string sName)
        {
            Camera pCamera = new Camera(this, sName);
            m_aCameras.Add(pCamera);
            return pCamera;
        }

        public void SetActiveCamera(Camera camera)
        {
            m_CurrentCamera = camera;
        }

        /// <summary>
        /// Update order is scene objects, lights, cameras, enemies, then players. Scene objects
        /// must come before lights, as the comment below says.
        /// </summary>
        public void Update(float fElapsedSec)
        {
            //SceneObjects First because of lights!
            foreach (SceneObject sceneObject in m_aSceneObjects)
            {
                sceneObject.Update(fElapsedSec);
            }

            //Lights
            foreach (Light pLight in m_aLights)
            {
                pLight.Update( fElapsedSec );
            }

            //Cameras
            foreach (Camera camera in m_aCameras)
            {
                camera.Update(fElapsedSec);
            }

            //Enemies
            foreach (Enemy enemy in m_aEnemies)
            {
                enemy.Update(fElapsedSec);
            }

            //Players
            foreach (Player pPlayer in m_aPlayers)
            {
                //Players only update while a camera is active
                if (m_CurrentCamera != null)
                {
                    pPlayer.Update(fElapsedSec);
                }
            }
        }

        /// <summary>
        /// Lights and cameras are not drawn. Scene objects go first and players last, so players
        /// are drawn after everything else.
        /// </summary>
        public void Draw()
        {
            foreach (SceneObject sceneObject in m_aSceneObjects)
            {
                sceneObject.Draw();
            }

            foreach (Enemy enemy in m_aEnemies)
            {
                enemy.Draw();
            }

            foreach (Player pPlayer in m_aPlayers)
            {
                pPlayer.Draw();
            }
        }

        /// <summary>
        /// These are public so entities given this world in their constructors can reach the game,
        /// content manager and graphics device.
        /// </summary>
        public Game m_Game;
        public ContentManager m_Content;
        public GraphicsDeviceManager m_Graphics;

        private List<Player> m_aPlayers;
        private List<Camera> m_aCameras;
        private List<SceneObject> m_aSceneObjects;
        private List<Enemy> m_aEnemies;
        private List<Light> m_aLights;

        /// <summary>
        /// Public as well as set through SetActiveCamera. Update checks it for null each frame
        /// before stepping players.
        /// </summary>
        public Camera m_CurrentCamera;
        
    }
}
