/*
 * Carries the bool from ReceiveOnlineAdmin, which OnAdminOnline publishes.
 */
using Prism.Events;

namespace RennoTra.Common.Events
{
    public class ReceivedAdminOnlineEvent : PubSubEvent<bool>
    {

    }
}
