/*
 * Read-only CSLA list of the stock price rows for one article/color/size. GetList fetches them
 * through the data portal by LacsId. GetStockRotationList instead wraps a data reader that the
 * caller has already opened. Both paths fill the list through the same Fetch loop.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	[Serializable]
    public class StockPriceList : ReadOnlyListBase<StockPriceList, StockPriceItem>
    {
        #region Constructor

        protected StockPriceList() { }
        private StockPriceList(SafeDataReader dr)
        {
            Fetch(dr);
        }

        #endregion

        #region Factory
        public static StockPriceList GetList(long linkArticleColorSizeId)
        {
            return DataPortal.Fetch<StockPriceList>(linkArticleColorSizeId);
        }
        /// <summary>
        /// Reads from the current position of the caller's reader; the caller keeps ownership of
        /// the reader and must dispose it.
        /// </summary>
        internal static StockPriceList GetStockRotationList(SafeDataReader dr)
        {
            return new StockPriceList(dr);
        }
        #endregion

        #region Data Access
        /// <summary>
        /// Runs the prepared GetByLacsId command and wraps its reader in a SafeDataReader, which is
        /// disposed when loading ends.
        /// </summary>
        protected void DataPortal_Fetch(long linkArticleColorSizeId)
        {
            using (var ctx = Database.GetConnectionManager())
            using (var command = ctx.CreateCommand())
            {
                SQLStockPrice.GetByLacsId.PrepareSqlCommand(command);
                command.Parameters.AddWithValue(SQLParams.CreateParamString(
                    StockPriceColumns.LacsId), linkArticleColorSizeId);
                using (var dataReader = new SafeDataReader(command.ExecuteReader()))
                {
                    Fetch(dataReader);
                }
            }           
        }
        /// <summary>
        /// Lifts the read-only flag just long enough to add the rows and mutes ListChanged during
        /// loading. Both settings are restored afterwards, so callers cannot modify the list.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            IsReadOnly = false;
            while (dr.Read())
            {
                Add(StockPriceItem.FetchItem(dr));
            }
            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }
        #endregion
    }
}
