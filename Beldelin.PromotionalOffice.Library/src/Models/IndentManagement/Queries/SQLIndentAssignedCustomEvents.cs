using Beldelin.PromotionalOffice.Library.Helpers;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement.Queries
{
    /// <summary>
    /// Queries for the CSLA Indent Assigned Custom Events
    /// </summary>
    internal class SQLIndentAssignedCustomEvents
    {
        /// <summary>
        /// Gets the indent assigned custom event list.
        /// </summary>
        /// <value>
        /// The indent assigned custom event list.
        /// </value>
        internal static SQLParams GetListByIndentId
        {
            get
            {
                // The stored procedure name comes from the enum member name, so renaming the
                // member also changes the procedure that is called.
                return SQLParams.Create(TableEnums.StoredProcedures.CSLA_IndentAssignedCustomEvent_GetListByOwner.ToString(), CommandType.StoredProcedure);
            }
        }
    }
}
