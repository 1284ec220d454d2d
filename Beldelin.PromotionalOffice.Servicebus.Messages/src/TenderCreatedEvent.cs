/*
 * A CrudEvent message that carries one long PriId. ToString prints it as Id, so PriId 7 gives
 * "TenderCreatedEvent: Id=7".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class TenderCreatedEvent : CrudEvent
    {
        public long PriId { get; set; }

        public override string ToString()
        {
            return $"TenderCreatedEvent: Id={PriId}";
        }
    }
}
