/*
 * Carries no payload of its own beyond the inherited DatabaseIdentifier, and ToString returns the
 * fixed type name.
 */
namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    public class ArticleGroupListUpdatedEvent : CrudEvent
    {
        public override string ToString()
        {
            return $"ArticleGroupListUpdatedEvent";
        }
    }
}
