/*
 * Carries an int PriRefType, which ToString prints under the label Id. For example, PriRefType 2
 * gives "DiscountListUpdatedEvent: Id=2".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class DiscountListUpdatedEvent : CrudEvent
    {
        public int PriRefType { get; set; }

        public override string ToString()
        {
            return $"DiscountListUpdatedEvent: Id={PriRefType}";
        }
    }
}
