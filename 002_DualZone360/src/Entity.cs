using Microsoft.Xna.Framework;

namespace DualZone360
{
    /// <summary>
    /// Base of every object placed in the world. Position, rotation (X is yaw), velocity and scale
    /// are public fields so their components can be changed in place. Subclasses bring their own
    /// Update and Draw.
    /// </summary>
    class Entity
    {
        public Entity(World world, string sName)
        {
            m_World = world;
            m_sName = sName;
            m_fScale = 1.0f;
        }

        public World m_World;
        public string m_sName;

        public Vector3 m_v3fPosition;
        public Vector3 m_v3fRotation;
        public Vector3 m_v3fVelocity;
        public float m_fScale;
    }
}
