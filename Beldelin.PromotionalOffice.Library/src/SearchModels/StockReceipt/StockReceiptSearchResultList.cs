using System;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Views;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.StockReceipt
{
	/// <summary>
	/// StockReceiptSearchResultList (read only list object).<br/>
	/// </summary>
	/// <remarks>
	/// This class contains the result of searching the <see cref="StockReceiptOverview" /> list object.
	/// </remarks>
	[Serializable()]
	public class StockReceiptSearchResultList : DisposableReadOnlyListBase<StockReceiptSearchResultList, StockReceiptSearchResultItem>
	{
		#region Factory Methods

		private StockReceiptSearchResultList() {}

        /// <summary>
        /// Creates the search result from search.
        /// </summary>
        /// <param name="cm">The cm.</param>
        internal static StockReceiptSearchResultList CreateFromSearch(SqlCommand cm)
        {
            var returnObject = new StockReceiptSearchResultList();
            // Opened for writing only while loading, then locked again.
            returnObject.IsReadOnly = false; // load the object; make it write temporarily
            returnObject.RaiseListChangedEvents = false;
            // The command text comes from StockReceiptSearchCommand; the reader is disposed before
            // the list is locked again.
            using (var dr = new SafeDataReader(cm.ExecuteReader()))
            {
                while (dr.Read())
                {
                    returnObject.Add(StockReceiptSearchResultItem.GetObject(dr));
                }
            }
            returnObject.RaiseListChangedEvents = true;
            returnObject.IsReadOnly = true;
            return returnObject;
        }
        /// <summary>
        /// Selects the search.
        /// </summary>
        /// <param name="myArgument">My argument.</param>
        /// <returns>StockReceiptSearchResultList</returns>
        public static StockReceiptSearchResultList Search(StockReceiptSearchArgument myArgument)
        {
            StockReceiptSearchResultList returnObject;
            try
            {
                // The search runs through the DataPortal; unknown filters or restrictions fail
                // inside the command with NotImplementedException.
                returnObject = DataPortal.Execute<StockReceiptSearchCommand>(new StockReceiptSearchCommand(myArgument)).SearchResult;
            }
            catch (DataPortalException ex)
            {
                // Throws the unwrapped business exception so callers see the
                // NotImplementedException or the database error itself.
                throw ex.BusinessException;
            }
            return returnObject;
        }
        #endregion

		
	}
}
