/*
 * Declares two constants, storageLocationName valued 0 and NewStorageLocationId valued 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StorageLocation_InsertParameter
    {
        storageLocationName,
        NewStorageLocationId,
    }
}
