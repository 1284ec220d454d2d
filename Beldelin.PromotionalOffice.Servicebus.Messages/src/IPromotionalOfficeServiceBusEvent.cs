/*
 * The shared contract for every message type here: each one names its database by a settable Guid.
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    public interface IPromotionalOfficeServiceBusEvent
    {
        Guid DatabaseIdentifier { get; set; }
    }
}
