/*
 * Holds the commands for LinkLacsForAutomaticalInsert rows: stored procedures for insert, update
 * and reading by the from-side id, and inline SQL for delete.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;

    internal class SQLLinkLacsForAutomaticalInsert
    {
        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkLacsForAutomaticalInsert_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkLacsForAutomaticalInsert_Update.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create("DELETE FROM [LinkLacsForAutomaticalInsert] WHERE [LinkLacsForAutomaticalInsertId] = @LinkLacsForAutomaticalInsertId", System.Data.CommandType.Text);

        /// <summary>
        /// Reads the links that match the from-side id supplied by the caller.
        /// </summary>
        internal static SQLParams GetListByFromLacsId = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkLacsForAutomaticalInsert_GetByFromLacsId.ToString(), System.Data.CommandType.StoredProcedure);
    }

}
