/*
 * Has no payload beyond the inherited DatabaseIdentifier, and ToString returns the fixed type
 * name.
 */
namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    public class DutyListUpdatedEvent : CrudEvent
    {
        public override string ToString()
        {
            return $"DutyListUpdatedEvent";
        }
    }
}
