/*
 * Builds an InvoiceBettermentStatisticCollection for a report by running one hand-written SQL
 * query over invoices and their betterment positions. Execute creates the command around a search
 * parameter; on the client it sends the command through the CSLA DataPortal, elsewhere it calls
 * DataPortal_Execute directly. DataPortal_Execute starts from a date-range query, appends an AND
 * clause plus its parameter for each optional filter that has a value, and hands the reader to
 * InvoiceBettermentStatisticCollection.CreateFromSearch, whose result Execute returns.
 */
using System;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Statics.Commands
{
    /// <summary>
    /// Command-Class for creating a filled <see cref="InvoiceBettermentStatisticCollection"/>.
    /// Datasource for the filling the report is the <see cref="InvoicePositionStatisticCollection"/>.
    /// </summary>
    [Serializable]
    class CreateInvoiceBettermentStatisticCommand : POCommandBase<CreateInvoiceBettermentStatisticCommand>
    {
        #region PrivateFields
        /// <summary>
        /// Filter values read by DataPortal_Execute: FromDate and TillDate are always bound, the
        /// four nullable ids only when they have a value.
        /// </summary>
        private readonly InvoicePositionStatisticCollection.InvoicePositionStatisticParameter searchParameter;
        /// <summary>
        /// Assigned only in DataPortal_Execute; Execute reads it from whichever command instance
        /// actually ran the query.
        /// </summary>
        private InvoiceBettermentStatisticCollection result;
        #endregion

        #region Constructor
        private CreateInvoiceBettermentStatisticCommand(InvoicePositionStatisticCollection.InvoicePositionStatisticParameter searchParameter)
        {
            this.searchParameter = searchParameter;
        }
        #endregion

        #region DataAccess
        /// <summary>
        /// Intern method for fetching the report data from the database and prepare them.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            /*------------------------------------
             * Select InvoiceBetterments
             * !!!START OF OWN SQL COMMAND!!!
             *----------------------------------*/
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                // Inner joins keep only invoices that have positions with betterments; indent and
                // address columns come through left joins and may be null. NOLOCK reads without
                // taking shared locks, so uncommitted changes can show up in the result.
                cmd.CommandText = @"
SELECT 
	[Invoice].[InvoiceNumber]
	,[Indent].[IndentNumberPrefix]
	,[Indent].[IndentNumber]
	,[Indent].[IndentNumberSuffix]
	,[Invoice].[DateInsert]
	,[Invoice].[DebitorNumber]
	,[Invoice].[CustomerName]
	,[Invoice].[CustomerNameAffex]
	,[InvoiceBetterment].[OwnTextArticleName]
	,[InvoiceBetterment].[AgentColorName]
	,[InvoiceBetterment].[AgentSizeName]
	,[InvoiceBetterment].[SellingPricePosition]
	,[InvoiceBetterment].[QuantityAmount]
	,[InvoiceBetterment].[QuantityUnit]
	,[InvoiceAddress].[PostAddressCountryId]
	,[InvoiceAddress].[PostAddressPostCode]
	,[InvoiceBetterment].[SellingPriceBaseQuantityAmount]
	,[InvoiceBetterment].[SellingPriceBaseQuantityUnit]
	,[InvoiceBetterment].[DiscountValue]
	,[InvoiceBetterment].[SetupCostDescription]
	,[InvoiceBetterment].[SetupCostVK]
	,[InvoiceBetterment].[ArticleNumber]
	,[InvoiceBetterment].[MyArticleNumber]
	,[InvoiceAddress].[PostAddressCity]
	,[InvoiceBetterment].[BuyingPriceBaseQuantityAmount]
	,[InvoiceBetterment].[BuyingPriceBaseQuantityUnit]
	,[InvoiceBetterment].[BuyingPricePosition]
	,[InvoiceBetterment].[SetupCostEK]
	,[InvoiceBetterment].[OwnTextArticleDescription]
FROM 
	[Invoice] WITH (NOLOCK)
		INNER JOIN [InvoicePosition] WITH (NOLOCK)
			ON 
					[Invoice].[InvoiceId] = [InvoicePosition].[InvoiceId]
		INNER JOIN [InvoiceBetterment] WITH (NOLOCK)
			ON 
					[InvoicePosition].[InvoicePositionId] = [InvoiceBetterment].[InvoicePositionId]
		LEFT OUTER JOIN [IndentPosition] WITH (NOLOCK)
			ON 
					[InvoicePosition].[IndentPositionId] = [IndentPosition].[IndentPositionId]
		LEFT OUTER JOIN [Indent] WITH (NOLOCK)
			ON 
					[IndentPosition].[IndentId] = [Indent].[IndentId]
		LEFT OUTER JOIN [InvoiceAddress] WITH (NOLOCK)
			ON 
					[Invoice].[InvoiceId] = [InvoiceAddress].[InvoiceId]
WHERE
	-- filterung nach datum
	[Invoice].[DateInsert] BETWEEN @startDate AND @endDate";

                // BETWEEN includes both ends; with DateTime parameters a TillDate at midnight
                // takes in only that exact instant of its day, not the hours after it.
                cmd.Parameters.Add("startDate", Devart.Data.SqlServer.SqlType.DateTime).Value = searchParameter.FromDate;
                cmd.Parameters.Add("endDate", Devart.Data.SqlServer.SqlType.DateTime).Value = searchParameter.TillDate;

                // Each optional filter appends AND to a WHERE clause that already holds the date
                // condition, so all set filters combine; example: a sign id and an article group
                // id both set give date AND sign AND article group.
                if (searchParameter.CustomerSignId != null)
                {
                    cmd.CommandText += @"
	-- Filterung nach Sign
    AND
	[Invoice].[CustomerId] IN
	(
		SELECT [LinkCustomerCustomerSign].[CustomerId] FROM [LinkCustomerCustomerSign] WITH (NOLOCK) WHERE [LinkCustomerCustomerSign].[CustomerSignId] = @signId
	)";
                    // The parameter is added only together with its clause, so each name used in
                    // the text has a bound value.
                    cmd.Parameters.Add("signId", Devart.Data.SqlServer.SqlType.BigInt).Value = searchParameter.CustomerSignId.Value;
                }
                if (searchParameter.SecondarySignId != null)
                {
                    cmd.CommandText += @"
	-- Filterung nach SecondarySign
    AND
	[Invoice].[CustomerId] IN
	(
		SELECT [LinkSecondaryCustomerSign].[CustomerId] FROM [LinkSecondaryCustomerSign] WITH (NOLOCK) WHERE [LinkSecondaryCustomerSign].[SecondaryCustomerSignId] = @SecondaryCustomerSignId
	)";
                    cmd.Parameters.Add("SecondaryCustomerSignId", Devart.Data.SqlServer.SqlType.BigInt).Value = searchParameter.SecondarySignId.Value;
                }
                // Compares a column of the left-joined Indent table, so with this filter set,
                // invoice rows without an indent drop out because a null IndentCategoriesId never
                // equals the parameter.
                if (searchParameter.IndentCategorieId != null)
                {
                    cmd.CommandText += @"
	-- Filterung nach Auftragskategorie
    AND
	[Indent].[IndentCategoriesId] = @IndentCategoriesId";
                    cmd.Parameters.Add("IndentCategoriesId", Devart.Data.SqlServer.SqlType.Int).Value = searchParameter.IndentCategorieId.Value;
                }
                if (searchParameter.ArticleGroupId != null)
                {
                    cmd.CommandText += @"
	-- Filterung nach Artikelgruppe
    AND
	[InvoicePosition].[ArticleId] IN
	(
		SELECT [Article_ProductGroup].[ArticleId] FROM [Article_ProductGroup] WITH (NOLOCK) WHERE [Article_ProductGroup].[ProductGroupId] = @ArticleGroupId
	)";
                    cmd.Parameters.Add("ArticleGroupId", Devart.Data.SqlServer.SqlType.BigInt).Value = searchParameter.ArticleGroupId.Value;
                }
                // The reader is handed to CreateFromSearch while still inside both using blocks,
                // before the command and connection manager are disposed.
                var dataSource = cmd.ExecuteSafeReader();
                this.result = InvoiceBettermentStatisticCollection.CreateFromSearch(dataSource);

            }
        


        }
        #endregion
        #region Executor
        /// <summary>
        /// Extern method for executing this command.
        /// </summary>
        /// <param name="searchParameter">The filterparamer for fetching the dataset for the report.</param>
        /// <returns>Returns the <see cref="InvoiceBettermentStatisticCollection"/>.</returns>
        public static InvoiceBettermentStatisticCollection Execute(InvoicePositionStatisticCollection.InvoicePositionStatisticParameter searchParameter)
        {
            var command = new CreateInvoiceBettermentStatisticCommand(searchParameter);
            // On the client the DataPortal runs DataPortal_Execute and returns a command instance,
            // which replaces the local one so result is read from the instance that did the work;
            // elsewhere the query runs in place.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                command = DataPortal.Execute<CreateInvoiceBettermentStatisticCommand>(command);
            }
            else
            {
                command.DataPortal_Execute();
            }
            return command.result;
        }
        #endregion
    }
}
