/*
 * Holds the commands to add a supplier link through a stored procedure and to remove one by its
 * id.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;

    internal class SQLLinkSupplier
    {
        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkSupplier_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create(@"DELETE LinkSupplier WHERE LinkSupplierId = @LinkSupplierId", System.Data.CommandType.Text);

    }

}
