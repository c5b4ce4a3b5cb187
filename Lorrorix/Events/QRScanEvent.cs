/*
 * Prism aggregator event that delivers a string payload to subscribers.
 */
using Prism.Events;

namespace Lorrorix.Events
{
    public class QRScanEvent : PubSubEvent<string>
    {
    }
}
