/*
 * Runs the full tender search: the default search first, then each advanced option that is set.
 * Execute chooses between the data portal at the client location and a direct call elsewhere, and
 * turns any failure into a SearchException that carries the search argument's details.
 * DataPortal_Execute starts from TenderSearchDefaultCommand's result. For each filled option it
 * runs the matching ID command and passes the current list and the returned IDs to
 * TenderSearchResultList.CreateFilteredList, whose output becomes the list for the next step.
 */
#region

using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Properties;

#endregion

namespace Beldelin.PromotionalOffice.Library.SearchModels.Tender
{
    [Serializable]
    internal class TenderSearchCommand : POCommandBase<TenderSearchCommand>
    {
        private readonly TenderSearchArgument searchArgument;

        private TenderSearchResultList searchResult;

        private TenderSearchCommand(TenderSearchArgument searchArgument)
        {
            this.searchArgument = searchArgument;
        }

        internal static TenderSearchResultList Execute(TenderSearchArgument arg)
        {
            // The outer catch wraps every failure, including the business exception rethrown
            // below, so callers always receive a SearchException.
            try
            {
                TenderSearchCommand cmd = new TenderSearchCommand(arg);
                if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
                {
                    try
                    {
                        cmd = DataPortal.Execute(cmd);
                    }
                    catch (DataPortalException ex)
                    {
                        throw ex.BusinessException;
                    }
                }
                else
                {
                    cmd.DataPortal_Execute();
                }

                return cmd.searchResult;
            }
            catch (Exception e)
            {
                throw SearchException.CreateSearchException(arg, e);
            }
        }

        protected override void DataPortal_Execute()
        {
						// Each nested Execute makes the same location check, so when this code
						// runs away from the client location they take their direct branch.
						searchResult = TenderSearchDefaultCommand.Execute(searchArgument);

            // A debitor number of '0' is treated like an empty one and adds no filter.
            if (!String.IsNullOrEmpty(searchArgument.AdvancedSearchOption.DebitorNumber) && searchArgument.AdvancedSearchOption.DebitorNumber != "0")
            {
                var results = TenderSearchDebitorNumberCommand.Execute(searchArgument);

                searchResult = TenderSearchResultList.CreateFilteredList(searchResult, results);
            }

            // Text options apply only when non-empty, so a blank field adds neither a query nor a
            // filter step.
            if (!string.IsNullOrEmpty(searchArgument.AdvancedSearchOption.ArticleText))
            {
                var results = TenderSearchArticleTextCommand.Execute(searchArgument);

                searchResult = TenderSearchResultList.CreateFilteredList(searchResult, results);
            }

            if (!string.IsNullOrEmpty(searchArgument.AdvancedSearchOption.BettermentDetailName))
            {
                var results = TenderSearchBettermentDetailNameCommand.Execute(searchArgument);

                searchResult = TenderSearchResultList.CreateFilteredList(searchResult, results);
            }

            if (!string.IsNullOrEmpty(searchArgument.AdvancedSearchOption.SupplierName))
            {
                var results = TenderSearchSupplierNameCommand.Execute(searchArgument);

                searchResult = TenderSearchResultList.CreateFilteredList(searchResult, results);
            }

            if (!string.IsNullOrEmpty(searchArgument.AdvancedSearchOption.ArticleNumbers))
            {
                var results = TenderSearchArticleNumbersCommand.Execute(searchArgument);

                searchResult = TenderSearchResultList.CreateFilteredList(searchResult, results);
            }
        }
    }
}
