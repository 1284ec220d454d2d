/*
 * A CrudEvent message that carries one long PriId. ToString prints it after the type name, so
 * PriId 3 gives "DeliveryNoteCreatedEvent: Id=3".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class DeliveryNoteCreatedEvent : CrudEvent
    {
        public long PriId { get; set; }

        public override string ToString()
        {
            return $"DeliveryNoteCreatedEvent: Id={PriId}";
        }
    }
}
