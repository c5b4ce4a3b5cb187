/*
 * Payload-less Prism event used as a bare signal to its subscribers.
 */
using Prism.Events;

namespace RennoTra.Common.Events
{
    public class ScrollMessagesToEndEvent : PubSubEvent
    {
    }
}
