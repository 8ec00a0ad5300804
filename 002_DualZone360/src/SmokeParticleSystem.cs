using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace DualZone360
{
    /// <summary>
    /// Smoke trail tinted with the owner's colour. Particles live one second; 2000 slots hold a
    /// second of the fastest emitter (1500 per second) with room to spare.
    /// </summary>
    class SmokeParticleSystem : ParticleSystem
    {
        public SmokeParticleSystem(Game game, ContentManager content, Color color)
            : base(game, content, "Particles2d\\smoke", color, 1.0f, 2000)
        {
        }
    }
}
