/*
 * A CrudEvent message that carries one long PriId. ToString prints it as Id, so PriId 8 gives
 * "IndentDeletedEvent: Id=8".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class IndentDeletedEvent : CrudEvent
    {
        public long PriId { get; set; }

        public override string ToString()
        {
            return $"IndentDeletedEvent: Id={PriId}";
        }
    }
}
