/*
 * Holds the commands for future relay changes: stored procedures to insert, update and read them
 * by owner, and inline SQL to delete one.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;

    internal class SQLRelayFutureChange
    {
        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_RelayFutureChange_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_RelayFutureChange_Update.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams GetByOwner = SQLParams.Create(TableEnums.StoredProcedures.CSLA_RelayFutureChange_GetByOwner.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create(@"DELETE FROM [RelayFutureChange] WHERE [RelayFutureChangeId] = @RelayFutureChangeId", System.Data.CommandType.Text);


    }

}
