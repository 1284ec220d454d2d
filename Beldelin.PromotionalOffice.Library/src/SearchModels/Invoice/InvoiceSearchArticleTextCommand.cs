/*
 * Finds invoices whose positions or position betterments contain the advanced-search article text
 * in any of seventeen customer, supplier or own text columns. Execute sends the command through
 * the data portal or runs DataPortal_Execute in place, and returns the list held by the instance
 * that ran. DataPortal_Execute runs two queries, each under its own connection manager. For every
 * row it appends an InvoiceSearchResultIdentifier that is not already in the list.
 * InvoiceSearchCommand uses this list to narrow the default invoice search.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Invoice
{
	[Serializable]
	class InvoiceSearchArticleTextCommand : POCommandBase<InvoiceSearchArticleTextCommand>
	{
		readonly InvoiceSearchArgument _searchArgument;
		/// <summary>
		/// Null until DataPortal_Execute runs; afterwards holds identifiers from both queries in
		/// the order they were first read.
		/// </summary>
		List<InvoiceSearchResultIdentifier> _result;

        InvoiceSearchArticleTextCommand(InvoiceSearchArgument arg)
		{
			_searchArgument = arg;
		}

        internal static List<InvoiceSearchResultIdentifier> Execute(InvoiceSearchArgument arg)
        {
            var cmd = new InvoiceSearchArticleTextCommand(arg);

            if (ApplicationContext.LogicalExecutionLocation != ApplicationContext.LogicalExecutionLocations.Server)
            {
                try
                {
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Callers receive the business exception from inside the portal, not the
                    // portal wrapper.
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
            // Created fresh on each run, so the position and betterment queries share one result
            // list.
            _result = new List<InvoiceSearchResultIdentifier>();

            // Each query section opens its own connection manager and releases it before the next
            // section begins.
            using (var cm = Database.GetConnectionManager())
            {
                #region Invoice Position Search
                using (var cmd = cm.CreateCommand())
                {
                    // Returns the owning InvoiceId plus a constant second column. The WHERE clause
                    // ORs one LIKE per text column, so a match in any single column is enough.
                    cmd.CommandText = @"
SELECT 
    [InvoicePosition].[InvoiceId], 11
FROM 
    [InvoicePosition] 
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
                    cmd.CommandType = CommandType.Text;
                    // One parameter serves all seventeen comparisons: "cap" becomes "%cap%", and
                    // empty text gives "%%", which matches any non-null column.
                    cmd.Parameters.AddWithValue("@AdvancedSearchOptionArticleText", string.Format("%{0}%", _searchArgument.AdvancedSearchOption.ArticleText));

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            // Column 0 is the invoice id read as a 64-bit value. Column 1, the
                            // constant, is read as a 32-bit int and cast to PrimaryReferenceType,
                            // so every row gets the same type.
                            var itemId = dr.GetInt64(0);
                            var itemType = (PrimaryReferenceType)dr.GetInt32(1);

                            var resultItem = new InvoiceSearchResultIdentifier(itemType, itemId);

                            // List.Contains relies on InvoiceSearchResultIdentifier's equality to
                            // keep an invoice with several matching positions from being added
                            // twice.
                            if (!_result.Contains(resultItem))
                            {
                                _result.Add(resultItem);
                            }
                        }
                    }
                }
                #endregion
            }

            using (var cm = Database.GetConnectionManager())
            {
                #region Invoice Betterment Search
                using (var cmd = cm.CreateCommand())
                {
                    // Uses the same seventeen columns, read from InvoiceBetterment and joined to
                    // InvoicePosition, so each betterment is reported under the invoice its
                    // position belongs to.
                    cmd.CommandText = @"
SELECT 
    [InvoicePosition].[InvoiceId], 11
FROM 
    [InvoiceBetterment] 
    INNER JOIN [InvoicePosition] 
		ON [InvoiceBetterment].[InvoicePositionId] = [InvoicePosition].[InvoicePositionId]
WHERE 
	[InvoiceBetterment].[CustomerColorName] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[CustomerTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[CustomerTextIndentConfirmationText] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[CustomerTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[CustomerTextPackingListInvoiceText] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[CustomerTextTenderPositionText] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[SupplierTextArticleName] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[SupplierTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[SupplierTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[SupplierTextPurchaseOrderText] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[OwnTextArticleName] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[OwnTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[OwnTextPurchaseOrderText] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[OwnTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[OwnTextTenderPositionText] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[OwnTextPackingListInvoiceText] LIKE @AdvancedSearchOptionArticleText OR 
	[InvoiceBetterment].[OwnTextIndentConfirmationText] LIKE @AdvancedSearchOptionArticleText";
                    cmd.CommandType = CommandType.Text;
                    // Same wildcard wrapping as the position query.
                    cmd.Parameters.AddWithValue("@AdvancedSearchOptionArticleText", string.Format("%{0}%", _searchArgument.AdvancedSearchOption.ArticleText));

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            var itemId = dr.GetInt64(0);
                            var itemType = (PrimaryReferenceType)dr.GetInt32(1);

                            var resultItem = new InvoiceSearchResultIdentifier(itemType, itemId);

                            // Invoices already found through a position are not added again.
                            if (!_result.Contains(resultItem))
                            {
                                _result.Add(resultItem);
                            }
                        }
                    }
                }
                #endregion
            }
        }
    }
}
