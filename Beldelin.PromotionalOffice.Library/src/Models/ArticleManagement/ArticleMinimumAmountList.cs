/*
 * Holds the minimum stock amounts of one article colour/size, one item per storage location, as a
 * CSLA child list. Loading reads one item per reader row. FillWithEmptyLocations adds a zero
 * quantity for each known storage location still missing, so every location can be edited.
 * Child_Update first deletes removed items. It then inserts, updates or deletes each remaining
 * item depending on whether it is new and whether its amount is zero.
 */
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.Models.Base;
using System;
using System.Linq;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleMinimumAmountList : Csla.BusinessBindingListBase<ArticleMinimumAmountList, ArticleMinimumAmount>
    {
        /// <summary>
        /// Fetched on first use and then reused for the life of this list instance.
        /// </summary>
        private StorageLocationSelectionList _myStorageLocationSelectionList;
        public StorageLocationSelectionList MyStorageLocationSelectionList
        {
            get
            {
                if (this._myStorageLocationSelectionList == null)
                {
                    this._myStorageLocationSelectionList = StorageLocationSelectionList.GetList();
                }
                return this._myStorageLocationSelectionList;
            }
        }

        /// <summary>
        /// Used by AddNew, so every item added through the binding list is created by
        /// ArticleMinimumAmount.NewObject.
        /// </summary>
        protected override object AddNewCore()
        {
            ArticleMinimumAmount item = ArticleMinimumAmount.NewObject();
            this.Add(item);
            return item;
        }

        private ArticleMinimumAmountList()
        { /* Require use of factory method */ 
        }

        internal static ArticleMinimumAmountList GetList(Csla.Data.SafeDataReader dr)
        {
            // The data portal runs Child_Fetch with the same reader, which must be positioned
            // before the first amount row.
            return Csla.DataPortal.FetchChild<ArticleMinimumAmountList>(dr);
        }

        #region Data Access

        // called to load data from the database
        protected void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            // List change events are off during loading so binding controls are not notified once
            // per row.
            RaiseListChangedEvents = false;
            // load child objects from data source
            while (dr.Read())
            {
                this.Add(ArticleMinimumAmount.GetObject(dr));
            }
            RaiseListChangedEvents = true;
        }

        // called to save changes to database
        private void Child_Update(Devart.Data.SqlServer.SqlConnection cn, ArticleColorSize parent)
        {
            RaiseListChangedEvents = false;
            //loop deleted items
            foreach (ArticleMinimumAmount item in base.DeletedList)
            {
                // Removed items are deleted first, and the deleted list is cleared so they are not
                // deleted again on the next save.
                item.DeleteSelf(cn);
            }
            base.DeletedList.Clear();

            {
                //loop all other items (new and old)
                foreach (ArticleMinimumAmount item in this)
                {
                    // New item with amount 0 is not inserted and stays new; new with 5 is
                    // inserted. Existing item with amount 0 has its row deleted; existing with 5
                    // is updated, which writes only if it is dirty.
                    if (item.IsNew)
                    {
                        if (item.MinimumStockQuantity.Amount != 0)
                        {
                            item.Insert(cn, parent);
                        }
                    }
                    else if(item.MinimumStockQuantity.Amount == 0)
                    {
                        item.DeleteSelf(cn);
                    }
                    else
                    {
                        item.Update(cn, parent);
                    }
                }
            }
            RaiseListChangedEvents = true;
        }
        #endregion

        /// <summary>
        /// Example: with locations 1, 2 and 3 and an existing item for 2, two items with
        /// Quantity(0, unit) are added, for 1 and 3. Unchanged zero items are skipped by
        /// Child_Update.
        /// </summary>
        public void FillWithEmptyLocations(Int64 linkArticleColorSizeId, Beldelin.PromotionalOffice.Common.Unit unit)
        {
            foreach (StorageLocationSelectionItem item in this.MyStorageLocationSelectionList)
            {
                // The lookup uses GetItem, so only the first item with a matching location id
                // counts.
                ArticleMinimumAmount amountItem = this.GetItem(item.StorageLocationId);
                if (amountItem == null)
                {
                    amountItem = this.AddNew();
                    amountItem.StorageLocationId = item.StorageLocationId;
                    amountItem.LinkArticleColorSizeId = linkArticleColorSizeId;
                    amountItem.MinimumStockQuantity = new Beldelin.PromotionalOffice.Common.Quantity(0, unit);
                }
                // Runs for existing items too, so each item gets its name from the storage
                // location list.
                amountItem.StorageLocationName = item.StorageLocationName;
            }
        }

        public ArticleMinimumAmount GetItem(int storageLocationId)
        {
            // Returns null when no item has this location id.
            return this.FirstOrDefault(item => item.StorageLocationId == storageLocationId);
        }

        public static ArticleMinimumAmountList Create()
        {
            // Creates an empty child list through the data portal.
            return Csla.DataPortal.CreateChild<ArticleMinimumAmountList>();
        }
    }
}
