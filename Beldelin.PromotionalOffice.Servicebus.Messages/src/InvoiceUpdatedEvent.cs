/*
 * A CrudEvent message that carries one long PriId. ToString prints it as Id, so PriId 4 gives
 * "InvoiceUpdatedEvent: Id=4".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class InvoiceUpdatedEvent : CrudEvent
    {
        public long PriId { get; set; }

        public override string ToString()
        {
            return $"InvoiceUpdatedEvent: Id={PriId}";
        }
    }
}
