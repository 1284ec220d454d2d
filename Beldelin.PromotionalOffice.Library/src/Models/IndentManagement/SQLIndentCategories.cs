/*
 * Holds the SQLParams descriptor for the stored procedure that lists indent categories; the public
 * constructor creates an instance with no state.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;


namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    internal class SQLIndentCategories
    {
        public SQLIndentCategories()
        {        }

        internal static SQLParams GetList = SQLParams.Create(StoredProcedures.CSLA_IndentCategories_GetList.ToString(), CommandType.StoredProcedure);
    }
}
