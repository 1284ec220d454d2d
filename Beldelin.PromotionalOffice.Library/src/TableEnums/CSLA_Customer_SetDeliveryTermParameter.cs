/*
 * Parameters for assigning a delivery term to a customer.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Customer_SetDeliveryTermParameter
    {
        CustomerId,
        DeliveryTermId
    }
}
