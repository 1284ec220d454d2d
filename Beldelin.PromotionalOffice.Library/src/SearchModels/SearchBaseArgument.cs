/*
 * Holds the state shared by searches: a free search string, a list of filter options with the
 * selected one, a restriction object and optional start and end ids. Subclasses add their own
 * options and factories, and disposing the argument disposes its filter list.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels
{
    using System;

    [Serializable]
    public class SearchBaseArgument : IDisposable
    {
        private string searchString = string.Empty;

        private SearchArgument.FilterOptionList filterList = new SearchArgument.FilterOptionList();

        private SearchArgument.FilterOptionItem selectedFilter;

        private readonly SearchBaseRestriction restriction = new SearchBaseRestriction();

        public string SearchString
        {
            get
            {
                return this.searchString;
            }

            set
            {
                this.searchString = value;
            }
        }

        public SearchArgument.FilterOptionList FilterList
        {
            get
            {
                return this.filterList;
            }
        }

        public SearchArgument.FilterOptionItem SelectedFilter
        {
            get
            {
                return this.selectedFilter;
            }

            set
            {
                this.selectedFilter = value;
            }
        }

        public SearchBaseRestriction Restriction
        {
            get
            {
                return this.restriction;
            }
        }

        public long? StartId { get; set; }

        public long? EndId { get; set; }


      ~SearchBaseArgument()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Only an explicit Dispose call does work: it stops finalization, disposes the filter list
        /// and sets it to null, so a repeated call does nothing and FilterList returns null
        /// afterwards. The finalizer path, with disposing false, does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                GC.SuppressFinalize(this);

                if (this.filterList != null)
                {
                    this.filterList.Dispose();
                    this.filterList = null;
                }
            }
        }

        /// <summary>
        /// Base default for arguments without advanced options; derived arguments may override it.
        /// </summary>
        protected internal virtual string GetAdvancedSearchOptionExceptionString()
        {
            return string.Empty;
        }
    }
}
