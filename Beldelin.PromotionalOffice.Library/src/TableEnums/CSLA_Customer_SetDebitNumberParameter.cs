/*
 * Parameters for assigning a DebitorNumber to a customer.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Customer_SetDebitNumberParameter
    {
        CustomerId,
        DebitorNumber
    }
}
