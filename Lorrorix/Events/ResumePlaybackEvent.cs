/*
 * Prism aggregator event that delivers a long payload to subscribers.
 */
using Prism.Events;

namespace Lorrorix.Events
{
    public class ResumePlaybackEvent : PubSubEvent<long>
    {

    }
}
