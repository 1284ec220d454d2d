/*
 * Kinds of event date; Empty is value 0, so any unset field defaults to it.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    public enum EventDateTypeEnum
    {
        Empty,
        CustomDate,
        AfterInsertDate,
        BeforDeliverDate
    }
}
