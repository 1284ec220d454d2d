/*
 * Holds the named SQL commands for customer records, each built once when the class is first used
 * from a procedure name and the stored-procedure command type. Data-access code picks one of these
 * fields and runs it.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using System.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement.Queries
{
    internal static class SQLCustomer
    {
        /// <summary>
        /// The procedure name comes from the enum member's ToString, so each member name must match
        /// the database procedure exactly.
        /// </summary>
        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_Customer_Insert.ToString(), CommandType.StoredProcedure);
        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_Customer_Update.ToString(), CommandType.StoredProcedure);
        internal static SQLParams Delete = SQLParams.Create(StoredProcedures.CSLA_Customer_Delete.ToString(), CommandType.StoredProcedure);
        internal static SQLParams SetDispatchType = SQLParams.Create(StoredProcedures.CSLA_Customer_SetDispatchType.ToString(), CommandType.StoredProcedure);

        public static SQLParams GetById = SQLParams.Create(StoredProcedures.CSLA_Customer_GetDetailsById.ToString(), CommandType.StoredProcedure);
        
        public static SQLParams ReplacePreview = SQLParams.Create(StoredProcedures._CustomerListView_GetPreviewForReplace.ToString(), CommandType.StoredProcedure);
        public static SQLParams ReplaceSource = SQLParams.Create(StoredProcedures._CustomerListView_ReplaceSource.ToString(), CommandType.StoredProcedure);

        /// <summary>
        /// Given as a literal string, so this procedure name is not checked against the
        /// StoredProcedures enum.
        /// </summary>
        public static SQLParams UpdateDebitNumber = SQLParams.Create("CSLA_Customer_SetDebitNumber", CommandType.StoredProcedure);
    }
}
