/*
 * Two Prism events: one carries a string, the other INavigationParameters.
 */
using Prism.Events;
using Prism.Navigation;

namespace Lorrorix.Events
{
    public class NavigateToPageEvent : PubSubEvent<string>
    {
    }

    public class BackNavigatedEvent : PubSubEvent<INavigationParameters>
    {
    }
}
