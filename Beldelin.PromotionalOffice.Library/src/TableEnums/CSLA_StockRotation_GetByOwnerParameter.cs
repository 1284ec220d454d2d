/*
 * Declares two constants, TargetId valued 0 and PrimaryReferenceTypeId valued 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StockRotation_GetByOwnerParameter
    {
        TargetId,
        PrimaryReferenceTypeId,
    }
}
