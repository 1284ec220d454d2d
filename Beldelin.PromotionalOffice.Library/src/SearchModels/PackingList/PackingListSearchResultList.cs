using System;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Views;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Csla.Data;
using Beldelin.PromotionalOffice.Module.Report;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.PackingList
{
    /// <summary>
    /// PackingListSearchResultList (read only list object).<br/>
    /// </summary>
    /// <remarks>
    /// This class contains the result of searching the <see cref="PackingListOverview" /> list object.
    /// </remarks>
    [Serializable()]
    public class PackingListSearchResultList : DisposableReadOnlyListBase<PackingListSearchResultList, PackingListSearchResultItem>
	{
		#region Factory Methods

		/// <summary>
		/// Private so lists come only from CreateFromSearch or Search.
		/// </summary>
		private PackingListSearchResultList() {}

        /// <summary>
        /// Creates the search result from search.
        /// </summary>
        /// <param name="cm">The cm.</param>
        internal static PackingListSearchResultList CreateFromSearch(SqlCommand cm)
        {
            var returnObject = new PackingListSearchResultList();
            // Opened for writing only while the rows are being loaded.
            returnObject.IsReadOnly = false; // load the object; make it write temporarily
            returnObject.RaiseListChangedEvents = false;
            using (var dr = new SafeDataReader(cm.ExecuteReader()))
            {
                while (dr.Read())
                {
                    returnObject.Add(PackingListSearchResultItem.GetObject(dr));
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
        /// <returns>PackingListSearchResultList</returns>
        public static PackingListSearchResultList Search(PackingListSearchArgument myArgument)
        {
            PackingListSearchResultList returnObject;
            try
            {
                // The command runs through the CSLA DataPortal and its SearchResult is read once
                // it has finished.
                returnObject = DataPortal.Execute<PackingListSearchCommand>(new PackingListSearchCommand(myArgument)).SearchResult;
            }
            catch (DataPortalException ex)
            {
                // Throws the inner business exception so callers do not see the DataPortal
                // wrapper; if there is no inner exception, a null is thrown here.
                throw ex.BusinessException;
            }
            return returnObject;
        }
		#endregion

	}
}
