/*
 * A CrudEvent message that carries a long SupplierId. Unlike most of these events, ToString labels
 * it SupplierId, for example "SupplierCreatedEvent: SupplierId=3".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class SupplierCreatedEvent : CrudEvent
    {
        public long SupplierId { get; set; }

        public override string ToString()
        {
            return $"SupplierCreatedEvent: SupplierId={SupplierId}";
        }
    }
}
