/*
 * A CrudEvent message that carries one long PriId. ToString appends it directly to the name, so
 * PriId 7 gives "TenderUpdatedEvent7".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class TenderUpdatedEvent : CrudEvent
    {
        public long PriId { get; set; }

        public override string ToString()
        {
            return $"TenderUpdatedEvent{PriId}";
        }
    }
}
