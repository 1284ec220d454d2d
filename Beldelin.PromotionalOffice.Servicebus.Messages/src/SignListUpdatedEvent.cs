/*
 * Carries an int PriRefType, which ToString prints under the label Id. For example, PriRefType 5
 * gives "SignListUpdatedEvent: Id=5".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class SignListUpdatedEvent : CrudEvent
    {
        public int PriRefType { get; set; }

        public override string ToString()
        {
            return $"SignListUpdatedEvent: Id={PriRefType}";
        }
    }
}
