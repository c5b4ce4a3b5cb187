/*
 * Four Prism events with no members: three are bare signals, while the icon-change one carries a
 * bool.
 */
using Prism.Events;

namespace Lorrorix.Events
{
    public class LoadMoreDataEvent : PubSubEvent
    {
    }

    public class FilterEvent : PubSubEvent
    {

    }



    public class FilterIconChangedEvent : PubSubEvent<bool>
    {
    }

    public class InitializeViewEvent : PubSubEvent
    {

    }
}
