/*
 * Renders a model entity placed in the world. The constructor loads the model through the world's
 * content manager, so the model is ready before Draw. Update advances the X rotation that Draw
 * uses as yaw for the base meshes. Draw reads the current camera and light 0 from the world on
 * every frame and sets the shader parameters for each mesh's effects before drawing that mesh.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace DualZone360
{
    class SceneObject : Entity
    {
        Model m_Model;

        /// <summary>
        /// Constructor
        /// </summary>
        public SceneObject(World world, string sName, string sFile) : base(world, sName)
        {
            m_Model = null;

            // load model file
            m_Model = m_World.m_Content.Load<Model>(sFile);

            // get model transforms 
            Matrix[] transforms = new Matrix[m_Model.Bones.Count];
            m_Model.CopyAbsoluteBoneTransformsTo(transforms);
        }

        /// <summary>
        /// Update entity logic
        /// </summary>
        public void Update( float fElapsedSec )
        {
            // X is passed to CreateFromYawPitchRoll as the yaw, at 0.005 radians per second, so a
            // full turn takes about 2π / 0.005 ≈ 1257 seconds.
            m_v3fRotation.X += fElapsedSec * 0.005F;
            // Subtracting 2π keeps the angle from growing without bound; for example, 6.2850
            // becomes about 0.0018.
            if (m_v3fRotation.X >= MathHelper.ToRadians(360))
                m_v3fRotation.X -= MathHelper.ToRadians(360);
        }

        /// <summary>
        /// Draw entity (on the screen)
        /// </summary>
        public void Draw()
        {
            Matrix[] transforms = new Matrix[m_Model.Bones.Count];
            m_Model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in m_Model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    Matrix world;
                    Vector3 v3fRot = Vector3.Zero;


                    // Only these two meshes follow the entity's rotation, scale and position.
                    // XNA's row-vector order rotates first, then scales, then translates.
                    if (mesh.Name == "mesh_base" || mesh.Name == "mesh_base_2")
                    {
                        v3fRot = m_v3fRotation;
                        world = Matrix.CreateFromYawPitchRoll(v3fRot.X, v3fRot.Y, v3fRot.Z) *
                                  Matrix.CreateScale(m_fScale) *
                                  Matrix.CreateTranslation(m_v3fPosition);
                    }
                    else
                    {
                        // Other meshes use only their absolute bone transform, so the entity's
                        // position and scale do not move them.
                        world = transforms[mesh.ParentBone.Index];
                    }

                    // The shader receives the inverse world and view matrices as well as the
                    // combined world-view-projection.
                    Matrix worldI = Matrix.Invert(world);
                    Matrix view = m_World.m_CurrentCamera.m_ViewMatrix;
                    Matrix viewI = Matrix.Invert(view);
                    Matrix proj = m_World.m_CurrentCamera.m_ProjMatrix;
                    Matrix worldViewProj = world * view * proj;

                    effect.Parameters["WorldI"].SetValue(worldI);
                    effect.Parameters["ViewI"].SetValue(viewI);
                    effect.Parameters["WorldViewProj"].SetValue(worldViewProj);


                    // Light 0's position is sent with w = 1, which treats it as a point.
                    Vector3 lightDir = m_World.GetLight(0).m_v3fPosition;
                    Vector4 g_v4LightPos = new Vector4(lightDir, 1.0f);
                    effect.Parameters["g_LightPos"].SetValue(g_v4LightPos);

                    Vector4 g_v4LightCol = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
                    effect.Parameters["g_LightCol"].SetValue(g_v4LightCol);

                    effect.Parameters["k_a"].SetValue(new Vector4(0.5f, 0.5f, 0.5f, 1.0f));


                    // This one mesh draws without normal mapping or specular. All other meshes
                    // have both enabled.
                    if (mesh.Name == "mesh_Plano_umwrap" )
                    {
                        effect.Parameters["g_NormalEnable"].SetValue(false);
                        effect.Parameters["g_SpecularEnable"].SetValue(false);
                    }
                    else
                    {
                        effect.Parameters["g_NormalEnable"].SetValue(true);
                        effect.Parameters["g_SpecularEnable"].SetValue(true);
                    }

                    // Every parameter must be set before mesh.Draw, which renders
                    // with whatever each effect currently holds.
                }
                mesh.Draw();
            }
        }
    }
}
