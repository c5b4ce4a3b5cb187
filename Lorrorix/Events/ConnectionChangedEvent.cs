/*
 * Two payload-only Prism events: one carries a bool, the other a string.
 */
using Prism.Events;

namespace Lorrorix.Events
{
    public class ConnectionChangedEvent : PubSubEvent<bool>
    {

    }

    public class SetPinValueEvent : PubSubEvent<string>
    {

    }
}
