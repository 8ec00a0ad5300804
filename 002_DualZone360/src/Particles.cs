/*
 * Defines a 32-byte vertex layout for particles, and a 2D emitter that keeps a list of particles,
 * updates them and draws them as sprites. AddParticle creates a particle, stores it and returns it
 * to the caller for further setup. Update removes particles flagged dead and advances the rest.
 * Draw renders each remaining particle twice, first a tinted texture and then a white second
 * texture, both centred on its position.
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
    public struct ParticleVertex
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;

        /// <summary>
        /// Offsets follow the field sizes: two Vector3 fields of 12 bytes each, then a 4-byte Color
        /// and a 4-byte float, for 32 bytes in all. Velocity is exposed as the Normal usage and
        /// Time as a texture coordinate.
        /// </summary>
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement( 0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0 ),
            new VertexElement( 12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0 ),
            new VertexElement( 24, VertexElementFormat.Color, VertexElementUsage.Color, 0 ),
            new VertexElement( 28, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0 ),
        };

        public const int SizeInBytes = 32;
    }

    class ParticleEmitter2d
    {
        public ParticleEmitter2d( Texture2D tex, Texture2D tex2, int iMaxParticles)
        {
            m_iMaxParticles = iMaxParticles;
            m_ParticleTexture = tex;
            m_ParticleTexture2 = tex2;
            // The maximum count is used only as the list's starting capacity.
            m_aParticles = new List<Particle2d>(m_iMaxParticles);
        }

        public Particle2d AddParticle( Vector2 v2fPos, Color color)
        {
            // Every new particle starts with scale (0.2, 0.2). Draw uses that scale both to size
            // the sprite and to centre it.
            Particle2d pParticle = new Particle2d(v2fPos, 0.25f, color, new Vector2(0.2f, 0.2f));
            m_aParticles.Add(pParticle);
            return pParticle;
        }


        public void Update(float fElapsedSec)
        {
            int iNumParticles = m_aParticles.Count;
            int iCurrentParticle = 0;
            // The index advances only past live particles. After a removal, the next particle has
            // slid into the same slot and the count shrinks by one. A particle that dies during
            // its own update is still drawn this frame and is removed on the next Update.
            while (iCurrentParticle < iNumParticles)
            {
                Particle2d pParticle = m_aParticles[iCurrentParticle];
                if (pParticle.m_bDead)
                {
                    m_aParticles.Remove( pParticle );
                    iNumParticles--;
                    continue;
                }
                pParticle.Update( fElapsedSec );
                iCurrentParticle++;
            }
        }


        public void Draw( SpriteBatch sb)
        {
            Vector2 v2fTextCenter = new Vector2(m_ParticleTexture.Width / 2, m_ParticleTexture.Height / 2);
            Vector2 v2fTextCenter2 = new Vector2(m_ParticleTexture2.Width / 2, m_ParticleTexture2.Height / 2);

            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            foreach (Particle2d pParticle in m_aParticles)
            {
                // Subtracting half the texture size times the scale centres the sprite on the
                // particle. For a 64×64 texture at scale 0.2, the top-left corner sits 6.4 pixels
                // up and left of the position.
                sb.Draw(m_ParticleTexture, pParticle.m_v2fPosition - v2fTextCenter*pParticle.m_v2fScale, null, new Microsoft.Xna.Framework.Color(pParticle.m_Color, pParticle.m_fAlpha), 0.0f, Vector2.Zero, pParticle.m_v2fScale, SpriteEffects.None, 0.0f);
                sb.Draw(m_ParticleTexture2, pParticle.m_v2fPosition - v2fTextCenter2 * pParticle.m_v2fScale, null, new Microsoft.Xna.Framework.Color(Color.White, pParticle.m_fAlpha), 0.0f, Vector2.Zero, pParticle.m_v2fScale, SpriteEffects.None, 0.0f);
            }
            sb.End();
        }

        private int m_iMaxParticles;
        private Texture2D m_ParticleTexture,m_ParticleTexture2;
        private List<Particle2d> m_aParticles;
    }
}
