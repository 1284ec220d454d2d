/*
 * Lists the supplier commands as stored-procedure calls: save, update, dispatch type, detail
 * lookup, credit number and a credit-limit check.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using System.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement.Queries
{
    internal static class SQLSupplier
    {
        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_Supplier_Insert.ToString(), CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_Supplier_Update.ToString(), CommandType.StoredProcedure);

        internal static SQLParams SetDispatchType = SQLParams.Create(StoredProcedures.CSLA_Supplier_SetDispatchType.ToString(), CommandType.StoredProcedure);

        internal static SQLParams GetById = SQLParams.Create(StoredProcedures.CSLA_Supplier_GetDetailsById.ToString(), CommandType.StoredProcedure);

        /// <summary>
        /// The only name in this class given as a literal rather than through the StoredProcedures
        /// enum, so a renamed procedure must be changed in this string by hand.
        /// </summary>
        internal static SQLParams UpdateCreditNumber = SQLParams.Create("CSLA_Supplier_SetCreditNumber", CommandType.StoredProcedure);

        internal static SQLParams CreditlimitCheck = SQLParams.Create(StoredProcedures.CSLA_Creditlimit_Check.ToString(), CommandType.StoredProcedure);
    }
}
