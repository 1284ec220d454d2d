/*
 * Runs the order search as a pipeline: the default order search first, then narrowing steps that
 * each replace the result with a filtered list. Article text or an article order number narrows by
 * position data, and an indent category id narrows by category. The production-supplier option
 * either keeps only, or removes, orders tied to the fetched production supplier ids. Execute
 * routes the command through the data portal or runs it in place, wrapping any failure with
 * SearchException.CreateSearchException.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.SearchModels.SearchCommand;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Order
{
	[Serializable]
	class OrderSearchCommand : POCommandBase<OrderSearchCommand>
	{
		readonly OrderSearchArgument searchArgument;
		/// <summary>
		/// Null until ExecuteCommand runs; replaced after each filtering step.
		/// </summary>
		OrderSearchResultList searchResult;

		OrderSearchCommand(OrderSearchArgument searchArgument)
		{
			this.searchArgument = searchArgument;
		}

        internal static OrderSearchResultList Execute(OrderSearchArgument arg)
        {
            try
            {
                var cmd = new OrderSearchCommand(arg);

                if (ApplicationContext.LogicalExecutionLocation != ApplicationContext.LogicalExecutionLocations.Server)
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
            catch (Exception ex)
            {
                // Any exception, including the unwrapped business exception, is rethrown as a
                // search exception built from the argument.
                throw SearchException.CreateSearchException(arg, ex);
            }
        }

        protected override void DataPortal_Execute()
        {
            try
            {
                ExecuteCommand();
            }
            catch (Devart.Data.SqlServer.SqlException sqlException)
            {
                // Devart SQL errors reach callers as a DataLayerException with only the message
                // text.
                throw new DataLayerException(sqlException.Message);
            }
        }
        void ExecuteCommand()
        {
            searchResult = OrderSearchDefaultCommand.Execute(searchArgument);
            // A non-empty value in either field triggers one position-data query that handles
            // both.
            if (!string.IsNullOrEmpty(searchArgument.AdvancedSearchOption.ArticleText) ||
                !string.IsNullOrEmpty(searchArgument.AdvancedSearchOption.ArticleOrderNumber))
            {
                var positionDataResult = OrderSearchPositionDataCommand.Execute(searchArgument);
                searchResult = OrderSearchResultList.CreateFilteredList(searchResult, positionDataResult);
            }

            // Skipped when no category id is set.
            if (searchArgument.AdvancedSearchOption.IndentCategorieId != null)
            {
                var positionDataResult = OrderSearchIndentCategorieCommand.Execute(searchArgument);
                searchResult = OrderSearchResultList.CreateFilteredList(searchResult, positionDataResult);
            }
            
            // The option that shows orders both at and not at production suppliers needs no
            // supplier lookup, so the ids are fetched only for the other options.
            if (searchArgument.AdvancedSearchOption.ShowOrdersAtProductionSuppliers != ShowOrdersAtProductionSuppliersEnum.ShowOrdersAtAndNotAtProductionSuppliers)
            {
                var productionSuppliers = GetProductionSupplierIdCommand.Execute();

                // Only ShowOnlyOrdersAtProductionSuppliers uses the keep-only filter; every other
                // option value that reaches here uses the without-supplier filter.
                if (searchArgument.AdvancedSearchOption.ShowOrdersAtProductionSuppliers ==
                    ShowOrdersAtProductionSuppliersEnum.ShowOnlyOrdersAtProductionSuppliers)
                {
                    searchResult = OrderSearchResultList.CreateFilteredListWithOnlySupplier(searchResult, productionSuppliers);
                }
                else
                {
                    searchResult = OrderSearchResultList.CreateFilteredListWithoutSupplier(searchResult, productionSuppliers);
                }
            }
        }
	}
}
