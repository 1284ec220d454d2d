/*
 * Sources of show and description entries. None is 0 and the others run from 1 to 9 in declared
 * order, so inserting a member renumbers every later one.
 */
namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public enum ShowDescriptionSourceEnum
    {
        None,
        SecondaryCustomerSign,
        SecondaryMailingSign,
        AdditionalMailingSign,
        CustomerSelectableInfo,
        PriceGroupSign,
        RejectionReason,
        Branch,
        CustomerSign,
        SupplierSign
    }
}
