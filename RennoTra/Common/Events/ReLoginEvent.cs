/*
 * Payload-less Prism event. Subscribers receive a notification with no data.
 */
using Prism.Events;

namespace RennoTra.Common.Events
{
    public class ReLoginEvent : PubSubEvent
    {
    }
}
