using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DualZone360
{
    /// <summary>
    /// Particles simulated on the CPU in a ring buffer: each one starts where it is added, moves by
    /// its velocity and retires after a fixed lifetime. The live positions are also used for
    /// collisions. Each particle is drawn as a sprite in the system colour, fading with age.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        protected ParticleSystem(Game game, ContentManager content, string sTextureName, Color color,
                                 float fDuration, int iMaxParticles)
            : base(game)
        {
            m_Content = content;
            m_sTextureName = sTextureName;
            m_Color = color;
            m_fDuration = fDuration;
            m_aParticles = new ParticleVertex[iMaxParticles];
        }

        protected override void LoadContent()
        {
            m_Texture = m_Content.Load<Texture2D>(m_sTextureName);
            m_SpriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>
        /// When the buffer is full the new particle is dropped.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            int iNextFree = (m_iFirstFree + 1) % m_aParticles.Length;
            if (iNextFree == m_iFirstActive)
            {
                return;
            }
            m_aParticles[m_iFirstFree].Position = position;
            m_aParticles[m_iFirstFree].Velocity = velocity;
            m_aParticles[m_iFirstFree].Time = m_fCurrentTime;
            m_iFirstFree = iNextFree;
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            m_View = view;
            m_Projection = projection;
        }

        public int GetNumActiveParticles()
        {
            return (m_iFirstFree - m_iFirstActive + m_aParticles.Length) % m_aParticles.Length;
        }

        /// <summary>
        /// Index 0 is the oldest live particle. Returns its current world position.
        /// </summary>
        public Vector3 GetActiveParticlePos(int i)
        {
            ParticleVertex particle = m_aParticles[(m_iFirstActive + i) % m_aParticles.Length];
            return particle.Position + particle.Velocity * (m_fCurrentTime - particle.Time);
        }

        public Color GetColor()
        {
            return m_Color;
        }

        /// <summary>
        /// The content manager that loaded the texture is unloaded when its game ends; the system
        /// then takes itself out of the game's components.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (m_Texture.IsDisposed)
            {
                Game.Components.Remove(this);
                return;
            }

            m_fCurrentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            while ((m_iFirstActive != m_iFirstFree) &&
                   (m_fCurrentTime - m_aParticles[m_iFirstActive].Time >= m_fDuration))
            {
                m_iFirstActive = (m_iFirstActive + 1) % m_aParticles.Length;
            }
        }

        /// <summary>
        /// Sprites are 8 pixels wide, centred on the projected position.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (m_Texture.IsDisposed)
            {
                return;
            }

            Viewport viewport = GraphicsDevice.Viewport;
            Vector2 v2fCenter = new Vector2(m_Texture.Width / 2, m_Texture.Height / 2);
            float fScale = 8.0f / m_Texture.Width;
            int iNumParticles = GetNumActiveParticles();

            m_SpriteBatch.Begin();
            for (int i = 0; i < iNumParticles; i++)
            {
                float fAge = (m_fCurrentTime - m_aParticles[(m_iFirstActive + i) % m_aParticles.Length].Time) / m_fDuration;
                Vector3 v3fScreen = viewport.Project(GetActiveParticlePos(i), m_Projection, m_View, Matrix.Identity);
                m_SpriteBatch.Draw(m_Texture, new Vector2(v3fScreen.X, v3fScreen.Y), null, m_Color * (1.0f - fAge),
                                   0.0f, v2fCenter, fScale, SpriteEffects.None, 0.0f);
            }
            m_SpriteBatch.End();
        }

        private ContentManager m_Content;
        private string m_sTextureName;
        private Texture2D m_Texture;
        private SpriteBatch m_SpriteBatch;
        private Color m_Color;

        private Matrix m_View;
        private Matrix m_Projection;

        // Ring buffer: live particles run from m_iFirstActive up to m_iFirstFree, oldest first.
        private ParticleVertex[] m_aParticles;
        private int m_iFirstActive;
        private int m_iFirstFree;
        private float m_fCurrentTime;
        private float m_fDuration;
    }
}
