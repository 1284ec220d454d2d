/*
 * Holds the SQL command definitions for advanced invoices: insert and update run stored
 * procedures, and the details query is a text batch.
 */
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice
{
    internal class SQLAdvancedInvoice
    {
        internal static SQLParams Insert = SQLParams.Create(TableEnums.StoredProcedures.CSLA_AdvancedInvoice_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        /// <summary>
        /// The batch returns four result sets in this order: the invoice row, its invoice
        /// addresses, its invoice links and its payment modes. Readers must consume them in the
        /// same sequence.
        /// </summary>
        internal static SQLParams GetDetailsById = SQLParams.Create(@"SELECT * FROM [AdvancedInvoice] WHERE [AdvancedInvoiceId] = @AdvancedInvoiceId;EXEC [CSLA_InvoiceAddress_GetByOwner] @OwnerId = @AdvancedInvoiceId /* BIGINT */, @OwnerType = 41 /* BIGINT */;SELECT * FROM [LinkInvoiceAdvancedInvoiceView] WHERE [AdvancedInvoiceId] = @AdvancedInvoiceId;SELECT * FROM [AdvancedInvoicePaymentMode] WHERE [AdvancedInvoiceId] = @AdvancedInvoiceId;", System.Data.CommandType.Text);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_AdvancedInvoice_Update.ToString(), System.Data.CommandType.StoredProcedure);
    }
}
