/*
 * Payload-free Prism aggregator event that subscribers receive as a plain signal.
 */
using Prism.Events;

namespace Lorrorix.Events
{
    public class ShowSubtitleControlsEvent : PubSubEvent { }
}
