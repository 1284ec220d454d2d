/*
 * A CrudEvent message whose long payload property is named Id. ToString prints it, so Id 2 gives
 * "UserCreatedEvent: Id=2".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class UserCreatedEvent : CrudEvent
    {
        public long Id { get; set; }

        public override string ToString()
        {
            return $"UserCreatedEvent: Id={Id}";
        }
    }
}
