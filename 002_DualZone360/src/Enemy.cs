/*
 * Simulates one arena enemy. The constructor picks scale, speed, model and a random spawn point
 * from the enemy type. Each frame, Update counts down a one-second spawn phase, moves the enemy
 * and keeps it inside a circular arena of radius 49 on the XZ plane. Ordinary types steer straight
 * at their target player through UpdateDirection, which halts them behind an overlapping enemy
 * nearer that player; sharpen types keep a fixed heading that flips one axis when they hit the
 * wall. Collision tests use XZ circles sized from the model and are off while spawning, and the
 * tail variant can also hit through its smoke particles.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DualZone360
{
    class Enemy : Entity
    {
        /// <summary>
        /// Per-enemy generator for the start heading, the spawn side and the random axis flips when
        /// sharpen types bounce.
        /// </summary>
        Random m_Random;
        /// <summary>
        /// Distance moved per Update call, not per second; it starts at 0.2 (0.5 for the tail type)
        /// and creeps up with age.
        /// </summary>
        float m_fMaxVel;
        float m_fArenaRadius;
        float m_fLifeTime;
        Model m_Model;
        EEnemyType m_eType;
        public Player m_TargetPlayer;
        /// <summary>
        /// Seconds of spawn phase left, starting at 1. While above zero the enemy doesn't move or
        /// collide, and the value is the alpha of its overlay sprite.
        /// </summary>
        float m_fSpawning;
        SpriteBatch m_SpriteBatch;
        Texture2D m_ParticleTexture;
        /// <summary>
        /// Heading on the XZ plane. Ordinary types rebuild it every frame, while sharpen types keep
        /// the random start value, with components in [0,1), for their whole life, so its length
        /// sets their actual step.
        /// </summary>
        public Vector3 m_v3fDirection;
        /// <summary>
        /// Smoke system and emitter exist only for the tail type and stay null for every other
        /// type.
        /// </summary>
        SmokeParticleSystem m_Smoke;
        ParticleEmitter m_SmokeEmitter;

        public Enemy(World world, String sName, EEnemyType eType, Player targetPlayer, float fSpawnFactor) : base(world, sName)
        {            
            m_Random = new Random();
            m_eType = eType;
            m_v3fDirection = new Vector3((float)m_Random.NextDouble(), 0, (float)m_Random.NextDouble());
            m_fMaxVel = 0.2f;
            if (m_eType == EEnemyType.ENEMY_SHARPEN_TAIL)
            {
                m_fMaxVel = 0.5f;
            }
            m_fArenaRadius = 49.0f;
            m_fLifeTime = 0.0f;
            if (m_eType == EEnemyType.ENEMY_RED_BIG || m_eType == EEnemyType.ENEMY_BLUE_BIG)
            {
                // Scale multiplies the model's bounding radius, the spawn spread and the overlay
                // sprite size; other types keep whatever scale the base entity holds.
                m_fScale = 3.0f;
            }
            else if (m_eType == EEnemyType.ENEMY_SHARPEN || m_eType == EEnemyType.ENEMY_SHARPEN_TAIL)
            {
                m_fScale = 2.0f;
            }
            
            // Each enemy owns a sprite batch, used only for its spawning overlay.
            m_SpriteBatch = new SpriteBatch(m_World.m_Graphics.GraphicsDevice);
            m_ParticleTexture = m_World.m_Content.Load<Texture2D>("Particles2d\\billboard_nacimiento");

            m_Model = null;
            String sModelName = "";            

            // Each of the six handled types maps to a model, and the constructor needs one of them
            // because ClampToArena below reads the model through GetRadius.
            switch (m_eType)
            {
                case EEnemyType.ENEMY_BLUE:
                case EEnemyType.ENEMY_BLUE_BIG:
                    sModelName = "Models\\enemy_red";                    
                    break;
                case EEnemyType.ENEMY_RED:
                case EEnemyType.ENEMY_RED_BIG:
                    sModelName = "Models\\enemy_blue";                    
                    break;
                case EEnemyType.ENEMY_SHARPEN:
                case EEnemyType.ENEMY_SHARPEN_TAIL:
                    sModelName = "Models\\enemy_sharpen";                                        
                    break;
            }

            Matrix[] transforms;
            if (sModelName.Length > 0)
            {
                m_Model = m_World.m_Content.Load<Model>(sModelName);                
                transforms = new Matrix[m_Model.Bones.Count];
                m_Model.CopyAbsoluteBoneTransformsTo(transforms);
            }

            // One sign is shared by both axes, so the spawn offset lands in the quadrant where X
            // and Z have the same sign.
            int iSign = (m_Random.Next(2) == 0) ? -1 : 1;
            // Each axis gets a random fraction of (49 - 2) * scale * fSpawnFactor; e.g. scale 2
            // and factor 0.5 allow up to 47 units per axis. Y is raised by the scale, and points
            // outside the arena are pulled in by ClampToArena.
            m_v3fPosition = (Vector3.Up * m_fScale) + new Vector3((float)(m_Random.NextDouble()) * ((m_fArenaRadius - 2) * m_fScale) * iSign * fSpawnFactor, 0, (float)(m_Random.NextDouble()) * ((m_fArenaRadius - 2) * m_fScale) * iSign * fSpawnFactor);
            m_Smoke = null;
            m_SmokeEmitter = null;
            
            if (m_eType == EEnemyType.ENEMY_SHARPEN_TAIL)
            {
                // Tail smoke is its own particle system, registered as a game component, with the
                // emitter starting at the spawn point.
                m_Smoke = new SmokeParticleSystem(m_World.m_Game, m_World.m_Content, Color.DarkViolet);
                m_World.m_Game.Components.Add(m_Smoke);
                m_SmokeEmitter = new ParticleEmitter(m_Smoke, 800, m_v3fPosition);
            }
            // Pulls the random spawn point inside the arena before the enemy is first updated or
            // drawn.
            ClampToArena();            
            m_fSpawning = 1.0f;
            m_TargetPlayer = targetPlayer;
        }

        public void Update(float fElapsedSec)
        {
            // Ordinary types reset their heading each frame, so they stay still while spawning and
            // afterwards move only along what UpdateDirection returns.
            if ((m_eType != EEnemyType.ENEMY_SHARPEN) && (m_eType != EEnemyType.ENEMY_SHARPEN_TAIL))
            {
                m_v3fDirection = Vector3.Zero;                
            }

            if (IsSpawning())
            {
                // The spawn timer counts down in real seconds and is clamped at zero, which is
                // what ends IsSpawning.
                m_fSpawning -= fElapsedSec;

                if (m_fSpawning < 0)
                {
                    m_fSpawning = 0.0f;
                }
            }
            else
            {
                // Update direction unless it's a sharpen
                if ((m_eType != EEnemyType.ENEMY_SHARPEN) && (m_eType != EEnemyType.ENEMY_SHARPEN_TAIL))
                {
                    m_v3fDirection = UpdateDirection();
                    // The length check skips normalizing the zero vector that UpdateDirection
                    // returns when the enemy must stop.
                    if (m_v3fDirection.Length() > 0.001f)
                    {
                        m_v3fDirection.Normalize();
                    }
                }

                // Update position
                m_v3fPosition.X += (m_v3fDirection.X) * m_fMaxVel;
                m_v3fPosition.Z += (m_v3fDirection.Z) * m_fMaxVel;
                // Clamping after each move keeps the enemy inside the arena; sharpen types also
                // bounce here.
                ClampToArena();
            }

            // Update lifetime, velocity, orientation
            m_fLifeTime += fElapsedSec;
            // Lifetime includes the spawn second. After 5 s the step grows by elapsed/100 per
            // frame, i.e. 0.01 per second, until it reaches 0.7: from 0.2 that takes 50 s, from
            // 0.5 it takes 20 s, and the last frame may overshoot 0.7 slightly.
            if ((m_fLifeTime > 5.0f) && (m_fMaxVel < 0.7f))
            {
                m_fMaxVel += (fElapsedSec/100);
            }

            // Draw passes X as yaw, so the model spins one radian per second, wrapped to stay
            // below 2π.
            m_v3fRotation.X += fElapsedSec;
            if (m_v3fRotation.X >= MathHelper.ToRadians(360))
            {
                m_v3fRotation.X -= MathHelper.ToRadians(360);
            }

            // Update smoke if sharpen
            if (m_eType == EEnemyType.ENEMY_SHARPEN_TAIL)
            {
                // The smoke system is given the current camera matrices each frame to draw its
                // particles.
                m_Smoke.SetCamera(m_World.m_CurrentCamera.m_ViewMatrix, m_World.m_CurrentCamera.m_ProjMatrix);
                Vector3 v3fOffset = new Vector3(-0.3f, 0, 0);
                // The emitter trails from a point 0.3 units along negative X from the enemy.
                m_SmokeEmitter.Update(fElapsedSec, m_v3fPosition + v3fOffset);
            }
        }

        /// <summary>
        /// Keeps the enemy's edge within the arena circle. The test uses the full 3D length, Y
        /// included. When it fails, the position's unit vector has X and Z scaled to 49 minus the
        /// radius and Y restored; e.g. (60, 2, 0) with radius 2 gives 60.03 + 2 &gt; 49, so X
        /// becomes about 0.9994 * 47 ≈ 46.97.
        /// </summary>
        void ClampToArena()
        {
            float fDist = m_v3fPosition.Length() + GetRadius();

            if (fDist > m_fArenaRadius)
            {
                Vector3 v3fCorrected = m_v3fPosition;
                v3fCorrected.Normalize();
                v3fCorrected.X *= m_fArenaRadius - GetRadius();
                v3fCorrected.Z *= m_fArenaRadius - GetRadius();
                v3fCorrected.Y = m_v3fPosition.Y;
                m_v3fPosition = v3fCorrected;

                // Sharpen types bounce by negating one randomly picked axis of their heading;
                // other types just stop at the edge.
                if ((m_eType == EEnemyType.ENEMY_SHARPEN) || (m_eType == EEnemyType.ENEMY_SHARPEN_TAIL))
                {
                    if (m_Random.Next(2) == 0)
                    {
                        m_v3fDirection.X *= -1.0f;
                    }
                    else
                    {
                        m_v3fDirection.Z *= -1.0f;
                    }
                }
            }
        }

        /// <summary>
        /// Renders the model with the current camera and the world's first light, then, while
        /// spawning, overlays a sprite whose alpha is the remaining spawn time.
        /// </summary>
        public void Draw()
        {
            Matrix[] transforms = new Matrix[m_Model.Bones.Count];
            m_Model.CopyAbsoluteBoneTransformsTo(transforms);               

            // Draw entity            
            foreach (ModelMesh mesh in m_Model.Meshes)
            {
                foreach (Effect currentEffect in mesh.Effects)
                {
                    // Rotation, then scale, then translation: the model spins about its own origin
                    // before it is placed.
                    Matrix world = Matrix.CreateFromYawPitchRoll(m_v3fRotation.X, m_v3fRotation.Y, m_v3fRotation.Z) * Matrix.CreateScale(m_fScale) * Matrix.CreateTranslation(m_v3fPosition);
                    Matrix worldI = Matrix.Invert( world );
                    Matrix proj = m_World.m_CurrentCamera.m_ProjMatrix;
                    Matrix view = m_World.m_CurrentCamera.m_ViewMatrix;
                    Matrix viewI = Matrix.Invert( view );
                    Matrix worldViewProj = world * view * proj;

                    // Every effect on the model must expose these named parameters. Only light 0
                    // is used, its colour is white and the ambient term is half intensity.
                    currentEffect.Parameters["WorldI"].SetValue(worldI);
                    currentEffect.Parameters["ViewI"].SetValue(viewI);
                    currentEffect.Parameters["WorldViewProj"].SetValue(worldViewProj);                    
                    Vector3 v3fPosLight = m_World.GetLight(0).m_v3fPosition;
                    Vector4 v4fPosLight = new Vector4(v3fPosLight, 1.0f);
                    currentEffect.Parameters["g_LightPos"].SetValue(v4fPosLight);          
                    Vector4 v4fColLight = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
                    currentEffect.Parameters["g_LightCol"].SetValue(v4fColLight);
                    currentEffect.Parameters["k_a"].SetValue(new Vector4(0.5f, 0.5f, 0.5f, 1.0f));
                    currentEffect.Parameters["g_NormalEnable"].SetValue(true);
                    currentEffect.Parameters["g_SpecularEnable"].SetValue(true);
                    currentEffect.Parameters["g_ReflectionEnable"].SetValue(true);
                    currentEffect.Parameters["g_IllumEnable"].SetValue(true);
                }
                mesh.Draw();
            }

            // Draw spawning screen
            if (IsSpawning())
            {
                m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Get screen space coordinates
                Camera cam = m_World.m_CurrentCamera;
                // The world matrix is identity because m_v3fPosition is already in world space.
                Vector3 screenSpace = m_World.m_Graphics.GraphicsDevice.Viewport.Project(m_v3fPosition, cam.m_ProjMatrix, cam.m_ViewMatrix, Matrix.Identity);
                Vector2 screenSpace2d = new Vector2(screenSpace.X, screenSpace.Y);
                // The sprite is drawn at scale m_fScale/4 with a zero origin, so subtracting the
                // half-size times that scale centres it on the projected point; e.g. scale 2
                // halves the sprite and shifts it by a quarter of its full size.
                Vector2 origin = new Vector2(m_ParticleTexture.Width / 2, m_ParticleTexture.Height / 2);
                m_SpriteBatch.Draw(m_ParticleTexture,
                    screenSpace2d - (origin * Vector2.One * m_fScale/4),
                    null,
                    new Color(Color.White, m_fSpawning),
                    0,
                    Vector2.Zero,
                    Vector2.One * m_fScale/4,
                    SpriteEffects.None,
                    0);

                m_SpriteBatch.End();
            }            
        }

        /// <summary>
        /// Tests against the target player's current position and radius; always false while this
        /// enemy is spawning.
        /// </summary>
        public bool CollidesWithTarget()
        {
            bool bCollides = CollidesWithMe(m_TargetPlayer.m_v3fPosition, m_TargetPlayer.GetRadius());
            return bCollides;
        }

        /// <summary>
        /// Circle test on the XZ plane: a hit is a centre distance below the sum of the radii. For
        /// the tail type a miss falls through to the smoke, where each checked particle counts as a
        /// point, so only the other radius is used.
        /// </summary>
        public bool CollidesWithMe(Vector3 v3fEntityPos, float fOtherEntityRadius)
        {
            bool bCollides = false;

            if (!IsSpawning())
            {
                float fRadiusSum = GetRadius() + fOtherEntityRadius;
                Vector2 v2Me = new Vector2(m_v3fPosition.X, m_v3fPosition.Z);
                Vector2 v2Other = new Vector2(v3fEntityPos.X, v3fEntityPos.Z);
                float fDistance = Vector2.Distance(v2Me, v2Other);
                if (fDistance < fRadiusSum)
                {
                    bCollides = true;
                }
                else if (m_eType == EEnemyType.ENEMY_SHARPEN_TAIL)
                {
                    // Check for collision with particle smoke
                    int numParticles = m_SmokeEmitter.particleSystem.GetNumActiveParticles();
                    Vector3 v3fParticlePos = Vector3.Zero;
                    Vector2 v2Particle = Vector2.Zero;
                    fRadiusSum = fOtherEntityRadius;

                    // Only every second active particle is checked, and the loop ends at the first
                    // hit.
                    for (int i = 0; i < numParticles; i += 2)
                    {
                        v3fParticlePos = m_SmokeEmitter.particleSystem.GetActiveParticlePos(i);
                        v2Particle = new Vector2(v3fParticlePos.X, v3fParticlePos.Z);
                        fDistance = Vector2.Distance(v2Particle, v2Other);
                        if (fDistance < fRadiusSum)
                        {
                            bCollides = true;
                            break;
                        }
                    }
                }
            }
            return bCollides;
        }

        public Player GetTargetPlayer()
        {
            return m_TargetPlayer;
        }

        public bool IsSpawning()
        {
            return (m_fSpawning > 0.0f);
        }

        /// <summary>
        /// Bounding radius of the first mesh times the scale; collisions, the arena clamp and
        /// UpdateDirection all size the enemy with it.
        /// </summary>
        public float GetRadius()
        {
            float fRadius = m_Model.Meshes[0].BoundingSphere.Radius * m_fScale;
            return fRadius;
        }

        public bool IsSharpen()
        {
            return ((m_eType == EEnemyType.ENEMY_SHARPEN) || (m_eType == EEnemyType.ENEMY_SHARPEN_TAIL));
        }

        /// <summary>
        /// Returns the unnormalized vector to the target player, or a stop. The loop scans the
        /// world's enemies and stops at the first one that has finished spawning, overlaps this
        /// enemy and is strictly closer to the player. E.g. this enemy 10 from the player and the
        /// other 8, with the two 3 apart and radii 2 each (sum 4), means stop. Ordinary types then
        /// get Vector3.Zero, so they wait behind the front enemy instead of pushing through.
        /// </summary>
        Vector3 UpdateDirection()
        {
            Vector3 v3fDirection = m_TargetPlayer.m_v3fPosition - m_v3fPosition;
            int iNumEnemies = m_World.GetNumEnemies();
            Enemy otherEnemy = null;
            float fRadiusSum = 0.0f;
            bool fStopEnemy = false;

            // Check collisions with all other entities
            for (int i = 0; !fStopEnemy && (i < iNumEnemies); i++)
            {
                otherEnemy = m_World.GetEnemy(i);
                if ((otherEnemy != this) && (m_TargetPlayer != null) && (!otherEnemy.IsSpawning()))
                {
                    // Check if this enemy is near the other enemy, and player is further away from the other enemy than me
                    Vector2 v2OtherEnemyPos = new Vector2(otherEnemy.m_v3fPosition.X, otherEnemy.m_v3fPosition.Z);
                    Vector2 v2Pos = new Vector2(m_v3fPosition.X, m_v3fPosition.Z);
                    Vector2 v2PlayerPos = new Vector2(m_TargetPlayer.m_v3fPosition.X, m_TargetPlayer.m_v3fPosition.Z);
                    float fDistanceOtherEnemy = Vector2.Distance(v2PlayerPos, v2OtherEnemyPos);
                    float fDistance = Vector2.Distance(v2PlayerPos, v2Pos);
                    float fDistanceTwoEnemies = Vector2.Distance(v2OtherEnemyPos, v2Pos);
                    fRadiusSum = otherEnemy.GetRadius() + GetRadius();
                    if ((fDistanceTwoEnemies < fRadiusSum) && (fDistance > fDistanceOtherEnemy))
                    {
                        fStopEnemy = true;
                    }
                }
            }

            if (fStopEnemy)
            {
                if ((m_eType == EEnemyType.ENEMY_SHARPEN) || (m_eType == EEnemyType.ENEMY_SHARPEN_TAIL))
                {
                    if (m_Random.Next(2) == 0)
                    {
                        v3fDirection.X *= -1.0f;
                    }
                    else
                    {
                        v3fDirection.Z *= -1.0f;
                    }
                }
                else
                {
                    v3fDirection = Vector3.Zero;
                }
            }
            return v3fDirection;
        }
    }
}
