namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries
{
    using System.Data;
    using Beldelin.PromotionalOffice.Library.Helpers;
    using Beldelin.PromotionalOffice.Library.TableEnums;

    /// <summary>
    /// This class contains SQL statements for TenderPaymentMode
    /// </summary>
    internal class SQLTenderPaymentMode
    {
        /// <summary>
        /// SQL Query Parameters object to insert a new TenderPaymentMode
        /// </summary>
        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_TenderPaymentMode_Insert.ToString(), CommandType.StoredProcedure);

        /// <summary>
        /// SQL Query Parameters object to update existing TenderPaymentMode
        /// </summary>
        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_TenderPaymentMode_Update.ToString(), CommandType.StoredProcedure);

        /// <summary>
        /// SQL Query Parameters object to delete existing TenderPaymentMode
        /// </summary>
        internal static SQLParams Delete = SQLParams.Create("DELETE FROM [TenderPaymentMode] WHERE [TenderPaymentModeId] = @TenderPaymentModeId", CommandType.Text);
    }
}
