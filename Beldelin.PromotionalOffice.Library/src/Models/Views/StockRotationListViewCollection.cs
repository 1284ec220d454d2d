/*
 * Reads every row of the StockRotationListView database view for one article color/size link id
 * into a read-only CSLA list. The static getter passes the id to the data portal, which calls the
 * private DataPortal_Fetch; each row becomes an item through StockRotationListViewItem.Create.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.Views {
    [Serializable]
    public class StockRotationListViewCollection : ReadOnlyListBase<StockRotationListViewCollection, StockRotationListViewItem> {
        #region Constructor
        private StockRotationListViewCollection() { }
        #endregion

        #region CSLA-Datenportalmethoden
        /// <summary>
        /// The data portal finds this method by its long parameter; the view's column order must
        /// match the fixed ordinals read in StockRotationListViewItem.Create.
        /// </summary>
        private void DataPortal_Fetch(long linkArticleColorSizeId) {
            using (var connectionManager = Database.GetConnectionManager()) {
                SafeDataReader safeDataReader;
                using (var command = connectionManager.CreateCommand()) {
                    command.CommandText = "SELECT * FROM [StockRotationListView] WHERE [StockRotationListView].[LinkArticleColorSizeId] = @linkArticleColorSizeId";
                    command.Parameters.Add("linkArticleColorSizeId", SqlType.BigInt).Value = linkArticleColorSizeId;

                    safeDataReader = command.ExecuteSafeReader();
                }
                // Add is blocked while the list is read-only, so the flag is cleared only for the
                // loading loop.
                IsReadOnly = false;
                while (safeDataReader.Read()) {
                    Add(StockRotationListViewItem.Create(safeDataReader));
                }
                IsReadOnly = true;
            }
        }
        #endregion

        /// <summary>
        /// No matching rows gives an empty list rather than null.
        /// </summary>
        public static StockRotationListViewCollection GetListByLacsId(long linkArticleColorSizeId) {
            return DataPortal.Fetch<StockRotationListViewCollection>(linkArticleColorSizeId);
        }
    }
}
