/*
 * Declares two constants, StorageAreaPackingListPositionId valued 0 and TIMESTAMP valued 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StorageAreaPackingListPosition_DeleteParameter
    {
        StorageAreaPackingListPositionId,
        TIMESTAMP,
    }
}
