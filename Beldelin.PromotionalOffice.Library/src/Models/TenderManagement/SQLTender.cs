/*
 * Holds the tender commands as static fields: stored procedures to insert, update, fetch details
 * by ID and check the betterment details after children are inserted, plus an inline delete
 * statement.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System.Data;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    static class SQLTender
    {
        internal static SQLParams CreateNew = SQLParams.Create((StoredProcedures.CSLA_Tender_Insert).ToString(), CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create((StoredProcedures.CSLA_Tender_Update).ToString(), CommandType.StoredProcedure);

        internal static SQLParams GetDetailById = SQLParams.Create((StoredProcedures.CSLA_Tender_GetDetailsById).ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams AfterInsertChilds = SQLParams.Create((StoredProcedures.CSLA_TenderBettermentTenderDetails_CheckAndSet).ToString(), CommandType.StoredProcedure);

        /// <summary>
        /// Deleting a tender removes no row. It sets IsClosed and IsDeleted to 1 on the tender with
        /// the given TenderId.
        /// </summary>
        internal static SQLParams Delete = SQLParams.Create(@"UPDATE [Tender] SET [IsClosed] = 1, [IsDeleted] = 1 WHERE [TenderId] = @TenderId", CommandType.Text);
    }
}
