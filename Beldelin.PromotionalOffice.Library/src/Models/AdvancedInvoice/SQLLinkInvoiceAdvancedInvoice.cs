/*
 * Both queries read the same link view and filter on one column, and share the @PrimaryId name, so
 * a caller adds a single parameter whichever query it picks.
 */
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice
{
    internal class SQLLinkInvoiceAdvancedInvoice
    {
        internal static SQLParams GetListByInvoiceId = SQLParams.Create("SELECT * FROM [LinkInvoiceAdvancedInvoiceView] WHERE [InvoiceId]= @PrimaryId", System.Data.CommandType.Text);
        internal static SQLParams GetListByAdvancedInvoiceId = SQLParams.Create("SELECT * FROM [LinkInvoiceAdvancedInvoiceView] WHERE [AdvancedInvoiceId]= @PrimaryId", System.Data.CommandType.Text);
    }
}
