/*
 * Holds a menu label and a display scale that starts at 1; both are read and replaced through
 * plain getters and setters.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DualZone360
{
    class MenuItem
    {
        String m_sName;
        float m_fScale;

        public MenuItem(String sName)
        {
            m_sName = sName;
            m_fScale = 1.0f;
        }

        public String GetName()
        {
            return m_sName;
        }

        public void SetName(String sName)
        {
            m_sName = sName;
        }

        public float GetScale()
        {
            return m_fScale;
        }

        public void SetScale(float fScale)
        {
            m_fScale = fScale;
        }
    }
}
