/*
 * Loads and saves the storage areas linked to one storage location as a CSLA editable list of
 * StockManagementDialogObjectStorageAreaItem children. GetList(int) reads the whole list one page
 * at a time by calling the three-argument GetList. That overload goes through the data portal to
 * DataPortal_Fetch, which runs a row_number query for one window of rows. The location id is kept
 * in StorageLocationId and handed to every child in DataPortal_Update, so a list must carry that
 * id before it is saved. Save sends only the savable items through the data portal and returns a
 * new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockManagment
{
    /// <summary>
    /// Serializable so the data portal can move the list between client and server.
    /// </summary>
    [Serializable]
    public class StockManagementDialogObjectStorageAreaCollection : BusinessBindingListBase<StockManagementDialogObjectStorageAreaCollection, StockManagementDialogObjectStorageAreaItem>
    {
        /// <summary>
        /// Used by the data portal when it builds the list for a fetch; StorageLocationId stays 0
        /// until DataPortal_Fetch sets it.
        /// </summary>
        private StockManagementDialogObjectStorageAreaCollection()
        { }

        /// <summary>
        /// Used for lists built outside a fetch, such as the combined result of GetList and the two
        /// lists in Save, so each one carries the location id its children need when they are
        /// updated.
        /// </summary>
        public StockManagementDialogObjectStorageAreaCollection(int storageLocationId)
        {
            this.StorageLocationId = Convert.ToInt32(storageLocationId);
        }

        protected int StorageLocationId { get; set; }

        /// <summary>
        /// Lets bound UI controls add a row: a child from CreateNew is appended to the list and
        /// handed back to the binding code.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = StockManagementDialogObjectStorageAreaItem.CreateNew();
            Add(item);
            return item;
        }

        #region data portal
        /// <summary>
        /// Describes one page of the query: PrimaryId is the storage location id, StartRow is the
        /// 1-based row number of the first row, and Rows is the page size.
        /// </summary>
        [Serializable]
        public class GetByIdAndLimitCriteria
        {
            public GetByIdAndLimitCriteria(int primaryId, int startRow, int rows)
            {
                this.PrimaryId = primaryId;
                this.StartRow = startRow;
                this.Rows = rows;
            }

            public long PrimaryId { get; private set; }
            public int StartRow { get; set; }
            public int Rows { get; set; }
        }

        protected void DataPortal_Fetch(GetByIdAndLimitCriteria criteria)
        {
            // Keeps the location id on the fetched list so that a later save passes it to each
            // child.
            this.StorageLocationId = Convert.ToInt32(criteria.PrimaryId);
            using (var ctm = Database.GetConnectionManager())
            {
                using (var cmd = ctm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // The inner query numbers the location's areas by StorageAreaId, and the outer
                    // filter keeps rownum from StartRow to StartRow+Rows-1. For example, StartRow
                    // 5001 and Rows 5000 give rows 5001 to 10000. The left join keeps areas that
                    // have no Stock row, with null quantity columns.
                    cmd.CommandText = @"
SELECT * FROM 
(
	SELECT 
		row_number() OVER (ORDER BY [StorageArea].[StorageAreaId]) AS rownum, 
		[StorageArea].[StorageAreaId] ,
		[StorageArea].[Name] ,
		[StorageArea].[IsActiv] ,
		--[LinkStorageAreaStorageLocation].[IsActiv] ,
		[LinkStorageAreaStorageLocation].[Notice] ,
		[Stock].[QuantityTotalAmount],
		[Stock].[QuantityTotalUnit]
	FROM
		[LinkStorageAreaStorageLocation]
			INNER JOIN [StorageArea] 
				ON [LinkStorageAreaStorageLocation].[StorageAreaId] = [StorageArea].[StorageAreaId]
			LEFT OUTER JOIN [Stock]
				ON
						[LinkStorageAreaStorageLocation].[StorageLocationId] = [Stock].[StorageLocationId]
					AND
						[LinkStorageAreaStorageLocation].[StorageAreaId] = [Stock].[StorageAreaId]
	WHERE 
		[LinkStorageAreaStorageLocation].[StorageLocationId] = @StorageLocationId
) AS A
WHERE
	[A].[rownum] BETWEEN (@StartRow) AND (@StartRow + @Rows - 1)";

                    cmd.Parameters.Add("StorageLocationId", SqlType.BigInt).Value = criteria.PrimaryId;
                    cmd.Parameters.Add("StartRow", SqlType.BigInt).Value = criteria.StartRow;
                    cmd.Parameters.Add("Rows", SqlType.BigInt).Value = criteria.Rows;

                    // SafeDataReader returns default values in place of database nulls, so items
                    // built for areas without stock get default quantities.
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read()) Add(StockManagementDialogObjectStorageAreaItem.GetObject(dr));
                    }
                }
            }
        }

        /// <summary>
        /// Fetches pages of 5000 rows, starting at row 1, and appends each page to one list. The
        /// loop ends on the first page that has fewer than 5000 rows. With 12000 areas this takes
        /// three fetches (5000, 5000, 2000); with exactly 10000 areas a third fetch runs and
        /// returns nothing.
        /// </summary>
        public static StockManagementDialogObjectStorageAreaCollection GetList(int storageLocationId)
        {
            var retVal = new StockManagementDialogObjectStorageAreaCollection(storageLocationId);
            var toMany = false;
            var start = 1;
            do
            {
                var collection = GetList(storageLocationId, start, 5000);
                start = start + 5000;
                retVal.AddRange(collection);
                if (collection.Count < 5000) toMany = true;
            }
            while (!toMany);

            return retVal;
        }

        /// <summary>
        /// Fetches a single page; the data portal passes the criteria to DataPortal_Fetch.
        /// </summary>
        public static StockManagementDialogObjectStorageAreaCollection GetList(int storageLocationId, int start, int rows)
        {
            return DataPortal.Fetch<StockManagementDialogObjectStorageAreaCollection>(new GetByIdAndLimitCriteria(storageLocationId, start, rows));
        }

        protected override void DataPortal_Update()
        {
            using (var ctm = Database.GetConnectionManager())
            {
                // List-changed notifications are turned off while the children update and turned
                // back on afterwards.
                RaiseListChangedEvents = false;
                foreach (var item in this)
                {
                    // Each child goes to the data portal's child update with the shared connection
                    // manager and the location id, so all children are written over one
                    // connection.
                    DataPortal.UpdateChild(item, ctm, StorageLocationId);
                }
                RaiseListChangedEvents = true;
            }
        }

        /// <summary>
        /// Only items whose IsSavable is true go through DataPortal.Update. The result is a new
        /// collection, not this one: it holds the unsavable items first, followed by the saved
        /// items returned by the portal.
        /// </summary>
        public StockManagementDialogObjectStorageAreaCollection Save()
        {
            var savableItems = new StockManagementDialogObjectStorageAreaCollection(StorageLocationId);
            var notSavableItems = new StockManagementDialogObjectStorageAreaCollection(StorageLocationId);
            foreach (var item in this)
            {
                if (item.IsSavable)
                {
                    savableItems.Add(item);
                }
                else
                {
                    notSavableItems.Add(item);
                }
            }
            var savedItems = DataPortal.Update(savableItems);
            notSavableItems.AddRange(savedItems);
            return notSavableItems;
        }

        #endregion

    }
}
