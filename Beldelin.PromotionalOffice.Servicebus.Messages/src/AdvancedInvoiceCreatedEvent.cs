/*
 * A CrudEvent message that carries one long PriId. Its ToString puts that id after the type name,
 * so PriId 42 gives "AdvancedInvoiceCreatedEvent: Id=42".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class AdvancedInvoiceCreatedEvent : CrudEvent
    {
        public long PriId { get; set; }

        public override string ToString()
        {
            return $"AdvancedInvoiceCreatedEvent: Id={PriId}";
        }
    }
}
