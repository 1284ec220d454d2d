/*
 * A CrudEvent message that carries a long ArticleId next to the inherited DatabaseIdentifier.
 * ToString labels it Id, for example "ArticleUpdatedEvent: Id=7".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class ArticleUpdatedEvent : CrudEvent
    {
        public long ArticleId { get; set; }

        public override string ToString()
        {
            return $"ArticleUpdatedEvent: Id={ArticleId}";
        }
    }
}
