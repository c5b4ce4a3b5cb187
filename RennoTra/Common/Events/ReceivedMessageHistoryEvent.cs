/*
 * Carries the message list that SignalR binds from ReceiveHistories.
 */
using RennoTra.Common.Models.Chat;
using Prism.Events;
using System.Collections.Generic;

namespace RennoTra.Common.Events
{
    public class ReceivedMessageHistoryEvent : PubSubEvent<List<ChatMessageModel>>
    {

    }
}
