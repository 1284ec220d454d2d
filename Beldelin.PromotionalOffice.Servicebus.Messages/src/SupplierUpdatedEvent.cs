/*
 * A CrudEvent message that carries a long SupplierId. Unlike most of these events, ToString labels
 * it SupplierId, for example "SupplierUpdatedEvent: SupplierId=3".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class SupplierUpdatedEvent : CrudEvent
    {
        public long SupplierId { get; set; }

        public override string ToString()
        {
            return $"SupplierUpdatedEvent: SupplierId={SupplierId}";
        }
    }
}
