/*
 * Holds three discount commands: linking a discount, unlinking it and fetching discounts by owner.
 * All run as stored procedures named by the StoredProcedures enum.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using System.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    internal static class SQLDiscount
    {
        internal static SQLParams Unlink = SQLParams.Create(StoredProcedures.CSLA_Discount_UnLink.ToString(), CommandType.StoredProcedure);
        internal static SQLParams Link = SQLParams.Create(StoredProcedures.CSLA_Discount_Link.ToString(), CommandType.StoredProcedure);
        internal static SQLParams GetByOwner = SQLParams.Create(StoredProcedures._Discount_GetByOwner.ToString(), CommandType.StoredProcedure);
    }
}
