/*
 * Parameters for assigning a dispatch type to a customer.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Customer_SetDispatchTypeParameter
    {
        CustomerId,
        DispatchTypeId
    }
}
