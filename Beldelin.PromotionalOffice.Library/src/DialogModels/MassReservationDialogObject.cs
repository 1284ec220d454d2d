/*
 * Holds the data behind a mass reservation dialog: a list of positions and a list of per-storage
 * stock entries, both loaded from one reader with two result sets. Positions are matched to stock
 * entries by the pair LinkArticleColorSizeId and StorageLocationId. UpdateFreeQuantities adds the
 * missing quantity of each position marked ReservateNow to its stock entry and writes what is left
 * back to the positions. OnChildChanged reruns it whenever a child changes. The two Remove methods
 * drop positions that cannot be served, either from stock or because of future stock rotation data
 * from IndentFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    using Csla;
    using Csla.Core;
    using Csla.Data;
    using Beldelin.PromotionalOffice.Library.Commands.Factories;
    using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;

    [Serializable]
    public class MassReservationDialogObject : BusinessBase<MassReservationDialogObject>
    {
        #region Overrides

        #region OnChildChanged
        /// <summary>
        /// UpdateFreeQuantities sets child properties, and those changes come back into
        /// OnChildChanged; while this is true they skip the recalculation instead of recursing.
        /// </summary>
        private bool updateFreeQuantitiesRunning = false;
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            if (e.PropertyChangedArgs != null)
            {
                // Changes to these CSLA status properties carry no data change, so they return
                // before the recalculation and before the base call.
                List<string> properties = new List<string> { "IsSelfValid", "IsValid", "IsSavable", "IsNew", "IsSelfDirty", "IsDirty" };
                if (properties.Contains(e.PropertyChangedArgs.PropertyName))
                    return;
            }

            if (!updateFreeQuantitiesRunning)
            {
                updateFreeQuantitiesRunning = true;
                UpdateFreeQuantities();
                updateFreeQuantitiesRunning = false;
            }
            base.OnChildChanged(e);
        }
        #endregion

        #endregion

        #region Properties

        #region MassReservationDialogObjectPositions
        /// <summary>
        /// Gets the mass reservation dialog object positions.
        /// </summary>
        /// <value>
        /// The mass reservation dialog object positions.
        /// </value>	

        private static readonly PropertyInfo<MassReservationDialogObjectPositionCollection> MassReservationDialogObjectPositionsProperty = RegisterProperty<MassReservationDialogObjectPositionCollection>(p => p.MassReservationDialogObjectPositions, RelationshipTypes.Child);
        public MassReservationDialogObjectPositionCollection MassReservationDialogObjectPositions
        {
            get
            {
                // Created empty on first read when no fetch has loaded the field, so a new object
                // reads as an empty list rather than null.
                if (!FieldManager.FieldExists(MassReservationDialogObjectPositionsProperty))
                {
                    LoadProperty<MassReservationDialogObjectPositionCollection>(MassReservationDialogObjectPositionsProperty, MassReservationDialogObjectPositionCollection.CreateNew());
                }
                return GetProperty<MassReservationDialogObjectPositionCollection>(MassReservationDialogObjectPositionsProperty);
            }
        }
        #endregion

        #region MassReservationDialogObjectStorageInfos
        /// <summary>
        /// Gets the mass reservation dialog object storage infos.
        /// </summary>
        /// <value>
        /// The mass reservation dialog object storage infos.
        /// </value>	

        private static readonly PropertyInfo<MassReservationDialogObjectStorageInfoCollection> MassReservationDialogObjectStorageInfosProperty = RegisterProperty<MassReservationDialogObjectStorageInfoCollection>(p => p.MassReservationDialogObjectStorageInfos, RelationshipTypes.Child);
        public MassReservationDialogObjectStorageInfoCollection MassReservationDialogObjectStorageInfos
        {
            get
            {
                if (!FieldManager.FieldExists(MassReservationDialogObjectStorageInfosProperty))
                {
                    LoadProperty<MassReservationDialogObjectStorageInfoCollection>(MassReservationDialogObjectStorageInfosProperty, MassReservationDialogObjectStorageInfoCollection.CreateNew());
                }
                return GetProperty<MassReservationDialogObjectStorageInfoCollection>(MassReservationDialogObjectStorageInfosProperty);
            }
        }
        #endregion

        #endregion

        #region DataAccess
        #region Data Portal
        /// <summary>
        /// Expects two result sets, position rows first and then storage rows. Each Child_Fetch
        /// reads until its own set ends, so NextResult must come between them or the storage list
        /// would get no rows.
        /// </summary>
        private void DataPortal_Fetch(SafeDataReader dr)
        {
            LoadProperty<MassReservationDialogObjectPositionCollection>(MassReservationDialogObjectPositionsProperty, MassReservationDialogObjectPositionCollection.Fetch(dr));          
            dr.NextResult();
            LoadProperty<MassReservationDialogObjectStorageInfoCollection>(MassReservationDialogObjectStorageInfosProperty, MassReservationDialogObjectStorageInfoCollection.Fetch(dr));
        }

        internal static MassReservationDialogObject Fetch(SafeDataReader dr)
        {
            return DataPortal.Fetch<MassReservationDialogObject>(dr);
        }

        #endregion
        #endregion

        #region Methodes

        /// <summary>
        /// Works in three passes: reset each entry's used quantity, add the missing quantity of
        /// each ReservateNow position to its matching entry, then set every position's
        /// ArticleQuantityFree to the entry's free minus used. Example: an entry with 10 free and
        /// two reserving positions missing 3 and 4 ends with 7 used, and every position on that
        /// entry, reserving or not, shows 3 free. A position without a matching entry keeps its
        /// previous ArticleQuantityFree.
        /// </summary>
        public void UpdateFreeQuantities()
        {
            foreach (var msoi in MassReservationDialogObjectStorageInfos)
            {
                // Child_Fetch does not load the used quantity, so this reset is where it first
                // gets a value, a zero made from the entry's free quantity.
                msoi.ArticleQuantityUsed = msoi.ArticleQuantityFree.CreateZero();
            }

            // The FutureStockRotationNegative flags are refreshed only when this setting is on;
            // otherwise they keep their old values.
            var posm = POSettings.GetSettingObject(false);
            if(posm.GetSettingBool("IndentSettings", "FutureStockRotationBlocksReservation"))
            {
                CheckFutureStockRotationChangings();
            }

            foreach (var pos in MassReservationDialogObjectPositions)
            {
                if (pos.ReservateNow)
                {
                    var item = MassReservationDialogObjectStorageInfos.GetItem(pos.LinkArticleColorSizeId, pos.StorageLocationId);
                    if (item != null)
                    {
                        item.ArticleQuantityUsed += pos.ArticleQuantityMissing;
                    }
                }
            }

            foreach (var pos in MassReservationDialogObjectPositions)
            {
                var item = MassReservationDialogObjectStorageInfos.GetItem(pos.LinkArticleColorSizeId, pos.StorageLocationId);
                if (item != null)
                {
                    pos.ArticleQuantityFree = item.ArticleQuantityFree - item.ArticleQuantityUsed;
                }
            }
        }

        /// <summary>
        /// For each reserving position, takes the rotation data for its ArticleId,
        /// LinkArticleColorSizeId and StorageLocationId. It first moves every other reserving
        /// position with the same CompareString and a different IndentPositionId to today, using
        /// that position's missing quantity. The check therefore sees the combined demand. A
        /// position that is not reserving simply has its flag cleared.
        /// </summary>
        private void CheckFutureStockRotationChangings()
        {
            foreach (var pos in MassReservationDialogObjectPositions)
            {
                if(pos.ReservateNow == false)
                {
                    pos.FutureStockRotationNegative = false;
                    continue;
                }
                var fsrCollection = IndentFactory.GetFutureStockRotationInfoCollection(pos.ArticleId, pos.LinkArticleColorSizeId, pos.StorageLocationId, -1);
                foreach (var posTmp in MassReservationDialogObjectPositions)
                {
                    if (posTmp.ReservateNow && posTmp.CompareString == pos.CompareString && posTmp.IndentPositionId != pos.IndentPositionId)
                    {
                        // The casts to DateTime need WishDeliveryDate to hold a date for every
                        // reserving position that reaches this point.
                        fsrCollection.MoveIndentQuantityToNow((DateTime)posTmp.WishDeliveryDate, posTmp.ArticleQuantityMissing);
                    }
                }
                var quantity = fsrCollection.GetQuantityAvailableTodayForPositionWithDate((DateTime)pos.WishDeliveryDate);
                // Example: 5 available on the wish date against 6 missing sets the flag; 6 against
                // 6 leaves it false.
                var futureRotationBlocksReservation = quantity < pos.ArticleQuantityMissing;
                pos.FutureStockRotationNegative = futureRotationBlocksReservation;
            }
        }

        /// <summary>
        /// A position is tested against the entry's full free quantity, not what remains after
        /// other positions. Example: 5 free with 6 missing is removed, while 5 free with 5 missing
        /// stays. A position with no entry or with 0 free is always removed.
        /// </summary>
        public void RemoveEntriesWithZeroArticleQuantity()
        {
            // Removals are collected first because the positions list cannot be changed while it
            // is being enumerated.
            List<MassReservationDialogObjectPositionItem> removeItems = new List<MassReservationDialogObjectPositionItem>();
            foreach (var pos in MassReservationDialogObjectPositions)
            {
                var item = MassReservationDialogObjectStorageInfos.GetItem(pos.LinkArticleColorSizeId, pos.StorageLocationId);
                if(item == null || item.ArticleQuantityFree.Amount == 0 || item.ArticleQuantityFree < pos.ArticleQuantityMissing)
                {
                    removeItems.Add(pos);
                }
            }
            // The guard keeps OnChildChanged from recalculating on each removal; one
            // UpdateFreeQuantities call follows instead.
            updateFreeQuantitiesRunning = true;
            foreach (var removeItem in removeItems)
            {
                MassReservationDialogObjectPositions.Remove(removeItem);
            }
            updateFreeQuantitiesRunning = false;
            UpdateFreeQuantities();
        }

        /// <summary>
        /// Checks every position, reserving or not, against its own rotation data alone; no other
        /// positions are moved to today first. No explicit UpdateFreeQuantities call follows the
        /// removals here.
        /// </summary>
        public void RemoveEntriesNotDelierableDueFutureStockRotation()
        {
            List<MassReservationDialogObjectPositionItem> removeItems = new List<MassReservationDialogObjectPositionItem>();
            foreach (var pos in MassReservationDialogObjectPositions)
            {
                var fsrCollection = IndentFactory.GetFutureStockRotationInfoCollection(pos.ArticleId, pos.LinkArticleColorSizeId, pos.StorageLocationId, -1);
                var quantity = fsrCollection.GetQuantityAvailableTodayForPositionWithDate((DateTime)pos.WishDeliveryDate);
                if (quantity < pos.ArticleQuantityMissing)
                {
                    removeItems.Add(pos);
                }
            }

            foreach (var removeItem in removeItems)
            {
                MassReservationDialogObjectPositions.Remove(removeItem);
            }
        }
        #endregion
    }
}
