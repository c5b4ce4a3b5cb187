/*
 * Carries the Guid from the ReceiveGroupId hub message, published unchanged.
 */
using Prism.Events;
using System;

namespace RennoTra.Common.Events
{
    public class ReceivedGroupIdEvent : PubSubEvent<Guid>
    {

    }
}
