/*
 * A CrudEvent message that carries one long PriId. ToString prints it as Id, so PriId 6 gives
 * "OrderCreatedEvent: Id=6".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class OrderCreatedEvent : CrudEvent
    {
        public long PriId { get; set; }

        public override string ToString()
        {
        return $"OrderCreatedEvent: Id={PriId}";
        }
    }
}
