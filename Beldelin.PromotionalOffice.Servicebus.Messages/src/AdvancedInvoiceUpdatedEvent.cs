/*
 * A CrudEvent message that carries one long PriId. Its ToString prints it after the type name, so
 * PriId 5 gives "AdvancedInvoiceUpdatedEvent: Id=5".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class AdvancedInvoiceUpdatedEvent : CrudEvent
    {
        public long PriId { get; set; }

        public override string ToString()
        {
            return $"AdvancedInvoiceUpdatedEvent: Id={PriId}";
        }
    }
}
