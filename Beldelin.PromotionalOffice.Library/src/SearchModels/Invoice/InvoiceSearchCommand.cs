/*
 * Runs the invoice search. The default search always runs; when advanced-search article text is
 * present, its results are narrowed to invoices also found by the article-text search. Execute
 * returns the full result list. ExecuteIdSearch sets IdSearchOnly and instead returns the results'
 * primary ids grouped into blocks of 1000, as first-to-last pairs. Both entry points choose
 * between the data portal and a direct DataPortal_Execute call, and wrap any failure with
 * SearchException.CreateSearchException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Invoice
{
	[Serializable]
	class InvoiceSearchCommand : POCommandBase<InvoiceSearchCommand>
	{
		readonly InvoiceSearchArgument _searchArgument;
		InvoiceSearchResultList _searchResult;

		/// <summary>
		/// The key is the lowest PrimaryId of a block of up to 1000 sorted results; the value is
		/// the highest.
		/// </summary>
		Dictionary<long, long> _idSearchResult;
		/// <summary>
		/// Set only by ExecuteIdSearch, before the command goes through the portal.
		/// </summary>
		bool IdSearchOnly { get; set; }

        InvoiceSearchCommand(InvoiceSearchArgument searchArgument)
        {
            _searchArgument = searchArgument;
        }
		
		internal static InvoiceSearchResultList Execute(InvoiceSearchArgument arg)
        {
            try
            {
                var cmd = new InvoiceSearchCommand(arg);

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

                return cmd._searchResult;
            }
            catch (Exception ex)
            {
                // Any exception, including the unwrapped business exception, is rethrown as a
                // search exception built from the argument.
                throw SearchException.CreateSearchException(arg, ex);
            }

        }

        internal static Dictionary<long, long> ExecuteIdSearch(InvoiceSearchArgument arg)
        {
            try
            {
                var cmd = new InvoiceSearchCommand(arg) {IdSearchOnly = true};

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

                return cmd._idSearchResult;
            }
            catch (Exception ex)
            {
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
                // Devart SQL errors reach callers as a DataLayerException carrying only the
                // message text.
                throw new DataLayerException(sqlException.Message);
            }
        }

        void ExecuteCommand()
        {
            _searchResult = InvoiceSearchDefaultCommand.Execute(_searchArgument);
            if (!string.IsNullOrEmpty(_searchArgument.AdvancedSearchOption.ArticleText))
            {
                var articleTextResult = InvoiceSearchArticleTextCommand.Execute(_searchArgument);
                // The default results are filtered against the article-text identifiers.
                _searchResult = InvoiceSearchResultList.CreateFilteredList(_searchResult, articleTextResult);
            }

            if (IdSearchOnly)
            {
                _idSearchResult = new Dictionary<long, long>();
                // Sorts by PrimaryId ascending and steps through in chunks of 1000. Example: 2500
                // results give three entries, for items 1–1000, 1001–2000 and 2001–2500, each
                // mapping the first PrimaryId to the last. An empty result adds no entries.
                for (var i = _searchResult.ToList().OrderBy(item => item.PrimaryId).ToList().Take(_searchResult.Count);
                     i.Any();
                     i = i.Skip(1000))
                {
                    var data = i.Take(1000);
                    _idSearchResult.Add(data.First().PrimaryId, data.Last().PrimaryId);
                }

                // Cleared so an id-only search returns only the dictionary.
                _searchResult = null;
            }
        }
	}
}
