/*
 * Holds the call settings for the CSLA_StorageAreaToUnblock stored procedure: its name, taken from
 * the enum member, and the stored-procedure command type.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries
{
    internal class SQLToUnblockStorageAreas
    {
        internal static SQLParams ToUnblock = SQLParams.Create(StoredProcedures.CSLA_StorageAreaToUnblock.ToString(), CommandType.StoredProcedure);
   
    }


}
