/*
 * A CrudEvent message that carries one long PriId. ToString prints it as Id, so PriId 9 gives
 * "CreditNoteUpdatedEvent: Id=9".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class CreditNoteUpdatedEvent : CrudEvent
    {
        public long PriId { get; set; }

        public override string ToString()
        {
            return $"CreditNoteUpdatedEvent: Id={PriId}";
        }
    }
}
