namespace DualZone360
{
    /// <summary>
    /// Options menu. Only MainMenuScreen's OptionsMenuEntrySelected names it, and nothing hooks
    /// that handler, so it has no entries.
    /// </summary>
    class OptionsMenuScreen : MenuScreen
    {
        public OptionsMenuScreen()
            : base("Options")
        {
        }
    }
}
