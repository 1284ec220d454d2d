/*
 * An abstract base that supplies the DatabaseIdentifier required by the service-bus interface to
 * every CRUD-style event that derives from it.
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public abstract class CrudEvent : IPromotionalOfficeServiceBusEvent
    {
        public Guid DatabaseIdentifier { get; set; }
    }
}
