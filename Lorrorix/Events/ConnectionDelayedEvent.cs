/*
 * Prism aggregator event publishing a single bool payload to subscribers.
 */
using Prism.Events;

namespace Lorrorix.Events
{
    public class ConnectionDelayedEvent : PubSubEvent<bool>
    {
    }
}
