/*
 * Carries an int PriRefType, which ToString prints under the label Id. For example, PriRefType 1
 * gives "MailingSignListUpdatedEvent: Id=1".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class MailingSignListUpdatedEvent : CrudEvent
    {
        public int PriRefType { get; set; }

        public override string ToString()
        {
            return $"MailingSignListUpdatedEvent: Id={PriRefType}";
        }
    }
}
