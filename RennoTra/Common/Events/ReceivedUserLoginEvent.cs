/*
 * Carries the ChatItemModel converted from a ReceiveUserLogin payload. It may be null.
 */
using RennoTra.Common.Models.Chat;
using Prism.Events;

namespace RennoTra.Common.Events
{
    public class ReceivedUserLoginEvent:PubSubEvent<ChatItemModel>
    {

    }
}
