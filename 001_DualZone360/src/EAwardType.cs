/*
 * Lists award kinds, with -1 marking no award and EAT_MAX counting the three valid kinds.
 */
using Microsoft.Xna.Framework.GamerServices;

namespace DualZone360
{
    public enum EAwardType
    {
        EAT_INVALID = -1,				// Invalid
        EAT_COMPLETED = 0,
        EAT_KILLS,
        EAT_TIME,
        EAT_MAX                         // (Max count)
    }
}
