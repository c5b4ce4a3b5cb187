/*
 * Login-related Prism events with no members; only the logged-out popup event carries a bool
 * payload.
 */
using Prism.Events;

namespace Lorrorix.Events
{
    public class InitiateLoginEvent : PubSubEvent
    {

    }

    public class ShowLoggedOutPopupEvent : PubSubEvent<bool>
    {

    }

    public class LoginSucceedEvent : PubSubEvent
    {

    }

    public class ShowLoginDialogEvent : PubSubEvent
    {

    }
}
