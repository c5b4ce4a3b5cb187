/*
 * Carries the ChatMessageModel converted from a ReceiveMessage payload. It may be null.
 */
using RennoTra.Common.Models.Chat;
using Prism.Events;

namespace RennoTra.Common.Events
{
    public class ReceivedMessageEvent : PubSubEvent<ChatMessageModel>
    {

    }
}
