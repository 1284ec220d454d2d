namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_StorageArea_InsertParameter
    {
        /// <summary>
        /// NewStorageAreaId and NewTimestamp are output parameters.
        /// </summary>
        StorageLocationId,
        Name,
        Notice,
        NewStorageAreaId,
        NewTimestamp,
    }
}
