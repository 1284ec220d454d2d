/*
 * Only the DatabaseIdentifier inherited from CrudEvent travels with this message, and ToString
 * returns the constant type name.
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class CollectiveInvoiceListUpdatedEvent : CrudEvent
    {
        public override string ToString()
        {
            return $"CollectiveInvoiceListUpdatedEvent";
        }
    }
}
