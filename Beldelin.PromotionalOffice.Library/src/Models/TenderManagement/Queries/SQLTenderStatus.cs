namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries
{
    using System.Data;
    using Beldelin.PromotionalOffice.Library.Helpers;
    using Beldelin.PromotionalOffice.Library.TableEnums;

    /// <summary>
    /// This class contains SQL statements for TenderStatus
    /// </summary>
    internal class SQLTenderStatus
    {
        /// <summary>
        /// SQL Query Parameters object to get a List of <see cref="TenderStatus"/>
        /// </summary>
        internal static SQLParams GetList = SQLParams.Create(StoredProcedures.CSLA_TenderGeneralStatus_Select.ToString(), CommandType.StoredProcedure);
    }
}
