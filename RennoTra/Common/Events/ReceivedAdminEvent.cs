/*
 * Published by the ReceiveOnlineDefaultAdmin handler. The model may be null when conversion fails.
 */
using RennoTra.Common.Models.Chat;
using Prism.Events;

namespace RennoTra.Common.Events
{
    public class ReceivedAdminEvent : PubSubEvent<ChatAdminUserLoginResponseModel>
    {

    }
}
