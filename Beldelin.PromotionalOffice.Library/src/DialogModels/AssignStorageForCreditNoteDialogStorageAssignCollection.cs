/*
 * Holds the storage area rows for one credit note position and sums their assigned quantities for
 * the parent's completeness check. CreateNew gives a collection without running the storage
 * lookup. Create queries the storage locations and, for each one, the areas that fit the article,
 * adding one zero-quantity row per area.
 */
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    [Serializable]
    public class AssignStorageForCreditNoteDialogStorageAssignCollection : DisposableBusinessListBase<AssignStorageForCreditNoteDialogStorageAssignCollection, AssignStorageForCreditNoteDialogStorageAssignItem>
    {

        #region Properties

        /// <summary>
        /// Starts from null and folds each row's AssignedQuantity in with Quantity.SaveSum, so an
        /// empty collection yields null rather than a zero quantity.
        /// </summary>
        public Quantity TotalAssignedQuantity
        {
            get
            {
                Quantity totalQuantity = null;
                foreach (var assign in this)
                {
                    totalQuantity = Quantity.SaveSum(totalQuantity, assign.AssignedQuantity);
                }
                return totalQuantity;
            }
        }
        #endregion

        #region Factory Methods

        [Csla.RunLocal]
        protected override void DataPortal_Create()
        {
        }

        /// <summary>
        /// The areas are read location by location, so the rows come out grouped by storage
        /// location in the order that StorageLocationSelectionList returns them.
        /// </summary>
        private void Child_Create(Int64 linkArticleColorSizeId, Int64 handleLacsId, Unit inititalUnit)
        {
            var locations = StorageLocationSelectionList.GetList();
            foreach (var locationItem in locations)
            {
                var areaList = StorageAreaList.GetListForArticle(locationItem.StorageLocationId, linkArticleColorSizeId, handleLacsId);
                foreach (var areaItem in areaList)
                {
                    Add(AssignStorageForCreditNoteDialogStorageAssignItem.Create(locationItem, areaItem, inititalUnit));
                }
            }
        }

        /// <summary>
        /// Has no article data, so it cannot run the storage lookup; the parent's lazy getter uses
        /// it.
        /// </summary>
        public static AssignStorageForCreditNoteDialogStorageAssignCollection CreateNew()
        {
            return DataPortal.CreateChild<AssignStorageForCreditNoteDialogStorageAssignCollection>();
        }

        public static AssignStorageForCreditNoteDialogStorageAssignCollection Create(Int64 linkArticleColorSizeId, Int64 handleLacsId, Unit inititalUnit)
        {
             return DataPortal.CreateChild<AssignStorageForCreditNoteDialogStorageAssignCollection>(linkArticleColorSizeId, handleLacsId, inititalUnit);
        }
        #endregion

    }
}
