/*
 * A named light entity with a range that can glide toward target positions. GoTo sets a single
 * target and starts a fresh leg from the current position, while AddWayPoint appends to the path.
 * Update must be called with elapsed seconds. It moves the position along the current leg and then
 * either stops at a lone target or cycles through the waypoint list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace DualZone360
{
    class Light : Entity
    {
        public float m_fRange;

        /// <summary>
        /// Index into m_aPath of the target being approached; it wraps to 0 after the last entry.
        /// </summary>
        int m_iCurrentWaypoint;
        List<Vector3> m_aPath;
        bool m_bIsMoving;
        float m_fMovingSpeed;
        /// <summary>
        /// Start of the current leg. Update's step is a fraction of the origin-to-target vector, so
        /// this must be reset whenever a leg begins.
        /// </summary>
        Vector3 m_v3fOrigin;

        public Light(World world, string sName, Vector3 v3fPos, float fRange) : base(world, sName) 
        {
            m_v3fPosition = v3fPos;
            m_fRange = fRange;

            m_bIsMoving = false;
            m_iCurrentWaypoint = 0;
            m_aPath = new List<Vector3>();

            // Fraction of a leg covered per second: 0.05 means each leg takes about 20 seconds,
            // whatever its length.
            m_fMovingSpeed = 0.05f;
            m_v3fOrigin = m_v3fPosition;
        }

        public void SetSpeed(float fSpeed)
        {
            m_fMovingSpeed = fSpeed;
        }

        public void AddWayPoint(Vector3 v3fTarget)
        {
            m_aPath.Add(v3fTarget);
            // Adding a waypoint starts movement. GoTo replaces the path and starts a new leg from
            // the current position.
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
            if (m_bIsMoving)
            {
                Vector3 v3fTarget = m_aPath[m_iCurrentWaypoint];
                
                // The step is proportional to the whole leg, not the remaining distance. With
                // origin (0,0,0), target (10,0,0), speed 0.05 and 0.016 s frames, each step is
                // 0.008 units.
                m_v3fPosition += (v3fTarget-m_v3fOrigin) * fElapsedSec * m_fMovingSpeed;

                // distance < 0.1 unit
                if (Vector3.Distance(m_v3fPosition,v3fTarget) < .1f)
                {
                    if (m_aPath.Count == 1)       // no more waypoints
                    {
                        m_v3fPosition = v3fTarget;
                        m_v3fOrigin = m_v3fPosition;
                        m_bIsMoving = false;
                    }
                    else        // change waypoint
                    {
                        m_v3fOrigin = m_v3fPosition;

                        // Adding Count before the modulo keeps the result non-negative. With 3
                        // waypoints, index 2 becomes (3+2+1)%3 = 0, so multi-waypoint paths loop
                        // indefinitely.
                        m_iCurrentWaypoint = (m_aPath.Count + m_iCurrentWaypoint + 1) % m_aPath.Count;
                    }
                }
            }
        }
    }
}
