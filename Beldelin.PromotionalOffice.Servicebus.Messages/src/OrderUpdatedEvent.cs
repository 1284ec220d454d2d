/*
 * A CrudEvent message that carries one long PriId. ToString prints it as Id, so PriId 6 gives
 * "OrderUpdatedEvent: Id=6".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class OrderUpdatedEvent : CrudEvent
    {
        public long PriId { get; set; }

        public override string ToString()
        {
            return $"OrderUpdatedEvent: Id={PriId}";
        }
    }
}
