/*
 * Carries an int Typ, which ToString prints under the label Id. For example, Typ 2 gives
 * "ShowDescriptionListUpdatedEvent: Id=2".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class ShowDescriptionListUpdatedEvent : CrudEvent
    {
        public int Typ { get; set; }

        public override string ToString()
        {
            return $"ShowDescriptionListUpdatedEvent: Id={Typ}";
        }
    }
}
