/*
 * Prism aggregator event whose only content is a string payload.
 */
using Prism.Events;

namespace Lorrorix.Events
{
    public class ChangeTitleEvent : PubSubEvent<string>
    {

    }
}
