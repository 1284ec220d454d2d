/*
 * Runs a date-bounded SQL query over invoice positions and turns the rows into an
 * InvoicePositionStatisticCollection. The query can be narrowed by customer sign, secondary sign,
 * indent category and article group. Callers use only the static Execute, which builds the command
 * from the search parameter. On the client it sends the command through the CSLA data portal;
 * elsewhere it calls DataPortal_Execute directly. The rows are stored in a field on the command,
 * so the result comes back with the command object and Execute can return it.
 */
using System;
using System.Data;
using Csla;
using Csla.Data;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library;
using Beldelin.PromotionalOffice.Library.Models.Base;
using MobileFormatter = Csla.Serialization.MobileFormatter;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Statics.Commands
{
   [Serializable()]
    class CreateInvoicePositionStatisticCommand : POCommandBase<CreateInvoicePositionStatisticCommand>
    {
        /// <summary>
        /// Supplies the inclusive date range and the nullable filter ids. Each id that is not null
        /// appends one AND clause and binds its matching parameter.
        /// </summary>
        readonly InvoicePositionStatisticCollection.InvoicePositionStatisticParameter _searchParameter;

        /// <summary>
        /// Assigned only in DataPortal_Execute, so it stays null until the query has run.
        /// </summary>
        InvoicePositionStatisticCollection _result;

        #region CTOR
        /// <summary>
        /// The constructor is private, so instances can only be created through Execute.
        /// </summary>
        CreateInvoicePositionStatisticCommand(InvoicePositionStatisticCollection.InvoicePositionStatisticParameter searchParameter)
        {
            _searchParameter = searchParameter;
        }
        #endregion

        protected override void DataPortal_Execute()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // Indent position, indent and invoice address are joined with LEFT OUTER JOIN,
                    // so positions lacking those rows still appear with null columns. An invoice
                    // with two address rows would list each of its positions twice. BETWEEN
                    // includes both ends, so a TillDate at midnight excludes invoices inserted
                    // later that day.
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
	,[InvoicePosition].[OwnTextArticleName]
	,[InvoicePosition].[AgentColorName]
	,[InvoicePosition].[AgentSizeName]
	,[InvoicePosition].[SellingPricePosition]
	,[InvoicePosition].[QuantityAmount]
	,[InvoicePosition].[QuantityUnit]
	,[InvoiceAddress].[PostAddressCountryId]
	,[InvoiceAddress].[PostAddressPostCode]
	,[InvoicePosition].[BuyingPriceBaseQuantityAmount]
	,[InvoicePosition].[BuyingPriceBaseQuantityUnit]
	,[InvoicePosition].[DiscountValue]
	,[IndentPosition].[ArticleNumber]
	,[IndentPosition].[MyArticleNumber]
	,[InvoiceAddress].[PostAddressCity]
	,[IndentPosition].[BuyingPricePosition]
	,[IndentPosition].[SellingPriceBaseQuantityAmount]
	,[IndentPosition].[SellingPriceBaseQuantityUnit]
	,[IndentPosition].[OwnTextArticleDescription]
FROM 
	[Invoice] WITH (NOLOCK)
		INNER JOIN [InvoicePosition] WITH (NOLOCK)
			ON 
					[Invoice].[InvoiceId] = [InvoicePosition].[InvoiceId]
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

                    cmd.Parameters.Add("startDate", SqlType.DateTime).Value = _searchParameter.FromDate;
                    cmd.Parameters.Add("endDate", SqlType.DateTime).Value = _searchParameter.TillDate;

                    // Every optional clause follows the base WHERE condition and starts with AND,
                    // so all active filters must hold together, and the order of appending has no
                    // effect on the result.
                    if (_searchParameter.CustomerSignId != null)
                    {
                        cmd.CommandText += @"
	-- Filterung nach Sign
    AND
	[Invoice].[CustomerId] IN
	(
		SELECT [LinkCustomerCustomerSign].[CustomerId] FROM [LinkCustomerCustomerSign] WITH (NOLOCK) WHERE [LinkCustomerCustomerSign].[CustomerSignId] = @signId
	)";
                        cmd.Parameters.Add("signId", SqlType.BigInt).Value = _searchParameter.CustomerSignId.Value;
                    }

                    if (_searchParameter.SecondarySignId != null)
                    {
                        cmd.CommandText += @"
	-- Filterung nach SecondarySign
    AND
	[Invoice].[CustomerId] IN
	(
		SELECT [LinkSecondaryCustomerSign].[CustomerId] FROM [LinkSecondaryCustomerSign] WITH (NOLOCK) WHERE [LinkSecondaryCustomerSign].[SecondaryCustomerSignId] = @SecondaryCustomerSignId
	)";
                        cmd.Parameters.Add("SecondaryCustomerSignId", SqlType.BigInt).Value = _searchParameter.SecondarySignId.Value;
                    }

                    // This filter compares an Indent column in the WHERE clause. Positions without
                    // a linked indent have null there, so setting this filter drops them and the
                    // left join then acts like an inner join.
                    if (_searchParameter.IndentCategorieId != null)
                    {
                        cmd.CommandText += @"
	-- Filterung nach Auftragskategorie
    AND
	[Indent].[IndentCategoriesId] = @IndentCategoriesId";
                        cmd.Parameters.Add("IndentCategoriesId", SqlType.Int).Value = _searchParameter.IndentCategorieId.Value;
                    }

                    if (_searchParameter.ArticleGroupId != null)
                    {
                        cmd.CommandText += @"
	-- Filterung nach Artikelgruppe
    AND
	[InvoicePosition].[ArticleId] IN
	(
		SELECT [Article_ProductGroup].[ArticleId] FROM [Article_ProductGroup] WITH (NOLOCK) WHERE [Article_ProductGroup].[ProductGroupId] = @ArticleGroupId
	)";
                        cmd.Parameters.Add("ArticleGroupId", SqlType.BigInt).Value = _searchParameter.ArticleGroupId.Value;
                    }

                    // The open reader is handed to CreateFromSearch, which has to read every row
                    // it needs before the using block disposes the reader.
                    using (var dr = cmd.ExecuteSafeReader())
                    {
                        _result = InvoicePositionStatisticCollection.CreateFromSearch(dr);
                    }
                }
            }
        }

        #region Methods

        public static InvoicePositionStatisticCollection Execute(InvoicePositionStatisticCollection.InvoicePositionStatisticParameter searchParameter)
        {
            var cmd = new CreateInvoicePositionStatisticCommand(searchParameter);
            // On the client, the data portal returns a new command instance that carries the
            // filled _result, so cmd is replaced. Elsewhere, the query runs on the same instance
            // in process.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                cmd = DataPortal.Execute(cmd);
            }
            else
            {
                cmd.DataPortal_Execute();
            }

            // This returns null only if execution did not assign the result.
            return cmd._result;
        }

        #endregion
    }
}
