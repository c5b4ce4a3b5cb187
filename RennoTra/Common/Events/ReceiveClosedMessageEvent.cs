/*
 * Carries a ChatMessageModel. Its type is separate from ReceivedMessageEvent, so subscribers of
 * one never receive the other.
 */
using RennoTra.Common.Models.Chat;
using Prism.Events;

namespace RennoTra.Common.Events
{
    public class ReceiveClosedMessageEvent : PubSubEvent<ChatMessageModel>
    {

    }
}
