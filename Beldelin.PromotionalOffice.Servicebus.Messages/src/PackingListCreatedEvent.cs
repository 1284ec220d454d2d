/*
 * A CrudEvent message that carries one long PriId. ToString prints it after the type name, so
 * PriId 10 gives "PackingListCreatedEvent: Id=10".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class PackingListCreatedEvent : CrudEvent
    {
        public long PriId { get; set; }

        public override string ToString()
        {
            return $"PackingListCreatedEvent: Id={PriId}";
        }
    }
}
