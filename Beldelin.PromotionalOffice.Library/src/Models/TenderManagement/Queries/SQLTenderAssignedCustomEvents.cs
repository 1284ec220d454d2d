/*
 * Supplies the call settings for the stored procedure listing custom events assigned to a tender,
 * calling SQLParams.Create on every read rather than keeping one value.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries
{
    internal class SQLTenderAssignedCustomEvents
    {
        internal static SQLParams GetListByTenderId
        {
            get
            {
                return SQLParams.Create(StoredProcedures.CSLA_TenderAssignedCustomEvent_GetListByOwner.ToString(), System.Data.CommandType.StoredProcedure);
            }
        }
    }
}
