/*
 * Defines dispatch-type commands, using stored procedures for insert and update and inline SQL
 * text for delete, list and lookup by id.
 */
using System.Data;
using System.Data.SqlClient;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    class SQLDispatchType
    {
        public SQLDispatchType()
        {
            
        }

        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_DispatchType_Insert.ToString(), CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_DispatchType_Update.ToString(), CommandType.StoredProcedure);

        /// <summary>
        /// Deletes by DispatchTypeId alone; no timestamp is compared.
        /// </summary>
        internal static SQLParams Delete
            = SQLParams.Create("DELETE DispatchType WHERE DispatchTypeId = @DispatchTypeId ", CommandType.Text);

        /// <summary>
        /// The list is restricted to IsBase = 1 rows, while GetById reads any row whose id matches,
        /// flagged or not.
        /// </summary>
        internal static SQLParams GetList
            = SQLParams.Create("SELECT * FROM DispatchType WHERE IsBase = 1", CommandType.Text);

        internal static SQLParams GetById
            = SQLParams.Create("SELECT * FROM DispatchType WHERE DispatchTypeId = @DispatchTypeId", CommandType.Text);
    }
}
