using System;
using Csla;
using Csla.Data;
using System.Linq;
using System.Collections.Generic;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Views;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Indent
{
    /// <summary>
    /// This class is the list-model for the SearchResult
    /// </summary>
    [Serializable()]
    public class IndentSearchResultList : DisposableReadOnlyListBase<IndentSearchResultList, IndentSearchResultItem>
    {
        #region Constructor
        /// <summary>
        /// Constructor is private to make sure it can only be created in this class
        /// </summary>
        private IndentSearchResultList() { /* Require use of class as search result model */ }
        #endregion

        #region Internal Static Methods
        /// <summary>
        /// Search Method
        /// </summary>
        /// <param name="cm">Command that executes the search</param>
        /// <returns>The filled list</returns>
        internal static IndentSearchResultList CreateFromSearch(SqlCommand cm)
        {
            IndentSearchResultList rdl = new IndentSearchResultList();

            //using RaiseListChangedEvents False and IsReadOnly False 
            // to create this list is much faster
            rdl.IsReadOnly = false;
            // Suppressing change events while filling avoids one notification per added row.
            rdl.RaiseListChangedEvents = false;
            using (SafeDataReader drs = new SafeDataReader(cm.ExecuteReader()))
            {
                while (drs.Read())
                {
                    // All rows of the reader are consumed; an empty result yields an empty,
                    // read-only list.
                    rdl.Add(IndentSearchResultItem.GetObject(drs));
                }
            }
            // Events and read-only state are restored in reverse order after filling, so callers
            // always get a locked list.
            rdl.RaiseListChangedEvents = true;
            rdl.IsReadOnly = true;

            return rdl;
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Search myArgument.
        /// </summary>
        /// <param name="myArgument">SearchArgument</param>
        /// <returns>SearchResultList</returns>
        public static IndentSearchResultList Search(IndentSearchArgument myArgument)
        {
            return IndentSearchCommand.Execute(myArgument);
        }
        #endregion

        /// <summary>
        /// Filters the list with a List of Indent Ids
        /// </summary>
        /// <param name="searchResult">The search result.</param>
        /// <param name="indentIds">The indent ids.</param>
        /// <returns>The filtered list</returns>
        internal static IndentSearchResultList CreateFilteredList(IndentSearchResultList searchResult, List<long> indentIds)
        {
            IndentSearchResultList rdl = new IndentSearchResultList();

            //using RaiseListChangedEvents False and IsReadOnly False 
            // to create this list is much faster
            rdl.IsReadOnly = false;
            // Same fill pattern as CreateFromSearch, for the same reasons.
            rdl.RaiseListChangedEvents = false;
            foreach (IndentSearchResultItem myItem in searchResult)
            {
                // Keeps the order of searchResult and adds the same item instances rather than
                // copies; duplicate ids in indentIds do not duplicate rows. Contains scans the
                // list for every item.
                if (indentIds.Contains(myItem.IndentId))
                {
                    rdl.Add(myItem);
                }
            }
            rdl.RaiseListChangedEvents = true;
            rdl.IsReadOnly = true;

            return rdl;
        }
    }
}
