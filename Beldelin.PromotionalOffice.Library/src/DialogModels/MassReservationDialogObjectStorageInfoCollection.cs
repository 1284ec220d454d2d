/*
 * Editable child list of per-storage stock entries, filled one entry per row of the current result
 * set like the position list. It also provides the lookup the parent uses to match positions to
 * entries.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    using Csla;
    using Csla.Data;
    using Common;

    [Serializable()]
    public class MassReservationDialogObjectStorageInfoCollection : BusinessBindingListBase<MassReservationDialogObjectStorageInfoCollection, MassReservationDialogObjectStorageInfoItem>
    {
        #region DataAccess

        #region Data Portal

        private void Child_Fetch(SafeDataReader dr)
        {
            while (dr.Read())
                Add(MassReservationDialogObjectStorageInfoItem.Fetch(dr));
        }

        public static MassReservationDialogObjectStorageInfoCollection CreateNew()
        {
            return DataPortal.CreateChild<MassReservationDialogObjectStorageInfoCollection>();
        }

        public static MassReservationDialogObjectStorageInfoCollection Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<MassReservationDialogObjectStorageInfoCollection>(dr);
        }
        #endregion

        #endregion

        #region Methodes

        /// <summary>
        /// Searches linearly for the first entry with both the given LinkArticleColorSizeId and
        /// StorageLocationId and returns null when none matches; callers then skip or remove the
        /// position. If the same pair occurs twice, the later entries are never returned.
        /// </summary>
        public MassReservationDialogObjectStorageInfoItem GetItem(Int64 linkArticleColorSizeId, Int32 storageLocationId)
        {
            foreach (var item in this)
            {
                if (item.LinkArticleColorSizeId == linkArticleColorSizeId && item.StorageLocationId == storageLocationId)
                {
                    return item;
                }
            }
            return null;
        }

        #endregion

    }
}
