/*
 * Payload-less Prism event. Publishing it only notifies its subscribers.
 */
using Prism.Events;

namespace RennoTra.Common.Events
{
    public class FocusMessageTextBoxEvent : PubSubEvent
    {
    }
}
