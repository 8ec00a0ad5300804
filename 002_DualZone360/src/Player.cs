/*
 * Controls one player's craft on a circular arena. Each frame, Update eases the craft's velocity
 * toward a target, moves it, clamps it inside the arena and feeds a coloured smoke trail. Draw
 * renders the model with the current camera and a fading halo sprite while the craft is
 * invulnerable. CollidesWithMe tests hits against both the craft's bounding radius and its trail.
 * Die and Spawn manage lives, the respawn point and a three-second invulnerability window.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DualZone360
{
    class Player : Entity
    {
        private Vector2 m_v2fDirection;
        private float m_fMaxVel;

        private Vector3 m_v3fTempVel;
        /// <summary>
        /// The arena is a circle around the world origin in the X/Z plane, with radius 45 + 4 = 49.
        /// </summary>
        private float m_fArenaRadius;

        private SmokeParticleSystem m_Smoke;
        private ParticleEmitter m_SmokeEmitter;

        private Model m_Model;

        public int m_iLives;

        private Model m_Sphere;

        private Vector3 m_SpawnPosition;

        private float m_fInvulnerability;

        private SpriteBatch m_SpriteBatch;
        private Texture2D m_ParticleTexture;

        /// <summary>
        /// The smoke system is registered as a game component. A model path is optional at
        /// construction, but Draw and GetRadius both use m_Model.
        /// </summary>
        public Player(World world, string sName, string sFile, Color color, Vector3 v3fSpawnPosition) : base(world, sName)
        {
            m_iLives = 3;
            m_SpawnPosition = v3fSpawnPosition;

            m_SpriteBatch = new SpriteBatch(m_World.m_Graphics.GraphicsDevice);
            m_ParticleTexture = m_World.m_Content.Load<Texture2D>("Particles2d\\billboard_nacimiento2");
                                    
            m_v2fDirection = Vector2.Zero;
            m_fMaxVel = 0.5f;

            m_v3fTempVel = Vector3.Zero;

            m_fArenaRadius = 45.0f + 4.0f;

            m_Smoke = new SmokeParticleSystem(m_World.m_Game, m_World.m_Content, color);
            m_World.m_Game.Components.Add(m_Smoke);
            m_SmokeEmitter = new ParticleEmitter(m_Smoke, 1500.0f, m_v3fPosition);

            m_Model = null;
            if (sFile.Length > 0)
            {
                m_Model = m_World.m_Content.Load<Model>(sFile);

                Matrix[] transforms = new Matrix[m_Model.Bones.Count];
                m_Model.CopyAbsoluteBoneTransformsTo(transforms);
            }

            m_Sphere = m_World.m_Game.Content.Load<Model>("Models\\sphere");

            m_fInvulnerability = 3.0f;
        }

        public bool IsInvulnerable()
        {
            return m_fInvulnerability > 0.0f;
        }

        /// <summary>
        /// Each axis of m_v3fTempVel moves toward its target by 2 * fElapsedSec per frame and is
        /// clamped so it cannot pass the target. At 60 fps that step is about 0.033, so going from
        /// 0 to a target of 0.5 takes about 15 frames. The eased velocity is then added to the
        /// position once per call, without further scaling by time.
        /// </summary>
        public void Update(float fElapsedSec)
        {
            if (m_fInvulnerability > 0.0f)
            {
                m_fInvulnerability -= fElapsedSec;
            }

            // The targets are read from m_v3fVelocity and scaled by the 0.5 maximum. The Z target
            // is taken from the Y component.
            m_v3fVelocity.X = m_v3fVelocity.X * m_fMaxVel;
            m_v3fVelocity.Z = m_v3fVelocity.Y * m_fMaxVel;

            float fAccel = fElapsedSec * 2.0f;

            if (m_v3fTempVel.X < m_v3fVelocity.X)
            {
                m_v3fTempVel.X += fAccel;
                if (m_v3fTempVel.X > m_v3fVelocity.X)
                {
                    m_v3fTempVel.X = m_v3fVelocity.X;
                }
            }
            else if (m_v3fTempVel.X > m_v3fVelocity.X)
            {
                m_v3fTempVel.X -= fAccel;
                if (m_v3fTempVel.X < m_v3fVelocity.X)
                {
                    m_v3fTempVel.X = m_v3fVelocity.X;
                }
            }

            if (m_v3fTempVel.Z < m_v3fVelocity.Z)
            {
                m_v3fTempVel.Z += fAccel;
                if (m_v3fTempVel.Z > m_v3fVelocity.Z)
                {
                    m_v3fTempVel.Z = m_v3fVelocity.Z;
                }
            }
            else if (m_v3fTempVel.Z > m_v3fVelocity.Z)
            {
                m_v3fTempVel.Z -= fAccel;
                if (m_v3fTempVel.Z < m_v3fVelocity.Z)
                {
                    m_v3fTempVel.Z = m_v3fVelocity.Z;
                }
            }

            m_v3fPosition.X += m_v3fTempVel.X;
            m_v3fPosition.Z += m_v3fTempVel.Z;

            // Routing the move through SetPosition keeps the craft inside the arena circle.
            SetPosition(m_v3fPosition);

            m_v2fDirection = Vector2.Zero;

            m_Smoke.SetCamera(m_World.m_CurrentCamera.m_ViewMatrix, m_World.m_CurrentCamera.m_ProjMatrix);
            // The trail is emitted 0.3 units along negative X from the craft.
            Vector3 v3fOffs = new Vector3(-0.3f, 0.0f, 0.0f);
            m_SmokeEmitter.Update(fElapsedSec, m_v3fPosition + v3fOffs);
        }

        public void Draw()
        {
            Matrix[] transforms = new Matrix[m_Model.Bones.Count];
            m_Model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in m_Model.Meshes)
            {
                foreach (Effect currentEffect in mesh.Effects)
                {
                    // The world matrix applies rotation, then scale, then translation, using
                    // m_v3fRotation.X as yaw, Y as pitch and Z as roll.
                    Matrix worldMatrix =
                        Matrix.CreateFromYawPitchRoll(m_v3fRotation.X, m_v3fRotation.Y, m_v3fRotation.Z) *
                        Matrix.CreateScale(m_fScale) *
                        Matrix.CreateTranslation(m_v3fPosition);

                    Matrix iworldMatrix = Matrix.Invert(worldMatrix);

                    Matrix projectionMatrix = m_World.m_CurrentCamera.m_ProjMatrix;
                    Matrix viewMatrix = m_World.m_CurrentCamera.m_ViewMatrix;

                    Matrix viewInvert = Matrix.Invert(viewMatrix);

                    Matrix wordViewProj = worldMatrix * viewMatrix * projectionMatrix;


                    // These parameter names must exist in the model's effect, and the inverse
                    // matrices are passed alongside the combined world-view-projection.
                    currentEffect.Parameters["WorldI"].SetValue(iworldMatrix);
                    currentEffect.Parameters["ViewI"].SetValue(viewInvert);
                    currentEffect.Parameters["WorldViewProj"].SetValue(wordViewProj);


                    Vector3 v3fLightPos = m_World.GetLight(0).m_v3fPosition;
                    Vector4 fLightPosition = new Vector4(v3fLightPos, 1.0f);
                    currentEffect.Parameters["g_LightPos"].SetValue(fLightPosition);

                    Color col = Color.White;
                    Vector4 fLightColor = new Vector4(col.ToVector3(), 1.0f);
                    currentEffect.Parameters["g_LightCol"].SetValue(fLightColor);

                    currentEffect.Parameters["k_a"].SetValue(new Vector4(0.5f, 0.5f, 0.5f, 1.0f));
                    currentEffect.Parameters["g_NormalEnable"].SetValue(true);
                    currentEffect.Parameters["g_SpecularEnable"].SetValue(true);
                    currentEffect.Parameters["g_ReflectionEnable"].SetValue(true);
                    currentEffect.Parameters["g_IllumEnable"].SetValue(true);

                }
                mesh.Draw();
            }

            m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            Camera camera = m_World.m_CurrentCamera;
            // The craft's world position is projected to screen pixels so a 2D halo can be drawn
            // over it.
            Vector3 v3fAux = m_World.m_Graphics.GraphicsDevice.Viewport.Project(m_v3fPosition, camera.m_ProjMatrix, camera.m_ViewMatrix, Matrix.Identity);

            Vector2 pos = new Vector2(v3fAux.X, v3fAux.Y);

            Vector2 center = new Vector2(m_ParticleTexture.Width / 2, m_ParticleTexture.Height / 2);
            // The halo is drawn at quarter scale, and subtracting a quarter of the texture's
            // half-size centres it on the craft. For a 128-pixel texture the offset is 16 and the
            // halo is 32 pixels wide. Its alpha comes from the remaining invulnerability time, so
            // the halo fades as that time runs out.
            m_SpriteBatch.Draw(m_ParticleTexture, pos - (center * Vector2.One / 4.0f), null, new Color(m_Smoke.GetColor(), m_fInvulnerability), 0.0f, Vector2.Zero, Vector2.One / 4.0f, SpriteEffects.None, 0.0f);

            m_SpriteBatch.End();
        }


        /// <summary>
        /// Check collision between other model with bound radius fOtherEntityScale
        /// and this player bound spheres and particles in smoke. Only the x and z
        /// components of the positions are used.
        /// </summary>
        /// <param name="v3fOtherEntity">Position of the other entity.</param>
        /// <param name="fOtherEntityScale">Bound radius of the other entity.</param>
        /// <returns>True if the other entity touches this player or its smoke.</returns>
        public bool CollidesWithMe(Vector3 v3fOtherEntity, float fOtherEntityScale)
        {
            bool bRet = false;

            // The craft test adds the model's scaled bounding radius to the other entity's radius.
            float fRad = GetRadius() + fOtherEntityScale;

            Vector2 v2fPosPlayer = new Vector2(m_v3fPosition.X, m_v3fPosition.Z);
            Vector2 v2fPosOther = new Vector2(v3fOtherEntity.X, v3fOtherEntity.Z);
            float fDist = Vector2.Distance(v2fPosPlayer, v2fPosOther);
            if (fDist < fRad)
            {
                bRet = true;
            }
            else
            {
                int iNumParticles = m_SmokeEmitter.particleSystem.GetNumActiveParticles();

                Vector3 v3pos = Vector3.Zero;
                // Smoke particles count as points, so only the other entity's radius is used
                // against them.
                fRad = fOtherEntityScale;
                // Only every second active particle is tested.
                for (int i = 0; i < iNumParticles; i = i + 2)
                {
                    v3pos = m_SmokeEmitter.particleSystem.GetActiveParticlePos(i);

                    v2fPosPlayer = new Vector2(v3pos.X, v3pos.Z);

                    fDist = Vector2.Distance(v2fPosPlayer, v2fPosOther);

                    if (fDist < fRad)
                    {
                        bRet = true;
                        break;
                    }
                }
            }

            return bRet;
        }

        /// <summary>
        /// Lives never drop below zero. The craft respawns only while at least one life remains,
        /// and at zero it is left where it died.
        /// </summary>
        public void Die()
        {            
            if (m_iLives > 0)
            {
                m_iLives--;
            }

            if (m_iLives > 0)
            {
                Spawn();
            }
        }

        /// <summary>
        /// The eased velocity is not reset here, so any remaining motion carries over after a
        /// respawn.
        /// </summary>
        public void Spawn()
        {
            m_v3fPosition = m_SpawnPosition;
   
            m_fInvulnerability = 3.0f;
        }

        /// <summary>
        /// The length includes Y, but only X and Z are scaled back onto the circle, and Y keeps its
        /// current value. For example, (60, 0, 0) has length 60 &gt; 49 and becomes (49, 0, 0).
        /// </summary>
        public void SetPosition(Vector3 v3fNewPos)
        {
            float fLength = v3fNewPos.Length();
            if (fLength > m_fArenaRadius)
            {
                v3fNewPos.Normalize();

                v3fNewPos.X = v3fNewPos.X * m_fArenaRadius;
                v3fNewPos.Z = v3fNewPos.Z * m_fArenaRadius;
                v3fNewPos.Y = m_v3fPosition.Y;
            }
            
            m_v3fPosition = v3fNewPos;
        }

        /// <summary>
        /// The radius is the first mesh's bounding sphere radius multiplied by the entity's scale.
        /// </summary>
        public float GetRadius()
        {
            return m_Model.Meshes[0].BoundingSphere.Radius * m_fScale;
        }
    }
}
