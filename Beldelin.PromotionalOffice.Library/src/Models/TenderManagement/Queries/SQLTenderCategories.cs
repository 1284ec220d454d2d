/*
 * Holds the single stored-procedure command that lists tender categories, prepared once as a
 * static field.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries
{
    class SQLTenderCategories
    {
        public SQLTenderCategories()
        {
        }

        internal static SQLParams GetList = SQLParams.Create((StoredProcedures.CSLA_TenderCategories_GetList).ToString(), CommandType.StoredProcedure);
    }
}
