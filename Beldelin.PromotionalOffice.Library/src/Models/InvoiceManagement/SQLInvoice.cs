/*
 * Groups the shared database command settings for invoices and invoice betterments as static
 * SQLParams fields. All except SearchByIndent are stored procedures named from the
 * StoredProcedures enum; SearchByIndent is inline SQL text.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    internal class SQLInvoice
    {
        public SQLInvoice() { }

        internal static SQLParams Search = SQLParams.Create(StoredProcedures.CSLA_InvoiceListView_Search.ToString(),
                                                         CommandType.StoredProcedure);

        internal static SQLParams SearchByIndent = SQLParams.Create
            ("SELECT * FROM [InvoiceListView] WHERE [PrimaryId] IN (SELECT [InvoiceId] FROM [LinkIndentInvoice] WHERE [IndentId] = @IndentId); SELECT * FROM [AdvancedInvoiceListView] WHERE [IndentId] = @IndentId;", CommandType.Text);

        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_Invoice_Insert.ToString(),
                                                                  CommandType.StoredProcedure);

        internal static SQLParams GetDetailById = SQLParams.Create(StoredProcedures.CSLA_Invoice_GetDetailsById.ToString(),
                                                                  CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_Invoice_Update.ToString(),
                                                            CommandType.StoredProcedure);

    }

    /// <summary>
    /// Holds the insert command for invoice betterments next to the invoice commands.
    /// </summary>
    internal class SQLInvoiceBetterment
    {
        public SQLInvoiceBetterment() { }

        internal static SQLParams Insert = SQLParams.Create(StoredProcedures.CSLA_InvoiceBetterment_Insert.ToString(),
                                                       CommandType.StoredProcedure);

    }

}
