/*
 * Tracks one short-lived 2D particle whose size grows and opacity falls linearly over its
 * lifetime. Update takes elapsed seconds and sets m_bDead once the lifetime is used up.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DualZone360
{
    class Particle2d
    {
        public Vector2 m_v2fPosition;
        public Vector2 m_v2fScale;
        public float m_fAlpha;
        public float m_fLifeTime;
        public float m_fCurrentTime;
        public Boolean m_bDead;
        public Color m_Color;

        public Particle2d(Vector2 v2fPosition, float fLifeTime, Color color, Vector2 v2fScale)
        {
            m_v2fPosition = v2fPosition;
            m_v2fScale = v2fScale;
            m_Color = color;
            m_fAlpha = 1.0f;
            m_fLifeTime = fLifeTime;
            m_fCurrentTime = 0;
            m_bDead = false;
        }

        public void  Update(float fElapsedSec)
        {
 	        m_fCurrentTime += fElapsedSec;
            // checking for death.
            if(m_fCurrentTime >= m_fLifeTime)
            {
                // When time reaches the lifetime, alpha and scale keep their last values. A
                // lifetime of 0 dies on the first update, before the division below.
                m_bDead=true;
                return;
            }
            // calculating actual particle size depending on particle life
            float fScaleDelta = m_fCurrentTime / m_fLifeTime;
            // Fraction of life used, from 0 to 1. Example: a 2 s lifetime at 0.5 s gives 0.25, so
            // alpha becomes 0.75 and the scale becomes 0.125 on both axes. This replaces the scale
            // passed to the constructor.
            Vector2 v2fScaleVariation = new Vector2(fScaleDelta, fScaleDelta); 
            // the alpha component is related to the actual scale
            m_fAlpha = 1.0f - fScaleDelta;
            // The initial scale is (0,0)
            m_v2fScale = new Vector2(0.0f, 0.0f) + (v2fScaleVariation / 2.0f);
        }
    }
}
