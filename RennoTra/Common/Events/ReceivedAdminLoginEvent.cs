/*
 * Publishes the Guid from the SetAdminLogin hub message. The accompanying user name is dropped.
 */
using RennoTra.Common.Models.Chat;
using Prism.Events;
using System;

namespace RennoTra.Common.Events
{
    public class ReceivedAdminLoginEvent : PubSubEvent<Guid>
    {

    }
}
