/*
 * Declares one constant, StorageLocationId, with underlying value 0.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StorageLocation_GetDetailByIdParameter
    {
        StorageLocationId,
    }
}
