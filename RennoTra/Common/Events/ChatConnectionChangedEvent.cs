/*
 * Prism event whose payload is a bool, obtained through IEventAggregator.GetEvent.
 */
using Prism.Events;

namespace RennoTra.Common.Events
{
    public class ChatConnectionChangedEvent : PubSubEvent<bool>
    {

    }
}
