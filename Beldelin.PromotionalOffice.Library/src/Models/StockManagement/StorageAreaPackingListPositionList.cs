/*
 * Holds StorageAreaPackingListPosition children, either created empty through GetNewList or loaded
 * from a reader through GetList with one item per row.
 */
using System;
using System.Linq.Expressions;
using System.Transactions;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Newtonsoft.Json;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.ServiceBus;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class StorageAreaPackingListPositionList : DisposableBusinessListBase<StorageAreaPackingListPositionList, StorageAreaPackingListPosition>
    {
        /// <summary>
        /// Used by data binding; NewObject gives the item a temporary negative id before it is
        /// added.
        /// </summary>
        protected override object AddNewCore()
        {
            var newItem = StorageAreaPackingListPosition.NewObject();
            this.Add(newItem);
            return newItem;
        }


        private StorageAreaPackingListPositionList()
        { }

        internal static StorageAreaPackingListPositionList GetNewList()
        {
            return DataPortal.CreateChild<StorageAreaPackingListPositionList>();
        }

        internal static StorageAreaPackingListPositionList GetList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<StorageAreaPackingListPositionList>(dr);
        }

        /// <summary>
        /// Events are suppressed while rows are added, so listeners get no notification per row;
        /// each Read moves to the row that GetObject then loads.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                this.Add(StorageAreaPackingListPosition.GetObject(dr));
            }
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Matches position, storage location and area together and returns the first hit, or null
        /// if none matches, by a linear scan.
        /// </summary>
        public StorageAreaPackingListPosition GetItem(Int64 packingListPositionId, int storageLocationId, int storageAreaId)
        {
            foreach (StorageAreaPackingListPosition storageAreaPackingListPosition in this)
            {
                if (storageAreaPackingListPosition.PackingListPositionId == packingListPositionId && storageAreaPackingListPosition.StorageLocationId == storageLocationId && storageAreaPackingListPosition.StorageAreaId == storageAreaId)
                {
                    return storageAreaPackingListPosition;
                }
            }

            return null;
        }
    }
}
