/*
 * Prism aggregator event with no payload, published as a bare signal.
 */
using Prism.Events;

namespace Lorrorix.Events
{
    public class ScrollToTopEvent : PubSubEvent
    {

    }
}
