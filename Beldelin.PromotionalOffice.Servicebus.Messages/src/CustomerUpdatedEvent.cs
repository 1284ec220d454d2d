/*
 * A CrudEvent message that carries a long CustomerId next to the inherited DatabaseIdentifier.
 * ToString labels it Id, for example "CustomerUpdatedEvent: Id=12".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class CustomerUpdatedEvent : CrudEvent
    {
        public long CustomerId { get; set; }

        public override string ToString()
        {
            return $"CustomerUpdatedEvent: Id={CustomerId}";
        }
    }
}
