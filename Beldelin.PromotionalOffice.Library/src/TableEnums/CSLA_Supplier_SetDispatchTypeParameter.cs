/*
 * Declares two constants, SupplierId valued 0 and DispatchTypeId valued 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Supplier_SetDispatchTypeParameter
    {
        SupplierId,
        DispatchTypeId,
    }
}
