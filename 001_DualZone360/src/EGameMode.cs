namespace DualZone360
{
    /// <summary>
    /// Explicit values start at zero, so EGM_MAX equals the number of playable modes.
    /// </summary>
    public enum EGameMode
    {
        EGM_INVALID = -1,     //!< Invalid

            EGM_SOLO = 0,         //!< Solo
            EGM_COOP = 1,         //!< Co-op
            EGM_PANIC_SOLO = 2,   //!< Panic Solo
            EGM_PANIC_COOP = 3,   //!< Panic Co-op
            EGM_MAX = 4,          //!< (Max value)
    }
}
