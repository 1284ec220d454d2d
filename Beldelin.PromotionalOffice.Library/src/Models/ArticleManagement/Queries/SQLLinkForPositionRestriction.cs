/*
 * Holds only the insert and update stored procedure commands for position restriction links; the
 * deletes for them sit in SQLLinkForBettermentRestiriction.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;

    internal class SQLLinkForPositionRestriction
    {
        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkForPositionRestriction_Insert.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkForPositionRestriction_Update.ToString(), System.Data.CommandType.StoredProcedure);
    }

}
