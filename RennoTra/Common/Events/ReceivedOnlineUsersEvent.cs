/*
 * Carries the list of user statuses that SignalR binds from ReceiveOnlineUsers.
 */
using RennoTra.Common.Models.Chat;
using Prism.Events;
using System.Collections.Generic;

namespace RennoTra.Common.Events
{
    public class ReceivedOnlineUsersEvent : PubSubEvent<List<ChatUserStatusModel>>
    {

    }
}
