// Stand-in for the bloom post-process (the XNA BloomPostprocess sample). Its shaders cannot be
// compiled here (MonoGame's effect compiler needs Wine), so it adds no glow: the frame is left
// as the screens drew it.
using System.Linq;
using Microsoft.Xna.Framework;

namespace BloomPostprocess
{
    /// <summary>
    /// Draws nothing.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        public BloomSettings Settings { get; set; }

        public BloomComponent(Game game)
            : base(game)
        {
        }
    }

    /// <summary>
    /// A preset; no glow values, since nothing uses them.
    /// </summary>
    public class BloomSettings
    {
        /// <summary>
        /// Seven presets: the splash screen asks for the seventh.
        /// </summary>
        public static BloomSettings[] PresetSettings = Enumerable.Range(0, 7).Select(i => new BloomSettings()).ToArray();
    }
}
