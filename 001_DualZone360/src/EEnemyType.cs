/*
 * Numbers six enemy kinds from 0, so MAX_ENEMY_TYPE equals 6, their count.
 */
namespace DualZone360
{
    internal enum EEnemyType
    {
        ENEMY_RED = 0,
        ENEMY_BLUE,
        ENEMY_RED_BIG,
        ENEMY_BLUE_BIG,
        ENEMY_SHARPEN,
        ENEMY_SHARPEN_TAIL,
        MAX_ENEMY_TYPE
    }
}
