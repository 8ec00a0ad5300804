using Microsoft.Xna.Framework;

namespace DualZone360
{
    /// <summary>
    /// Camera looking from its position at m_v3fTarget. The matrices are built in the constructor,
    /// so the world can be drawn before the first Update, and rebuilt on every Update.
    /// </summary>
    class Camera : Entity
    {
        public Camera(World world, string sName) : base(world, sName)
        {
            // Until it is placed the camera looks down -Z from the origin.
            m_v3fTarget = Vector3.Forward;
            Update(0.0f);
        }

        /// <summary>
        /// The 60 degree vertical field of view keeps the whole arena in sight from the game's
        /// camera placement, (0,55,65) looking at (0,0,20).
        /// </summary>
        public void Update(float fElapsedSec)
        {
            m_ViewMatrix = Matrix.CreateLookAt(m_v3fPosition, m_v3fTarget, Vector3.Up);
            m_ProjMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.Pi / 3.0f,
                                m_World.m_Graphics.GraphicsDevice.Viewport.AspectRatio, 1.0f, 1000.0f);
        }

        public Vector3 m_v3fTarget;
        public Matrix m_ViewMatrix;
        public Matrix m_ProjMatrix;
    }
}
