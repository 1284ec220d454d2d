/*
 * Only the DatabaseIdentifier inherited from CrudEvent travels with this message, and ToString
 * always returns the constant type name.
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class AutomaticDeliveryConditionListUpdatedEvent : CrudEvent
    {
        public override string ToString()
        {
            return $"AutomaticDeliveryConditionListUpdatedEvent";
        }
    }
}
