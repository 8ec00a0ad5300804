/*
 * Moves a point light along waypoints at a pace set per segment, not per distance. AddWayPoint and
 * GoTo fill the path and mark the light as moving. Update steps toward the current waypoint; it
 * stops at a single target, or cycles through several targets without end.
 */
using Microsoft.Xna.Framework;

namespace DualZone360
{
    class Light : Entity
    {
        public Light(World world, string sName, Vector3 v3fPos, float fRange)
            : base(world, sName)
        {
            m_v3fPosition = v3fPos;
            m_fRange = fRange;

            m_bIsMoving = false;
            m_iCurrentWaypoint = 0;
            m_aPath = new System.Collections.Generic.List<Vector3>();
            m_fMovingSpeed = 0.05f;
            m_v3fOrigin = m_v3fPosition;

        }

        public void SetSpeed(float fSpeed)
        {
            m_fMovingSpeed = fSpeed;
        }

        /// <summary>
        /// Adding any waypoint starts the light moving, and so does GoTo, from where it stands.
        /// </summary>
        public void AddWayPoint(Vector3 v3fTarget)
        {
            m_aPath.Add(v3fTarget);
            m_bIsMoving = true;
        }

        public void GoTo(Vector3 v3fTarget)
        {
            m_aPath.Clear();
            m_aPath.Add(v3fTarget);
            m_iCurrentWaypoint = 0;
            m_v3fOrigin = m_v3fPosition;
            m_bIsMoving = true;
        }

        public void Update(float fElapsedSec)
        {
            if (m_bIsMoving == false)
            {
                return;
            }

            Vector3 v3fTarget = m_aPath[m_iCurrentWaypoint];

            // Each step is the whole segment times elapsed seconds times speed, so every leg takes
            // 1 / speed seconds whatever its length; at 0.05 that is 20 s.
            m_v3fPosition += (v3fTarget - m_v3fOrigin) * fElapsedSec * m_fMovingSpeed;

            // Coming within 0.1 units of the target counts as arrival.
            if (Vector3.Distance(m_v3fPosition, v3fTarget) < 0.1f)
            {
                if (m_aPath.Count == 1)
                {
                    m_v3fPosition = v3fTarget;
                    m_v3fOrigin = m_v3fPosition;
                    m_bIsMoving = false;
                }
                else
                {
                    m_v3fOrigin = m_v3fPosition;
                    // Adding Count keeps the sum positive. With 3 waypoints, index 2 goes to (3 +
                    // 2 + 1) % 3 = 0, which loops back to the first waypoint.
                    m_iCurrentWaypoint = (m_aPath.Count + m_iCurrentWaypoint + 1) % m_aPath.Count;
                }
            }

        }

        public float m_fRange;

        private int m_iCurrentWaypoint;
        private System.Collections.Generic.List<Vector3> m_aPath;
        private bool m_bIsMoving;
        private float m_fMovingSpeed;
        private Vector3 m_v3fOrigin;

    }
}
