/*
 * Two gender values. Male is 0, so an uninitialised GenderType reads as Male.
 */
namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public enum GenderType
    {
        Male,
        Female
    }
}
