/*
 * Sources for show and description entries. None is value 0 and the default;
 * AutomaticDeliveryCondition is 1.
 */
namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public enum ShowDescriptionGuidSourceEnum
    {
        None,
        AutomaticDeliveryCondition,
    }
}
