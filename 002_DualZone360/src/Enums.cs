namespace DualZone360
{
    #region Enumerations

    /// <summary>
    /// Enumerates the various screen states.
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// Currently transitioning from the hidden state to the active state.
        /// </summary>
        TransitionOn,

        /// <summary>
        /// Currently neither transitioning nor hidden. Most screens remain
        /// in this state for their entire lifetime.
        /// </summary>
        Active,

        /// <summary>
        /// Currently transitioning from the active state to the hidden state.
        /// </summary>
        TransitionOff,

        /// <summary>
        /// Not visible in any way. Most screens remain in this state whenever
        /// they are not active, except for pop-ups which transition between
        /// the hidden and active states.
        /// </summary>
        Hidden,
    }

    /// <summary>
    /// Mode of operation for the game.
    /// </summary>
    public enum EGameMode
    {
        /// <summary>
        /// INVALID (-1) and MAX are sentinels. Valid modes run from 0 to EGM_MAX - 1, so EGM_MAX
        /// equals the mode count, 4.
        /// </summary>
        EGM_INVALID = -1,
        EGM_SOLO = 0,
        EGM_COOP,
        EGM_PANIC_SOLO,
        EGM_PANIC_COOP,
        EGM_MAX
    }

    public enum EAwardType
    {
        EAT_INVALID = -1,
        EAT_COMPLETED = 0,
        EAT_KILLS,
        EAT_TIME,
        /// <summary>
        /// EAT_MAX equals the number of award types, 3.
        /// </summary>
        EAT_MAX,
    }

    enum EEnemyType
    {
        ENEMY_RED = 0,
        ENEMY_BLUE,
        ENEMY_RED_BIG,
        ENEMY_BLUE_BIG,
        ENEMY_SHARPEN,
        ENEMY_SHARPEN_TAIL,
        /// <summary>
        /// MAX_ENEMY_TYPE equals the number of enemy kinds, 6, so it can size arrays indexed by
        /// enemy type.
        /// </summary>
        MAX_ENEMY_TYPE,
    }
    #endregion
}
