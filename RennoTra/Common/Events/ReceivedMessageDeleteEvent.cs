/*
 * Carries the Guid parsed from the string payload of ReceiveDeleteMessage.
 */
using Prism.Events;
using System;

namespace RennoTra.Common.Events
{
    public class ReceivedMessageDeleteEvent : PubSubEvent<Guid>
    {

    }
}
