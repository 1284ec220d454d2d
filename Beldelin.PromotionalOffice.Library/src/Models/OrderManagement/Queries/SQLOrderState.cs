/*
 * Collects the commands for the OrderState table. Insert, update and delete use stored procedures
 * named from the StoredProcedures enum, and reading all rows uses plain SQL. OrderState and
 * OrderStateList apply each field to a SqlCommand through PrepareSqlCommand.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using System.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement.Queries
{
    class SQLOrderState
    {
        #region CreateNew

        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_OrderState_Insert.ToString(), CommandType.StoredProcedure);
        #endregion

        #region Update
        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_OrderState_Update.ToString(), CommandType.StoredProcedure);
        #endregion

        #region GetAll

        /// <summary>
        /// Plain text query that returns every column; OrderState.FetchObject then reads the
        /// columns it needs by name.
        /// </summary>
        internal static SQLParams GetAll = SQLParams.Create(
            "Select * From [OrderState]", CommandType.Text);
        #endregion

        #region Delete

        internal static SQLParams Delete = SQLParams.Create(StoredProcedures.CSLA_OrderState_Delete.ToString(), CommandType.StoredProcedure);

        #endregion


    }
}
