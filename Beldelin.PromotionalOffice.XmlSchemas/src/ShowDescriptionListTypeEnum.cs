/*
 * Lists the kinds of description list; the members take the values 0 to 9 in order, so None (0) is
 * the default.
 */
namespace Beldelin.PromotionalOffice.XmlSchemas
{
    [System.Serializable()]
    public enum ShowDescriptionListTypeEnum {
        None,
        SecondaryCustomerSign,
        SecondaryMailingSign,
        AdditionalMailingSign,
        CustomerSelectableInfo,
        PriceGroupSign,
        RejectionReason,
        Branch,
        CustomerSign,
        SupplierSign,            
    }
}
