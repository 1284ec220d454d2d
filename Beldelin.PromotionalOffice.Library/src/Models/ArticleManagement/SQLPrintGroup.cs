/*
 * Holds the commands to list, create, update and delete print groups; create and update are stored
 * procedures.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;

    internal static class SQLPrintGroup
    {
        /// <summary>
        /// Returns every print group row, with no IsBase filter and no ordering, unlike the article
        /// group and idea lists.
        /// </summary>
        internal static SQLParams GetList = SQLParams.Create(@"SELECT * FROM PrintGroup", System.Data.CommandType.Text);

        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_PrintGroup_CreateNew.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_PrintGroup_Update.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create(@"DELETE FROM PrintGroup WHERE PrintGroupId = @PrintGroupId", System.Data.CommandType.Text);
    }
}
