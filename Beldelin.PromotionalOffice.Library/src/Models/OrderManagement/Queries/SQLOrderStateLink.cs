/*
 * Collects the commands that OrderStateLinkItem uses for the LinkOrderOrderState table. Insert,
 * update and delete use stored procedures named from the StoredProcedures enum, and the lookup by
 * order uses a text query.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using System.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement.Queries
{
    class SQLOrderStateLink
    {
        #region CreateNew

        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_LinkOrderOrderState_Insert.ToString(), CommandType.StoredProcedure);
        #endregion

        #region Update
        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_LinkOrderOrderState_Update.ToString(), CommandType.StoredProcedure);
        #endregion

        #region GetByOwner

        /// <summary>
        /// Returns all columns because FetchObject reads each one by name. ExecuteFetch adds the
        /// order id value that this query filters on.
        /// </summary>
        internal static SQLParams GetByOwner = SQLParams.Create(
            "SELECT * FROM [LinkOrderOrderState] WHERE [OrderId] = @OrderId", CommandType.Text);
        #endregion

        #region Delete

        internal static SQLParams Delete = SQLParams.Create(StoredProcedures.CSLA_LinkOrderOrderState_Delete.ToString(), CommandType.StoredProcedure);

        #endregion
    }
}
