/*
 * Paired Prism events: show carries an untyped object payload, hide carries none.
 */
using Prism.Events;

namespace Lorrorix.Events
{
    public class ShowTitlesListFilterPopupEvent : PubSubEvent<object>
    {

    }

    public class HideTitlesListFilterPopupEvent : PubSubEvent
    {

    }
}
