/*
 * Carries the ChatUserStatusModel converted from ReceiveUserLoginStatus. It may be null.
 */
using RennoTra.Common.Models.Chat;
using Prism.Events;

namespace RennoTra.Common.Events
{
    public class ReceivedUserStatusEvent : PubSubEvent<ChatUserStatusModel>
    {

    }
}
