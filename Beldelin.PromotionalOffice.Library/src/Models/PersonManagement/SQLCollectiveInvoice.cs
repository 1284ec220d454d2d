/*
 * Holds SQL commands for the CollectiveInvoice table. The list query returns only rows with IsBase
 * = 1, insert and update run stored procedures whose names come from the enum member's ToString,
 * and delete removes the row whose id is passed as @CollectiveInvoiceId.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    internal static class SQLCollectiveInvoice
    {
        internal static SQLParams GetList = SQLParams.Create("SELECT * FROM CollectiveInvoice WHERE IsBase = 1", CommandType.Text);
        internal static SQLParams CreateNew = SQLParams.Create(Beldelin.PromotionalOffice.Library.TableEnums.StoredProcedures.CSLA_CollectiveInvoice_Insert.ToString(), CommandType.StoredProcedure);
        internal static SQLParams Update = SQLParams.Create(Beldelin.PromotionalOffice.Library.TableEnums.StoredProcedures.CSLA_CollectiveInvoice_Update.ToString(), CommandType.StoredProcedure);
        internal static SQLParams Delete = SQLParams.Create("DELETE [CollectiveInvoice] WHERE [CollectiveInvoice].[CollectiveInvoiceId] = @CollectiveInvoiceId", CommandType.Text);
    }
}
