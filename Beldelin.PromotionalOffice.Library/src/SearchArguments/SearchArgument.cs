/*
 * Abstract base for every search argument. It carries the search text and paging values and sets
 * RowsPerPage to 100 and PageNumber to 1 on construction. Only the constructor passes the text to
 * Guard.IsNotNull, and the SearchString setter does not.
 */
using System;

using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.SearchArguments
{
    [Serializable]
    public abstract class SearchArgument : EventArgs
    {
        private string searchString;
        private int rowsPerPage;
        private int pageNumber;

        /// <summary>
        /// Subclass constructors without a search string pass string.Empty here. The paging
        /// properties can be set to any int afterwards, because no range is enforced.
        /// </summary>
        protected SearchArgument(string searchstring)
        {
            Guard.IsNotNull(searchstring);
            RowsPerPage = 100;
            PageNumber = 1;
            SearchString = searchstring;
        }

        /// <summary>
        /// Einen String, der für die Suche übergeben werden soll.
        /// </summary>
        public string SearchString
        {
            get { return searchString; }
            set { searchString = value; }
        }

        public int RowsPerPage
        {
            get { return rowsPerPage; }
            set { rowsPerPage = value; }
        }

        public int PageNumber
        {
            get { return pageNumber; }
            set { pageNumber = value; }
        }
    }
}
