/*
 * A CrudEvent message that carries one long PriId. ToString prints it after the type name, so
 * PriId 11 gives "StockReceiptUpdatedEvent: Id=11".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class StockReceiptUpdatedEvent : CrudEvent
    {
        public long PriId { get; set; }

        public override string ToString()
        {
            return $"StockReceiptUpdatedEvent: Id={PriId}";
        }
    }
}
