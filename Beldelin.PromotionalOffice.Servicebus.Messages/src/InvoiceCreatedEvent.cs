/*
 * A CrudEvent message that carries one long PriId. ToString prints it as Id, so PriId 4 gives
 * "InvoiceCreatedEvent: Id=4".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class InvoiceCreatedEvent : CrudEvent
    {
        public long PriId { get; set; }

        public override string ToString()
        {
            return $"InvoiceCreatedEvent: Id={PriId}";
        }
    }
}
