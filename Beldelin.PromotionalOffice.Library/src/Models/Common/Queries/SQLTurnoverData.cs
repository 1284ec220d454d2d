/*
 * Supplies the stored-procedure descriptors for turnover queries. Each getter calls
 * SQLParams.Create on every access, one for a date range and one for a single customer.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.Common.Queries
{
    class SQLTurnoverData
    {
        public static SQLParams GetListByDate
        {
            get
            {
                // The caller adds the startDate and endDate parameters after preparing its command
                // from this descriptor.
                return SQLParams.Create("CSLA_TurnoverData_GetByDateRange", System.Data.CommandType.StoredProcedure);
            }
        }

        public static SQLParams GetListByCustomer
        {
            get
            {
                return SQLParams.Create("CSLA_TurnoverData_GetByCustomer", System.Data.CommandType.StoredProcedure);
            }
        }
    }
}
