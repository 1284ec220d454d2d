/*
 * Keeps four payment-mode commands (create, update, delete, list), each a stored-procedure call
 * whose name is taken from the StoredProcedures enum.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using System.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement.Queries
{
    internal static class SQLPaymentMode
    {
        /// <summary>
        /// Marked readonly, so these field references are fixed once the class initialises and
        /// cannot be swapped at runtime.
        /// </summary>
        internal static readonly SQLParams CreateNew = 
            SQLParams.Create(StoredProcedures.CSLA_PaymentMode_CreateNew.ToString(), CommandType.StoredProcedure);

        internal static readonly SQLParams Update =
            SQLParams.Create(StoredProcedures.CSLA_PaymentMode_Update.ToString(), CommandType.StoredProcedure);

        internal static readonly SQLParams Delete =
            SQLParams.Create(StoredProcedures.CSLA_PaymentMode_Delete.ToString(), CommandType.StoredProcedure);

        internal static readonly SQLParams GetList =
            SQLParams.Create(StoredProcedures.CSLA_PaymentMode_GetList.ToString(), CommandType.StoredProcedure);
    }
}
