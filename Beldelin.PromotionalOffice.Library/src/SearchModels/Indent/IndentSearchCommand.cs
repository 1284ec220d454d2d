/*
 * Searches indents in two stages: a default search produces the initial IndentSearchResultList,
 * and each filled advanced search option then narrows it. Each narrowing command returns a list of
 * distinct IndentId values from its own query. IndentSearchResultList.CreateFilteredList combines
 * that list with the current result, and the output becomes the input for the next option. Every
 * command class here uses the same calling pattern: a private constructor stores the argument, and
 * the static Execute either goes through the CSLA DataPortal on the logical client or runs
 * DataPortal_Execute in process. The result is returned from a field of the instance that ran.
 * Only the top-level IndentSearchCommand.Execute converts failures, wrapping any exception into a
 * SearchException built from the argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Indent
{
    /// <summary>
    /// This is a Classic CSLA Command pattern
    /// </summary>
    [Serializable()]
    internal class IndentSearchCommand : POCommandBase<IndentSearchCommand>
    {

        #region Felder und Eigenschaften

        /// <summary>
        /// Shared read-only input for the default search and for every advanced option command.
        /// </summary>
        private readonly IndentSearchArgument _searchArgument;
        /// <summary>
        /// Replaced after each applied option, so at the end it holds the result of the whole
        /// chain.
        /// </summary>
        private IndentSearchResultList _searchResult;

        #endregion

        #region Factory Methods
        private IndentSearchCommand(IndentSearchArgument searchArgument)
        {
            _searchArgument = searchArgument;
        }

        /// <summary>
        /// Entry point for indent searches; every exception, including those from the nested
        /// commands, leaves this method as a SearchException.
        /// </summary>
        internal static IndentSearchResultList Execute(IndentSearchArgument arg)
        {
            try
            {
                IndentSearchCommand cmd = new IndentSearchCommand(arg);

                if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
                {
                    try
                    {
                        // Reassigned because the filled _searchResult lives in the instance the
                        // data portal returns.
                        cmd = DataPortal.Execute<IndentSearchCommand>(cmd);
                    }
                    catch (DataPortalException ex)
                    {
                        // The unwrapped business exception is thrown inside the outer try, so the
                        // catch below still wraps it into a SearchException.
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
                // Passing arg along gives the SearchException the search input that failed.
                throw SearchException.CreateSearchException(arg,ex);
            }
        }

        #endregion

        #region Data Access

        /// <summary>
        /// The commands DataPortal_Execute method.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            // Each nested command's Execute repeats the execution-location check, so when this
            // method already runs off the client the nested commands run in process.
            _searchResult = IndentSearchDefaultCommand.Execute(_searchArgument);
            //------------Erweitere Suche 

            #region Artikeltext

            if (!string.IsNullOrEmpty(_searchArgument.AdvancedSearchOption.ArticleText))
            {
                // Returns indent ids whose positions or betterments contain the article text.
                var result = IndentSearchArticleTextCommand.Execute(_searchArgument);
                // Each applied option feeds the output of the previous step into
                // CreateFilteredList, so the options act one after another in the order written
                // here.
                _searchResult = IndentSearchResultList.CreateFilteredList(_searchResult, result);
            }
            #endregion
            #region Adresstext

            if (!string.IsNullOrEmpty(_searchArgument.AdvancedSearchOption.AddressText))
            {
                // Same chaining as the article text step, driven by AddressText.
                var result = IndentSearchAddressTextCommand.Execute(_searchArgument);
                _searchResult = IndentSearchResultList.CreateFilteredList(_searchResult, result);
            }
            #endregion
            #region DebitorNumber

            // "0" is treated like an empty value, so no debitor filter is applied for it.
            if (!string.IsNullOrEmpty(_searchArgument.AdvancedSearchOption.DebitorNumber) && _searchArgument.AdvancedSearchOption.DebitorNumber != "0")
            {
                // Looks up indents whose DebitorNumber equals the given value exactly.
                var result = IndentSearchDebitorNumberCommand.Execute(_searchArgument);
                _searchResult = IndentSearchResultList.CreateFilteredList(_searchResult, result);
            }
            #endregion
            #region Veredelung

            if (!string.IsNullOrEmpty(_searchArgument.AdvancedSearchOption.BettermentDetailName))
            {
                // Returns indent ids having a betterment whose betterment type name contains the
                // text.
                var result = IndentSearchBettermentDetailNameCommand.Execute(_searchArgument);
                _searchResult = IndentSearchResultList.CreateFilteredList(_searchResult, result);
            }
            #endregion
            #region Einkäufer

            if (!string.IsNullOrEmpty(_searchArgument.AdvancedSearchOption.SupplierName))
            {
                // Applied only for a non-empty SupplierName; its result is chained like the
                // others.
                var result = IndentSearchSupplierNameCommand.Execute(_searchArgument);
                _searchResult = IndentSearchResultList.CreateFilteredList(_searchResult, result);
            }
            #endregion
            #region Sammelrechnungsnummer

            // A nullable id rather than text, so only a null check decides whether this step runs.
            if (_searchArgument.AdvancedSearchOption.CollectionInvoiceId != null)
            {
                var result = IndentSearchCollectiveInvoiceIdCommand.Execute(_searchArgument);
                _searchResult = IndentSearchResultList.CreateFilteredList(_searchResult, result);
            }
            #endregion
            #region Zahlungsbedingungen

            // Like the collection invoice step, this runs whenever PaymentModeId has a value.
            if (_searchArgument.AdvancedSearchOption.PaymentModeId != null)
            {
                var result = IndentSearchPaymentModeIdCommand.Execute(_searchArgument);
                _searchResult = IndentSearchResultList.CreateFilteredList(_searchResult, result);
            }
            #endregion
            #region Artikelnummern

            if (!string.IsNullOrEmpty(_searchArgument.AdvancedSearchOption.ArticleNumbers))
            {
                // The last narrowing step; its output is the final _searchResult.
                var result = IndentSearchArticleNumbersCommand.Execute(_searchArgument);
                _searchResult = IndentSearchResultList.CreateFilteredList(_searchResult, result);
            }
            #endregion
        }

        #endregion

    }



    /// <summary>
    /// Collects the ids of indents whose positions or betterments contain the article text in any
    /// of the same 17 text columns.
    /// </summary>
    [Serializable()]
    internal class IndentSearchArticleTextCommand : POCommandBase<IndentSearchArticleTextCommand>
    {
        private readonly IndentSearchArgument _searchArgument;
        private List<long> _result;


        private IndentSearchArticleTextCommand(IndentSearchArgument arg)
        {
            _searchArgument = arg;
        }
        /// <summary>
        /// Unlike IndentSearchCommand.Execute, this does no SearchException wrapping; it relies on
        /// the caller for that.
        /// </summary>
        internal static List<long> Execute(IndentSearchArgument arg)
        {
            IndentSearchArticleTextCommand cmd = new IndentSearchArticleTextCommand(arg);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    cmd = DataPortal.Execute<IndentSearchArticleTextCommand>(cmd);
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

            return cmd._result;
        }

        protected override void DataPortal_Execute()
        {
            #region IndentPosition
            // One list is shared by both queries below, so ids from positions and betterments end
            // up merged in a single distinct list.
            _result = new List<long>();
            // Each of the two queries opens its own connection manager and command.
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandText = @"
SELECT [IndentId]
FROM [IndentPosition] 
WHERE 
	[CustomerColorName] LIKE @AdvancedSearchOptionArticleText OR 
	[CustomerTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[CustomerTextIndentConfirmationText] LIKE @AdvancedSearchOptionArticleText OR 
	[CustomerTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[CustomerTextPackingListInvoiceText] LIKE @AdvancedSearchOptionArticleText OR 
	[CustomerTextTenderPositionText] LIKE @AdvancedSearchOptionArticleText OR 
	[SupplierTextArticleName] LIKE @AdvancedSearchOptionArticleText OR 
	[SupplierTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[SupplierTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[SupplierTextPurchaseOrderText] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextArticleName] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextPurchaseOrderText] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextTenderPositionText] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextPackingListInvoiceText] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextIndentConfirmationText] LIKE @AdvancedSearchOptionArticleText";
                    cmd.CommandType = System.Data.CommandType.Text;
                    // Wraps the text for a contains-match; "red" becomes "%red%", so a column
                    // value such as "dark red cap" matches.
                    cmd.Parameters.AddWithValue("@AdvancedSearchOptionArticleText", string.Format("%{0}%", _searchArgument.AdvancedSearchOption.ArticleText));
                    using (var dataReader = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dataReader.Read())
                        {
                            // Column 0 is IndentId, read as a 64-bit value.
                            var id = dataReader.GetInt64(0);
                            // One indent with several matching positions yields its IndentId on
                            // several rows; this check keeps each id only once.
                            if (!_result.Contains(id))
                            {
                                _result.Add(id);
                            }
                        }
                    }
                }
            }
            #endregion
            #region IndentBetterment
            // Betterment rows carry no IndentId themselves, so they are joined to their
            // IndentPosition to obtain it.
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandText = @"
SELECT [IndentId] 
FROM 
	[IndentBetterment] 
	INNER JOIN [IndentPosition] 
		ON [IndentBetterment].[IndentPositionId] = [IndentPosition].[IndentPositionId]
WHERE 
	[IndentBetterment].[CustomerColorName] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[CustomerTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[CustomerTextIndentConfirmationText] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[CustomerTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[CustomerTextPackingListInvoiceText] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[CustomerTextTenderPositionText] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[SupplierTextArticleName] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[SupplierTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[SupplierTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[SupplierTextPurchaseOrderText] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[OwnTextArticleName] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[OwnTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[OwnTextPurchaseOrderText] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[OwnTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[OwnTextTenderPositionText] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[OwnTextPackingListInvoiceText] LIKE @AdvancedSearchOptionArticleText OR 
	[IndentBetterment].[OwnTextIndentConfirmationText] LIKE @AdvancedSearchOptionArticleText";
                    cmd.CommandType = System.Data.CommandType.Text;
                    // The parameter has to be added again because this is a new command object.
                    cmd.Parameters.AddWithValue("@AdvancedSearchOptionArticleText", string.Format("%{0}%", _searchArgument.AdvancedSearchOption.ArticleText));
                    using (var dataReader = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dataReader.Read())
                        {
                            var id = dataReader.GetInt64(0);
                            // Ids already found by the position query are skipped, keeping the
                            // merged list distinct.
                            if (!_result.Contains(id))
                            {
                                _result.Add(id);
                            }
                        }
                    }
                }
            }
            #endregion
        }

    }

    /// <summary>
    /// Finds indents with a betterment linked, through BettermentDetailsLinkLacsPosition, to a
    /// BettermentDetails row whose BettermentTypeName contains the given text.
    /// </summary>
    [Serializable()]
    internal class IndentSearchBettermentDetailNameCommand : POCommandBase<IndentSearchBettermentDetailNameCommand>
    {

        #region Felder und Eigenschaften

        private readonly IndentSearchArgument _searchArgument;
        private List<long> _result;

        #endregion

        #region Factory Methods
        /// <summary>
        /// Stores the argument for DataPortal_Execute; instances are created only through Execute.
        /// </summary>
        private IndentSearchBettermentDetailNameCommand(IndentSearchArgument arg)
        {
            _searchArgument = arg;
        }

        /// <summary>
        /// Same client-or-local dispatch as the other commands; the returned list has no duplicate
        /// ids.
        /// </summary>
        internal static List<long> Execute(IndentSearchArgument arg)
        {
            IndentSearchBettermentDetailNameCommand cmd = new IndentSearchBettermentDetailNameCommand(arg);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    cmd = DataPortal.Execute<IndentSearchBettermentDetailNameCommand>(cmd);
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

            return cmd._result;
        }

        #endregion

        #region Data Access

        /// <summary>
        /// The commands DataPortal_Execute method.
        /// </summary>
        protected override void DataPortal_Execute()
        {
                                    // A new list is created on each run, so the result never
                                    // carries ids from an earlier execution.
                                    _result = new List<long>();
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // The inner query collects the link ids of matching BettermentDetails, and the
                    // outer query maps betterments holding those link ids to their indent through
                    // IndentPosition.
                    cmd.CommandText = "SELECT [IndentId] FROM [IndentBetterment] INNER JOIN [IndentPosition] ON [IndentBetterment].[IndentPositionId] = [IndentPosition].[IndentPositionId] WHERE [BettermentDetailsLinkLacsPositionId] IN (SELECT [BettermentDetailsLinkLacsPositionId] FROM [BettermentDetails] INNER JOIN [BettermentDetailsLinkLacsPosition] ON [BettermentDetails].[BettermentDetailsId] = [BettermentDetailsLinkLacsPosition].[BettermentDetailsId] WHERE [BettermentTypeName] LIKE @AdvancedSearchOptionBettermentDetailName)";
                    cmd.CommandType = System.Data.CommandType.Text;
                    // Wraps the name for a contains-match on BettermentTypeName, for example
                    // "print" becomes "%print%".
                    cmd.Parameters.AddWithValue("@AdvancedSearchOptionBettermentDetailName", string.Format("%{0}%",_searchArgument.AdvancedSearchOption.BettermentDetailName));
                    using (var dataReader = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dataReader.Read())
                        {
                            var id = dataReader.GetInt64(0);
                            // Several matching betterments of one indent would otherwise add its
                            // id repeatedly.
                            if (!_result.Contains(id))
                            {
                                _result.Add(id);
                            }
                        }
                    }
                }
            }
        }

        #endregion

    }

    /// <summary>
    /// Returns the ids of indents whose DebitorNumber equals the advanced search value.
    /// </summary>
    [Serializable()]
    internal class IndentSearchDebitorNumberCommand : POCommandBase<IndentSearchDebitorNumberCommand>
    {
        #region Felder und Eigenschaften

        private readonly IndentSearchArgument searchArgument;

        /// <summary>
        /// Filled by DataPortal_Execute and returned by Execute from the instance that ran.
        /// </summary>
        private List<long> result;

        #endregion

        #region Factory Methods
        private IndentSearchDebitorNumberCommand(IndentSearchArgument arg)
        {
            searchArgument = arg;
        }

        internal static List <long> Execute(IndentSearchArgument arg)
        {
            IndentSearchDebitorNumberCommand cmd = new IndentSearchDebitorNumberCommand(arg);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // Reassigned because the filled result list is on the instance the data portal
                    // returns.
                    cmd = DataPortal.Execute<IndentSearchDebitorNumberCommand>(cmd);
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

            return cmd.result;
        }

        #endregion

        #region Data Access

        /// <summary>
        /// The commands DataPortal_Execute method.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            // A fresh list per run, like the other narrowing commands.
            result = new List<long>();
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // Uses exact equality, not LIKE, so a partial debitor number matches nothing.
                    cmd.CommandText = "SELECT [IndentId] FROM [Indent] WHERE [DebitorNumber] = @AdvancedSearchOptionDebitorNumber";
                    cmd.CommandType = System.Data.CommandType.Text;
                    // The value is bound as given; the "0" and empty cases are already excluded by
                    // IndentSearchCommand before this runs.
                    cmd.Parameters.AddWithValue("@AdvancedSearchOptionDebitorNumber", searchArgument.AdvancedSearchOption.DebitorNumber);
                    using (var dataReader = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dataReader.Read())
                        {
                            var id = dataReader.GetInt64(0);
                            // Keeps the returned id list distinct, in the same way as the other
                            // commands.
                            if (!result.Contains(id))
                            {
                                result.Add(id);
                            }
                        }
                    }
                }
            }
        }

        #endregion

    }
}
