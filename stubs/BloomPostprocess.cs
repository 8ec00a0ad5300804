// Stand-in for the bloom post-process (the XNA BloomPostprocess sample). Its shaders cannot be
// compiled here (MonoGame's effect compiler needs Wine), so it adds no glow: the frame is left
// as the screens drew it.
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
    /// A named preset; the glow values are left out, since nothing uses them.
    /// </summary>
    public class BloomSettings
    {
        public string Name { get; private set; }

        public BloomSettings(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The sample's six presets and the seventh the splash screen asks for.
        /// </summary>
        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings("Default"),
            new BloomSettings("Soft"),
            new BloomSettings("Desaturated"),
            new BloomSettings("Saturated"),
            new BloomSettings("Blurry"),
            new BloomSettings("Subtle"),
            new BloomSettings("Splash"),
        };
    }
}
