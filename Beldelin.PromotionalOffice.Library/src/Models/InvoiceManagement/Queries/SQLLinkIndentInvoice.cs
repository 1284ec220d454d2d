/*
 * Holds one stored-procedure command definition, created once in a static field and shared by all
 * callers.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement.Queries
{
    internal static class SQLLinkIndentInvoice
    {
        internal static SQLParams Insert = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkIndentInvoice_Insert.ToString(), CommandType.StoredProcedure);

    }
}
