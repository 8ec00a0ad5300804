/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace DualZone360
{
    class EventManager
    {
        public EventManager()
        {
        }
    }
}
