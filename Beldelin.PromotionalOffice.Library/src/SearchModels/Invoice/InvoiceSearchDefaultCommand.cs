/*
 * Builds and runs one SQL batch of three SELECTs, over the invoice, advance-invoice and
 * credit-note list views, and returns the rows as an InvoiceSearchResultList. The selected filter
 * adds a state condition and then always jumps to the "InvoiceFilterOption_All" branch. That
 * branch adds the restriction, the advanced options, the id range and the search text. Each
 * condition is added to three parallel WHERE builders, because the views differ in columns and
 * link tables, and the parameters go onto the one shared command. Execute either sends the command
 * through the CSLA data portal or runs it in-process, then reads the result field.
 */
using System;
using System.Data;
using System.Text;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Invoice
{
    /// <summary>
    /// Serializable so the command, including the argument and the result list, can be carried
    /// across the data portal.
    /// </summary>
    [Serializable]
    class InvoiceSearchDefaultCommand : POCommandBase<InvoiceSearchDefaultCommand>
    {
        /// <summary>
        /// Search settings read by DataPortal_Execute; set once in the constructor.
        /// </summary>
        private readonly InvoiceSearchArgument _searchArgument;

        /// <summary>
        /// Filled only when DataPortal_Execute reaches the end of the "InvoiceFilterOption_All"
        /// branch; it stays null if any branch throws first.
        /// </summary>
        private InvoiceSearchResultList _searchResult;

        /// <summary>
        /// Private, so callers must go through Execute, which decides where the command runs.
        /// </summary>
        private InvoiceSearchDefaultCommand(InvoiceSearchArgument searchArgument)
        {
            _searchArgument = searchArgument;
        }

        /// <summary>
        /// Runs the search and returns the combined result list; exceptions from an unknown filter
        /// or restriction reach the caller.
        /// </summary>
        internal static InvoiceSearchResultList Execute(InvoiceSearchArgument arg)
        {
            var cmd = new InvoiceSearchDefaultCommand(arg);
            // On the client the work goes through the data portal, which may run it on a server;
            // elsewhere it runs directly in this process.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The portal hands back the executed command, so cmd is reassigned and the
                    // result is read from the returned object rather than from the one built
                    // above.
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException e)
                {
                    // Rethrows the business exception the portal wrapped, so callers see the
                    // original exception type instead of DataPortalException.
                    throw e.BusinessException;
                }
            }
            else
            {
                // Already on the logical server side, so no portal round trip is needed.
                cmd.DataPortal_Execute();
            }
            return cmd._searchResult;
        }

        /// <summary>
        /// Connection and command are disposed when the using blocks end, so the result list has to
        /// be built from the command inside this method.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            using (var cm = Database.GetConnectionManager())
            using (var command = cm.CreateCommand())
            {
                // One WHERE builder per SELECT: invoices, advance invoices and credit notes. Each
                // is joined with AND by AppendToWhereText, and an empty builder means no WHERE
                // clause.
                var whereInvoice = new StringBuilder();
                var whereAdvanced = new StringBuilder();
                var whereCreditnote = new StringBuilder();

                // Each state filter adds its condition and then uses goto case to fall into the
                // "InvoiceFilterOption_All" branch, which does the rest of the work. An unknown
                // filter name reaches the default branch and throws.
                switch (_searchArgument.SelectedFilter.FilterName)
                {
                    case "InvoiceFilterOption_OnlyOpen":
                        AppendToWhereText(whereInvoice, "[IsClosed] = 0");
                        AppendToWhereText(whereAdvanced, "[IsClosed] = 0");
                        AppendToWhereText(whereCreditnote, "[IsClosed] = 0");
                        goto case "InvoiceFilterOption_All";

                    case "InvoiceFilterOption_OnlyClosed":
                        // Closed entries are included only if they are neither a storno themselves
                        // nor linked to a storno invoice id.
                        AppendToWhereText(whereInvoice, "[IsClosed] = 1 AND [IsStorno] = 0 AND [stornoInvoiceId] = 0");
                        AppendToWhereText(whereAdvanced, "[IsClosed] = 1 AND [IsStorno] = 0 AND [stornoInvoiceId] = 0");
                        AppendToWhereText(whereCreditnote, "[IsClosed] = 1 AND [IsStorno] = 0 AND [stornoInvoiceId] = 0");
                        goto case "InvoiceFilterOption_All";

                    case "InvoiceFilterOption_OnlyOpenExported":
                        AppendToWhereText(whereInvoice, "[IsClosed] = 0 AND [ExportDate] IS NOT NULL");
                        AppendToWhereText(whereAdvanced, "[IsClosed] = 0 AND [ExportDate] IS NOT NULL");
                        AppendToWhereText(whereCreditnote, "[IsClosed] = 0 AND [ExportDate] IS NOT NULL");
                        goto case "InvoiceFilterOption_All";

                    case "InvoiceFilterOption_OnlyStorno":
                        // This condition contains OR; AppendToWhereText puts it in parentheses, so
                        // conditions added later still apply to both sides of the OR.
                        AppendToWhereText(whereInvoice, "[IsStorno] = 1 OR [stornoInvoiceId] != 0");
                        AppendToWhereText(whereAdvanced, "[IsStorno] = 1 OR [stornoInvoiceId] != 0");
                        AppendToWhereText(whereCreditnote, "[IsStorno] = 1 OR [stornoInvoiceId] != 0");
                        goto case "InvoiceFilterOption_All";

                    case "InvoiceFilterOption_AllWithoutStorno":
                        AppendToWhereText(whereInvoice, "[IsStorno] = 0 AND [stornoInvoiceId] = 0");
                        AppendToWhereText(whereAdvanced, "[IsStorno] = 0 AND [stornoInvoiceId] = 0");
                        AppendToWhereText(whereCreditnote, "[IsStorno] = 0 AND [stornoInvoiceId] = 0");
                        goto case "InvoiceFilterOption_All";

                    // Shared by all filters: restriction, advanced options, id range and search
                    // text are appended after any state condition that was already added.
                    case "InvoiceFilterOption_All":
                        // Only one restriction type applies per search. The empty string adds no
                        // condition, and any other unlisted value throws.
                        switch (_searchArgument.Restriction.RestrictionType)
                        {
                            case "Article":
                                AppendToWhereText(whereInvoice, @"
(
    [PrimaryId] IN (SELECT [InvoiceId] FROM [InvoicePosition] WITH(NOLOCK) WHERE [ArticleId] = @ArticleId)
OR
    [PrimaryId] IN (SELECT [InvoiceId] FROM [InvoiceBetterment] WITH(NOLOCK) INNER JOIN [InvoicePosition] WITH(NOLOCK) ON [InvoiceBetterment].[InvoicePositionId] = [InvoicePosition].[InvoicePositionId] WHERE [InvoiceBetterment].[ArticleId] = @ArticleId)
)");
                                // With an article restriction, the advance-invoice SELECT is
                                // narrowed only by this fixed type id, not by @ArticleId.
                                AppendToWhereText(whereAdvanced, "[PrimaryReferenceTypeId] = 11");
                                AppendToWhereText(whereCreditnote, @"
(
    [PrimaryId] IN (SELECT [CreditNoteId] FROM [CreditNotePosition] WITH(NOLOCK) WHERE [ArticleId] = @ArticleId)
OR
    [PrimaryId] IN (SELECT [CreditNoteId] FROM [CreditNoteBetterment] WITH(NOLOCK) INNER JOIN [CreditNotePosition] ON [CreditNoteBetterment].[CreditNotePositionId] = [CreditNotePosition].[CreditNotePositionId] WHERE [CreditNoteBetterment].[ArticleId] = @ArticleId)
)");
                                // AddWithValue takes its SQL type from the runtime type of
                                // RestrictionValue.
                                command.Parameters.AddWithValue("@ArticleId", _searchArgument.Restriction.RestrictionValue);
                                break;

                            case "Customer":
                                AppendToWhereText(whereInvoice, "[CustomerId] = @CustomerId");
                                AppendToWhereText(whereAdvanced, "[CustomerId] = @CustomerId");
                                AppendToWhereText(whereCreditnote, "[CustomerId] = @CustomerId");
                                command.Parameters.AddWithValue("@CustomerId", _searchArgument.Restriction.RestrictionValue);
                                break;

                            // The three "ShowOnly" cases put the same PrimaryReferenceTypeId
                            // condition on all three SELECTs.
                            case "ShowOnlyInvoices":
                                AppendToWhereText(whereInvoice, "[PrimaryReferenceTypeId] = 11");
                                AppendToWhereText(whereAdvanced, "[PrimaryReferenceTypeId] = 11");
                                AppendToWhereText(whereCreditnote, "[PrimaryReferenceTypeId] = 11");
                                break;

                            case "ShowOnlyAdvancedInvoice":
                                AppendToWhereText(whereInvoice, "[PrimaryReferenceTypeId] = 41");
                                AppendToWhereText(whereAdvanced, "[PrimaryReferenceTypeId] = 41");
                                AppendToWhereText(whereCreditnote, "[PrimaryReferenceTypeId] = 41");
                                break;

                            case "ShowOnlyCreditNote":
                                AppendToWhereText(whereInvoice, "[PrimaryReferenceTypeId] = 37");
                                AppendToWhereText(whereAdvanced, "[PrimaryReferenceTypeId] = 37");
                                AppendToWhereText(whereCreditnote, "[PrimaryReferenceTypeId] = 37");
                                break;

                            // Each view reaches the indent by its own path: invoices through
                            // LinkIndentInvoice, advance invoices through their IndentId column,
                            // and credit notes through their positions' IndentPositionId.
                            case "Indent":
                                AppendToWhereText(whereInvoice, @"[PrimaryId] IN ( SELECT [InvoiceId] FROM [LinkIndentInvoice] WITH(NOLOCK) WHERE [IndentId] = @IndentId)");
                                AppendToWhereText(whereAdvanced, @"[PrimaryId] IN (SELECT [AdvancedInvoiceId] FROM [AdvancedInvoice] WITH(NOLOCK) WHERE [AdvancedInvoice].[IndentId] = @IndentId)");
                                AppendToWhereText(whereCreditnote, @"[PrimaryId] IN (SELECT [CreditNotePosition].[CreditNoteId] FROM [CreditNotePosition] WITH(NOLOCK) LEFT OUTER JOIN [IndentPosition] WITH(NOLOCK) ON [CreditNotePosition].[IndentPositionId] = [IndentPosition].[IndentPositionId] WHERE [IndentPosition].[IndentId] = @IndentId)");
                                // Typed explicitly as BigInt, unlike the AddWithValue parameters.
                                command.Parameters.Add("@IndentId", SqlType.BigInt).Value = _searchArgument.Restriction.RestrictionValue;
                                break;

                            // An empty restriction type means the search has no restriction, so
                            // nothing is added.
                            case "":
                                break;

                            case "AllRelatedSearch":
                                {
                                    // The as-cast yields null if RestrictionObject is missing or
                                    // of another type, and CreateAllRelatedSearchParameter then
                                    // throws ArgumentNullException.
                                    var invoiceSearchResultIdentifier =
                                        _searchArgument.Restriction.RestrictionObject as InvoiceSearchResultIdentifier;
                                    CreateAllRelatedSearchParameter(command, invoiceSearchResultIdentifier, whereInvoice,
                                        whereAdvanced, whereCreditnote);
                                    break;
                                }

                            default:
                                throw new NotImplementedException(string.Format("Restriction {0} is not Implementet",
                                    _searchArgument.Restriction.RestrictionType));
                        }
                        // Agent filter: invoices and advance invoices match only through indents
                        // with IndentSuccessor = 0. Credit notes match either through their
                        // positions' indents or through the invoice a Gutschrift row targets and
                        // that invoice's indents.
                        if (_searchArgument.AdvancedSearchOption.IndentAgentId != null)
                        {
                            AppendToWhereText(whereInvoice, "[PrimaryId] IN ( SELECT  [InvoiceId] FROM [LinkIndentInvoice] WITH(NOLOCK) WHERE [IndentId] IN (SELECT [IndentId] FROM [Indent] WITH(NOLOCK) WHERE [AgentId] = @AgentId AND [IndentSuccessor] = 0))");
                            AppendToWhereText(whereAdvanced, "[PrimaryId] IN (SELECT [AdvancedInvoiceId] FROM [AdvancedInvoice] WITH(NOLOCK) WHERE [AdvancedInvoice].[IndentId] IN (SELECT [IndentId] FROM [Indent] WITH(NOLOCK) WHERE [AgentId] = @AgentId AND [IndentSuccessor] = 0))");
                            AppendToWhereText(whereCreditnote, @"
[PrimaryId] IN (
	SELECT [CreditNotePosition].[CreditNoteId] 
	FROM 
		[CreditNotePosition] WITH(NOLOCK) 
		LEFT OUTER JOIN [IndentPosition] WITH(NOLOCK) ON [CreditNotePosition].[IndentPositionId] = [IndentPosition].[IndentPositionId] 
		LEFT OUTER JOIN [Indent] WITH(NOLOCK) ON [IndentPosition].[IndentId] = [Indent].[IndentId]
	WHERE [Indent].[AgentId] = @AgentId
)
OR
[PrimaryId] IN (
	SELECT [Gutschrift].[GutschriftId]
	FROM 
		[Gutschrift] WITH(NOLOCK)
		LEFT OUTER JOIN [Invoice] WITH(NOLOCK) ON [Gutschrift].[TargetId] = [Invoice].[InvoiceId]
		LEFT OUTER JOIN [LinkIndentInvoice] WITH(NOLOCK) ON [Invoice].[InvoiceId] = [LinkIndentInvoice].[InvoiceId]
		LEFT OUTER JOIN [Indent] WITH(NOLOCK) ON [LinkIndentInvoice].[IndentId] = [Indent].[IndentId]
	WHERE [Gutschrift].[PrimaryReferenceTypeId] = 11 AND [Indent].[AgentId] = @AgentId
)");
                            // Value is safe to read because the check above made sure
                            // IndentAgentId has a value.
                            command.Parameters.AddWithValue("@AgentId", _searchArgument.AdvancedSearchOption.IndentAgentId.Value);
                        }

                        // Customer sign and secondary customer sign filters work the same way:
                        // each restricts CustomerId to customers linked to the given sign id.
                        if (_searchArgument.AdvancedSearchOption.CustomerSignId != null)
                        {
                            AppendToWhereText(whereInvoice, "[CustomerId] IN (SELECT [LinkCustomerCustomerSign].[CustomerId] FROM [LinkCustomerCustomerSign] WITH(NOLOCK) WHERE [LinkCustomerCustomerSign].[CustomerSignId] = @SignId)");
                            AppendToWhereText(whereAdvanced, "[CustomerId] IN (SELECT [LinkCustomerCustomerSign].[CustomerId] FROM [LinkCustomerCustomerSign] WITH(NOLOCK) WHERE [LinkCustomerCustomerSign].[CustomerSignId] = @SignId)");
                            AppendToWhereText(whereCreditnote, "[CustomerId] IN (SELECT [LinkCustomerCustomerSign].[CustomerId] FROM [LinkCustomerCustomerSign] WITH(NOLOCK) WHERE [LinkCustomerCustomerSign].[CustomerSignId] = @SignId)");
                            command.Parameters.AddWithValue("@SignId", _searchArgument.AdvancedSearchOption.CustomerSignId.Value);
                        }

                        if (_searchArgument.AdvancedSearchOption.CustomerSecondarySignId != null)
                        {
                            AppendToWhereText(whereInvoice, "[CustomerId] IN (SELECT [LinkSecondaryCustomerSign].[CustomerId] FROM [LinkSecondaryCustomerSign] WITH(NOLOCK) WHERE [LinkSecondaryCustomerSign].[SecondaryCustomerSignId] = @SecondaryCustomerSignId)");
                            AppendToWhereText(whereAdvanced, "[CustomerId] IN (SELECT [LinkSecondaryCustomerSign].[CustomerId] FROM [LinkSecondaryCustomerSign] WITH(NOLOCK) WHERE [LinkSecondaryCustomerSign].[SecondaryCustomerSignId] = @SecondaryCustomerSignId)");
                            AppendToWhereText(whereCreditnote, "[CustomerId] IN (SELECT [LinkSecondaryCustomerSign].[CustomerId] FROM [LinkSecondaryCustomerSign] WITH(NOLOCK) WHERE [LinkSecondaryCustomerSign].[SecondaryCustomerSignId] = @SecondaryCustomerSignId)");
                            command.Parameters.AddWithValue("@SecondaryCustomerSignId", _searchArgument.AdvancedSearchOption.CustomerSecondarySignId.Value);
                        }

                        // The id range is added only when both StartId and EndId are set, and both
                        // ends are inclusive; a StartId without an EndId adds nothing.
                        if (_searchArgument.StartId != null)
                        {
                            if (_searchArgument.EndId != null)
                            {
                                AppendToWhereText(whereInvoice, "( [PrimaryId] >= @StartId AND [PrimaryId] <= @EndId )");
                                AppendToWhereText(whereAdvanced, "( [PrimaryId] >= @StartId AND [PrimaryId] <= @EndId )");
                                AppendToWhereText(whereCreditnote, "( [PrimaryId] >= @StartId AND [PrimaryId] <= @EndId )");

                                command.Parameters.AddWithValue("@StartId", _searchArgument.StartId.Value);
                                command.Parameters.AddWithValue("@EndId", _searchArgument.EndId.Value);
                            }
                        }

                        // Text search: credit notes are matched on GutschriftNumber instead of
                        // InvoiceNumber, and CustomerName and DebitorNumber are checked in all
                        // three views.
                        if (!string.IsNullOrEmpty(_searchArgument.SearchString))
                        {
                            AppendToWhereText(whereInvoice, "( [InvoiceNumber] LIKE @SearchString OR [CustomerName] LIKE @SearchString OR [DebitorNumber] LIKE @SearchString )");
                            AppendToWhereText(whereAdvanced, "( [InvoiceNumber] LIKE @SearchString OR [CustomerName] LIKE @SearchString OR [DebitorNumber] LIKE @SearchString )");
                            AppendToWhereText(whereCreditnote, "( [GutschriftNumber] LIKE @SearchString OR [CustomerName] LIKE @SearchString OR [DebitorNumber] LIKE @SearchString )");
                            // Wraps the text in % so LIKE matches it anywhere; for example "4711"
                            // becomes "%4711%".
                            var searchString = string.Format("%{0}%", _searchArgument.SearchString);
                            command.Parameters.AddWithValue("@SearchString", searchString);
                        }

                        // One batch with three statements separated by ';', so a single command
                        // returns the invoice, advance-invoice and credit-note rows in that order.
                        var sql = new StringBuilder();
                        sql.AppendLine("SELECT * FROM [InvoiceListView] WITH(NOLOCK)");
                        // " WHERE" comes after the AppendLine, so it starts on a new line; it is
                        // left out entirely when the builder is empty, which selects the whole
                        // view.
                        if (whereInvoice.Length > 0)
                            sql.AppendFormat(" WHERE {0}", whereInvoice);
                        sql.AppendLine(";");
                        sql.AppendLine("SELECT * FROM [AdvancedInvoiceListView] WITH(NOLOCK)");
                        if (whereAdvanced.Length > 0)
                            sql.AppendFormat(" WHERE {0}", whereAdvanced);
                        sql.AppendLine(";");
                        sql.AppendLine("SELECT * FROM [CreditNoteListView] WITH(NOLOCK)");
                        if (whereCreditnote.Length > 0)
                            sql.AppendFormat(" WHERE {0}", whereCreditnote);

                        command.CommandText = sql.ToString();
                        command.CommandType = CommandType.Text;

                        // The command, carrying its text and all parameters added above, is handed
                        // over here while the connection is still open.
                        _searchResult = InvoiceSearchResultList.CreateFromSearch(command);
                        break;

                    // Reached only for filter names that none of the cases above handle.
                    default:
                        throw new NotImplementedException(string.Format("Filter {0} is not Implementet", _searchArgument.SelectedFilter.FilterName));
                }
            }
        }

        private void CreateAllRelatedSearchParameter(SqlCommand cm, InvoiceSearchResultIdentifier invoiceSearchResultIdentifier, StringBuilder whereTextBuilderInvoice, StringBuilder whereTextBuilderAdvanced, StringBuilder whereTextBuilderCreditNote)
        {
            // Thrown when the restriction object was missing or was not an
            // InvoiceSearchResultIdentifier.
            if (invoiceSearchResultIdentifier == null)
            {
                throw new ArgumentNullException("invoiceSearchResultIdentifier", "CantSearchWithoutParameter");
            }
            string invoiceCoundition;
            string advancedInvCondition;
            string creditNoteCondition;
            // In each case the record's own view matches PrimaryId or stornoInvoiceId equal to
            // @PrimaryId, and the other two views are reached through link tables.
            switch (invoiceSearchResultIdentifier.PrimaryReferenceType)
            {
                case PrimaryReferenceType.Invoice:
                    // Example with invoice id 500: invoices with PrimaryId 500 or stornoInvoiceId
                    // 500; advance invoices linked to invoice 500 in LinkInvoiceAdvancedInvoice;
                    // credit notes whose Gutschrift row targets 500 with type id 11, or whose
                    // positions refer to positions of invoice 500.
                    invoiceCoundition = "[PrimaryId] = @PrimaryId OR [stornoInvoiceId] = @PrimaryId";
                    advancedInvCondition =
                        "[PrimaryId] IN (SELECT [AdvancedInvoiceId] FROM [LinkInvoiceAdvancedInvoice] WHERE [InvoiceId] = @PrimaryId)";
                    creditNoteCondition = @"
[PrimaryId] IN (SELECT [GutschriftId] FROM [Gutschrift] WHERE [PrimaryReferenceTypeId] = 11 AND [TargetId] = @PrimaryId) OR
[PrimaryId] IN (SELECT [CreditNoteId] FROM [CreditNotePosition] WHERE [InvoicePositionId] IN (SELECT [InvoicePositionId] FROM [InvoicePosition] WHERE [InvoiceId] = @PrimaryId))";
                    break;

                // For an advance invoice, the invoices linked to it are resolved first, and credit
                // notes are then found through those invoices in the same two ways as in the
                // invoice case.
                case PrimaryReferenceType.AdvancedInvoice:
                    invoiceCoundition =
                        "[PrimaryId] IN (SELECT [InvoiceId] FROM [LinkInvoiceAdvancedInvoice] WHERE [AdvancedInvoiceId] = @PrimaryId)";
                    advancedInvCondition = "[PrimaryId] = @PrimaryId OR [stornoInvoiceId] = @PrimaryId";

                    creditNoteCondition = @"
[PrimaryId] IN (SELECT [GutschriftId] FROM [Gutschrift] WHERE [PrimaryReferenceTypeId] = 11 AND [TargetId] IN (SELECT [InvoiceId] FROM [LinkInvoiceAdvancedInvoice] WHERE [AdvancedInvoiceId] = @PrimaryId)) OR
[PrimaryId] IN (SELECT [CreditNoteId] FROM [CreditNotePosition] WHERE [InvoicePositionId] IN (SELECT [InvoicePositionId] FROM [InvoicePosition] WHERE [InvoiceId] IN (SELECT [InvoiceId] FROM [LinkInvoiceAdvancedInvoice] WHERE [AdvancedInvoiceId] = @PrimaryId)))";
                    break;

                // For a credit note, the invoices are those its Gutschrift row targets or whose
                // positions its positions refer to. Advance invoices are those linked to any of
                // these invoices, either by PrimaryId or by stornoInvoiceId.
                case PrimaryReferenceType.Gutschrift:
                    invoiceCoundition = @"
[PrimaryId] IN (SELECT [Gutschrift].[TargetId] FROM [Gutschrift] WHERE [PrimaryReferenceTypeId] = 11 AND [GutschriftId] = @PrimaryId) OR
[PrimaryId] IN (SELECT [InvoiceId] FROM [InvoicePosition] WHERE [InvoicePositionId] IN (SELECT [InvoicePositionId] FROM [CreditNotePosition] WHERE [CreditNoteId] = @PrimaryId))";
                    advancedInvCondition = @"
[PrimaryId] IN (
	SELECT [AdvancedInvoiceId] FROM [LinkInvoiceAdvancedInvoice] WHERE 
	[InvoiceId] IN (SELECT [Gutschrift].[TargetId] FROM [Gutschrift] WHERE [PrimaryReferenceTypeId] = 11 AND [GutschriftId] = @PrimaryId) OR
	[InvoiceId] IN (SELECT [InvoiceId] FROM [InvoicePosition] WHERE [InvoicePositionId] IN (SELECT [InvoicePositionId] FROM [CreditNotePosition] WHERE [CreditNoteId] = @PrimaryId))) OR 
[stornoInvoiceId] IN (
	SELECT [AdvancedInvoiceId] FROM [LinkInvoiceAdvancedInvoice] WHERE 
	[InvoiceId] IN (SELECT [Gutschrift].[TargetId] FROM [Gutschrift] WHERE [PrimaryReferenceTypeId] = 11 AND [GutschriftId] = @PrimaryId) OR
	[InvoiceId] IN (SELECT [InvoiceId] FROM [InvoicePosition] WHERE [InvoicePositionId] IN (SELECT [InvoicePositionId] FROM [CreditNotePosition] WHERE [CreditNoteId] = @PrimaryId))
)";
                    creditNoteCondition = "[PrimaryId] = @PrimaryId OR [stornoInvoiceId] = @PrimaryId";
                    break;
                // Any other reference type throws before anything is appended or any parameter is
                // added.
                default:
                    throw new NotImplementedException(string.Format("SearchAll for {0} is not Implementet", invoiceSearchResultIdentifier.PrimaryReferenceType));
            }
            AppendToWhereText(whereTextBuilderInvoice, invoiceCoundition);
            AppendToWhereText(whereTextBuilderAdvanced, advancedInvCondition);
            AppendToWhereText(whereTextBuilderCreditNote, creditNoteCondition);
            // @PrimaryId is added only after every condition text has been built, so a type that
            // throws leaves the command without it.
            cm.Parameters.Add("@PrimaryId", SqlType.BigInt).Value = invoiceSearchResultIdentifier.PrimaryId;
        }


        /// <summary>
        /// Joins conditions with AND and puts each one in parentheses. For example, "A OR B"
        /// followed by "C" gives "(A OR B) AND " plus a line break plus "(C)", so the OR stays
        /// grouped.
        /// </summary>
        private void AppendToWhereText(StringBuilder whereTextBuilder, string coundition)
        {
            if (whereTextBuilder.Length > 0)
                whereTextBuilder.AppendLine(" AND ");
            whereTextBuilder.AppendFormat("({0})", coundition);
        }
    }
}
